/*
 * Lets the player pick a target material and three materials with the same EVOLUTION value, then
 * asks the server to evolve them for gold. The target list is built once in Awake from the
 * material table. Each selection change runs Refresh, which rebuilds both scrolling inventories,
 * the preview frames and the combine button from selectTargetID and selectMaterialItemIDs. Picks
 * are kept as an ID list, and the material inventory shows owned counts minus the picks, so one ID
 * can be picked more than once. The server reply updates gold and item counts and is rebroadcast
 * to other panels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class UIUnitMemofizeCombine : UIManager
{
	public XSUIDraggablePanelInventory listTargetItem;
	public XSUIDraggablePanelInventory listMaterialItem;

	public XSUIState materialSelectState;

	public UIItemFrame TargetItemFrame;
	/// <summary>
	/// The slot count also caps how many materials OnClickSelectMaterial accepts.
	/// </summary>
	public UIItemFrame[] MaterialItemFrame = new UIItemFrame[3];
	
	/// <summary>
	/// Public so another panel can preset it before enabling this one, since OnEnable's Refresh
	/// reads it.
	/// </summary>
	public uint selectTargetID;

	public GameObject btnCombine;
	public UILabel labelCost;

	List<DataMaterial> listTarget = new List<DataMaterial>();
	List<MaterialItem> listMaterial = new List<MaterialItem>();
	/// <summary>
	/// May hold the same ID several times, one entry per picked unit, in pick order.
	/// </summary>
	List<uint> selectMaterialItemIDs = new List<uint>();

    public UIUnitMemofizeCombine()
    {
    }

    void Awake ()
    {
		base.Awake();
		SetTargetList();
	}


	void OnEnable () {
		// Picks from a previous visit are dropped, but selectTargetID is kept.
		selectMaterialItemIDs.Clear();
		Refresh();
	}

	void Refresh () {
		RefreshTargetInven();
		RefreshMaterialInven();
		RefreshItemFrame();
		RefreshButton();
	}

	void SetTargetList(){
		Dictionary<uint, DataMaterial> dic = DataMaterial.GetDicDataMaterial();
		foreach(var item in dic){
			// Only materials with EVOLUTION 1 or 4 can be combine targets, the same test UIUpgrade
			// uses to show its combine button.
			if(item.Value.GetEVOLUTION() == 1 || item.Value.GetEVOLUTION() == 4){
				listTarget.Add(item.Value);
			}
		}
	}

	void RefreshTargetInven () {
		listTargetItem.BuildInventory(listTarget.Count, RefreshTargetItem, this.gameObject, null);
	}

	void RefreshTargetItem (XSUIDraggablePanelInventory.Line line) {
		for (int i=0; i<line.go.Length; ++i)
		{
			int index = line.idx * line.go.Length + i;
			if (index < listTarget.Count){
				line.go[i].SetActive(true);
				DataMaterial item = listTarget[index];
				// OnClickSelectTarget parses this ID back from the clicked child's parent name.
				line.go[i].name = item.GetID().ToString();
				UIItemFrame[] uis = line.go[i].GetComponentsInChildren<UIItemFrame>(true);
				uis[0].Setup(item,0, UIItemFrame.EStateCurrent.Normal, false);

				UICheckbox[] uiCheck = line.go[i].GetComponentsInChildren<UICheckbox>(true);
				// Unchecking is allowed only for this assignment, so the box can be set either way
				// before the option is locked again.
				uiCheck[0].optionCanBeNone = true;
				uiCheck[0].isChecked = (item.GetID().Equals(selectTargetID));		
				uiCheck[0].optionCanBeNone = false;
				if(!uiCheck[0].isChecked)
					uis[0].ResetScale();

			}
			else line.go[i].SetActive(false);
		}
	}

	void RefreshMaterialInven(){
		// Without a valid target the material picker is switched off and the material list is left
		// as it was.
		if(!CheckTargetItem()){
			materialSelectState.SetActive("Off");
			return;
		}
		materialSelectState.SetActive("On");
		listMaterial.Clear();
		List<InvenItem> templist = new List<InvenItem>();
		templist = Root.Instance.UserInfo.GetMaterialItemListByType(EMaterialType.Character);
		foreach(InvenItem item in templist){
			if(item is MaterialItem){
				MaterialItem tempItem = item as MaterialItem;
				// Candidates share the target's EVOLUTION value and are not the target material
				// itself.
				if(DataMaterial.GetByID(selectTargetID).GetEVOLUTION() == (tempItem).data.GetEVOLUTION() && selectTargetID != tempItem.id)
				{
					if(tempItem.bundleCount > 0){
						// New MaterialItem objects are listed, so the pick deductions below act on
						// these entries.
						listMaterial.Add(new MaterialItem(tempItem.key, tempItem.id, tempItem.bundleCount));
					}
				}
			}
		}
		List<MaterialItem> removeList = new List<MaterialItem>();
		// Each pick takes one unit off its entry, so an item owned twice and picked twice reaches
		// 0 and is dropped and can't be picked again.
		for(int i = 0;i<selectMaterialItemIDs.Count;i++){
			for(int j=0;j<listMaterial.Count;j++){
				if(listMaterial[j].id == selectMaterialItemIDs[i]){
					listMaterial[j].bundleCount -= 1;
				}
				if(listMaterial[j].bundleCount == 0){
					removeList.Add(listMaterial[j]);
				}
			}
		}
		for(int i = 0;i<removeList.Count;i++){
			listMaterial.Remove(removeList[i]);
		}
		removeList.Clear();

		listMaterialItem.BuildInventory(listMaterial.Count, RefreshMaterialItem, this.gameObject, null);
	}

	void RefreshMaterialItem (XSUIDraggablePanelInventory.Line line) {
		for (int i=0; i<line.go.Length; ++i)
		{
			int index = line.idx * line.go.Length + i;
			if (index < listMaterial.Count){
				line.go[i].SetActive(true);
				MaterialItem item = listMaterial[index];
				
				line.go[i].name = item.id.ToString();
				UIItemFrame[] uis = line.go[i].GetComponentsInChildren<UIItemFrame>(true);
				item.SetUI(uis[0]);

				UICheckbox[] uiCheck = line.go[i].GetComponentsInChildren<UICheckbox>(true);
				uiCheck[0].optionCanBeNone = true;
				// Material cells never show as checked, because picks appear in the preview frames
				// instead.
				uiCheck[0].isChecked = false;		
				uiCheck[0].optionCanBeNone = false;
				if(!uiCheck[0].isChecked)
					uis[0].ResetScale();
			}
			else line.go[i].SetActive(false);
		}
	}

	/// <summary>
	/// The target frame appears only when selectTargetID is in the target list. Frame i shows pick
	/// i and is named with its ID for OnClickMaterial.
	/// </summary>
	void RefreshItemFrame(){
		if(CheckTargetItem()){
			TargetItemFrame.gameObject.SetActive(true);
			TargetItemFrame.Setup(selectTargetID, 0, UIItemFrame.EStateCurrent.Normal, false);
		}
		else{
			TargetItemFrame.gameObject.SetActive(false);
		}
		for(int i = 0; i<MaterialItemFrame.Length;i++){
			if(i < selectMaterialItemIDs.Count){
				MaterialItemFrame[i].gameObject.SetActive(true);
				MaterialItemFrame[i].gameObject.name = selectMaterialItemIDs[i].ToString();
				MaterialItemFrame[i].Setup(selectMaterialItemIDs[i], 0, UIItemFrame.EStateCurrent.Normal, false);
			}
			else{
				MaterialItemFrame[i].gameObject.SetActive(false);
			}
		}

	}

	/// <summary>
	/// Linear search over listTarget, so an ID outside the target list counts as no target.
	/// </summary>
	bool CheckTargetItem(){
		foreach(DataMaterial temp in listTarget){
			if(selectTargetID == temp.GetID())
				return true;
		}
		return false;
	}

	void RefreshButton () {
		// The cost label is filled only here, once three picks exist, and OnClickCraft reads the
		// price back from it.
		if(selectMaterialItemIDs.Count >= 3){
			int price = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "MaterialEvolution");
			labelCost.text = string.Format("{0}", price);
			btnCombine.SetActive(true);
		}
		else
			btnCombine.SetActive(false);
	}

	void OnClickSelectTarget (GameObject go) {
		// Changing the target discards all material picks, since they were filtered by the old
		// target's EVOLUTION.
		selectTargetID = uint.Parse(go.transform.parent.name);
		selectMaterialItemIDs.Clear();
		Refresh();
	}

	void OnClickSelectMaterial (GameObject go) {
		// Once all frames are filled, further clicks only refresh the view.
		if(selectMaterialItemIDs.Count < MaterialItemFrame.Length){
			selectMaterialItemIDs.Add(uint.Parse(go.transform.parent.name));
		}
		Refresh();
	}

	void OnClickMaterial (GameObject go){
		// List.Remove drops only the first matching entry, so one unit of a repeated pick returns
		// to the inventory.
		selectMaterialItemIDs.Remove(uint.Parse(go.name));
		Refresh();
	}

	void OnClickCraft (GameObject go) {

		if(selectMaterialItemIDs.Count < 3){
			Debug.LogError("select Items NotMax!  select Item count :" + selectMaterialItemIDs.Count);
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_UPGRADE_MATERIAL", "CONFIRM", null, string.Empty);
			return;
		}
		
		// The price comes from labelCost, which RefreshButton set when the third pick was made.
		if (Root.Instance.UserInfo.Gold < int.Parse(labelCost.text))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null, string.Empty);
			return;
		}
		string resultSelectItems = selectMaterialItemIDs[0].ToString();
		// Joins picks with commas, so 101, 101 and 205 become "101,101,205".
		for(int i = 1; i < selectMaterialItemIDs.Count ; i++)
		{
			resultSelectItems = string.Format("{0},{1}",resultSelectItems, selectMaterialItemIDs[i]);
		}
		Debug.Log("SendMessage : " + selectTargetID.ToString() + "   " + resultSelectItems);
		NetworkManager.Instance.Call(
			OnNetworkCallback_CombineMaterial, 
			"ItemService.evolutionItem", 
			selectTargetID, 
			resultSelectItems
			);
	}

	void OnClickBack (GameObject go){
		this.gameObject.SetActive(false);
	}

	void OnNetworkCallback_CombineMaterial (Hashtable result)
	{
		// evolutionItems is read as "id,count" for the new item, and subMaterials as "id,count"
		// pairs split by semicolons.
		string[] value = result["evolutionItems"].ToString().Split(',');
		uint createdItemKey = uint.Parse(result["evolutionItemKey"].ToString());
		uint createdMaterialID = uint.Parse(value[0]);
		int createdCount = int.Parse(value[1]);
		Root.Instance.UserInfo.UpsertItem(createdItemKey, createdMaterialID, createdCount);

		string[] subs = result["subMaterials"].ToString().Split(';');
		foreach(string text in subs){
			string[] subvalue = text.Split(',');
			uint _id = uint.Parse(subvalue[0]);
			int count = int.Parse(subvalue[1]);
			// Material updates pass key 0, unlike the created item, which uses the server's
			// evolutionItemKey.
			Root.Instance.UserInfo.UpsertItem(0, _id, count);
		}
		Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);
		// Picks are cleared before Refresh, so the rebuilt inventories use the new counts without
		// the old deductions.
		selectMaterialItemIDs.Clear();
		Refresh();

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("RefreshMaterials", MessengerMode.DONT_REQUIRE_LISTENER);

		List<InvenItem> items = new List<InvenItem>();
		// The summon notice always reports one unit, whatever count the server returned.
		items.Add(new MaterialItem(createdItemKey, createdMaterialID, 1));
		Messenger<List<InvenItem>, bool>.Broadcast("OnSummonNewItem", items, false, MessengerMode.DONT_REQUIRE_LISTENER);
	}

}
