/*
 * Drives the equipment upgrade window. On enable it resolves the target item and builds the
 * material readiness flags, the current-to-next preview, the full upgrade chain and the material
 * slots. It also subscribes to the refresh events that the result window broadcasts.
 * OnClickUpgrade checks enchant state, material flags and gold before asking the item to upgrade.
 * OnCompleteUpgrade plays the effect that matches the material count, then opens the result
 * window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIEquipUpgrade : MonoBehaviour
{
	public UIItemEquip				uiEquip;
	public UIItem					uiItem;
	public UIEquipUpgradeResult		uiUpgradeResult;
	public UIItemFrame      		uiTargetFrame;
	public UIItemFrame      		uiResultFrame;
	public Material[]				material;
	public UIGrid					materialGrid;
	public UIItemFrame[]    		treeItemFrame;
	public XSUIState[]      		directionState;
	public UIItemDetailInfo 		detailInfo;
	public UILabel					labelGold;
	public GameObject				btnUpgrade;
	public GameObject				sequence;
	public GameObject				skipBox;
	
	[System.Serializable]
	public class Material
	{
		public	GameObject		go;
		public	UIItemFrame		frame;
		public	UILabel			label;
	}
	
	/// <summary>
	/// Valid only after OnEnable has resolved targetEquip, since it reads through that field.
	/// </summary>
	public	uint		targetEquipKey { get { return targetEquip.key; } }
	
	private EquipItem	targetEquip;
	/// <summary>
	/// Upgrade chain ordered from first to last step, rebuilt by RefreshUpgradeTree; position i is
	/// drawn in treeItemFrame[i].
	/// </summary>
	List<DataEquipment> treeUpgrade;
	/// <summary>
	/// One flag per material of the current upgrade group, set true once the player owns enough of
	/// it.
	/// </summary>
	List<bool>			checkMaterialCount = new List<bool>();
	
	void OnEnable()
	{
		switch(uiItem.currentUpgradeState)
		{
		case UIItem.EUpgradeState.Equiped:
			// Equipped items are looked up by equip key plus the owning character's key; inventory
			// items use character key 0.
			targetEquip = Root.Instance.UserInfo.GetEquipItem(uiEquip.selectedEquipKey, uiEquip.uiCharDetailInfo.GetCharInfo().Key);
			break;
		case UIItem.EUpgradeState.Inventory:
			targetEquip = Root.Instance.UserInfo.GetEquipItem(uiItem.uiInven.selectedItem.key, 0U);
			break;
		default:
			Debug.LogError("upgradeState not init!");
			break;
		}
		
		CheckMaterialCount();
		RefreshUpgradeInfo(targetEquip);
		RefreshUpgradeTree(targetEquip);
		RefreshMaterial();
		
		// Each listener added here is removed in OnDisable with the same delegate, so
		// subscriptions do not pile up across openings.
		Messenger<EquipItem>.AddListener("OnCompleteUpgrade", OnCompleteUpgrade);
		Messenger<EquipItem>.AddListener("OnRefreshUpgradeInfo", RefreshUpgradeInfo);
		Messenger<EquipItem>.AddListener("OnRefreshUpgradeTree", RefreshUpgradeTree);
		Messenger.AddListener("OnRefreshMaterial", RefreshMaterial);
	}
	
	void OnDisable()
	{
		Messenger<EquipItem>.RemoveListener("OnCompleteUpgrade", OnCompleteUpgrade);
		Messenger<EquipItem>.RemoveListener("OnRefreshUpgradeInfo", RefreshUpgradeInfo);
		Messenger<EquipItem>.RemoveListener("OnRefreshUpgradeTree", RefreshUpgradeTree);
		Messenger.RemoveListener("OnRefreshMaterial", RefreshMaterial);
	}
	
	void Start () {}
	void Update () {}
	
	/// <summary>
	/// Follows the upgrade link forward recursively, collecting each next item, and stops after
	/// adding one of grade 1. Example: A→B→C with no link from C returns [B, C].
	/// </summary>
	List<DataEquipment> find_next_upgrade(DataEquipment data)
	{
		List<DataEquipment>	list = new List<DataEquipment>();
		if( data.GetUPGRADE_ITEM_ID() != null ) {
			list.Add(data.GetUPGRADE_ITEM_ID());
			if( data.GetUPGRADE_ITEM_ID().GetGRADE() == 1 )
				return list;
			list.AddRange(find_next_upgrade(data.GetUPGRADE_ITEM_ID()));
		}
		return list;
	}
	
	/// <summary>
	/// Walks backward by scanning every equipment entry for one whose upgrade link points at data.
	/// It recurses on that predecessor before adding it, so the result is ordered earliest first. A
	/// grade-1 item has no predecessors, and a grade-1 predecessor is added and ends the scan.
	/// Example: chain A(grade 1)→B→C called on C finds B; B finds A and stops, giving [A, B].
	/// </summary>
	List<DataEquipment> find_prev_upgrade(DataEquipment data)
	{
		List<DataEquipment> list = new List<DataEquipment>();
		
		if( data.GetGRADE() == 1 )
			return list;
		
		foreach( DataEquipment child in DataEquipment.GetDicDataEquipment().Values ) {
			DataEquipment neiberhood = child.GetUPGRADE_ITEM_ID();
			
			if( neiberhood != null && neiberhood.GetID() == data.GetID() ) {
				if( child.GetGRADE() == 1 ) {
					list.Add(child);
					break;
				}
				list.AddRange( find_prev_upgrade(child) );
				list.Add( child );
			}
		}
		return list;
	}
	
	void OnMessageBoxCallback_MaxUpgrade(int buttonIndex, string data)
	{
		// Closing the max-upgrade notice returns the item window to its normal state.
		Messenger<UIItem.State>.Broadcast("OnChangeUIItemState", UIItem.State.Normal, MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	#region COMPLETE_UPGRADE
	/// <summary>
	/// Shows the skip blocker and the effect, polls each frame until the effect is no longer active
	/// in the hierarchy, then opens the result window and hides the blocker.
	/// </summary>
	IEnumerator ShowResultBox(GameObject effect)
	{		
		skipBox.SetActive(true);
		effect.SetActive(true);
		while(effect.activeInHierarchy)
		{	
			yield return null;
		}
		uiUpgradeResult.gameObject.SetActive(true);
		skipBox.SetActive(false);
		yield return null;
	}
	void OnCompleteUpgrade(EquipItem equip)
	{
		DataMaterialGroup 	group = DataEquipment.GetByID(equip.prev_id).GetUPGRADE_MATERIAL_GROUP();
		// The effect child is named by the previous item's material count plus one, as two digits,
		// e.g. 2 materials selects "03".
		GameObject 		effect = GameObjectHelper.Search(sequence.transform, string.Format("{0:D2}", group.GetMATERIAL_IDCount()+1)).gameObject;
		
		// The upgraded item replaces targetEquip before the effect plays, so later refreshes draw
		// the new item.
		targetEquip = equip;
		StartCoroutine(ShowResultBox(effect));
	}
	#endregion
	
	#region REFRESH
	void OnRestoreWindow(UIWindowManager.saveUIWindow w)
	{
		// When returning from material navigation to a dungeon, registers a craft-finished
		// callback that redraws the material slots.
		if (UIMaterialNavigate.navigatedDungeonID != 0)
		{
			UIMaterialCraft.callbackFinishCraft = () =>
			{
				RefreshMaterial();
			};
		}
	}
	/// <summary>
	/// Resets to one false flag per material in the current group. With no group the list stays
	/// empty, and OnClickUpgrade's material loop then has nothing to reject.
	/// </summary>
	void CheckMaterialCount()
	{
		if(checkMaterialCount.Count 			> 0)		checkMaterialCount.Clear();
		if(targetEquip.data.GetUPGRADE_MATERIAL_GROUP() != null) {
			for(int i = 0; i < targetEquip.data.GetUPGRADE_MATERIAL_GROUP().GetMATERIAL_IDCount(); ++i)
			{
				checkMaterialCount.Add(false);
			}
		}
	}
	/// <summary>
	/// Shows the current item. When an upgrade target exists, it also shows the target's preview
	/// and the gold price, which OnClickUpgrade parses back from labelGold. Without a target it
	/// shows the max-upgrade notice and clears the preview frame.
	/// </summary>
	void RefreshUpgradeInfo(EquipItem equip)
	{
		uiTargetFrame.gameObject.SetActive(true);
		uiTargetFrame.Setup(equip, UIItemFrame.EStateCurrent.Normal);
		
		DataEquipment 	nextEquipData = equip.data.GetUPGRADE_ITEM_ID();
		if(nextEquipData != null)
		{
			uiResultFrame.Setup(nextEquipData, 0, UIItemFrame.EStateCurrent.Normal);
			labelGold.text = equip.priceOfUpgrade.ToString();
		}
		else
		{
			MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("CONFIRM"), Localization.instance.Get("UI_LABEL_ITEM_UPGRADE_MAX"), Localization.instance.Get("CONFIRM"), OnMessageBoxCallback_MaxUpgrade);
			uiResultFrame.Reset(UIItemFrame.EStateCurrent.Normal);
		}
	}
	
	/// <summary>
	/// Builds the chain as predecessors, the item itself, then successors. Slots after the current
	/// item are locked with their arrows set Off, and slots beyond the chain are hidden.
	/// </summary>
	void RefreshUpgradeTree(EquipItem equip)
	{
		DataEquipment data = equip.data;
		
		treeUpgrade = find_prev_upgrade(data);
		treeUpgrade.Add( data );
		treeUpgrade.AddRange(find_next_upgrade(data));
		
		for(int i = 0; i < treeItemFrame.Length; i++)
		{
			if(i < treeUpgrade.Count)
			{
				treeItemFrame[i].gameObject.SetActive(true);
				// The frame name holds the item ID so OnClickTreeItem can parse it back.
				treeItemFrame[i].name = treeUpgrade[i].GetID().ToString();
				treeItemFrame[i].Setup(treeUpgrade[i], 0, UIItemFrame.EStateCurrent.Normal);
				treeItemFrame[i].Lock(i > treeUpgrade.IndexOf(data));
				
				if(i < directionState.Length) {
					directionState[i].gameObject.SetActive(true);
					directionState[i].SetActive((i > treeUpgrade.IndexOf(data)) ? "Off" : "On");
				}
			}else{
				treeItemFrame[i].gameObject.SetActive(false);
				if(i < directionState.Length)
				{
					directionState[i].gameObject.SetActive(false);
				}
			}
		}
		
		// Details show the next step in the chain, or the current item when it is last, e.g. chain
		// [A, B, C] with current B shows C.
		if(treeUpgrade.IndexOf(data) + 1 >= treeUpgrade.Count)
		{
			RefreshDetailInfo(data);
		}else{
			RefreshDetailInfo(treeUpgrade[treeUpgrade.IndexOf(data)+1]);
		}
	}
	
	/// <summary>
	/// Shows data's details and checks the tree slot at data's chain index. optionCanBeNone is
	/// enabled just around the assignment and disabled again afterwards.
	/// </summary>
	void RefreshDetailInfo(DataEquipment data)
	{
		detailInfo.Setup(data);
		for ( int i = 0; i < treeItemFrame.Length; ++i )
		{
			if ( i == treeUpgrade.IndexOf(data) )
			{
				UICheckbox toggle = treeItemFrame[i].GetComponent<UICheckbox>();
				toggle.optionCanBeNone = true;
				toggle.isChecked = true;
				toggle.optionCanBeNone = false;
				break;
			}	
		}
	}
	
	/// <summary>
	/// Rebuilds the readiness flags, then fills each slot. Group entries are resolved to equipment
	/// or material data and the owned count is read from inventory. A slot is locked, with a red
	/// count, when owned is below required; slots past the group's count are hidden.
	/// </summary>
	void RefreshMaterial()
	{
		CheckMaterialCount();
		
		for(int i = 0; i < material.Length; i++)
		{
			material[i].frame.gameObject.SetActive(true);
		}
		
		DataMaterialGroup group = targetEquip.data.GetUPGRADE_MATERIAL_GROUP();
		for(int i = 0; i < material.Length; i++)
		{
			if (group != null && i < group.GetMATERIAL_IDCount() )
			{	
				uint				id = GameHelper.GetIDByEnumID(group.GetMATERIAL_ID(i));
				string				name = string.Empty;
				InvenItem			item = null;
				
				if(GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Equipment )
				{
					DataEquipment data;
					DataEquipment.GetDicDataEquipment().TryGetValue( id, out data);
					name = data.GetID().ToString();

					// Only unequipped copies count toward the material requirement.
					item = Root.Instance.UserInfo.GetDontEquipedItemByID(id);

					// needCount is what is still missing, e.g. 5 required with 3 owned leaves 2.
					// It decides whether the slot shows the Upgradable craft hint, which appears
					// only when GameAlarm is off.
					int needCount = group.GetMATERIAL_COUNT(i);
					if (item != null) { needCount -= item.bundleCount; }
					if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.CombineIsPossibleItem(data.GetID(), needCount))
						material[i].frame.Setup(data, 0, UIItemFrame.EStateCurrent.Upgradable);	
					else
						material[i].frame.Setup(data, 0, UIItemFrame.EStateCurrent.Normal);	
				}
				else if(GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Material)
				{
					DataMaterial data;
					DataMaterial.GetDicDataMaterial().TryGetValue( id, out data );
					name = data.GetID().ToString();
					
					item = Root.Instance.UserInfo.GetMaterialItemByID(id);

					int needCount = group.GetMATERIAL_COUNT(i);
					if (item != null) { needCount -= item.bundleCount; }
					if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.CombineIsPossibleItem(data.GetID(), needCount))
						material[i].frame.Setup(data, 0, UIItemFrame.EStateCurrent.Upgradable);	
					else
						material[i].frame.Setup(data, 0, UIItemFrame.EStateCurrent.Normal);	
				}
				material[i].go.SetActive(true);
				// The slot name is the data ID as text, which OnClickMaterial parses back.
				material[i].frame.gameObject.name = name;
				material[i].frame.Lock(item == null || item.bundleCount < group.GetMATERIAL_COUNT(i));
				
				
				// E.g. owning 3 of 5 shows "3 / 5" in red.
				material[i].label.text = (item == null ? 0 : item.bundleCount) + " / " + group.GetMATERIAL_COUNT(i);
				UIManager.SetColor(material[i].label, (item == null || item.bundleCount < group.GetMATERIAL_COUNT(i))  ? Color.red : Color.white);
				// Flags are only set true here; CheckMaterialCount at the start of this method
				// resets them.
				if(item != null && item.bundleCount >= group.GetMATERIAL_COUNT(i)) { checkMaterialCount[i] = true; }
			}
			else
			{
				material[i].go.SetActive(false);
			}
		}	
	}
	#endregion
	
	#region EVENT_CLICK
	void OnClickUpgrade(GameObject go)
	{
		// Max enchant is required unless the next item has the same level. After that, every
		// material flag must be set and gold must cover the price shown in labelGold.
		if( targetEquip.data.GetLEVEL() != targetEquip.data.GetUPGRADE_ITEM_ID().GetLEVEL()
		&& targetEquip.IsMaxEnchantCount == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_ITEM_UPGRADE_NOT_MAX_ENCHANT", "CONFIRM", null);
			return;
		}
		
		for(int i = 0; i < checkMaterialCount.Count; i++)
		{
			if(checkMaterialCount[i] == false)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_UPGRADE_ONEMORE_MATERIAL", "CONFIRM", null);
				return;
			}
		}
		
		if(Root.Instance.UserInfo.Gold < int.Parse(labelGold.text))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null);		
			return;
		}

		targetEquip.Uprade();
	}
	
	void OnClickTreeItem(GameObject go)
	{
		// Tree slot names hold item IDs; a name that does not parse is ignored.
		uint parseResult = 0;
		if(uint.TryParse(go.name, out parseResult))
		{
			RefreshDetailInfo(DataEquipment.GetByID(parseResult));
		}
	}
	
	void OnClickMaterial(GameObject go)
	{
		// Matches the clicked ID against the group entries by its goods type, then opens the craft
		// view for it with a callback that redraws the slots after crafting.
		uint 				id = uint.Parse(go.name);
		DataMaterialGroup 	group = targetEquip.data.GetUPGRADE_MATERIAL_GROUP();
		
		for(int i = 0; i < group.GetMATERIAL_IDCount(); i++)
		{
			if(GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Equipment)
			{
				if( id == DataEquipment.GetIDByEnumID(group.GetMATERIAL_ID(i)) )
				{
					
					Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast("OnShowAllCraft", id, ()=> {RefreshMaterial(); }, MessengerMode.DONT_REQUIRE_LISTENER);
					break;
				}
			}
			else if( GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Material)
			{
				if(id == DataMaterial.GetIDByEnumID(group.GetMATERIAL_ID(i)))
				{	
					Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast("OnShowAllCraft", id, ()=> {RefreshMaterial(); }, MessengerMode.DONT_REQUIRE_LISTENER);
					break;
				}
			}
		}
	}
	
	void OnClickSkip(GameObject go)
	{
		StopCoroutine("ShowResultBox");
	}
	#endregion
}
