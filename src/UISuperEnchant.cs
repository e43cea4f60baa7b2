/*
 * Lets a target character consume a material character to open one of the target's equipment
 * slots. The target is taken from uiUnit when material selection begins. Inventory picks arrive by
 * message and set the material, and the button checks gold and the slot before asking the server.
 * The server reply updates gold, the target's opened slots and the inventory, then plays a result
 * popup before moving to RESULT_ENCHANT, which hands the target back to uiUnit. Going back
 * switches to CLOSE, which deactivates the object; OnDisable then clears both characters and
 * unhooks the listener.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISuperEnchant: FSM<UISuperEnchant.State>
{
	public enum State
	{
		SELECT_MATERIAL,
		RESULT_ENCHANT,
		CLOSE,
	}
	
	public UIUnit uiUnit;	
	public UILabel labelDoEnchant;
	public UILabel labelDesc1Value;
	public UILabel labelDesc2Value;
	public UICharacterFrameLow uiTargetCharacterFrame;
	public UICharacterFrameLow uiMaterialCharacterFrame;
	public UIResultPopup popupResult;
	public GameObject sequence;
	public XSUIState state;
	
	private CharInfo targetCharacterInfo;
	public CharInfo materialCharacterInfo;
	
	/// <summary>
	/// Slot index passed to the result popup; it stays -1 until a click passes every check.
	/// </summary>
	protected int selectedSlotNo = -1;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
	
	void OnEnable()
	{
		Debug.Log("UIEnchant::OnEnable()");
	
		// The listener added here is removed in OnDisable, so repeated openings do not register
		// duplicate handlers.
		Messenger<CharInfo>.AddListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);
		
		Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign);
		
		ChangeState(State.SELECT_MATERIAL, false);
		StartFSM();
	}
	
	void OnDisable()
	{
		Debug.Log("UIEnchant::OnDisable()");
		
		Messenger<CharInfo>.RemoveListener("OnSelectedInventoryCharacter", OnSelectedInventoryCharacter);		
		ResetCharacterInfo();
		Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign, MessengerMode.DONT_REQUIRE_LISTENER);
		
		if (uiUnit != null)
		{
			uiUnit.ResetPosition();	
		}
	}
	
	void OnSelectedInventoryCharacter(CharInfo charInfo)
	{
		// Picking the target itself clears the material instead of using it, so a character cannot
		// be its own material.
		if (targetCharacterInfo.Key == charInfo.Key)
		{			
			charInfo = null;
		}	
		
		materialCharacterInfo = charInfo;
		
		RefreshAll();
	}
	
	public bool CanBeMaterial( CharInfo charInfo )
	{
		// Characters set in a deck are refused first, even when no target is set.
		if (Root.Instance.UserInfo.IsSettingDeck(charInfo) == true)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_MATERIAL_INDECK", "CONFIRM");
			return false;
		}
			
		if (targetCharacterInfo != null)
		{
			// The material must share the target's root character, be grade 5 or higher, and not
			// exceed the target's grade; a target of grade 6 with a same-root material of grade 7
			// is refused.
			if (targetCharacterInfo.CharacterData.GetROOT_CHARACTER().GetID() != charInfo.CharacterData.GetROOT_CHARACTER().GetID() ||
				charInfo.CharacterData.GetGRADE() < 5 ||
				charInfo.CharacterData.GetGRADE() > targetCharacterInfo.CharacterData.GetGRADE())
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_SUPERENCHANT_MATERIAL_NOTEQUALCHARACTER", "CONFIRM");
				return false;
			}
			
			// Grade 5 maps to slot 0, grade 6 to slot 1, and grade 7 or above to slot 2.
			int slotNo = Mathf.Clamp( (int)charInfo.CharacterData.GetGRADE() - 5, 0, 2 );
			
			if (targetCharacterInfo.IsOpenEquipmentSlot(slotNo) == true)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", Localization.instance.Get("MSG_ERROR_SUPERENCHANT_MATERIAL_ALREADY_OPEN"), "CONFIRM");
				return false;
			}
		}
		
		return true;
	}
	
	private void ResetCharacterInfo()
	{
		targetCharacterInfo = null;
		materialCharacterInfo = null;
	}
	
	int GetCostForEnchant()
	{
		if (targetCharacterInfo == null) return 0;	
		
		int grade = (int)targetCharacterInfo.CharacterData.GetGRADE();
		// Prices come from server settings as a list indexed by the target's grade, so the list
		// needs an entry for each possible target grade; each entry is parsed from its string
		// form.
		ArrayList prices = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices", "openEquipmentSlotByGrade");
		
		return int.Parse(prices[grade].ToString());
	}
	
	IEnumerator OnState_SELECT_MATERIAL()
	{
		// The target is read once when this state begins, so a later change to uiUnit's selection
		// is not seen until the state is entered again.
		targetCharacterInfo = uiUnit.SelectedCharacterInfo;
		
		RefreshAll();
		state.SetActive("SelectMaterial");
		
		// The state coroutine keeps looping until another state is chosen.
		while (IsNotChangedState)
		{
			yield return null;
		}
	}
	
	IEnumerator OnState_SELECT_SLOT()
	{
		state.SetActive("SelectSlot");
		
		while (IsNotChangedState)
		{
			yield return null;
		}
	}
	
	IEnumerator OnState_RESULT_ENCHANT()
	{
		// The consumed material is cleared so the frames show only the upgraded target.
		materialCharacterInfo = null;
		RefreshAll();
		
		// The target is handed back to uiUnit before uiUnit switches to its result view.
		uiUnit.SelectedCharacterInfo = targetCharacterInfo;
		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.SUPERENCHANT_RESULT);
		
		while (IsNotChangedState)
		{
			yield return null;
		}
	}
	
	IEnumerator OnState_CLOSE()
	{
		Debug.Log("OnState_CLOSE ");
		
		// Deactivating the object runs OnDisable, which clears both characters and removes the
		// message listener.
		gameObject.SetActive(false);
		yield return null;
		
		EndFSM();
	}

	void RefreshAll()
	{
		RefreshCharacterFrames();
		RefreshLabels();
	}
	
	void RefreshCharacterFrames()
	{
		if (targetCharacterInfo != null)
		{
			UIManagerHelper.SetCharacterFrameLow(uiTargetCharacterFrame.gameObject, targetCharacterInfo, true);
		}
		
		if (materialCharacterInfo != null)
		{
			UIManagerHelper.SetCharacterFrameLow(uiMaterialCharacterFrame.gameObject, materialCharacterInfo, true);
		}
		else
		{
			// With no material, the frame is reset so an earlier pick does not stay visible.
			uiMaterialCharacterFrame.Reset();
		}
	}
	
	void RefreshLabels()
	{
		int rate = 0;
		int cost = GetCostForEnchant();
		
		if (targetCharacterInfo != null && materialCharacterInfo != null)
		{
			if (materialCharacterInfo.CharacterData.GetCHARACTER_TYPE() != 2)
			{
				int grade1 = (int)targetCharacterInfo.CharacterData.GetGRADE();
				int grade2 = (int)materialCharacterInfo.CharacterData.GetGRADE();
				int gradeValue = (grade1 - grade2);
				
				if (gradeValue <= 0)
				{
					rate = 100;
				}
				else
				{
					rate = 100;
				}
			}
			else
			{				
				rate = materialCharacterInfo.CharacterData.GetSTATIC_ENCHANT_RATE() / 10;	
			}
		}
		
		// Only the cost reaches the screen, and it reads 0 when no target is set.
		labelDoEnchant.text = cost.ToString();
	}	

	void OnClickSuperEnchant(GameObject obj)
	{
		if (materialCharacterInfo == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_MATERIAL", "CONFIRM");
			return;
		}
		
		// Gold is compared with the price for the target's grade, the same value shown on the
		// button.
		if (Root.Instance.UserInfo.Gold < GetCostForEnchant())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM");
			return;
		}
		
		int slotNo = Mathf.Clamp( (int)materialCharacterInfo.CharacterData.GetGRADE() - 5, 0, 2 );

		if (targetCharacterInfo.IsOpenEquipmentSlot(slotNo) == true)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", Localization.instance.Get("MSG_ERROR_SUPERENCHANT_MATERIAL_ALREADY_OPEN"), "CONFIRM");
			return;
		}
		
		// 합격 에픽 콤플리션 
		string completion = CompletionHelper.checkCompletion(ECompletionType.UltimateEnchantCharacter, "0", 1);
		// Only a non-empty completion result is de-duplicated and queued as a checkCompletions
		// payload.
		if (completion != string.Empty) {
			completion = CompletionHelper.Distinct(completion);
			NetworkManager.Instance.AddPayload("checkCompletions", new object[]{ completion } );
		}
		
		// The same clamp as above; the value is kept for the popup shown after the server answers.
		selectedSlotNo = Mathf.Clamp( (int)materialCharacterInfo.CharacterData.GetGRADE() - 5, 0, 2 );
		
		// Sends the target and material keys; the rest happens in
		// OnNetworkCallback_OpenEquipmentSlot.
		NetworkManager.Instance.Call(OnNetworkCallback_OpenEquipmentSlot, "CharacterService.openEquipmentSlot", targetCharacterInfo.Key, materialCharacterInfo.Key);
	}
	
	void OnClickBack()
	{
		ChangeState(State.CLOSE, false);
	}
	
	IEnumerator ProcessSuperEnchant()
	{
		sequence.SetActive(true);
		
		// Waits for the popup, which receives the target key and the opened slot, before switching
		// to RESULT_ENCHANT.
		yield return StartCoroutine(popupResult.SetResultPopup(3.5f, targetCharacterInfo.Key, UIResultPopup.EType.SuperEnchant, true, selectedSlotNo));
		
		sequence.SetActive(false);
		
		ChangeState(State.RESULT_ENCHANT, false);
	}
	
	void OnNetworkCallback_OpenEquipmentSlot(Hashtable data)
	{
		// The values arrive boxed as long and are unboxed as long before narrowing; unboxing
		// straight to int or uint would throw.
		Root.Instance.UserInfo.Gold = (int)((long)data["gold"]);
		Messenger.Broadcast("OnRefreshTopMenu");

		// Replaces the target's opened-slot string with the server's value, then drops the
		// consumed material from the user's characters.
		targetCharacterInfo.OpenEquipmentSlot = (string)data["openEquipmentSlot"];
		Root.Instance.UserInfo.RemoveCharInfoByKey((uint)((long)data["materialKey"]));
		
		StartCoroutine("ProcessSuperEnchant");
	}
}
