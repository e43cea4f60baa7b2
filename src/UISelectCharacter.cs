/*
 * Handles nation selection before entering the game. Clicking a nation button highlights it,
 * resets the others and, after a delay, opens the CharacterInfo window for that nation. The
 * nickname window reads currentNation when it creates the account. Confirming leads a new user to
 * nickname creation and a logged-in user to the lobby.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class UISelectCharacter : UIManager 
{
	public UIDraggablePanel dragPanelCharacterList;
	public UICenterOnChild centerOnChild;

	public GameObject[] selectCharacter;
	public GameObject buffDesc;
    public GameObject nationSkillInfo;

	public ENation currentNation;
	private int currentCharacterIndex;
	
	void RefreshLabels()
	{
		base.RefreshLabels();
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	void OnEnable()
	{
		Messenger< string >.Broadcast( "PlaySound", "Unit", MessengerMode.DONT_REQUIRE_LISTENER );
	}

	void OnDisable()
	{
		Messenger< string >.Broadcast( "StopSound", "Unit", MessengerMode.DONT_REQUIRE_LISTENER );
	}

	void RefreshCharacterState()
	{
        if (Root.Instance == null) return;
	}		

	/// <summary>
	/// Follows the first actor's upgrade chain to its last stage. Returns null when the nation has
	/// no first actor.
	/// </summary>
	DataActor GetMainCharacterByNation( DataNation nation )
	{
		DataActor result = nation.GetACTOR_ID( 0 );
		if( result != null )
		{
            while (result.GetUPGRADE_CHAR_ID() != null)
            {
                result = result.GetUPGRADE_CHAR_ID();
            }
			return result;
		}

		return null;
	}


	void OnSelectCharacter( int index )
	{
    }

	void onDragStarted()
	{
	}

	void onDragFinished()
	{
		int index = UIManagerHelper.GetDragPanelIndex( dragPanelCharacterList.gameObject );
		// Selection only fires when the drag ends on an index different from the current one.
		if( currentCharacterIndex != index )
		{
			currentCharacterIndex = index;
			OnSelectCharacter( index );
		}
	}

	void OnClickSelectCharacter( GameObject go )
	{
		// Nickname 화면으로 넘어간다
		if( !Root.Instance.isLoginUser )
		{			
			UIWindowManager.Instance.OnShowUIWindow( "CreateNickname", true );
		}
		else if( Root.Instance.UserInfo.HaveNation( currentNation ) )
		{
			if( (int)currentNation == Root.Instance.UserInfo.SelectedNation )
				SceneManager.Instance.ChangeScene( "04.Lobby", true );
		}
	}

	void OnClickSelectNation( GameObject go )
	{
		// Button objects must be named exactly after ENation members, or Enum.Parse throws.
		ENation nation = (ENation)Enum.Parse( typeof( ENation ), go.name );

		if( currentNation == nation )
			return;

		for( int i=0;i<selectCharacter.Length; i++ )
		{
			if( selectCharacter[ i ] != go )
			{
				XSUIState currentUIState = selectCharacter[ i ].GetComponentInChildren< XSUIState >();
				currentUIState.SetActive( "Normal" );
			}
		}
		switch( nation )
		{
            case ENation.SaintWest:
				break;
            case ENation.Green:
				break;
            case ENation.Wasted:
				break;
            case ENation.Marinos:
				break;
            case ENation.Estoris:
				break;
		}

		Debug.LogError( nation.ToString() + ", go : " + go.name );

		// 1. 위치 이동 -> 선택된 캐릭터는 전면에 
		// 2. 선택된 캐릭터 정보를 보여준다
		
		// 1.
		XSUIState uiState = go.GetComponentInChildren< XSUIState >();
		uiState.SetActive( "Selected" );

		// 2.
		StopAllCoroutines();
		StartCoroutine( OnSelectCharacterInfo( go, nation ) );

		currentNation = nation;
	}

	IEnumerator OnSelectCharacterInfo( GameObject go, ENation nation )
	{
		// This runs before currentNation is updated, and the early return guarantees a different
		// nation, so the wait is one second on this path.
		float waitTime = ( currentNation != nation ) ? 1f : 0f;
		
		yield return new WaitForSeconds( waitTime );
		
		UIWindow win = UIWindowManager.Instance.GetUIWindow( "CharacterInfo" );
        // If the window is already open, no new nation is broadcast.
        if (!win.gameObject.activeSelf)
        {
            UIWindowManager.Instance.OnShowUIWindow("CharacterInfo", true);
            Messenger<ENation>.Broadcast("OnSelectCharacterInfo", nation);
        }
	}
}
