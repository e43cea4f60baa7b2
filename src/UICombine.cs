/*
 * Runs the character combine screen as a state machine built on FSM. The target comes from
 * uiUnit.SelectedCharacterInfo when SELECT_MATERIAL starts, and a material arrives through the
 * OnSelectedInventoryCharacter message. OnClickCombine checks the material, gold and liked flags,
 * asks for confirmation for some grades or scenarios, and then Combine sends the request with any
 * completion payload. The server reply adds the resulting character, removes both inputs, plays
 * the result popup and moves to RESULT_COMBINE, which clears the selection. Each enable restarts
 * in SELECT_MATERIAL, and CLOSE hides the panel and ends the machine.
 */
using UnityEngine;
using System.Collections;

public class UICombine : FSM<UICombine.State>
{
	public enum State
	{
		SELECT_MATERIAL					= 0,
		RESULT_COMBINE					= 1,
		CLOSE							= 2,
	}

	public UIUnit uiUnit;

	public UILabel labelDoCombine;
	public UILabel labelDesc1Value;
	public UILabel labelDesc2Value;

	public UICharacterFrameLow uiTargetCharacterFrame;
	public UICharacterFrameLow uiMaterialCharacterFrame;

	public UIResultPopup popupResult;

	public GameObject sequence;

	public CharInfo targetCharacterInfo;
	public CharInfo materialCharacterInfo;

	public override void Awake()
	{
		Debug.Log( "UICombine::Awake() : " + ( ( Listener != null ) ? Listener.name : "null" ) );
		base.Awake();
	}

	void Start () {
		
	}
	
	void Update () {
		
	}

