/*
 * Drives a crafting screen for an upgrade target, with a step list that traces the chain from the
 * original target down to the material the user drilled into. Clicking a material slot appends
 * that material as a step, and clicking an earlier step cuts the list back to it.
 * RefreshMaterialUpgrade rebuilds the material slots, owned counts, gold cost and button state for
 * one id, and RefreshNavigate points a navigation panel at an id. OnClickCraft starts the craft
 * from the first material, and the OnCompleteMaterialCraft event plays an effect and refreshes.
 * The window save and restore hooks keep the target, the current step and the step list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMaterialCraft : UIManager
{
	#region Member Variables
	/// <summary>
	/// The static callbackFinishCraft field of this type is called after each craft effect ends and
	/// is reset to an empty delegate in OnDisable.
	/// </summary>
	public delegate void CallbackFinishCraft();

    public XSUIDraggablePanelInventory panelList;		// 직접 단계별 리스트
	public XSUICenterOnChild centerList;
	public UIGrid uiGrid;								// UIGrid.Reposition이 끝나는 시점엔 mainPackage 오브젝트가 삭제되어있어서 getChildlist 메시지 에러

	public GameObject goCraft;
	public GameObject goNavigate;

	public XSUIState uiBtnState;

	/// <summary>
	/// Blocks step and material clicks while the list scrolls to a new selection; OnRestrictList or
	/// OnFinishRestrict clears it.
	/// </summary>
	private bool isRestrict = false;					// 드레그 리스트 제한중
	/// <summary>
	/// Index of currentStepID within materialStepIDList, which OnRestrictList uses to work out the
	/// scroll offset.
	/// </summary>
	private int selectedStepIdx = 0;

	public UIItemFrame targetFrame;						// 업그레이드 대상 템 이템슬롯
	public GameObject materialGroup;					// 재료 없는 아이템일때 처리
	public UIGrid materialGrid;
	public UIItemFrame[] materialFrame;					// 재료 슬롯들
	public UILabel[] labelOwnCount;						
	public UILabel labelCost;							// 비용값
	public UILabel labelWarnning;

	public GameObject btnCraft;							// 만들기 버튼
	public GameObject skipBox;							// 스킵 버튼
	public GameObject sequence;							// 시퀸스 오브젝트 그룹

	/// <summary>
	/// Ordered ids of the steps in the list, with targetID first after OnEnable.
	/// </summary>
	private List<uint> materialStepIDList = new List<uint>();
	/// <summary>
	/// Materials for the step shown; the first entry is the item whose Craft or Uprade call starts
	/// the craft.
	/// </summary>
	private List<matarialData> materialIDList = new List<matarialData>();
	private int costGold = 0;

	private uint currentStepID = 0;						// 현재 선택된 리스트값. (궁극은 모름)

	[HideInInspector]
    public uint targetID = 0;							// 업그레이드 대상
	[HideInInspector]
	public uint navigateMaterialID;						// 네비스테이션에 표시될 내용

	/// <summary>
	/// Pairs a material id with a required count. For material targets the count is left at 0, and
	/// the required number comes from a server setting instead.
	/// </summary>
	private class matarialData
	{
		public uint id;
		public int count;
	}
	private class saveData
	{
		public uint target_;
		public uint currentStep_;
		public List<uint> stepList;
	}

	[HideInInspector]
	public static CallbackFinishCraft callbackFinishCraft = delegate() { };

	float restrictTime = 0.3f;

	#endregion

	#region Functions
	/// <summary>
	/// The target frame's object name holds the item id, set by RefreshMaterialUpgrade. The
	/// collider stays disabled until OnCompleteMaterialCraft enables it again.
	/// </summary>
	void OnClickCraft( GameObject go )
	{
        // 제작 가능성 체크
		uint itemID = uint.Parse( targetFrame.gameObject.name );
		if( NavigateHelper.CombineIsPossibleItem(itemID, 1) == false )
        {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_UPGRADE_MATERIAL", "CONFIRM", null, string.Empty);
            return;
        }

        // 소유 재화 체크
        if (Root.Instance.UserInfo.Gold < costGold)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null, string.Empty);
            return;
        }
		
		btnCraft.GetComponent<BoxCollider>().enabled = false;

		// When FindMaterials includes the base equipment it adds it first, so for those targets
		// the base item is the one crafted.
		if (materialIDList.Count > 0)
		{
			if (GameHelper.GetGoodsTypeByID(materialIDList[0].id) == EGoodsType.Equipment)
			{
				EquipItem item = Root.Instance.UserInfo.GetDontEquipedItemByID(materialIDList[0].id);
				item.Craft();
			}
            else if (GameHelper.GetGoodsTypeByID(materialIDList[0].id) == EGoodsType.Material)
			{
				MaterialItem item = Root.Instance.UserInfo.GetMaterialItemByID(materialIDList[0].id);
                item.Uprade();
			}
		}
	}

	void OnClickBack( GameObject go )
	{
		UIMaterialNavigate.navigatedDungeonID = 0u;

        gameObject.SetActive(false);
	}

	/// <summary>
	/// Steps back to a step already in the list; RemoveMaterialStep drops every step after it
	/// before the slots are rebuilt.
	/// </summary>
	void OnClickStep(GameObject go)
	{
		if (isRestrict)
			return;

		uint id = 0;
		if (uint.TryParse(go.name, out id) == true)
		{
			RefreshNavigate( id, false );
			
			RemoveMaterialStep(id);
			RefreshMaterialUpgrade(id);
		}
	}

	/// <summary>
	/// Only moves navigation to the clicked target and leaves the step list unchanged.
	/// </summary>
	void OnClickTarget(GameObject go)
	{
		uint id = 0;
		if (uint.TryParse(go.name, out id) == true)
		{
			RefreshNavigate( id, false );
		}
	}

	/// <summary>
	/// Drills into a material by appending it as a step and showing its own recipe.
	/// </summary>
	void OnClickMaterial(GameObject go)
	{
		if (isRestrict)
			return;

		uint id = 0;
		if (uint.TryParse(go.name, out id) == true)
		{
			AddMaterialStep(id);

			List<uint> stepID = new List<uint>();
			if ( GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Equipment )
			{
				stepID = EquipItem.find_craft_equipments_id(id);

				DataEquipment data = DataEquipment.GetByID(id);
				if ( data.GetGRADE() == 1 )
					stepID.Clear ();
			}
			else if ( GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Material )
			{
				stepID = MaterialItem.find_craft_materials_id(id);
			}

            RefreshMaterialUpgrade(id);
			RefreshNavigate( id, false );
		}
	}

	/// <summary>
	/// True when id is a grade 1 equipment or a level 1 material, which have nothing below them to
	/// craft from.
	/// </summary>
	private bool checkLastStep( uint id )
	{
		if ( GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Equipment )
		{
			DataEquipment data = DataEquipment.GetByID(id);
			if ( data.GetGRADE() == 1 )
				return true;

        }
        else if ( GameHelper.GetGoodsTypeByID( id ) == EGoodsType.Material )
		{
			DataMaterial data = DataMaterial.GetByID(id);
			if ( data.GetLEVEL() == 1 )
				return true;
		}

		return false;
    }
		
	/// <summary>
	/// Clears the material list first, so an id of 0 leaves it empty and changes nothing on screen.
	/// </summary>
	private void RefreshMaterialUpgrade(uint id)
	{
        materialIDList.Clear();

		if (id != 0)
		{
			targetFrame.gameObject.name = id.ToString();
			targetFrame.Setup(id, 0, UIItemFrame.EStateCurrent.Normal, false);

            costGold = 0;
			int needMaterialCount = 0;

            if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Equipment)
            {
                DataEquipment equipmentDB = DataEquipment.GetByID(id);

                // 1단계 장비인 경우 재료는 없음
                if (equipmentDB.GetGRADE() > 1)
                {
                    materialIDList = FindMaterials(id);
                }

                if (materialIDList.Count > 0)
                {
                    // The price is read from the server by the first material's level and indexed
                    // by its grade. For example, level 5 and grade 2 reads element 2 of
                    // prices/equipment/upgrade/"5".
                    equipmentDB = DataEquipment.GetByID(materialIDList[0].id);
                    System.Collections.ArrayList grade_array = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>(new object[]{"prices", "equipment", "upgrade", equipmentDB.GetLEVEL().ToString()});
                    costGold = int.Parse(grade_array[(int)equipmentDB.GetGRADE()].ToString());               
                }
            }
            else if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Material)
            {
                // A material target gets a single entry, the first id returned by
                // find_craft_materials_id.
                matarialData data = new matarialData();

                if (MaterialItem.find_craft_materials_id(id).Count > 0)
                {
                    data.id = MaterialItem.find_craft_materials_id(id)[0];
                    materialIDList.Add(data);
                }
                else
                {
                    data = null;
                }
            }

            if (materialIDList.Count > 0)
            {
                materialGroup.SetActive(true);

                // Slots past the end of materialIDList are hidden.
                for (int i = 0; i < materialFrame.Length; ++i)
                {
                    if (i < materialIDList.Count)
                    {
                        uint materialId = materialIDList[i].id;

                        materialFrame[i].gameObject.SetActive(true);
                        materialFrame[i].gameObject.name = materialId.ToString();

                        GameObject goScaleFactor = GameObjectHelper.Search(materialFrame[i].transform, "ScaleFactor" + i).gameObject;
                        if (goScaleFactor.activeSelf == false)
                            goScaleFactor.SetActive(true);

                        if (GameHelper.GetGoodsTypeByID(materialId) == EGoodsType.Equipment)
                        {
							needMaterialCount = materialIDList[i].count;

							EquipItem equipItem = Root.Instance.UserInfo.GetDontEquipedItemByID(materialId);
							// Owned counts below the need are wrapped in a red color tag. For
							// example, owning 2 of 3 shows "[FF3333]2[-]/3".
							labelOwnCount[i].text = string.Format(((equipItem == null || equipItem.bundleCount < needMaterialCount) ? "[FF3333]{0}[-]" : "{0}"), equipItem == null ? 0 : equipItem.bundleCount);
							labelOwnCount[i].text += "/" + needMaterialCount.ToString();
                        }
                        else if (GameHelper.GetGoodsTypeByID(materialId) == EGoodsType.Material)
                        {
							if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Equipment)
							{
								needMaterialCount = materialIDList[i].count;
								
								MaterialItem materialItem = Root.Instance.UserInfo.GetMaterialItemByID(materialId);
								labelOwnCount[i].text = string.Format(((materialItem == null || materialItem.bundleCount < needMaterialCount) ? "[FF3333]{0}[-]" : "{0}"), materialItem == null ? 0 : materialItem.bundleCount);

								labelOwnCount[i].text += "/" + needMaterialCount.ToString() ;
							}
							else if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Material)
							{
								// For material-to-material upgrades the need comes from a server
								// setting, and each entry adds its upgrade price to costGold.
								needMaterialCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]{"etc", "materialUpgradeNeedCount"});
								
								MaterialItem materialItem = Root.Instance.UserInfo.GetMaterialItemByID(materialId);
								labelOwnCount[i].text = string.Format(((materialItem == null || materialItem.bundleCount < needMaterialCount) ? "[FF3333]{0}[-]" : "{0}"), materialItem == null ? 0 : materialItem.bundleCount);

								labelOwnCount[i].text += "/" + needMaterialCount.ToString() ;

								if ( materialItem != null )
									costGold += materialItem.priceOfUpgrade;
								else
									costGold += GameHelper.GetPriceOfUpgradeMaterial( materialId );
							}
                        }

						// The Upgradable frame state is shown only when GameAlarm is off and the
						// material itself can be combined once.
						if (SettingPrefs.Instance.GameAlarm == false && NavigateHelper.CombineIsPossibleItem(materialId, 1) == true)
							materialFrame[i].Setup(materialId, needMaterialCount, UIItemFrame.EStateCurrent.Upgradable, false);
						else
							materialFrame[i].Setup(materialId, needMaterialCount, UIItemFrame.EStateCurrent.Normal, false);
                    }
                    else
                    {
                        materialFrame[i].gameObject.SetActive(false);
                    }
                }

                materialGrid.repositionNow = true;

				// Material targets average the summed prices over the entries; with the single
				// entry built above this is that entry's price.
				if (GameHelper.GetGoodsTypeByID(id) == EGoodsType.Material)
                	costGold = costGold / materialIDList.Count;

                labelCost.text = string.Format((Root.Instance.UserInfo.Gold < costGold) ? "[FF3333]{0}[-]" : "{0}", costGold);
                labelWarnning.gameObject.SetActive( false );

				if ( NavigateHelper.CombineIsPossibleItem(id, 1) == true )
					uiBtnState.SetActive( "Active" );
				else
					uiBtnState.SetActive( "DeActive" );
            }
            else
            {
                // With no materials the slots and cost are hidden, the warning is shown and the
                // button is deactivated.
                materialGroup.SetActive(false);
                labelCost.text = string.Empty;
                labelWarnning.gameObject.SetActive( true );
				
				uiBtnState.SetActive( "DeActive" );
            }		
		}
	}

	/// <summary>
	/// Scans the equipment table and returns the id of the first equipment whose upgrade item is
	/// itemID. It logs an error and returns 0 when itemID is unknown or nothing upgrades into it.
	/// </summary>
	private uint FindUpgradeMainItem(uint itemID)
	{
		List<matarialData> materialsList = new List<matarialData>();
		
		DataEquipment equipmentDB;
		DataEquipment.GetDicDataEquipment().TryGetValue(itemID, out equipmentDB);
		if (equipmentDB == null)
		{
			Debug.LogError("item search fail");
			return 0;
		}
		
		DataEquipment mainEquipmentDB = null;
		
		foreach (DataEquipment equip in DataEquipment.GetDicDataEquipment().Values)
		{
			DataEquipment needItemDB = equip.GetUPGRADE_ITEM_ID();
			
			if (needItemDB != null && needItemDB.GetID() == itemID)
			{
				mainEquipmentDB = equip;
				break;
			}
		}
		
		if (mainEquipmentDB == null)
		{
			Debug.LogError("item search fail");
			return 0;
		}
		
		return mainEquipmentDB.GetID();
	}

	/// <summary>
	/// Finds the equipment that upgrades into itemID, adds it with count 1 unless it is jewel
	/// class, then adds its upgrade group materials with their counts. It returns an empty list if
	/// either lookup fails, and only an unknown itemID is logged.
	/// </summary>
	private List<matarialData> FindMaterials(uint itemID)
	{
		List<matarialData> materialsList = new List<matarialData>();

		DataEquipment equipmentDB;
		DataEquipment.GetDicDataEquipment().TryGetValue(itemID, out equipmentDB);
		if (equipmentDB == null)
		{
			Debug.LogError("item search fail");
			return materialsList;
		}

		DataEquipment mainEquipmentDB = null;

		foreach (DataEquipment equip in DataEquipment.GetDicDataEquipment().Values)
		{
			DataEquipment needItemDB = equip.GetUPGRADE_ITEM_ID();
			
			if (needItemDB != null && needItemDB.GetID() == itemID)
			{
				mainEquipmentDB = equip;
				break;
			}
		}

		if (mainEquipmentDB == null)
		{
			return materialsList;
		}

		if (EquipItem.isJewelClass(mainEquipmentDB.GetID()) == false)
		{
			matarialData data = new matarialData();
			data.id = mainEquipmentDB.GetID();
			data.count = 1;
			materialsList.Add(data);
		}

		DataMaterialGroup needMaterialsDB = mainEquipmentDB.GetUPGRADE_MATERIAL_GROUP();
		
		if (needMaterialsDB != null)
		{
			for (int i = 0; i < needMaterialsDB.GetMATERIAL_IDCount(); ++i)
			{
				matarialData data = new matarialData();
				data.id = GameHelper.GetIDByEnumID(needMaterialsDB.GetMATERIAL_ID(i));
				data.count = needMaterialsDB.GetMATERIAL_COUNT(i);
				materialsList.Add(data);
			}
		}
		
		return materialsList;
	}

	void OnFinishRecenter()
	{
	}

	void OnFinishRestrict()
	{
		isRestrict = false;
	}

	/// <summary>
	/// Scrolls so the selected step sits fourth from the start. For example, start 2 and selected 7
	/// give realOffset 6 and offset -2. Start 0 and selected 1 give offset 2, but 0 - 2 is below 0,
	/// so the offset becomes the start index, 0, and no scroll happens.
	/// </summary>
	void OnRestrictList()
	{
		int startIndex = panelList.GetStartIndex(true);
		int realOffset = selectedStepIdx - startIndex + 1;
		int targetOffset =  4 - realOffset;
		targetOffset = (startIndex - targetOffset) >= 0 ? targetOffset : startIndex;

		if (Mathf.Abs(targetOffset) > 0)
			StartCoroutine(UIManagerHelper.ScrollDragPanel(panelList.gameObject, targetOffset, 0f, 0.3f, OnFinishRestrict));
		else
		{
			isRestrict = false;
		}
	}

	void OnRefreshStepItem(XSUIDraggablePanelInventory.Line line)
	{
		for (int i = 0; i < line.go.Length; ++i)
		{
			int nowIdx = (line.idx * line.go.Length) + i;
			
			if (nowIdx < materialStepIDList.Count)
			{
				line.go[i].SetActive(true);
				UIMaterialCraftItem[] slot = line.go[i].GetComponentsInChildren<UIMaterialCraftItem>(true);
				
				if (slot.Length > 0)
				{
					slot[0].frame.gameObject.name = materialStepIDList[nowIdx].ToString();
					
					if (GameHelper.GetGoodsTypeByID(materialStepIDList[nowIdx]) == EGoodsType.Equipment)
					{
						slot[0].frame.Setup(DataEquipment.GetByID(materialStepIDList[nowIdx]), 0, UIItemFrame.EStateCurrent.Normal, false);
					}
					else if (GameHelper.GetGoodsTypeByID(materialStepIDList[nowIdx]) == EGoodsType.Material)
					{
						slot[0].frame.Setup(DataMaterial.GetByID(materialStepIDList[nowIdx]), 0, UIItemFrame.EStateCurrent.Normal, false);
					}
					
					// optionCanBeNone is enabled only while isChecked is set, so a step that is
					// not current can be shown unchecked.
					slot[0].checkbox.optionCanBeNone = true;
					slot[0].checkbox.isChecked = (materialStepIDList[nowIdx] == currentStepID);
					slot[0].checkbox.optionCanBeNone = false;
					slot[0].checkbox.useClick = false;
					// Every step except the last shows an arrow to the next one.
					slot[0].arrow.SetActive(nowIdx < materialStepIDList.Count - 1);
				}
			}
			else
			{
				line.go[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Ignores 0 and ids already listed, so a repeated material neither duplicates a step nor
	/// changes the current one.
	/// </summary>
	void AddMaterialStep(uint id)
	{
		if (id == 0)
		{
			return;
		}

		if ( materialStepIDList.Contains(id) == false )
		{
			isRestrict = true;
			restrictTime = 0.3f;
			currentStepID = id;

			materialStepIDList.Add(id);
			selectedStepIdx = materialStepIDList.IndexOf(id);
			panelList.BuildInventory(materialStepIDList.Count, OnRefreshStepItem, this.gameObject, OnRestrictList, null);
		}
	}

	/// <summary>
	/// Does nothing when id is already the selected step. Otherwise it keeps steps up to id. For
	/// example, [A, B, C, D] with B clicked becomes [A, B].
	/// </summary>
	void RemoveMaterialStep(uint id)
	{
		if ( materialStepIDList.Contains(id) == true )
		{
			int idx = materialStepIDList.IndexOf(id);
            if (selectedStepIdx != idx)
			{
				isRestrict = true;
				restrictTime = 0.3f;

				currentStepID = id;
				selectedStepIdx = idx;

				materialStepIDList.RemoveRange(selectedStepIdx+1, materialStepIDList.Count-(selectedStepIdx+1));
				panelList.BuildInventory(materialStepIDList.Count, OnRefreshStepItem, this.gameObject, OnRestrictList, null);
			}
		}
	}

	void OnCompleteMaterialCraft()
	{
		btnCraft.GetComponent<BoxCollider>().enabled = true;
		// The effect child is named by the material count in two digits, so 3 materials selects
		// "03".
		GameObject effect = GameObjectHelper.Search(sequence.transform, string.Format("{0:D2}", materialIDList.Count)).gameObject;
		StartCoroutine(ShowSequence(effect));
	}

	/// <summary>
	/// Waits frame by frame until the effect object is inactive, then refreshes the step, calls the
	/// finish callback and, for equipment, plays the upgrade animation.
	/// </summary>
	IEnumerator ShowSequence(GameObject effect)
	{
		skipBox.SetActive(true);
		effect.SetActive(true);

		while (effect.activeSelf == true)
		{
			yield return null;
		}

		skipBox.SetActive(false);

		RefreshMaterialUpgrade(currentStepID);
		callbackFinishCraft();

		if (GameHelper.GetGoodsTypeByID(currentStepID) == EGoodsType.Equipment)
		{
			DataEquipment afterData = DataEquipment.GetByID(currentStepID);
			DataEquipment beforeData = null;
			// With no break, the last equipment found whose upgrade item is afterData becomes the
			// before item.
			foreach (DataEquipment data in DataEquipment.GetDicDataEquipment().Values)
			{
				if (data.GetUPGRADE_ITEM_ID() == afterData)
				{
					beforeData = data;
				}
			}
			
			targetFrame.ShowUpgradeSequence(beforeData, afterData);
		}
		yield return null;
	}

	void OnSaveWindow(UIWindowManager.saveUIWindow w)
	{
		saveData data = new saveData();
		data.target_ = this.targetID;
		data.currentStep_ = this.currentStepID;
		// Stores a copy of the list, so later edits to it do not show up in the saved data.
		data.stepList = new List<uint>(this.materialStepIDList);
		
		w.data = data;
	}

	/// <summary>
	/// Appends the target to the saved steps and reverses them. It then copies entries up to and
	/// including the one equal to the saved current step, which becomes the selection; if none
	/// matches, every entry is copied.
	/// </summary>
	void OnRestoreWindow(UIWindowManager.saveUIWindow w)
	{
		saveData data = (saveData)w.data;
		
		this.targetID = data.target_;
		
		List<uint> otherList = new List<uint>(data.stepList);
		otherList.Add(data.target_);
		otherList.Reverse();

		materialStepIDList.Clear();
		for (int i = 0; i < otherList.Count; ++i)
		{
			materialStepIDList.Add(otherList[i]);
			
			if (otherList[i] == data.currentStep_)
			{
				restrictTime = 0f;
				selectedStepIdx = i;
				currentStepID = data.currentStep_;
				break;
			}
		}
		panelList.BuildInventory(materialStepIDList.Count, OnRefreshStepItem, this.gameObject, OnRestrictList, null);
		
		RefreshMaterialUpgrade(targetID);
		
		RefreshNavigate( data.currentStep_, true );
	}

	/// <summary>
	/// Skips the update when id is unchanged unless force is set. An active panel is refreshed in
	/// place, and an inactive one is activated and the grid repositioned.
	/// </summary>
	private void RefreshNavigate(uint id, bool force = false)
	{
		if (navigateMaterialID != id || force)
		{
			navigateMaterialID = id;
			if (goNavigate.activeSelf)
			{
				goNavigate.GetComponent<UIMaterialNavigate>().Refresh();
			}
			else
			{
				goNavigate.SetActive(true);
				uiGrid.repositionNow = true;
			}
		}
	}

	/// <summary>
	/// Handles the RefreshMaterialCraft event by redrawing for whatever id navigation currently
	/// shows.
	/// </summary>
	private void RefreshMaterialCraft()
	{
		RefreshMaterialUpgrade( navigateMaterialID );
	}

	/// <summary>
	/// Opens a package popup chosen by material type 1, 2 or 3; equipment targets and other types
	/// open nothing.
	/// </summary>
	private void ShowPackagePopup()
	{
		if (GameHelper.GetGoodsTypeByID(targetID) == EGoodsType.Material)
		{
			DataMaterial material = DataMaterial.GetByID(targetID);
			if (material.GetTYPE() == 2)
			{
				Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.EquipmentMaterial);
			}
			else if (material.GetTYPE() == 1)
			{
				Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.CharacterMaterial);
			}
			else if (material.GetTYPE() == 3)
			{
				Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.SkilMaterial);
			}
		}
	}

	#endregion
	/// <summary>
	/// Resets the step list to the target alone before drawing, and only equipment or material
	/// targets are drawn.
	/// </summary>
	void OnEnable()
	{
		materialStepIDList.Clear();
		AddMaterialStep(targetID);

		ShowPackagePopup();

        if (GameHelper.GetGoodsTypeByID(targetID) == EGoodsType.Equipment)
		{
			RefreshMaterialUpgrade(targetID);
			RefreshNavigate( targetID, false );
 		}
        else if (GameHelper.GetGoodsTypeByID(targetID) == EGoodsType.Material)
		{
			RefreshMaterialUpgrade(targetID);
			RefreshNavigate( targetID, false );
		}

		uiGrid.repositionNow = true;

		Messenger.AddListener("OnCompleteMaterialCraft", OnCompleteMaterialCraft);
		Messenger.AddListener("RefreshMaterialCraft", RefreshMaterialCraft);
	}
	/// <summary>
	/// Resetting the static callback here stops a caller's callback from firing after this screen
	/// closes.
	/// </summary>
	void OnDisable()
	{
		callbackFinishCraft = delegate() { };
		Messenger.RemoveListener("OnCompleteMaterialCraft", OnCompleteMaterialCraft);
		Messenger.RemoveListener("RefreshMaterialCraft", RefreshMaterialCraft);
	}
	void Start () 
	{
		
	}

	void Update()
    {
        
    }
}
