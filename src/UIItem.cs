/*
 * Drives the item screen, switching between Normal, Enchant and Upgrade panels through uiState and
 * resetting to Normal with the Equip tab whenever it is enabled. While enabled, other code can
 * change the state through the "OnChangeUIItemState" message. OnSaveWindow stores the state and
 * the current inventory, character and slot selections in a saveData record on the window entry.
 * OnRestoreWindow reapplies them and forwards the restore message to child panels. Unequipping
 * runs in three steps: a confirmation box priced from a server table, a cash check in its
 * callback, then a network call whose reply updates equipment, materials, sockets and cash before
 * the item is removed.
 */
using UnityEngine;
using System.Collections;

public class UIItem : UIManager
{
	public enum EUpgradeState
	{
		Equiped,
		Inventory,
	}

	public enum State
	{
		Normal,
		Enchant,
		Upgrade,
	}

	/// <summary>
	/// Changed only through ChangeState, so the value and the active uiState child stay in step.
	/// </summary>
	State state;
	public State currentState
	{
		get {return state;}
	}

    [HideInInspector]
    public EUpgradeState currentUpgradeState = EUpgradeState.Equiped;
	
	/// <summary>
	/// Snapshot carried in the window manager's save record between OnSaveWindow and
	/// OnRestoreWindow.
	/// </summary>
	private class saveData
	{
		public State currentState;
		public UIItemInventory.Tab currentInvenTab;
		public uint selectedInvenItemKey;
		public uint selectedCharaKey;
		public EEquipItemType selectedSlotType;
		public UIItemEquip.EquipSlot selectedSlotTab;
	}
	
	public UIItemInventory uiInven;
	public UIItemNormal uiNormal;
	public UIItemEquip uiEquip;
	public UIEquipEnchant uiEnchant;
	public UIEquipUpgrade uiUpgrade;
	
	public XSUIState uiState;
    public XSUIState uiItemExpBarState;

    public GameObject btnEnchant;
    public GameObject btnUpgrade;
    public GameObject btnUnEquip;
    public GameObject btnJewel;
	