	void OnEnable()
	{
		Debug.Log( "UICombine::OnEnable()" );
		Messenger<CharInfo>.AddListener( "OnSelectedInventoryCharacter", OnSelectedInventoryCharacter );
		// The inventory list is refreshed with the saved sort order both on open and on close.
		Messenger<ECharacterListAlign>.Broadcast( "OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign, MessengerMode.DONT_REQUIRE_LISTENER );
		ChangeState( UICombine.State.SELECT_MATERIAL );
		StartFSM();
	}

	void OnDisable()
	{
		Debug.Log( "UICombine::OnDisable()" );
		Messenger<CharInfo>.RemoveListener( "OnSelectedInventoryCharacter", OnSelectedInventoryCharacter );
		// Clears the selection so that a reopened screen starts empty.
		ResetCharacterInfo();
		Messenger<ECharacterListAlign>.Broadcast( "OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign, MessengerMode.DONT_REQUIRE_LISTENER );
		if( uiUnit != null )
		{
			uiUnit.ResetPosition();
		}
	}

	#region Message

	void OnSelectedInventoryCharacter( CharInfo charInfo )
	{
		Debug.Log( "UICombine::OnSelectedInventoryCharacter()" );
		// Picking the target itself clears the material slot instead of filling it.
		if( targetCharacterInfo.Key == charInfo.Key )
		{
			charInfo = null;
		}
		materialCharacterInfo = charInfo;

		RefreshAll();
	}

	#endregion

	#region Public

	/// <summary>
	/// Shows a message and returns false on the first failed rule. The character's grade must be
	/// below the characterGrade maximum, it must not be in a deck, and its enchant count must
	/// already have reached its grade's cap.
	/// </summary>
	public static bool CanBeMaterialFirst( CharInfo charInfo )
	{
		uint maxChangeSkillGrade = ( uint )NetworkManager.Instance.ServerProperty.GameExtraInfos<uint>( "maxes", "characterGrade" );

		if( charInfo.CharacterData.GetGRADE() >= maxChangeSkillGrade )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM", "MSG_ERROR_COMBINE_GRADE", "CONFIRM", null, string.Empty );
			return false;
		}
		if( Root.Instance.UserInfo.IsSettingDeck( charInfo ) )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM", "MSG_ERROR_MATERIAL_INDECK", "CONFIRM", null, string.Empty );
			return false;
		}

		ArrayList datas = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes","characterEnchantCountByGrade");
		int maxEnchantCount = int.Parse(datas[(int)charInfo.CharacterData.GetGRADE()].ToString());

		if( charInfo.LvEnchant < maxEnchantCount )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "MSG_ERROR_COMBINE_MAX_ENCHANT_COUNT", "CONFIRM", null, string.Empty );
			return false;
		}

		return true;
	}

	/// <summary>
	/// Adds one more rule to the first checks: when a target is set, the material must have the
	/// same grade.
	/// </summary>
	public bool CanBeMaterialSecond( CharInfo charInfo )
	{
		if( CanBeMaterialFirst( charInfo ) == false )
		{
			return false;
		}

		if( targetCharacterInfo != null )
		{
			if( targetCharacterInfo.CharacterData.GetGRADE() != charInfo.CharacterData.GetGRADE() )
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM", "MSG_ERROR_COMBINE_SAME_GRADE", "CONFIRM", null, string.Empty );
				return false;
			}
		}

		return true;
	}

	#endregion

	#region Private

	void ResetCharacterInfo()
	{
		targetCharacterInfo = null;
		materialCharacterInfo = null;
	}

	/// <summary>
	/// A flat price taken from the target's grade, or 0 when there is no target.
	/// </summary>
	int GetCostForCombine()
	{
		if( targetCharacterInfo == null )
		{
			return 0;
		}

		int grade = ( int )targetCharacterInfo.CharacterData.GetGRADE();
		ArrayList datas = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices","combineCharacterByGrade");
		
		return int.Parse(datas[grade].ToString());
	}

	#endregion

	#region State

	IEnumerator OnState_SELECT_MATERIAL()
	{
		// Each entry into this state reloads the target from uiUnit.
		targetCharacterInfo = uiUnit.SelectedCharacterInfo;
		RefreshAll();

		// Keeps the state alive until ChangeState is called.
		while( IsNotChangedState )
		{
			yield return null;
		}
	}

	IEnumerator OnState_RESULT_COMBINE()
	{
		// Clears both characters and tells UIUnit to switch to its combine result state.
		ResetCharacterInfo();
		RefreshAll();

		Messenger<UIUnit.State>.Broadcast( "OnChangeState", UIUnit.State.COMBINE_RESULT );
		
		while( IsNotChangedState )
		{
			yield return null;
		}
	}

	IEnumerator OnState_CLOSE()
	{
		Debug.Log("OnState_CLOSE " );
		// Hides the panel and then ends the state machine.
		base.gameObject.SetActive( false );
		yield return null;

		EndFSM();
	}

	#endregion

	#region UI

	void RefreshAll()
	{
		RefreshCharacterFrames();
		RefreshLabels();
	}

	void RefreshCharacterFrames()
	{
		// A missing target leaves its frame as it was, while a missing material resets the
		// material frame.
		if( targetCharacterInfo != null )
		{
			UIManagerHelper.SetCharacterFrameLow( uiTargetCharacterFrame.gameObject, targetCharacterInfo, true );
		}

		if( materialCharacterInfo != null )
		{
			UIManagerHelper.SetCharacterFrameLow( uiMaterialCharacterFrame.gameObject, materialCharacterInfo, true );
		}
		else
		{
			uiMaterialCharacterFrame.Reset();
		}
	}

	void RefreshLabels()
	{
		int result = 0;
		int cost = GetCostForCombine();
		// Format is called without arguments, so the label shows the localized text unchanged.
		labelDesc1Value.text = string.Format( Localization.Localize( "UI_LABEL_COMBINE_DESC1" ) );
		labelDesc2Value.text = string.Format( Localization.Localize( "UI_LABEL_COMBINE_DESC2" ) );
		labelDoCombine.text = cost.ToString();
	}

    #endregion

    #region Callback

    /// <summary>
    /// Joins the non-empty completion strings with ";". The grade-collection check uses the
    /// target's grade plus one; for example, a grade 3 target checks "4".
    /// </summary>
    void Combine()
    {
        string checkComplete = CompletionHelper.checkCompletion(ECompletionType.CombineCharacter, "0", 1);
        string checkCharacter = CompletionHelper.checkCompletion(ECompletionType.CollectCharacter, "0", 1);

        if (checkCharacter != string.Empty)
        {
            if (checkComplete != string.Empty)
                checkComplete += ";";

            checkComplete += checkCharacter;
        }

        string checkGradeCharacter = CompletionHelper.checkCompletion(ECompletionType.CollectCharacterByGrade, ((uint)targetCharacterInfo.GetGrade() + 1).ToString(), 1);

        if (checkGradeCharacter != string.Empty)
        {
            if (checkComplete != string.Empty)
                checkComplete += ";";

            checkComplete += checkGradeCharacter;
        }

        if (checkComplete != string.Empty)
        {
            checkComplete = CompletionHelper.Distinct(checkComplete);
            NetworkManager.Instance.AddPayload("checkCompletions", new object[] { checkComplete });
        }

        // Sends the target key and the material key; the reply goes to
        // OnNetworkCallback_CombineCharacter.
        NetworkManager.Instance.Call(OnNetworkCallback_CombineCharacter, "CharacterService.combineCharacter", targetCharacterInfo.Key, materialCharacterInfo.Key);
    }

	void OnClickCombine( GameObject obj )
	{
		if( materialCharacterInfo == null )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "MSG_ERROR_SELECT_MATERIAL", "CONFIRM", null, string.Empty );
			return;
		}

		if( Root.Instance.UserInfo.Gold < GetCostForCombine() )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null, string.Empty );
			return;
		}

		if( GameDataManager.Instance.IsLike( targetCharacterInfo.Key ) || GameDataManager.Instance.IsLike( materialCharacterInfo.Key ) )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "MSG_CANT_COMBINE_LIKED", "CONFIRM", null, string.Empty );
			return;
		}

        // A confirmation box is shown when either character has grade 4 or higher or SCENARIO 1, 2
        // or 4. Otherwise the combine is sent at once.
        if (((targetCharacterInfo.CharacterData.GetGRADE() >= 4) || (targetCharacterInfo.CharacterData.GetSCENARIO() == 1) || (targetCharacterInfo.CharacterData.GetSCENARIO() == 2) || (targetCharacterInfo.CharacterData.GetSCENARIO() == 4)) ||
            ((materialCharacterInfo.CharacterData.GetGRADE() >= 4) || (materialCharacterInfo.CharacterData.GetSCENARIO() == 1) || (materialCharacterInfo.CharacterData.GetSCENARIO() == 2) || (materialCharacterInfo.CharacterData.GetSCENARIO() == 4)))
		{
			string _str = string.Format("{0}\n\n[ff2500]{1} + {2}[-]",Localization.instance.Get("MSG_COMBINE"),targetCharacterInfo.Name,materialCharacterInfo.Name);
			MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"),	_str,	Localization.instance.Get("NO"),	Localization.instance.Get("YES"),	OnMessageBoxCallback_Combine,		string.Empty );
		}
		else
		{ 
			Combine ();
		}
	}

	public void OnMessageBoxCallback_Combine( int buttonIndex, string data )
	{
		// Index 1 is the second button passed, "YES".
		if( buttonIndex == 1 )
		{
			Combine ();
		}
	}

	void OnClickBack()
	{
		ChangeState( UICombine.State.CLOSE );
	}

	IEnumerator ProcessCombine()
	{
		sequence.SetActive( true );
		// Plays the result popup for 3.5 s, keyed by the newly selected character, before
		// switching to the result state.
		yield return StartCoroutine( popupResult.SetResultPopup( 3.5f, uiUnit.SelectedCharacterInfo.Key, UIResultPopup.EType.Combine, true) );
		sequence.SetActive( false );

		ChangeState( UICombine.State.RESULT_COMBINE );
	}

	void OnNetworkCallback_CombineCharacter( Hashtable data )
	{
		Root.Instance.UserInfo.Gold = ( int )( long )data [ "gold" ];

        uint combineCharacterID = (uint)(long)data["combineCharacterID"];
        uint combineCharacterKey = (uint)(long)data["combineCharacterKey"];

        // The new character becomes the selection before the inputs are removed, because
        // ProcessCombine reads it for the popup.
        uiUnit.SelectedCharacterInfo = Root.Instance.UserInfo.AddNewCharInfo(combineCharacterKey, combineCharacterID);

		Root.Instance.UserInfo.RemoveCharInfo( targetCharacterInfo );
		Root.Instance.UserInfo.RemoveCharInfo( materialCharacterInfo );
		
		Messenger.Broadcast( "OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER );
		// Started by name, so the string must match the coroutine's method name.
		StartCoroutine( "ProcessCombine" );
	}

	#endregion
}
