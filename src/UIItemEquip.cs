/*
 * Runs an equipment panel for one character. Three item frames show either the basic or the
 * extension row of slots, and two detail panes with action buttons follow the selected equipped
 * slot and the selected inventory item. Messenger events registered in OnEnable drive the
 * refreshes: OnRefreshInvenItem picks a tab, ChangeEquipSlotTab rebinds the frames, and
 * ChangeEquipSlotType checks a frame and calls RefreshSlot. RefreshSlot reloads the cached items
 * and then calls RefreshDetailInfo. Slot types with integer values 1 to 3 map to array index value
 * minus one, and the active tab adds 3 to form the absolute slot number.
 */
using UnityEngine;

public class UIItemEquip : MonoBehaviour
{
    /// <summary>
    /// Basic is the first row of slots (absolute numbers 0 to 2), Extension the second row (3 to
    /// 5).
    /// </summary>
    public enum EquipSlot
    {
        Basic,
        Extension,
    }

    [HideInInspector]
    public EquipSlot currentEquipSlotTab = EquipSlot.Basic;

    public UIItem uiItem;
    public UIItemNormal uiNormal;
    public UIItemInventory uiInven;
    public UICharacterDetailInfo uiCharDetailInfo;

    public GameObject btnEnchant;
    public GameObject btnEquip;
    public GameObject btnSell;
    public GameObject btnEquipUpgrade;
    public GameObject btnInvenUpgrade;
    public GameObject btnUnEquip;
    public GameObject btnJewel;

    /// <summary>
    /// Must hold at least six frames: indices 0 to 2 are the basic row and 3 to 5 the extension
    /// row, as ChangeEquipSlotTab reads them.
    /// </summary>
    public UIItemFrame[] uiEquipSlot;

    public GameObject equipTween;

    /// <summary>
    /// The three frames of the active tab, indexed by slot type value minus one; ChangeEquipSlotTab
    /// swaps which uiEquipSlot entries they point at.
    /// </summary>
    UIItemFrame[] uiCurrentTabEquipSlot = new UIItemFrame[3];
    /// <summary>
    /// Items shown in the current tab's frames, filled by RefreshSlot; an entry is null for an
    /// empty or locked slot.
    /// </summary>
    EquipItem[] equipItem = new EquipItem[3];
    
    [HideInInspector]
    public EEquipItemType selectedEquipType;

    public UIItemDetailInfo invenInfo;
    public UIItemDetailInfo equipedInfo;

    /// <summary>
    /// Absolute slot number passed to Equip; for example, a type with value 2 on the Extension tab
    /// gives 2 - 1 + 3 = 4.
    /// </summary>
    public int equipSlotIndex
    {
        get { return (int)selectedEquipType - 1 + (currentEquipSlotTab == EquipSlot.Extension ? 3 : 0); }
    }

    /// <summary>
    /// Reads the item cached by the last RefreshSlot, so it reflects the active tab at that time.
    /// </summary>
    public uint selectedEquipKey
    {
        get
        {
            if (selectedEquipType == EEquipItemType.None)
                return 0;

            return equipItem[(int)selectedEquipType - 1].key;
        }
    }

    void Awake()
    {
        // Starts on the basic row, matching the default value of currentEquipSlotTab.
        for (int i = 0; i < uiCurrentTabEquipSlot.Length; i++)
        {
            uiCurrentTabEquipSlot[i] = uiEquipSlot[i];
        }
        
        OnRefreshInvenItem(null);
    }

    void OnEnable()
    {
        // The selection survives disable and enable, so only a cleared selection falls back to
        // Weapon.
        if (selectedEquipType == EEquipItemType.None)
        {
            selectedEquipType = EEquipItemType.Weapon;
        }

        equipedInfo.selectState.SetActive("SelectOff");
        equipedInfo.Setup(Root.Instance.UserInfo.GetEquipItemByCharacterKey(uiCharDetailInfo.GetCharInfo().Key, selectedEquipType), false);

        invenInfo.Reset();

        btnEnchant.SetActive(false);
        btnEquip.SetActive(false);
        btnSell.SetActive(false);
        btnEquipUpgrade.SetActive(false);
        btnUnEquip.SetActive(false);
        btnJewel.SetActive(false);

        // Marks the parent grid of the action buttons with skipReposition while their visibility
        // is reset above.
        if (btnUnEquip.transform.parent != null)
        {
            UIGrid grid = btnEnchant.transform.parent.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.skipReposition = true;
            }
        }
        
        // Each listener added here is removed in OnDisable, so the panel only reacts to broadcasts
        // while it is active.
        Messenger<CharInfo>.AddListener("OnRefreshEquipSlot", RefreshSlot);
        Messenger<InvenItem>.AddListener("OnRefreshInvenItem", OnRefreshInvenItem);

