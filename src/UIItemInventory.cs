/*
 * Drives an item inventory screen with three tabs (equipment, consumables, etc.), each backed by
 * its own list of display stacks built from the user's item data. BuildInventory refills a tab's
 * list, splits each item into stacks of at most 99 through ToBundleList, sorts it and hands its
 * count to the tab's scroll panel. The panel then calls OnRefreshItem to draw each row. Other
 * screens talk to it through Messenger events registered in OnEnable and removed in OnDisable.
 * Selection, equip-type highlighting and sell or upgrade actions all work through the shared
 * selectedItem and selectedEquipType fields.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UIItemInventory : MonoBehaviour {

	public enum Tab {
		Equip,
		Consume,		
		Etc,
		Max,
	}

	#region Variable
	/// <summary>
	/// One list per tab, indexed by (int)Tab; the array has Tab.Max slots, and each slot is
	/// allocated in Awake before any build runs.
	/// </summary>
	private List<InvenItem>[] invenItem = new List<InvenItem>[(int)Tab.Max];
	Tab tabCurrent;

	EEquipItemType selectedEquipType;
	[HideInInspector] public InvenItem selectedItem;
	public UIMaterialSell uiMaterialSell;
	public UICharacterDetailInfo charDetailInfo;

	public XSUIState invenState;
	public XSUIDraggablePanelInventory[] invenList;
    public UICheckbox[] invenTab;
	public UILabel labelInventoryCount;
    public GameObject btnSell;
    public GameObject btnExtensionInventory;

	Color origin = Color.white;


	#endregion
	#region Property
	public Tab currentInventoryTab
	{
		get { return tabCurrent; }
	}

    public uint selectedItemKey
    {
        get { return selectedItem == null ? 0 : selectedItem.key; }
    }

	#endregion

	private void Awake() 
	{
		// Loops run to Tab.Etc inclusive, so Max is only a count and never a real tab.
		for(int i = 0; i <= (int)Tab.Etc; ++i)
			invenItem[i] = new List<InvenItem>();

		// Remembers the label's designer color so BuildInventory can restore it after the
		// over-capacity red pulse.
		origin = labelInventoryCount.color;
	}

	private void OnEnable() 
	{
		// The lists are rebuilt before the listeners are registered, so the first events handled
		// already see fresh data.
		BuildInventoryAll();

		Messenger.AddListener("OnRefreshInventory", OnRefreshInventory);
		Messenger<InvenItem>.AddListener("OnSelectInvenItem", SelectInvenItem);
		Messenger<EEquipItemType>.AddListener("OnHighlightEquip", HighlightEquip);
		Messenger<MaterialItem>.AddListener("OnShowMaterialSell", ShowMaterialSell);
        Messenger<EquipItem>.AddListener("OnShowEquipSell", ShowEquipSell);
		Messenger<Tab, bool>.AddListener("OnBuildInventory", BuildInventory);
		Messenger<Tab, int>.AddListener("OnRemoveInvenItem", RemoveInvenItem);
		Messenger<Tab, InvenItem>.AddListener("OnAddInvenItem", AddInvenItem);
		Messenger<Tab, uint>.AddListener("OnSelectInvenItemByKey", SelectInvenItemByKey);
		Messenger.AddListener("OnBuildInventoryAll", BuildInventoryAll);
	}

	private void OnDisable() 
	{
		// Items are kept marked as new only until the screen closes.
		Root.Instance.UserInfo.ClearItemNewFlag();

		Messenger.RemoveListener("OnRefreshInventory", OnRefreshInventory);
		Messenger<InvenItem>.RemoveListener("OnSelectInvenItem", SelectInvenItem);
		Messenger<EEquipItemType>.RemoveListener("OnHighlightEquip", HighlightEquip);
		Messenger<MaterialItem>.RemoveListener("OnShowMaterialSell", ShowMaterialSell);
        Messenger<EquipItem>.RemoveListener("OnShowEquipSell", ShowEquipSell);
		Messenger<Tab, bool>.RemoveListener("OnBuildInventory", BuildInventory);
		Messenger<Tab, int>.RemoveListener("OnRemoveInvenItem", RemoveInvenItem);
		Messenger<Tab, InvenItem>.RemoveListener("OnAddInvenItem", AddInvenItem);
		Messenger<Tab, uint>.RemoveListener("OnSelectInvenItemByKey", SelectInvenItemByKey);
		Messenger.RemoveListener("OnBuildInventoryAll", BuildInventoryAll);
	}

	
	private void BuildInventoryAll()
	{
		for(int i = 0; i <= (int)Tab.Etc; ++i)
			BuildInventory((Tab)i, true);
	}


	private void Start() 
	{
	}

	void Update() 
	{
	}

	public void ChangeTab(Tab tab, bool force)
	{
        // optionCanBeNone is lifted only while isChecked is assigned and restored right after; the
        // same pattern appears wherever this code sets a checkbox directly.
        if (invenTab[(int)tab].isChecked == false || force)
        {
            invenTab[(int)tab].optionCanBeNone = true;
            invenTab[(int)tab].isChecked = true;
            invenTab[(int)tab].optionCanBeNone = false;
        }

		tabCurrent = tab;
		invenState.SetActive(tabCurrent.ToString());
        SelectedInit(tab);

		// The selection is dropped before the new tab's panel redraws, so no item from the old tab
		// shows as checked.
		selectedItem = null;

        invenList[(int)tabCurrent].callRegisteredFuntion();

		Messenger<Tab>.Broadcast("OnChangeInventoyTab", tabCurrent, MessengerMode.DONT_REQUIRE_LISTENER);
	}


    public void SelectedInit(Tab tabState)
    {
        // Equipment slots on the character panel only make sense for the Equip tab, so switching
        // to another tab unchecks them all and turns their selection highlight off.
        if (tabState == Tab.Consume || tabState == Tab.Etc)
        {
            for (int i = 0; i < charDetailInfo.itemSlot.Length; i++)
            {
                UICheckbox chk = charDetailInfo.itemSlot[i].gameObject.GetComponent<UICheckbox>();

                if (chk.isChecked)
                {
                    chk.optionCanBeNone = true;
                    chk.isChecked = false;
                    chk.optionCanBeNone = false;
                }
            }

            charDetailInfo.detailEquipedItem.selectState.SetActive("SelectOff");
        }
    }

	/// <summary>
	/// Splits one item into stacks of at most 99, copying its new flag onto each, e.g. a
	/// bundleCount of 250 gives 99, 99 and 52. A count of 0, or an item that is none of equipment,
	/// material or jewel, gives an empty list.
	/// </summary>
	public static List<InvenItem> ToBundleList(InvenItem info)
	{
		List<InvenItem> bundleList = new List<InvenItem>();
		int bundleCount = info.bundleCount / 99;

		for(int i = 0; i < bundleCount; ++i)
		{
			if(info.isEquipment == true)
				bundleList.Add(new EquipItem(info.key, info.id, 99));
			else if(info.isMaterial == true)
				bundleList.Add(new MaterialItem(info.key, info.id, 99));
			else if(info.isJewel == true)
				bundleList.Add(new JewelItem(info.key, info.id, 99));
		}

		// The remainder after the full stacks; in the 250 example this is 250 - 2 * 99 = 52.
		int remainCount = info.bundleCount - (bundleCount * 99);
		if(remainCount > 0)
		{
			if(info.isEquipment == true)
				bundleList.Add(new EquipItem(info.key, info.id, remainCount));
			else if(info.isMaterial == true)
				bundleList.Add(new MaterialItem(info.key, info.id, remainCount));
			else if(info.isJewel == true)
				bundleList.Add(new JewelItem(info.key, info.id, remainCount));
		}

        foreach (InvenItem item in bundleList)
        {
            item.SetNewFlag(info.isNew, false);
        }

		return bundleList;
	}

	public void BuildInventory(Tab type, bool recreate)
	{
		selectedItem = null;
		charDetailInfo.uiItemEquip.invenInfo.selectState.SetActive("SelectOff");
		

		// When recreate is false, the tab's existing list is kept and only re-sorted and redrawn;
		// Add and Remove rely on this to apply their own edits.
		if(recreate == true)
		{
			if(type == Tab.Equip)
			{
				invenItem[(int)Tab.Equip].Clear();
				
				// Only items not worn by a character go into the Equip tab.
				List<InvenItem> allEquipedDontItemList = Root.Instance.UserInfo.GetDontEquipedItemList();

				foreach(InvenItem data in allEquipedDontItemList)
				{
					invenItem[(int)Tab.Equip].AddRange(ToBundleList(data));
				}
			}
			else if(type == Tab.Consume)
			{
				invenItem[(int)Tab.Consume].Clear();

				List<InvenItem> dataMaterialList = Root.Instance.UserInfo.GetMaterialItemList();
                // Consume draws from both materials and jewels, but keeps only those whose
                // inventoryTab is Consume; the Etc branch filters materials the same way.
                dataMaterialList.AddRange(Root.Instance.UserInfo.GetJewelItemList());

				foreach(InvenItem invenItemList in dataMaterialList)
				{
					if(invenItemList.inventoryTab == type)
					{
						invenItem[(int)invenItemList.inventoryTab].AddRange(ToBundleList(invenItemList));
					}
				}
			}
			else
			{
				invenItem[(int)Tab.Etc].Clear();

				List<InvenItem> dataMaterialList = Root.Instance.UserInfo.GetMaterialItemList();

				foreach(InvenItem invenItemList in dataMaterialList)
				{
					if(invenItemList.inventoryTab == type)
					{
						invenItem[(int)invenItemList.inventoryTab].AddRange(ToBundleList(invenItemList));
					}
				}
			}
		}

        // Sorting is skipped until the tutorial is complete, so the list keeps the order the data
        // came in.
        if (Root.Instance.UserInfo != null && Root.Instance.UserInfo.isCompleteTutorial == true)
        {

            if (type == Tab.Equip)
            {
                // Each OrderBy call re-sorts the whole sequence, and LINQ sorting is stable. The
                // last key (type, ascending) therefore becomes the primary order, with level and
                // then grade breaking ties.
                invenItem[(int)type] = invenItem[(int)type]
                        .OrderByDescending(x => x.GetGRADE())
                        .OrderByDescending(x => x.GetLEVEL())
                        .OrderBy(x => x.GetTYPE())
                        .ToList();
            }
            else if (type == Tab.Consume)
            {
                invenItem[(int)type] = invenItem[(int)type]
                        .OrderByDescending(x => x.GetGRADE())
                        .ToList();
            }
            else
            {
                invenItem[(int)type] = invenItem[(int)type]
                        .OrderByDescending(x => x.GetGRADE())
                        .OrderByDescending(x => x.GetLEVEL())
                        .OrderByDescending(x => x.GetTYPE())
                        .ToList();
            }
        }
        

		// The tab index is passed as the panel's row data, so OnRefreshItem reads the right list
		// even when tabCurrent is a different tab.
		invenList[(int)type].BuildInventory(invenItem[(int)type].Count, OnRefreshItem, gameObject, null, (object)((int)type));

		// The capacity count spans all three tabs and counts stacks rather than item units. An
		// item of 250 therefore uses 3 slots.
		int count = 0;
		for(int i = 0;i <= (int)Tab.Etc; ++i)
			count += invenItem[i].Count;

		labelInventoryCount.text = "(" + count + "/" + Root.Instance.UserInfo.MaxItemInventoryCount + ")";

		// At or under the limit, the label goes back to its original color; over it, the label
		// pulses red.
		if(count <= Root.Instance.UserInfo.MaxItemInventoryCount)
			UIManager.StopLabelAlpha(labelInventoryCount.gameObject, origin);
		else
			UIManager.BeginLabelAlpha(labelInventoryCount.gameObject, Color.red);
		Messenger.Broadcast("OnRefreshSkill", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnRefreshAllItemSlot", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Fills one row of the panel; the slot index is the row index times the row width plus the
	/// column. For example, row 2 of a 4-wide panel, column 1, gives 9. Slots past the end of the
	/// list are hidden.
	/// </summary>
	private void OnRefreshItem(XSUIDraggablePanelInventory.Line line)
	{
		for(int i = 0; i < line.go.Length; ++i)
		{
			// A row with no data falls back to the current tab.
			int type = object.Equals(line.data, null) == true ? (int)tabCurrent : (int)line.data;
			int invenItemIndex = line.idx * line.go.Length + i;

			if (invenItemIndex < invenItem[type].Count)
			{
				line.go[i].SetActive(true);

				InvenItem data = invenItem[type][invenItemIndex];
				// The item remembers its own list position for later lookups.
				data.idx = invenItemIndex;

                // The index is written into the slot name because OnClickItemList parses it back
                // from there.
                line.go[i].name = invenItemIndex.ToString();

				UIItemFrame[] itemFrame = line.go[i].GetComponentsInChildren<UIItemFrame>(true);
				data.SetUI(itemFrame[0]);

				UICheckbox[] chk = line.go[i].GetComponentsInChildren<UICheckbox>(true);
                chk[0].optionCanBeNone = true;
				chk[0].isChecked = data.equalTo(selectedItem);
                chk[0].optionCanBeNone = false;

				if(!chk[0].isChecked)
					itemFrame[0].ResetScale();

                // With an equip type picked, equipment of any other type is drawn locked;
                // non-equipment is never locked.
                if (data.isEquipment)
                    itemFrame[0].Lock(selectedEquipType != EEquipItemType.All && (uint)selectedEquipType != data.GetTYPE());
                else
                    itemFrame[0].Lock(false);

			}
			else
				line.go[i].SetActive(false);
		}
	}


	private void OnRefreshInventory()
	{
		if(invenList[(int)tabCurrent].gameObject.activeInHierarchy == true)
			invenList[(int)tabCurrent].callRegisteredFuntion();
	}

	/// <summary>
	/// selectedEquipType changes only for equipment, so selecting a material keeps the current
	/// equip highlight.
	/// </summary>
	private void SelectInvenItem(InvenItem info)
	{
		selectedItem = info;

		if(info != null && info.isEquipment == true)
		{
			selectedEquipType = (EEquipItemType)info.GetTYPE();
		}

		OnRefreshInventory();
		Messenger<InvenItem>.Broadcast("OnRefreshInvenItem", info, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// The selection is cleared first, so a key not found in the tab leaves nothing selected.
	/// </summary>
	private void SelectInvenItemByKey(Tab tab, uint key)
	{
		selectedItem = null;

		for(int i = 0; i < invenItem[(int)tab].Count; ++i)
		{
			if(invenItem[(int)tab][i].key == key)
			{
                SelectInvenItem(invenItem[(int)tab][i]);
				break;
			}
		}
	}

	private void HighlightEquip(EEquipItemType type)
	{
		selectedEquipType = type;
		// A selection survives only if it is an EquipItem of the highlighted type; anything else
		// is deselected.
		if((selectedItem is EquipItem) == false || (selectedItem is EquipItem && (selectedItem as EquipItem).data.GetTYPE() != (uint)type))
			selectedItem = null;

		OnRefreshInventory();
	}

	private void ShowMaterialSell(MaterialItem materail)
	{
		this.selectedItem = materail;
		uiMaterialSell.gameObject.SetActive(true);
	}

    private void ShowEquipSell(EquipItem equip)
    {
        this.selectedItem = equip;
        uiMaterialSell.gameObject.SetActive(true);
    }

	/// <summary>
	/// index must be a valid position in the tab's list. The item is compared before removal so a
	/// selection pointing at it is cleared rather than left dangling.
	/// </summary>
	private void RemoveInvenItem(Tab tab, int index)
	{
		InvenItem item = invenItem[(int)tab][index];

		if(selectedItem != null && selectedItem.equalTo(item))
		{
			selectedItem = null;
		}

		invenItem[(int)tab].RemoveAt(index);
		BuildInventory(tab, false);
	}

	private void AddInvenItem(Tab tab, InvenItem item)
	{
		invenItem[(int)tab].Add(item);
		BuildInventory(tab, false);
	}

	/// <summary>
	/// Adds up units across every stack sharing the key, so 99, 99 and 52 from one item give back
	/// 250.
	/// </summary>
	public int GetItemCount(Tab tab, uint key)
	{
		int count = 0;

		if((int)tab < invenItem.Length)
		{
			for(int i = 0; i < invenItem[(int)tab].Count; ++i)
			{
				if(invenItem[(int)tab][i].key == key)
					count += invenItem[(int)tab][i].bundleCount;
			}
		}

		return count;
	}

	/// <summary>
	/// Returns null instead of throwing when the tab or index is past the end.
	/// </summary>
	public InvenItem GetInvenItem(Tab tab, int index)
	{
		if((int)tab < invenItem.Length && index < invenItem[(int)tab].Count)
			return invenItem[(int)tab][index];

		return null;
	}

	//	버튼 이벤트
	private void OnClickUpgrade(GameObject go)
	{
		if(selectedItem is EquipItem)
		{
			// After a finished craft, the Equip tab is rebuilt from user data, since the upgrade
			// changes the underlying items.
			Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast("OnShowAllCraft", (selectedItem as EquipItem).data.GetUPGRADE_ITEM_ID().GetID(), delegate() {
				BuildInventory(Tab.Equip, true);
			}, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	/// <summary>
	/// Checks cash against the price, then the current capacity against the server maximum. Only if
	/// both pass does it ask for confirmation, whose YES button leads to the purchase call.
	/// </summary>
	private void OnClickExtensionInventory(GameObject go)
	{
		int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "buyItemInventoryCount");
		if(price > Root.Instance.UserInfo.Cash)
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM","ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, (2).ToString());
			return;
		}

		int maxCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "itemInventoryCount");
		if(Root.Instance.UserInfo.MaxItemInventoryCount >= maxCount)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM","ERROR_GAME_ALREADY_MAX_ITEM_INVENTORY", "CONFIRM", null, string.Empty);
			return;
		}

		string msg = string.Format(Localization.instance.Get("MSG_QUESTION_BUY_ITEM_INVENTORY"), price.ToString(), NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "addItemInventoryCount"));
        MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", msg, "NO", "YES", OnMessageBoxCallback_BuyItemInventory, string.Empty);
	}

	private void OnClickSell(GameObject go)
	{
		if(selectedItem == null)
		{
			string msg = string.Format(Localization.instance.Get("MSG_ERROR_SELECT_EQUIPITEM"));
			MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), msg, Localization.instance.Get("CONFIRM"), null, string.Empty);
		}
		else
		{
			selectedItem.Sell();
		}
	}

	private void OnClickItemList(GameObject go)
	{
        UICheckbox chk = go.GetComponent<UICheckbox>();
        if (chk == null || chk.useClick == false)
            return;

		int index = 0;

        if(int.TryParse(go.transform.parent.name, out index) == false)
		return;

		// The index comes from the slot name set in OnRefreshItem.
		SelectInvenItem(invenItem[(int)tabCurrent][index]);
	}

	private void OnTabInventory(GameObject go)
	{
		for(int i = 0; i <= (int)Tab.Etc; ++i)
		{
			// Tab buttons are matched by their object name containing the enum name, such as
			// "Equip"; the first match wins.
			if(go.name.Contains(((Tab)i).ToString()))
			{
				ChangeTab((Tab)i, false);
				break;
			}
		}
	}

	private void OnNetworkCallback_BuyUserItemInventory(Hashtable result)
	{
		int cash = (int)(long)result["cash"];
		// The update is applied only when the server returns a positive cash value.
		if(cash > 0)
		{
			int inventoryCount = (int)(long)result["itemInventoryCount"];

			Root.Instance.UserInfo.SetCash(cash);
			Root.Instance.UserInfo.SetMaxItemInventoryCount(inventoryCount);

			Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
			BuildInventory(tabCurrent, false);

			// The message arguments follow from the new capacity; for inventoryCount 60 they are
			// 5, 55 and 60.
			string msg = string.Format(Localization.instance.Get("MSG_BUY_ITEM_INVENTORY"), 5, inventoryCount - 5, inventoryCount);
			
			MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), msg, Localization.instance.Get("CONFIRM"), null, string.Empty);
		}
	}

	private void OnMessageBoxCallback_BuyItemInventory(int buttonIndex, string data)
	{
		// Button index 1 is the YES button of the two-button box opened in
		// OnClickExtensionInventory.
		if(buttonIndex == 1)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_BuyUserItemInventory, "ShopService.buyUserItemInventory");
		}
	}
}
