/*
 * Runs the treasure-island battle scene. Start waits for the common UI manager, loads the play UI,
 * and sets up the battle system while it is active. It then forces every actor to Ready, enters
 * the Ready state and switches the battle system off until an OnEnableBattleSystem message turns
 * it back on. Messenger events subscribed in OnEnable feed ChangeState, which applies each state's
 * side effects and then records playState. The Result state sends the battle outcome to the
 * server, and the server reply moves the scene to Win or Defeat.
 */
using UnityEngine;
using System.Collections;

public class PlayTreasure : MonoBehaviour
{
	/// <summary>
	/// Pause is the first value, so playState reads Pause until the first ChangeState call,
	/// including when Start stops early on a UI load error.
	/// </summary>
	public enum EPlayState		{ Pause, Ready, Play, Result, Win, Defeat, Exit, }
	public BattleSystemTreasure battleSystem;
	/// <summary>
	/// Assigned at the end of ChangeState, so inside a case it still holds the previous state.
	/// </summary>
	protected EPlayState playState;

	protected UIManager commonUIManager;
	protected UIManager playUIManager;

	private void Awake()
	{
		Debug.Log("PlayArena.Awake()");

		// Forces a collection and then unloads assets that are no longer referenced, before this
		// scene's own loading starts.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	void OnEnable()
	{
		// Each listener added here is removed with the same delegate in OnDisable; the two lists
		// must stay in step or a disabled object keeps receiving broadcasts.
		Messenger<EPlayState, string, string>.AddListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.AddListener("OnStartPlayTreasure", OnStartPlayTreasure);
		Messenger.AddListener("OnReadyBattle", OnReadyBattle);
		Messenger.AddListener("OnStartBattle", OnStartBattle);
	}

	void OnDisable()
	{
		Messenger<EPlayState, string, string>.RemoveListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.RemoveListener("OnStartPlayTreasure", OnStartPlayTreasure);
		Messenger.RemoveListener("OnReadyBattle", OnReadyBattle);
		Messenger.RemoveListener("OnStartBattle", OnStartBattle);
	}	

	void OnEnableBattleSystem()
	{
		// Start leaves the battle system inactive, and this message is what reactivates it.
		battleSystem.gameObject.SetActive(true);
	}
	
	IEnumerator Start()
	{
		Debug.Log ("PlayTreasure.Start()");
		while (Root.Instance.CommonUIManager == null)				yield return null;

		commonUIManager = Root.Instance.CommonUIManager;
		
		yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
		// On a UI load error, nothing below runs: playUIManager stays unset and the battle system
		// is never initialized.
		if (SceneManager.HasError.Length > 0) yield break;

		// 모든 로딩이 종료되서야 일단 이녀석들을 활성화 시켜주세요
		playUIManager = Root.Instance.GetUIManager("[UI] Play");
		// The battle system must be active while its setup calls run; it is switched off again
		// once the Ready state is entered.
		battleSystem.gameObject.SetActive(true);


		// 초기화 준비
		battleSystem.InitAllyActor();
		battleSystem.InitEnemyActor();
		battleSystem.SetNationAndPartySkills();
		battleSystem.SpawnBattleGround();
		battleSystem.SpawnSkillEffectsForCache();

		// 모두 Ready상태보장해주세요
		battleSystem.ForceChangeStateAll("Ready");
		
		// 준비가 완료된 시점에 State 를 변화시키기
		ChangeState(EPlayState.Ready);
		// Deactivated after the Ready state so nothing plays until OnEnableBattleSystem arrives.
		battleSystem.gameObject.SetActive(false);


		// 준비가 완료되었음을 전송
		Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);

		// secondFadeIn되는 시간보다 길게해주세요.
		yield return new WaitForSeconds(2f);
	}

	void OnStartPlayTreasure()
	{
		// Entering Play makes the battle playable, restores its time scale and clears the pause
		// flag.
		ChangeState(EPlayState.Play);
	}

	void OnReadyBattle()
	{
		battleSystem.OnReadyBattleActors();
	}

	void OnStartBattle()
	{
		battleSystem.OnStartBattleActors();
	}

