/*
 * Shows the result of an enchant, combine, upgrade or super-enchant on one character. The
 * SetResultPopup coroutine waits, looks up the character by key, stores it as targetCharacterInfo,
 * then picks the result state, text and character animation for the type. A failure is handled
 * only for Enchant; for other types a false success leaves the state and description as they were.
 * Only a successful Combine shows the recombine button. Clicking it checks cash, asks for
 * confirmation and sends a reCombineCharacter request. The reply swaps the character in the user
 * info and runs SetResultPopup again for the new one.
 */
using UnityEngine;
using System.Collections;

public class UIResultPopup : UIManager 
{
	public enum EType
	{
		Enchant = 0,
		Combine,
		Upgrade,
		SuperEnchant,		
	};

	public UIUnit uiUnit;
	
	public UICharacterFrameMid characterFrame;
	public UILabel labelResultDesc;
	public UILabel labelSubDesc;
	public XSUIState resultState;
	
	public GameObject btnRecombine;
	
	protected int recombineCount;
	
	/// <summary>
	/// Character from the latest SetResultPopup; the recombine cost and the recombine request both
	/// read it.
	/// </summary>
	protected CharInfo targetCharacterInfo;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// delay is in seconds before anything is shown. value is read only by SuperEnchant, as the
	/// equipment slot number whose name goes into the text.
	/// </summary>
	public IEnumerator SetResultPopup(float delay, uint key, EType type, bool success=true, int value=0)
	{
		yield return new WaitForSeconds(delay);
	
		CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(key);
		
		// Kept so that later button clicks can act on the same character.
		targetCharacterInfo = charInfo;

		UIManagerHelper.SetCharacterFrameMid(characterFrame.gameObject, charInfo,false, false);

		labelSubDesc.gameObject.SetActive(false);

		gameObject.SetActive(true);
		// The recombine button starts hidden on every call and is shown again only in the
		// successful Combine branch.
		btnRecombine.SetActive(false);
		
		switch(type)
		{
		case EType.Enchant :
			labelSubDesc.gameObject.SetActive(true);
		
			if(success)
			{
				resultState.SetActive("SuccessedEnchant");
				labelResultDesc.text = string.Format(Localization.Localize("MSG_SUCCESSED_ENCHANT"), charInfo.CharacterData.GetNAME(), charInfo.LvEnchant.ToString());
				labelSubDesc.text = string.Format(Localization.Localize("MSG_SUCCESSED_ENCHANTSUB"), NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "characterEnchantAbilityUp"));

				characterFrame.SetAnimation(ECharAnimation.Win);				
				characterFrame.SetFaceAnimation(EFaceAnimation.Laugh);
				characterFrame.SetEmoticon(EEmoticon.SATISFACTION);
				
				// The earlier level is rebuilt as the current level minus one: at LvEnchant 3 the
				// sequence plays from 2 to 3. At level 0 no sequence plays.
				if(charInfo.LvEnchant > 0)
				{
					CharInfo beforeInfo = new CharInfo(charInfo);
					beforeInfo.LvEnchant = charInfo.LvEnchant-1;
					ShowCharUpgradeSequence(beforeInfo,charInfo);				
				}
			}
			else
			{
				resultState.SetActive("FailedEnchant");
				labelResultDesc.text = Localization.Localize("MSG_ENCHANT_FAILED");
				// The failure line shows the character's current EnchantPoint.
				labelSubDesc.text = string.Format(Localization.Localize("MSG_FAILED_ENCHANTSUB"), charInfo.EnchantPoint.ToString());
				
				characterFrame.SetAnimation(ECharAnimation.SitDown);
				characterFrame.SetFaceAnimation(EFaceAnimation.Stun);
				characterFrame.SetEmoticon(EEmoticon.CRYING);
			}
		break;
		case EType.SuperEnchant :
			if(success)
			{
				resultState.SetActive("SuccessedSuperEnchant");
				labelResultDesc.text = string.Format(Localization.Localize("MSG_SUCCESSED_SUPERENCHANT"), GameHelper.GetEquipmentNameBySlotNo(value));
				characterFrame.SetAnimation(ECharAnimation.Win);
				characterFrame.SetFaceAnimation(EFaceAnimation.Laugh);
				characterFrame.SetEmoticon(EEmoticon.CHEERUP);
			}
		break;
		case EType.Upgrade :
			if(success)
			{
				resultState.SetActive("SuccessedUpgrade");
				labelResultDesc.text = string.Format(Localization.Localize("MSG_SUCCESSED_UPGRADE"), ((EGrade)charInfo.CharacterData.GetGRADE()).ToString(), charInfo.CharacterData.GetNAME());
				characterFrame.SetAnimation(ECharAnimation.Win);
				characterFrame.SetFaceAnimation(EFaceAnimation.Laugh);
				characterFrame.SetEmoticon(EEmoticon.CHEERUP);
			}
		break;
		case EType.Combine :
			if(success)
			{
				resultState.SetActive("SuccessedCombine");
				labelResultDesc.text = string.Format(Localization.Localize("MSG_SUCCESSED_COMBINE"), ((EGrade)charInfo.CharacterData.GetGRADE()).ToString(), charInfo.CharacterData.GetNAME());
				characterFrame.SetAnimation(ECharAnimation.Win);
				characterFrame.SetFaceAnimation(EFaceAnimation.Laugh);
				characterFrame.SetEmoticon(EEmoticon.CHEERUP);
				
				btnRecombine.SetActive(true);
				GetLabel("CashValue", btnRecombine).text = GetCostForRecombine().ToString();
				GetLabel("RemainCashValue", btnRecombine).text = Root.Instance.UserInfo.Cash.ToString();
				// The collider is enabled again because OnClickRecombine turns it off while its
				// confirmation is open.
				btnRecombine.GetComponent<BoxCollider>().enabled = true;
			}
		break;
		}
	}
	
	void OnDisable()
	{
		Debug.Log("whit the hell.1!!m.,m");
	}
	
	/// <summary>
	/// Both overloads pass straight to the character frame's upgrade sequence.
	/// </summary>
	private void ShowCharUpgradeSequence(CharInfo beforInfo, CharInfo afterInfo)
	{
		characterFrame.ShowUpgradeSequence(beforInfo,afterInfo);
	}
	
	private void ShowCharUpgradeSequence(DataActor beforData, DataActor afterData)
	{
		characterFrame.ShowUpgradeSequence(beforData,afterData);
	}
	
	private void OnClickConfirm(GameObject go)
	{
		Debug.LogError("OnClickConfirm");
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns 0 with no target. Otherwise it reads the server price list and uses index grade - 1,
	/// so grade 3 uses index 2; grade 0 uses index 0.
	/// </summary>
	private int GetCostForRecombine()
	{
		if(targetCharacterInfo == null)
			return 0;
		
		int grade = (int)targetCharacterInfo.CharacterData.GetGRADE();
		
		ArrayList prices = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices", "reCombineCharacterByGrade");
		
		return int.Parse(prices[grade > 0 ? grade - 1 : grade].ToString());
	}
	
	private void OnClickRecombine( GameObject obj)
	{				
		// With too little cash, a two-button box is shown whose callback can open the cash shop
		// tab; the button stays clickable.
		if(Root.Instance.UserInfo.Cash < GetCostForRecombine())
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "ERROR_GAME_NOTENOUGH_CASH_GO_SHOP", "NO",  "YES", OnMessateBoxCallback_NeedToCash, string.Empty);
			return;
		}
		
		
		
		// The collider is disabled so the confirmation can't be opened twice. Choosing NO enables
		// it again; a successful recombine goes back through the Combine result, which enables it
		// again.
		btnRecombine.GetComponent<BoxCollider>().enabled = false;
		
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT",Localization.instance.Get("MSG_RECOMBINE"),"NO",  "YES",OnMessageBoxCallback_ReCombineCharacter,"");
	}
	
	private void OnMessateBoxCallback_NeedToCash(int buttonIndex, string data)
	{
		// Index 1 is the button passed second, labelled YES.
		if( buttonIndex == 1 )
		{
			UIWindowManager.Instance.OnShowUIWindow("Shop").gameObject.GetComponent<UIShop>().SetShopState(UIShop.Tab.Cash);
		}
	}
	
	private void OnMessageBoxCallback_ReCombineCharacter(int buttonIndex, string data)
	{
		if( buttonIndex == 1 )
		{			
			// The completion strings are joined with ";" and empty results are skipped: "a", ""
			// and "c" give "a;c". Duplicates are then removed before the payload is added ahead of
			// the Call.
			string checkCompletes =  CompletionHelper.checkCompletion(ECompletionType.CombineCharacter, "0", 1);
			string checkCompletes2 = CompletionHelper.checkCompletion(ECompletionType.CollectCharacter, "0", 1);
			
			if (checkCompletes2 != string.Empty)
			{
				if (checkCompletes != string.Empty)
				{
					checkCompletes += ";";
				}
				checkCompletes += checkCompletes2;
			}
			
			// Checked for the grade one above the current character's.
			string checkCompletes3 = CompletionHelper.checkCompletion(ECompletionType.CollectCharacterByGrade, ((uint)targetCharacterInfo.GetGrade() + 1).ToString(), 1);
			if (checkCompletes3 != string.Empty)
			{
				if (checkCompletes != string.Empty)
				{
					checkCompletes += ";";
				}
				checkCompletes += checkCompletes3;
			}
			
			if (checkCompletes != string.Empty)
			{
				checkCompletes = CompletionHelper.Distinct(checkCompletes);
				NetworkManager.Instance.AddPayload("checkCompletions", checkCompletes);
			}
			
			NetworkManager.Instance.Call(OnNetworkCallback_ReCombineCharacter, "CharacterService.reCombineCharacter", targetCharacterInfo.Key, targetCharacterInfo.ID);
		}
		else
		{
			btnRecombine.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	private void OnNetworkCallback_ReCombineCharacter(System.Collections.Hashtable data)
	{
		// The old character is removed and the cash is taken from the reply; the reply's numbers
		// arrive as long and are cast down.
		Root.Instance.UserInfo.RemoveCharInfo( targetCharacterInfo );
		
		Root.Instance.UserInfo.SetCash((int)(long)data["cash"]);
				
		uint combineCharacterID = (uint)(long)data["combineCharacterID"];
		uint combineCharacterKey = (uint)(long)data["combineCharacterKey"];
		
		// The new character becomes the unit screen's selection, and the popup is refreshed with
		// its key.
		uiUnit.SelectedCharacterInfo = Root.Instance.UserInfo.AddNewCharInfo( combineCharacterKey, combineCharacterID );
		
		GameObject resultGameObject = resultState.GetActive();
		if (resultGameObject != null)
		{			
			// The "Seq" child of the active result state object is switched on, if present.
			Transform trans = resultGameObject.transform.FindChild("Seq");
			if (trans != null) trans.gameObject.SetActive(true);
		}			
		
		// Delay 0 and default success rerun the Combine branch, so the button shows the new cost
		// and remaining cash.
		StartCoroutine(SetResultPopup(0.0f, uiUnit.SelectedCharacterInfo.Key, EType.Combine));
		
		//UI
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
	}	
}