        Messenger.AddListener("OnRefreshDetailInfo", RefreshDetailInfo);
        Messenger.AddListener("OnResetEquipedDetailInfo", OnResetEquipedDetailInfo);
        Messenger.AddListener("OnResetInvenDetailInfo", OnResetInvenDetailInfo);
        Messenger.AddListener("OnEquipTween", OnEquipTween);
    }

    void OnDisable()
    {
        Messenger<CharInfo>.RemoveListener("OnRefreshEquipSlot", RefreshSlot);
        Messenger<InvenItem>.RemoveListener("OnRefreshInvenItem", OnRefreshInvenItem);

        Messenger.RemoveListener("OnRefreshDetailInfo", RefreshDetailInfo);
        Messenger.RemoveListener("OnResetEquipedDetailInfo", OnResetEquipedDetailInfo);
        Messenger.RemoveListener("OnResetInvenDetailInfo", OnResetInvenDetailInfo);
        Messenger.RemoveListener("OnEquipTween", OnEquipTween);
    }

    void Start()
    {
    }

    void Update()
    {}

    /// <summary>
    /// Responds to a refreshed inventory item: for equipment it chooses the tab where that item's
    /// slot type should be shown, then selects that type. Any other item type is ignored, including
    /// the null passed from Awake.
    /// </summary>
    void OnRefreshInvenItem(InvenItem info)
    {
        if (info is EquipItem)
        {
            CharInfo charInfo = uiCharDetailInfo.GetCharInfo();

            // IsOpenEquipmentSlot takes the type index 0 to 2 and gates the extension slot of that
            // type. A closed slot can't be viewed on the Extension tab, so the view falls back to
            // Basic.
            if (currentEquipSlotTab == EquipSlot.Extension && !charInfo.IsOpenEquipmentSlot((int)(info as EquipItem).data.GetTYPE() - 1))
            {
                equipedInfo.selectState.SetActive("SelectOff");
                invenInfo.selectState.SetActive("SelectOff");
                ChangeEquipSlotTab(EquipSlot.Basic);
            }
            else
            {
                // With the extension slot open, the tab follows the first free slot: basic if it
                // is empty, otherwise extension if that is empty. For example, with type value 2,
                // basic slot 1 is filled and slot 4 is empty, so the Extension tab is chosen. If
                // both are filled, the tab is left as it is.
                if (charInfo.IsOpenEquipmentSlot((int)(info as EquipItem).data.GetTYPE() - 1))
                {
                    if (charInfo.GetEquipItemBySlotNo((int)(info as EquipItem).data.GetTYPE() - 1) == null)
                    {
                        ChangeEquipSlotTab(EquipSlot.Basic);
                    }
                    else
                    {
                        if (charInfo.GetEquipItemBySlotNo((int)(info as EquipItem).data.GetTYPE() - 1 + 3) == null)
                        {
                            ChangeEquipSlotTab(EquipSlot.Extension);
                        }
                    }
                }
            }

            // Passes force as false, so a frame that is already checked is not re-set, but the
            // slots are still reloaded.
            ChangeEquipSlotType((EEquipItemType)(info as EquipItem).data.GetTYPE(), false);
        }
    }

    /// <summary>
    /// Selects a slot type by checking its frame's checkbox and reloading the slots. None unchecks
    /// every frame instead and only refreshes the detail panes. optionCanBeNone is opened briefly
    /// around each isChecked change and closed again afterwards.
    /// </summary>
    public void ChangeEquipSlotType(EEquipItemType type, bool force)
    {
        if (type == EEquipItemType.None)
        {
            for (int i = 0; i < uiCurrentTabEquipSlot.Length; i++)
            {
                UICheckbox checkbox = uiCurrentTabEquipSlot[i].gameObject.GetComponent<UICheckbox>();
                checkbox.optionCanBeNone = true;
                checkbox.isChecked = false;
                checkbox.optionCanBeNone = false;
            }

            selectedEquipType = type;
            RefreshDetailInfo();
            return;
        }

        // Indexes the current tab's frames, so the tab must already be set before this call.
        UICheckbox selectedCheckbox = uiCurrentTabEquipSlot[(int)type - 1].GetComponent<UICheckbox>();
        if (!selectedCheckbox.isChecked || force)
        {
            selectedCheckbox.optionCanBeNone = true;
            selectedCheckbox.isChecked = true;
            selectedCheckbox.optionCanBeNone = false;
        }

        selectedEquipType = type;     

        CharInfo info = uiCharDetailInfo.GetCharInfo();
        RefreshSlot(info);
    }

    /// <summary>
    /// Reloads the three items of the active tab into equipItem, sets each frame's state, then
    /// refreshes the detail panes. A null character returns early, and then the detail panes are
    /// not refreshed either.
    /// </summary>
    void RefreshSlot(CharInfo info)
    {
        if (info == null)
            return;

        for (EEquipItemType type = EEquipItemType.Weapon; (int)type < 4; type++)
        {
            int index = (int)type - 1;

            // Basic slots are always treated as open; only extension slots can be locked.
            bool isOpenSlot = currentEquipSlotTab != EquipSlot.Extension || info.IsOpenEquipmentSlot(index);
            // The lookup uses the absolute slot number: index 0 to 2 on Basic, index + 3 on
            // Extension.
            EquipItem item = Root.Instance.UserInfo.GetEquipItemByCharacterKey(info.Key, index + (currentEquipSlotTab != EquipSlot.Extension? 0: 3));

            if (item != null)
            {
                equipItem[index] = item;
                // The frame's GameObject is renamed to the item key, so the name identifies the
                // equipped item.
                uiCurrentTabEquipSlot[index].gameObject.name = equipItem[index].key.ToString();

                // The Upgradable highlight is shown only when the GameAlarm setting is off and an
                // upgrade is possible.
                if (!SettingPrefs.Instance.GameAlarm &&
                    NavigateHelper.UpgradeIsPossibleOneDepth(equipItem[index].id, equipItem[index].EnchantCount))
                {
                    uiCurrentTabEquipSlot[index].Setup(equipItem[index], UIItemFrame.EStateCurrent.Upgradable, false);
                }
                else
                {
                    uiCurrentTabEquipSlot[index].Setup(equipItem[index], UIItemFrame.EStateCurrent.Normal, false);
                }
            }
            else
            {
                if (isOpenSlot)
                {
                    equipItem[index] = null;
                    EEquipItemType equipType = (EEquipItemType)(index >= 3? index - 2: index + 1 );

                    // An empty, open slot is highlighted when something could be equipped into it;
                    // otherwise it shows as Empty.
                    if (!SettingPrefs.Instance.GameAlarm &&
                        NavigateHelper.EquipPossible(equipType))
                    {
                        uiCurrentTabEquipSlot[index].Reset(UIItemFrame.EStateCurrent.Upgradable);
                    }
                    else
                    {
                        uiCurrentTabEquipSlot[index].Reset(UIItemFrame.EStateCurrent.Empty);
                    }
                    
                }
                else
                {
                    equipItem[index] = null;
                    uiCurrentTabEquipSlot[index].Reset(UIItemFrame.EStateCurrent.Locked);
                }
            }
        }

        RefreshDetailInfo();
    }

    /// <summary>
    /// Shows the equipped pane and its buttons for the selected type, and the inventory pane and
    /// its buttons for uiInven.selectedItem. It reads equipItem, so it shows the items as of the
    /// last RefreshSlot.
    /// </summary>
    void RefreshDetailInfo()
    {
        uiItem.uiItemExpBarState.SetActive("Func");

        if (selectedEquipType <= EEquipItemType.None || (int)selectedEquipType > 3)
        {
            equipedInfo.selectState.SetActive("SelectOff");
            equipedInfo.Reset();

            btnEnchant.SetActive(false);
            btnEquipUpgrade.SetActive(false);
            btnUnEquip.SetActive(false);
            btnJewel.SetActive(false);
        }
        else
        {
            if (equipItem[(int)selectedEquipType - 1] != null)
            {
                equipedInfo.selectState.SetActive("SelectOn");
                // SelectedEquipItem on the character panel is updated here; in the empty branch
                // below it is set to the null cache entry.
                uiCharDetailInfo.SelectedEquipItem = equipItem[(int)selectedEquipType - 1];
                equipedInfo.Setup(equipItem[(int)selectedEquipType - 1], true);

                // Enchant and upgrade buttons are hidden once the item has reached its maximum
                // count.
                btnEnchant.SetActive(!uiCharDetailInfo.SelectedEquipItem.IsMaxEnchantCount);
                btnEquipUpgrade.SetActive(!uiCharDetailInfo.SelectedEquipItem.IsMaxUpgradeCount);
                btnUnEquip.SetActive(true);
                btnJewel.SetActive(true);
            }
            else
            {
                equipedInfo.selectState.SetActive("Empty");
                uiCharDetailInfo.SelectedEquipItem = equipItem[(int)selectedEquipType - 1];
                equipedInfo.Reset();

                btnEnchant.SetActive(false);
                btnEquipUpgrade.SetActive(false);
                btnUnEquip.SetActive(false);
                btnJewel.SetActive(false);
            }
        }

        if (uiInven.selectedItem != null)
        {
            invenInfo.selectState.SetActive("SelectOn");
            uiInven.selectedItem.SetUI(invenInfo);

            // Equip and Sell appear only while a slot type from 1 to 3 is selected, since
            // equipping needs a target slot.
            btnEquip.SetActive(selectedEquipType > 0 && (int)selectedEquipType <= 3);
            btnSell.SetActive(selectedEquipType > 0 && (int)selectedEquipType <= 3);

            DataEquipment data = DataEquipment.GetByID(uiInven.selectedItem.id);
            // The inventory upgrade button is hidden when there is no upgrade item id or the grade
            // is 5.
            if (data.GetUPGRADE_ITEM_ID() == null || data.GetGRADE() == 5)
            {
                btnInvenUpgrade.SetActive(false);
            }
            else
            {
                btnInvenUpgrade.SetActive(true);
            }
        }
        else
        {
            invenInfo.selectState.SetActive("SelectOff");
            invenInfo.Reset();

            btnEquip.SetActive(false);
            btnSell.SetActive(false);
            btnInvenUpgrade.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the equipped pane and hides the four buttons that act on an equipped item.
    /// </summary>
    void OnResetEquipedDetailInfo()
    {
        invenInfo.selectState.SetActive("SelectOff");
        equipedInfo.Reset();

        btnEnchant.SetActive(false);
        btnEquipUpgrade.SetActive(false);
        btnUnEquip.SetActive(false);
        btnJewel.SetActive(false);
    }

    /// <summary>
    /// Clears the inventory pane and hides the Equip and Sell buttons.
    /// </summary>
    void OnResetInvenDetailInfo()
    {
        invenInfo.Reset();
        btnEquip.SetActive(false);
        btnSell.SetActive(false);
    }

    /// <summary>
    /// Rebinds the three working frames to the chosen row. It does not reload equipItem, so the
    /// cache still holds the previous tab's items until RefreshSlot runs, as it does through
    /// ChangeEquipSlotType.
    /// </summary>
    public void ChangeEquipSlotTab(EquipSlot tab)
    {
        currentEquipSlotTab = tab;

        if (tab == EquipSlot.Extension)
        {
            for (int i = 0; i < uiCurrentTabEquipSlot.Length; i++)
            {
                uiCurrentTabEquipSlot[i] = uiEquipSlot[i + 3];
            }
        }
        else
        {
            for (int i = 0; i < uiCurrentTabEquipSlot.Length; i++)
            {
                uiCurrentTabEquipSlot[i] = uiEquipSlot[i];
            }
        }

        CharInfo charInfo = uiCharDetailInfo.GetCharInfo();
        // If the selected type has no open extension slot, the selection is cleared. Listeners are
        // then told to drop their highlight; DONT_REQUIRE_LISTENER lets the broadcast go out even
        // when nobody listens.
        if (tab == EquipSlot.Extension && 
            selectedEquipType != EEquipItemType.None &&
            !charInfo.IsOpenEquipmentSlot((int)selectedEquipType - 1))
        {
            ChangeEquipSlotType(EEquipItemType.None, false);
            Messenger<EEquipItemType>.Broadcast("OnHighlightEquip", EEquipItemType.None, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    void OnEquipTween()
    {
        equipTween.SetActive(true);
    }

    /// <summary>
    /// Equips the selected inventory item into the current absolute slot after checking that it is
    /// equipment. Its type must match the slot: a value of equipSlotIndex + 1 on Basic, or
    /// equipSlotIndex + 1 - 3 on Extension. For example, on Extension with slot 4, type 2 passes
    /// because 4 + 1 - 3 = 2.
    /// </summary>
    void OnClickEquip(GameObject go)
    {
        if (uiInven.selectedItem == null)
        {
            Debug.LogError("selected Item is Null");
            return;
        }

        if (GameHelper.GetGoodsTypeByID(uiInven.selectedItem.id) != EGoodsType.Equipment)
        {
            Debug.LogError(uiInven.selectedItem.GetNAME() + " : selected Item is not Equipment");
            return;
        }

        if ((int)DataEquipment.GetByID(uiInven.selectedItem.id).GetTYPE() == equipSlotIndex + 1 ||
            (int)DataEquipment.GetByID(uiInven.selectedItem.id).GetTYPE() == equipSlotIndex + 1 - 3)
        {
            uiInven.selectedItem.Equip(uiCharDetailInfo.GetCharInfo().Key, equipSlotIndex);
        }
        else
        {
            Debug.LogError(uiInven.selectedItem.GetNAME() + " current slot type is deferent equip type ");
        }
    }
}