	void OnClickBack(GameObject go)
	{
		// Back first leaves Enchant or Upgrade for Normal, and only a second press from Normal
		// closes the screen.
		if(state != State.Normal)
		{
			ChangeState(State.Normal);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	void OnClickCancel(GameObject go)
	{
		ChangeState(State.Normal);
		// Makes listeners redraw the equip slots for the character currently shown in the detail
		// panel.
		Messenger<CharInfo>.Broadcast("OnRefreshEquipSlot",uiEquip.uiCharDetailInfo.GetCharInfo(), MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	public void ChangeState(State state)
	{
		this.state = state;
		// The enum's name string selects the panel, so a state and its panel must share the same
		// name.
		uiState.SetActive(this.state.ToString());
	}
	
	void OnSaveWindow(UIWindowManager.saveUIWindow w)
	{
		saveData sd = new saveData();
		
		sd.currentState = this.state;
		sd.selectedCharaKey = uiNormal.selectedCharacterKey;
		sd.currentInvenTab = uiInven.currentInventoryTab;
		sd.selectedInvenItemKey = uiInven.selectedItemKey;
		sd.selectedSlotType = uiEquip.selectedEquipType;
		sd.selectedSlotTab = uiEquip.currentEquipSlotTab;
		
		w.data = sd;
	}
	
	void OnRestoreWindow(UIWindowManager.saveUIWindow w)
	{
		// The cast only works on data written by OnSaveWindow.
		saveData sd = (saveData)w.data;
		
		// The tab is restored before the selection message, so the item is looked up on the right
		// tab.
		uiInven.ChangeTab(sd.currentInvenTab, true);
		Messenger<UIItemInventory.Tab, uint>.Broadcast("OnSelectInvenItemByKey", sd.currentInvenTab, sd.selectedInvenItemKey, MessengerMode.DONT_REQUIRE_LISTENER);
		if(sd.currentInvenTab == UIItemInventory.Tab.Equip)
		{
			Messenger<EEquipItemType>.Broadcast("OnHighlightEquip", sd.selectedSlotType, MessengerMode.DONT_REQUIRE_LISTENER);
		}

		uiEquip.ChangeEquipSlotType(sd.selectedSlotType, true);
		
		// The state is applied before the restore message is forwarded; children with no
		// OnRestoreWindow handler are skipped without error.
		ChangeState(sd.currentState);
		for(int i = 0 ; i < uiNormal.uiState.transform.childCount ; ++i)
		{
			uiNormal.uiState.transform.GetChild(i).SendMessage("OnRestoreWindow", w, SendMessageOptions.DontRequireReceiver);
		}
		for(int i = 0 ; i < uiState.transform.childCount ; ++i)
		{
			uiState.transform.GetChild(i).SendMessage("OnRestoreWindow", w, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTopPosition()
	{
        // Rebuilds the tabs with enum values 0, 1 and 2 whenever this window comes back to the
        // top.
        for (int i = 0; i < 3; ++i)
        {
            Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", (UIItemInventory.Tab)i, true, MessengerMode.DONT_REQUIRE_LISTENER);
        }
	}

	// Use this for initialization
	void OnEnable()
	{
		ChangeState(State.Normal);
		uiInven.ChangeTab(UIItemInventory.Tab.Equip, true);
		// Paired with RemoveListener in OnDisable, so repeated enable cycles never register
		// ChangeState twice.
		Messenger<State>.AddListener("OnChangeUIItemState", ChangeState);
        for (int i = 0; i < 3; ++i)
		{
            Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", (UIItemInventory.Tab)i, true, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnDisable()
	{
        
        Messenger<State>.RemoveListener("OnChangeUIItemState", ChangeState);
		System.GC.Collect();
	}
	
	
	// Update is called once per frame
	void Update()
	{
	
	}

	void OnClickEnchant(GameObject go)
	{
        uiItemExpBarState.SetActive("Exp");
		ChangeState(State.Enchant);
	}
	
	void OnClickUpgrade(GameObject go)
	{
        currentUpgradeState = EUpgradeState.Equiped;
		ChangeState(State.Upgrade);

        // Upgrade hides the four action buttons, and nothing here shows them again.
        btnEnchant.SetActive(false);
        btnUpgrade.SetActive(false);
        btnUnEquip.SetActive(false);
        btnJewel.SetActive(false);
    }

	void OnClickUnEquip(GameObject go)
	{
        // Stays 0 if the detail window is not found, so the prompt then shows a price of 0.
        int price = 0;
        UICharacterDetailInfo charDetailInfo = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
        if (charDetailInfo != null)
        {
            System.Collections.ArrayList priceByLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>("prices", "unEquipItem");
            // The server price array is indexed by the item's level, for example level 3 reads
            // element [3].
            price = int.Parse(priceByLevel[charDetailInfo.SelectedEquipItem.GetLEVEL()].ToString());
        }

        string msgArgs = string.Format(Localization.instance.Get("MSG_CASH_COLOR"), price.ToString() + " " + Localization.instance.Get("MSG_CASH")); 
        string desc = string.Format(Localization.instance.Get("UI_LABEL_ITEM_UNEQUIP_DESC"), msgArgs);
		// The price travels as the callback's data string and is parsed back there; buttons are
		// ordered NO then YES.
		MessageBoxHelper.ShowMessageBox_TwoButton(Localization.Localize("ALERT"),
			desc,
			Localization.Localize("NO"), Localization.Localize("YES"),
			OnMessageBoxCallback_UnEquip, price.ToString());
    }

    void OnClickJewel(GameObject go)
    {
        UIWindowManager.Instance.OnShowUIWindow("Jewel", true);
    }

	void OnMessageBoxCallback_UnEquip(int buttonIndex, string data)
	{
		if (buttonIndex == 1) // YES
		{
			int cash = 0;
			if (int.TryParse(data, out cash))
			{
				// If cash is short, a recharge prompt opens and is passed the shop's cash tab
				// index.
				if (cash <= Root.Instance.UserInfo.Cash)
				{
					UICharacterDetailInfo charDetailInfo = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
					if (charDetailInfo != null)
					{
						NetworkManager.Instance.Call(OnNetworkCallback_UnEquip, "ItemService.unEquipItem", new object[] { charDetailInfo.SelectedEquipItem.key });
					}
				}
				else
				{
					MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, ((int)UIShop.Tab.Cash).ToString());
				}
			}
		}
	}


	void OnNetworkCallback_UnEquip(System.Collections.Hashtable result)
	{
		uint socketKey = uint.Parse(result["materialKey"].ToString());
		uint socketID = uint.Parse(result["materialID"].ToString());
		// The reply's numbers are unboxed through long; a value boxed as any other type throws
		// InvalidCastException.
		int socketCount = (int)(long)result["count"];

		Root.Instance.UserInfo.UpsertEquipItem(socketKey, socketID, socketCount);
        Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", UIItemInventory.Tab.Equip, true, MessengerMode.DONT_REQUIRE_LISTENER);

        uint rewardItemID = uint.Parse(result["rewardItemID"].ToString());
        uint rewardKey = uint.Parse(result["rewardkey"].ToString());
        int rewardCount = (int)(long)result["rewardCount"];

        Root.Instance.UserInfo.UpsertMaterialItem(rewardKey, rewardItemID, rewardCount);
        Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", UIItemInventory.Tab.Etc, true, MessengerMode.DONT_REQUIRE_LISTENER);

        // Handles up to two socket entries, "socketKey1" and "socketKey2"; a missing key or key 0
        // is skipped.
        for (int i = 0, cnt = 2; i < cnt; ++i)
        {
            if (result[string.Format("socketKey{0}", i+1)] != null)
            {
                socketKey = uint.Parse(result[string.Format("socketKey{0}", i + 1)].ToString());
                if(socketKey>0)
                {
                    socketID = uint.Parse(result[string.Format("socketID{0}", i + 1)].ToString());
                    socketCount = int.Parse(result[string.Format("socketCount{0}", i + 1)].ToString());
                    Root.Instance.UserInfo.UpsertEquipItem(socketKey, socketID, socketCount);
                }
            }
        }

        Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", UIItemInventory.Tab.Consume, true, MessengerMode.DONT_REQUIRE_LISTENER);

        // Cash comes from the reply, and the top menu is refreshed to show it.
        Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

        UICharacterDetailInfo charDetailInfo = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
        if (charDetailInfo != null)
        {
            EquipItem equip = charDetailInfo.SelectedEquipItem;
            // The selected item is removed only after all the inventories above have been updated
            // from the reply.
            Root.Instance.UserInfo.RemoveEquipItem(equip.key, equip.characterKey);
            Messenger.Broadcast("OnRefreshAllItemSlot", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }
}
