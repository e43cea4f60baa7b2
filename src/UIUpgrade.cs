/*
 * Drives the character upgrade screen as a small state machine. SELECT_MATERIAL shows the selected
 * character, its upgraded form and the materials needed, RESULT_UPGRADE hands off to the unit
 * screen's result state, and CLOSE hides the panel and ends the machine. Enabling the panel
 * subscribes to messages and restarts in SELECT_MATERIAL, while disabling unsubscribes and clears
 * the cached character infos. OnClickUpgrade checks gold, level, enchant, ultimate and materials
 * before calling the server, and the reply updates gold, the character and material counts, then
 * runs ProcessUpgrade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIUpgrade : FSM<UIUpgrade.State>
{
	public UIUnit uiUnit;

	public UILabel labelDoUpgrade;
	public UILabel labelDesc1Value;
	public UILabel labelDesc2Value;

	public UICharacterFrameMid	uiTargetCharacterFrame;
	public UICharacterFrameMid	uiResultCharacterFrame;

	public UIResultPopup		popupResult;

	public GameObject[]			material;
	public UITable				materialTable;

	/// <summary>
	/// Objects hidden while this panel is enabled and shown again when it is disabled.
	/// </summary>
	public GameObject[]			disableGameObject;

	public GameObject	sequence;

	public GameObject	unitMemorizeCombine;
	public GameObject	btnMemorizeCombine;


	public CharInfo		targetCharacterInfo;
	/// <summary>
	/// Preview of the character after upgrade, which stays null when the target has no upgrade
	/// form.
	/// </summary>
	CharInfo			resultCharacterInfo;

	public enum State
	{
		SELECT_MATERIAL,
		RESULT_UPGRADE,
		CLOSE,
	}

	public override void Awake ()
	{
		Debug.Log("UIUpgrade::Awake() : " + (Listener == null ? "null" : Listener.name));
		base.Awake();
	}

	void Start ()
	{
	}

	void Update ()
	{
	}

	void OnEnable ()
	{
		if(sequence.activeSelf)
			sequence.SetActive(false);
		
		// Hides every entry, and OnDisable shows them all again whatever their earlier state.
		foreach(GameObject go in disableGameObject){
			go.SetActive(false);
		}
		Debug.Log("UIUpgrade::OnEnable()");

		Messenger<CharInfo>.AddListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);
		Messenger.AddListener("RefreshMaterials", RefreshMaterials);

		ChangeState(State.SELECT_MATERIAL, false);

		StartFSM();
	}

	void OnDisable ()
	{
		foreach(GameObject go in disableGameObject){
			go.SetActive(true);
		}

		Debug.Log("UIUpgrade::OnDisable()");

		Messenger<CharInfo>.RemoveListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);
		Messenger.RemoveListener("RefreshMaterials", RefreshMaterials);
		// Clears both infos so a later enable rebuilds them from the current selection.
		ResetCharacterInfo();
	}

	void OnSelectedInventoryCharacter (CharInfo charInfo)
	{
		Debug.Log("UIUpgrade::OnSelectedInventoryCharacter()");
	}

	void ResetCharacterInfo ()
	{
		targetCharacterInfo = null;
		resultCharacterInfo = null;
	}

	int GetCostForUpgrade ()
	{
		if(targetCharacterInfo == null)
			return 0;
		int grade = (int)targetCharacterInfo.CharacterData.GetGRADE();

		ArrayList prices = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices", "upgradeCharacterByGrade");
		// Uses the grade as an index into the server's upgradeCharacterByGrade list, so grade
		// index 2 reads the third entry.
		return int.Parse(prices[grade].ToString());
	}

	IEnumerator OnState_SELECT_MATERIAL ()
	{
		// Built from the unit screen's current selection on each entry to this state.
		targetCharacterInfo = new CharInfo(uiUnit.SelectedCharacterInfo);
		DataActor upgradeCharacter = targetCharacterInfo.CharacterData.GetUPGRADE_CHAR_ID();
		if(upgradeCharacter != null)
		{
			resultCharacterInfo = new CharInfo(targetCharacterInfo.Key, upgradeCharacter.GetID());
			// The preview gets the experience for the current character's maximum level and keeps
			// its ultimate value.
			resultCharacterInfo.Exp	= GameHelper.GetCharacterExpByLevel(targetCharacterInfo.ID, targetCharacterInfo.CharacterData.GetMAX_LEVEL()); 
			resultCharacterInfo.ultimate 	= targetCharacterInfo.ultimate;
			// Frames, labels, materials and the button are refreshed only when an upgrade form
			// exists.
			RefreshAll();
		}
		// Waits frame by frame until another state is requested.
		while (IsNotChangedState)
			yield return null;
	}

	IEnumerator OnState_RESULT_UPGRADE ()
	{
		// Tells the unit screen to switch to its UPGRADE_RESULT state.
		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.UPGRADE_RESULT);
		while (IsNotChangedState)
			yield return null;
	}

	IEnumerator OnState_CLOSE ()
	{
		Debug.Log("OnState_CLOSE ");
		// Deactivation runs OnDisable, which unsubscribes and clears the infos.
		gameObject.SetActive(false);
		yield return null;
		EndFSM();
	}

	void RefreshAll ()
	{
		RefreshCharacterFrames();
		RefreshLabels();
		RefreshMaterials();
		RefreshButton();
	}

	void RefreshCharacterFrames ()
	{
		if (targetCharacterInfo != null)
			UIManagerHelper.SetCharacterFrameMid(uiTargetCharacterFrame.gameObject, targetCharacterInfo);
		
		if (resultCharacterInfo != null)
			UIManagerHelper.SetCharacterFrameMid(uiResultCharacterFrame.gameObject, resultCharacterInfo);
		else
			uiResultCharacterFrame.Reset();
	}

	void RefreshLabels ()
	{
		int cost = GetCostForUpgrade();

		labelDoUpgrade.text = cost.ToString();
	}

	void RefreshMaterials ()
	{
		// Also runs from the RefreshMaterials message and after crafting, so it does nothing until
		// a target exists.
		if(targetCharacterInfo != null){ 
			DataMaterialGroup dmg = targetCharacterInfo.CharacterData.GetUPGRADE_MATERIAL_GROUP();
			if (dmg != null){
				for(int i=0; i<material.Length; ++i)
				{
					// Slots past the group's material count are hidden. Each shown slot compares
					// owned against required, so 1 owned of 3 needed gives a locked frame and a
					// red "1 / 3".
					if (i < dmg.GetMATERIAL_IDCount()){
						DataMaterial dataMaterial;						
						uint id = GameHelper.GetIDByEnumID(dmg.GetMATERIAL_ID(i));
						DataMaterial.GetDicDataMaterial().TryGetValue(id, out dataMaterial);
						material[i].SetActive(true);

						UIItemFrame[] uiItemFrames = material[i].GetComponentsInChildren<UIItemFrame>(true);
						// The frame is named with the material ID so OnClickMaterial can parse it
						// back.
						uiItemFrames[0].gameObject.name = dataMaterial.GetID().ToString();
						uiItemFrames[0].Setup(dataMaterial, dmg.GetMATERIAL_COUNT(i), UIItemFrame.EStateCurrent.Normal, false);

						MaterialItem character = Root.Instance.UserInfo.GetMaterialItemByID(id);
						uiItemFrames[0].Lock(character == null || character.bundleCount < dmg.GetMATERIAL_COUNT(i));

						
						UILabel[] labels = GetControlGameObject("labelOwnCount", material[i]).GetComponentsInChildren<UILabel>(true);
						labels[0].text = (character == null? 0 : character.bundleCount) + " / " + dmg.GetMATERIAL_COUNT(i);
						SetColor(labels[0], (character == null || character.bundleCount < dmg.GetMATERIAL_COUNT(i)) ? Color.red : Color.white);

						XSUIState[] uiState = GetControlGameObject("OwnState", material[i]).GetComponentsInChildren<XSUIState>(true);
						if(character == null || character.bundleCount < dmg.GetMATERIAL_COUNT(i)){
							uiState[0].gameObject.SetActive(true);							
							// When a material is short, the state shows Enable if it can be
							// crafted and Disable otherwise.
							uiState[0].SetActive(!MaterialItem.isAvailableCraft(dataMaterial)?"Disable" : "Enable");
						}
						else{
							uiState[0].gameObject.SetActive(false);
						}
					}
					else{
						material[i].SetActive(false);
					}
				}
				// Asks the table to lay out the slots again after some were shown or hidden.
				materialTable.repositionNow = true;
			}
		}
	}

	void RefreshButton(){

		bool bCanMemorize = false;
		// With no material group, the memorize button is hidden.
		DataMaterialGroup dmg = targetCharacterInfo.CharacterData.GetUPGRADE_MATERIAL_GROUP();

		for(int i = 0; dmg != null && i < dmg.GetMATERIAL_IDCount();i++)
		{
			DataMaterial data = DataMaterial.GetByEnumID(dmg.GetMATERIAL_ID(i));
			// Uses the same EVOLUTION 1 or 4 test the combine panel applies to its targets.
			if(data.GetEVOLUTION() == 1 || data.GetEVOLUTION() == 4)
			{
				bCanMemorize = true;
			}
		}
		btnMemorizeCombine.SetActive(bCanMemorize);
	}


	void OnClickUpgrade (GameObject obj)
	{
		// Checks run in this order and stop at the first failure, each with its own message.
		if (Root.Instance.UserInfo.Gold < GetCostForUpgrade())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null, string.Empty);
			return;
		}

		if (!targetCharacterInfo.IsMaxLevel)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_UPGRADE_MAX_LEVEL", "CONFIRM", null, string.Empty);
			return;
		}

		ArrayList counts = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "characterEnchantCountByGrade");
		int maxCount = int.Parse(counts[(int)targetCharacterInfo.CharacterData.GetGRADE()].ToString());
		// The enchant level must reach the server's per-grade maximum before upgrading.
		if (targetCharacterInfo.LvEnchant < maxCount)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_UPGRADE_MAX_ENCHANT_COUNT", "CONFIRM", null, string.Empty);
			return;
		}

		if (!targetCharacterInfo.isMaxUltimate)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_UPGRADE_MAX_ULTIMATE_COUNT", "CONFIRM", null, string.Empty);
			return;
		}

		DataMaterialGroup dmg = targetCharacterInfo.CharacterData.GetUPGRADE_MATERIAL_GROUP();
		if (dmg != null)
		{
			for(int i = 0; i < dmg.GetMATERIAL_IDCount(); i++)
			{
				MaterialItem material = Root.Instance.UserInfo.GetMaterialItemByID(DataMaterial.GetIDByEnumID(dmg.GetMATERIAL_ID(i)));
				if (material == null)
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_UPGRADE_MATERIAL", "CONFIRM", null, string.Empty);
					return;
				}

				if (material.bundleCount < dmg.GetMATERIAL_COUNT(i))
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_UPGRADE_MATERIAL", "CONFIRM", null, string.Empty);
					return;
				}
			}
		}

		Dictionary<uint, DataActor> dic = DataActor.GetDicDataActor();
		DataActor dataActor;
		dic.TryGetValue(targetCharacterInfo.ID, out dataActor);

		// Completion group IDs are joined with semicolons, skipping empty results, so "a", empty
		// and "c" give "a;c".
		string tempGroupID = CompletionHelper.checkCompletion(ECompletionType.UpgradeCharacter,"0", 1);

		string	tempGroupID2 = CompletionHelper.checkCompletion(ECompletionType.CollectCharacter, 
		    dataActor.GetUPGRADE_CHAR_ID().GetID().ToString(), 1);

		if(tempGroupID2 != string.Empty)
		{
			if (tempGroupID != string.Empty)
				tempGroupID += ";";
			tempGroupID +=tempGroupID2;
		}
		
		string tempGroupID3 = CompletionHelper.checkCompletion(ECompletionType.CollectCharacterByGrade, 
		    dataActor.GetUPGRADE_CHAR_ID().GetGRADE().ToString(), 1);

		if(tempGroupID3 != string.Empty)
		{
			if (tempGroupID != string.Empty)
				tempGroupID += ";";
			tempGroupID += tempGroupID3;
		}
		if(tempGroupID != string.Empty)
		{
			tempGroupID = CompletionHelper.Distinct(tempGroupID);
			NetworkManager.Instance.AddPayload("checkCompletions", tempGroupID);

		}

		NetworkManager.Instance.Call(
			OnNetworkCallback_UpgradeCharacter,
			"CharacterService.upgradeCharacter",
			targetCharacterInfo.Key);
	}

	void OnClickMaterial (GameObject go)
	{
		uint ItemID = 0;
		// The name was set to a material ID in RefreshMaterials, and the craft request goes out
		// only for an ID in the upgrade group.
		if (uint.TryParse(go.name, out ItemID))
		{
			DataMaterialGroup dmg = targetCharacterInfo.CharacterData.GetUPGRADE_MATERIAL_GROUP();
			for(int i = 0; i < dmg.GetMATERIAL_IDCount(); i++)
			{
				if (ItemID == DataMaterial.GetIDByEnumID(dmg.GetMATERIAL_ID(i)))
				{
					Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast(
						"OnShowAllCraft", ItemID, 
						delegate
						{
							// After crafting, the slots are refreshed to show the new counts.
							RefreshMaterials();
						},
						MessengerMode.DONT_REQUIRE_LISTENER);
					break;
				}
			}
		}
	}
	
	void OnClickBack ()
	{
		ChangeState(State.CLOSE, false);
	}

	void OnClickMemorizeCombine ()
	{
		DataMaterialGroup dmg = targetCharacterInfo.CharacterData.GetUPGRADE_MATERIAL_GROUP();
		
		for(int i = 0; i < dmg.GetMATERIAL_IDCount();i++)
		{
			DataMaterial data = DataMaterial.GetByEnumID(dmg.GetMATERIAL_ID(i));
			if(data.GetEVOLUTION() == 1 || data.GetEVOLUTION() == 4)
			{
				// The target is set before activation because the combine panel's OnEnable
				// refreshes using selectTargetID.
				unitMemorizeCombine.GetComponent<UIUnitMemofizeCombine>().selectTargetID = data.GetID();
				unitMemorizeCombine.SetActive(true);
			}
		}
	}


	IEnumerator ProcessUpgrade()
	{
		ChangeState(State.RESULT_UPGRADE, false);
		sequence.SetActive(true);
		// Waits for the result popup coroutine to finish before hiding the sequence and refreshing
		// navigation.
		yield return StartCoroutine(popupResult.SetResultPopup(3.5f,
			uiUnit.SelectedCharacterInfo.Key, UIResultPopup.EType.Upgrade, true));
		sequence.SetActive(false);

		uiUnit.uiFormation.RefreshNavigation();
	}

	void OnNetworkCallback_UpgradeCharacter (Hashtable data)
	{
		Root.Instance.UserInfo.Gold = (int)(long)data["gold"];
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

		// The unit screen's selected character is updated in place with the upgraded ID and
		// experience.
		uiUnit.SelectedCharacterInfo.ID = (uint)(long) data["upgradeCharacterID"];
		uiUnit.SelectedCharacterInfo.Exp =(int)(long) data["exp"];

		// resultMaterials holds "id,count" pairs split by semicolons, and each count replaces the
		// owned bundleCount.
		string[] resultMaterials = ((string)data["resultMaterials"]).Split(';');
		foreach (string materialResult in resultMaterials)
		{
			string[] idAndCount = materialResult.Split(',');
			if (idAndCount.Length < 2)
			{
				Debug.LogError("OnNetworkCallback_UpgradeCharacter  idAndCount is wrong " + resultMaterials);
				// A malformed pair stops processing here, so later pairs are skipped and
				// ProcessUpgrade is not started.
				return;
			}
			MaterialItem materialItem = Root.Instance.UserInfo.GetMaterialItemByID(uint.Parse(idAndCount[0]));
			if (materialItem == null)
				Debug.LogError("Not Exist MaterialItem key " + uint.Parse(idAndCount[0]));
			else materialItem.bundleCount = int.Parse(idAndCount[1]);
		}
		// Shows the result only after gold, character and material data have been updated above.
		StartCoroutine("ProcessUpgrade");

		if (!Root.Instance.UserInfo.isCompleteTutorial)
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f , "CompleteUpgradeCharacter", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