	/// <summary>
	/// Only Result reads wParam, as an integer result type; int.Parse throws on the default empty
	/// string, so Result must be sent with a number. lParam is not read.
	/// </summary>
	void ChangeState(EPlayState state, string wParam = "", string lParam = "")
	{
		switch (state) {
		case EPlayState.Ready:
			UIWindowManager.Instance.OnShowUIWindow("TreasureMain", true);
			Messenger.Broadcast("OnReadyTreasureMain", MessengerMode.DONT_REQUIRE_LISTENER);
			break;
			
		case EPlayState.Result:
			battleSystem.UpdateTreasureIslandInfo((EArenaResultType)int.Parse (wParam));
			
			string myJson = Root.Instance.UserInfo.TreasureIslandInfo.GetJsonUsedMyCharacterInfo();
			string enemyJson = Root.Instance.UserInfo.TreasureIslandInfo.GetJsonEnemyInfos((EArenaResultType)int.Parse (wParam));
			// Casting to int truncates the play time toward zero, so 12.7 seconds is sent as 12.
			int length = (int)BattleSystem.Instance.BattlePlayTime;
			
			// 완료 조건 체크
			string ccompletion = CompletionHelper.checkCompletion(ECompletionType.EnterTreasureIsland, "0", 1);
			
			// 승리
			if ( int.Parse(wParam) == 1 )
			{
				// Completion strings are joined with ';' only when both are non-empty: "A" and "B"
				// give "A;B", while "" and "B" give "B".
				string ccompletion2 = CompletionHelper.checkCompletion(ECompletionType.VictoryTreasureIsland, "0", 1);
				if ( ccompletion2 != string.Empty )
				{
					if ( ccompletion != string.Empty )
					{
						ccompletion = ccompletion + ";";
					}
					
					ccompletion = ccompletion + ccompletion2;
				}
			}
			else
			{
				// Any wParam other than 1 counts as a defeat here, and is sent as 0 in the call
				// below.
				string ccompletion3 = CompletionHelper.checkCompletion(ECompletionType.DefeatTreasureIsland, "0", 1);
				if ( ccompletion3 != string.Empty )
				{
					if ( ccompletion != string.Empty )
					{
						ccompletion = ccompletion + ";";
					}
					
					ccompletion = ccompletion + ccompletion3;
				}
			}
			
			if ( ccompletion != string.Empty )
			{
				// Duplicates are removed from the joined string, and the payload is added before
				// the Call below.
				ccompletion = CompletionHelper.Distinct(ccompletion);
				NetworkManager.Instance.AddPayload("checkCompletions", ccompletion);
			}
			
			// The win flag is 1 only when wParam parses to 1; the reply goes to
			// OnNetworkCallback_FinishTreasureIsland.
			NetworkManager.Instance.Call(OnNetworkCallback_FinishTreasureIsland, "TreasureIslandService.finishTreasureIsland", int.Parse(wParam) == 1 ? 1 : 0, myJson, enemyJson, length, TimeHelper.GetServerCurrentTime());
			break;
			
		case EPlayState.Win:
		case EPlayState.Defeat:
			// Win and Defeat share these steps and differ only in the bool broadcast with
			// OnTreasureEnd.
			DeviceHelper.OnVibrate();
			battleSystem.RestoreBattleTimeScale();
			battleSystem.IsPlayableBattle = false;
			
			Messenger<bool>.Broadcast("OnTreasureEnd", state == EPlayState.Win ? true : false, MessengerMode.DONT_REQUIRE_LISTENER);
			break;

		case EPlayState.Exit:
			// Resets the battle time scale to 1 and flags the window manager to restore its scene
			// window before loading the lobby.
			battleSystem.SetBattleTimeScale(1f);
			UIWindowManager.Instance.RestoreSceneWindow = true;
			SceneManager.Instance.ChangeScene("04.Lobby", true);
			break;

		case EPlayState.Pause:
			// Unlike Win and Defeat, Pause leaves IsPlayableBattle as it is.
			battleSystem.PauseTimeScale();
			battleSystem.IsPauseBattle = true;
			break;
		
		case EPlayState.Play:
			battleSystem.IsPlayableBattle = true;
			battleSystem.RestoreBattleTimeScale();
			battleSystem.IsPauseBattle = false;
			break;
		}

		playState = state;
	}
	
	void OnPlayChangeState(EPlayState state, string wParam, string lParam)
	{
		ChangeState(state, wParam, lParam);
	}


	void OnNetworkCallback_FinishTreasureIsland(Hashtable result)
	{
		battleSystem.RestoreBattleTimeScale();

		Root.Instance.UserInfo.TreasureIslandInfo.Set((Hashtable)result["treasure"]);

		// The reply's win field is cast to string before parsing, so "1" leads to Win and "0"
		// leads to Defeat.
		if (int.Parse((string)result["win"]) > 0)
			ChangeState (EPlayState.Win);
		else
			ChangeState (EPlayState.Defeat);
	}

	
}
