/*
 * Runs one arena match scene. Start waits for the common UI, loads the play UI, builds both teams,
 * spawns the battleground, readies the actors and enters Ready. Messages then drive the match from
 * Play to Result. For non-friendship matches, the win or loss is settled by the server's reply.
 * ChangeState reads playState as the previous state and overwrites it only after the switch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class PlayArena : MonoBehaviour {
	/// <summary>
	/// Used only under a local root, and only when both arrays are non-empty, to build test teams.
	/// </summary>
	public string[] allyInfos;
	public string[] enemyInfos;
	public BattleSystemArena battleSystem											= null;

	public enum EPlayState {
		Pause,
		
		Ready,
		
		Play,
		
		Result,
		
		Win,
		
		Defeat,

		Exit,
	}
	
	/// <summary>
	/// The enum order matters, because Result compares against it: Pause, Ready and Play come
	/// before Result.
	/// </summary>
	protected EPlayState playState													= new EPlayState();
	
	protected UIManager commonUIManager												= null;
	protected UIManager playUIManager												= null;
	
	// Override
	
	void Awake() {
		Debug.Log("PlayArena.Awake()");
	
		// Frees memory and assets from the previous scene before the arena loads.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// These message handlers are paired with removals in OnDisable.
	/// </summary>
	void OnEnable() {
		Messenger<EPlayState, string, string>.AddListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.AddListener("OnStartPlayArena", OnStartPlayArena);
		Messenger.AddListener("OnReadyBattle", OnReadyBattle);
		Messenger.AddListener("OnStartBattle", OnStartBattle);
	}
	
	void OnDisable() {
		Messenger<EPlayState, string, string>.RemoveListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.RemoveListener("OnStartPlayArena", OnStartPlayArena);
		Messenger.RemoveListener("OnReadyBattle", OnReadyBattle);
		Messenger.RemoveListener("OnStartBattle", OnStartBattle);
	}
	
	/// <summary>
	/// Unlike the dungeon scene, this enables the battle system in any state.
	/// </summary>
	void OnEnableBattleSystem() {
		battleSystem.gameObject.SetActive(true);
	}
	
	IEnumerator Start() {
		Debug.Log("PlayArena.Start()");

		// Waits frame by frame until the common UI manager exists.
		while (Root.Instance.CommonUIManager == null) {
			yield return null;
		}
		
		commonUIManager = Root.Instance.CommonUIManager;

		yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
		// Aborts setup if loading the play UI reported an error.
		if (SceneManager.HasError.Length > 0) {
			yield break;
		}

		playUIManager = Root.Instance.GetUIManager("[UI] Play");
		
		// The battle object must be active while actors and effects are created. It is turned off
		// again after Ready.
		battleSystem.gameObject.SetActive(true);
		
		if (Root.Instance is LocalRoot) {
			if (allyInfos.Length > 0 && enemyInfos.Length > 0) {
				battleSystem.InitForTest(allyInfos, enemyInfos);
			}
		}
		else {
			// Outside a local root, both teams come from the battle system's own initialisation
			// instead of the inspector arrays.
			battleSystem.InitAllyActor();
			battleSystem.InitEnemyActor();
		}
		
		battleSystem.SetNationAndPartySkills();
		battleSystem.SpawnBattleGroundPVP();
		battleSystem.SpawnSkillEffectsForCache();

		// Forces every actor into its ready state before the scene enters Ready.
		battleSystem.ForceChangeStateAll("Ready");
		
		ChangeState(EPlayState.Ready);
		
		battleSystem.gameObject.SetActive(false);

		Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);
		yield return new WaitForSeconds(2.0f);
	}
	
	void OnStartPlayArena() {
		ChangeState(EPlayState.Play);
	}
	
	void OnReadyBattle() {
		battleSystem.OnReadyBattleActors();
	}
	
	void OnStartBattle() {
		battleSystem.OnStartBattleActors();
	}

	void ChangeState(EPlayState state, string wParam = "", string lParam = "") {		
		switch (state) {
		// Opens the arena window and notifies it that the match is ready.
		case EPlayState.Ready:
			UIWindowManager.Instance.OnShowUIWindow("ArenaMain", true);
			Messenger.Broadcast("OnReadyArenaMain", MessengerMode.DONT_REQUIRE_LISTENER);
			break;
			
		case EPlayState.Result: {
			// Stops play first, so no actions happen while the result is resolved.
			battleSystem.IsPlayableBattle = false;

			bool isFriendShip = GameDataManager.Instance.GetArenaInfo().isFriendship;	
			if(isFriendShip == false)
			{	
				// Builds a ';' list of non-empty completion results: EnterArena, then VictoryArena
				// or DefeatArena, then BuffArenaPoint. For example, "A", "" and "B" become "A;B".
				string completeV = CompletionHelper.checkCompletion (ECompletionType.EnterArena, "0", 1);
				// wParam "1" means a win, and any other integer means a loss. A non-integer
				// throws.
				if (int.Parse (wParam) == 1) {
					string completeDD = CompletionHelper.checkCompletion (ECompletionType.VictoryArena, "0", 1);
					if (completeDD != string.Empty) {
						if (completeV != string.Empty)
							completeV += ";";
						completeV += completeDD;
					}
				} else {
					string completeDD = CompletionHelper.checkCompletion (ECompletionType.DefeatArena, "0", 1);
					if (completeDD != string.Empty) {
						if (completeV != string.Empty)
							completeV += ";";
						completeV += completeDD;
					}
				}
				
				string completeD = CompletionHelper.checkCompletion (ECompletionType.BuffArenaPoint, "0", 1);
				if (completeD != string.Empty) {
					if (completeV != string.Empty)
						completeV += ";";
					completeV += completeD;
				}
				
				// The joined list is deduplicated and added as a payload before the finish request
				// below.
				if (completeV != string.Empty) {
					completeV = CompletionHelper.Distinct (completeV);
					NetworkManager.Instance.AddPayload ("checkCompletions", new object[] {
						completeV
					});
				}
				
				
				int playTime = (int)BattleSystem.Instance.BattlePlayTime;
				// Sends the finish request only while the previous state is before Result, so a
				// repeated Result does not report the match twice.
				if (playState < EPlayState.Result) {
					int AttackPower = Root.Instance.UserInfo.GetCurrentDeckInfo().GetAttackPower();
					NetworkManager.Instance.Call (
						OnNetworkCallback_FinishArena,
						"ArenaService.finishArena", 
						GameDataManager.Instance.GetArenaInfo ().enemyKey,
						int.Parse (wParam),
						int.Parse (wParam) == 1 ? GameDataManager.Instance.GetArenaInfo ().myUserInfo.consecutiveWin + 1 : 0,
						Root.Instance.UserInfo.GetCurrentDeckInfo ().GetDeckCharacterKeys (),
						playTime,
						TimeHelper.GetServerCurrentTime (), 
						AttackPower
					);
				}
			}
			else {
				// Friendship matches skip the server and go straight to Win or Defeat.
				if (int.Parse (wParam) == 1) {
					ChangeState(EPlayState.Win);
				} else {
					ChangeState(EPlayState.Defeat);
				}
			}

			break;
		}
			
		// Win and Defeat differ only in the flag sent with "OnArenaEnd".
		case EPlayState.Win:
			DeviceHelper.OnVibrate();
			
			battleSystem.RestoreBattleTimeScale();
			battleSystem.IsPlayableBattle = false;
			
			Messenger<bool>.Broadcast("OnArenaEnd", true, MessengerMode.DONT_REQUIRE_LISTENER);
			
			break;
			
		case EPlayState.Defeat:
			DeviceHelper.OnVibrate();
			
			battleSystem.RestoreBattleTimeScale();
			battleSystem.IsPlayableBattle = false;
			
			Messenger<bool>.Broadcast("OnArenaEnd", false, MessengerMode.DONT_REQUIRE_LISTENER);
			
			break;

		case EPlayState.Exit:
			battleSystem.RestoreBattleTimeScale();
			
			// Queues the lobby and arena windows to open after the lobby scene loads.
			UIWindowManager.Instance.AddReservedEnableUIWindow(new []{ "LobbyMain", "Arena" });
			SceneManager.Instance.ChangeScene("04.Lobby", true);
			
			break;

		case EPlayState.Pause:
			// Pausing uses the battle system's time scale, and Play restores it.
			battleSystem.PauseTimeScale();
			battleSystem.IsPauseBattle = true;
			break;
			
		case EPlayState.Play:
			// Restores the time scale only when resuming from Pause, which is why this reads
			// playState before it is overwritten.
			if (playState == EPlayState.Pause)
				battleSystem.RestoreBattleTimeScale();
			battleSystem.IsPlayableBattle = true;
			battleSystem.IsPauseBattle = false;
			break;
		}
		
		playState = state;
	}
	
	void OnPlayChangeState(EPlayState state, string wParam, string lParam) {
		ChangeState(state, wParam, lParam);
	}

	/// <summary>
	/// Applies the server's match result. The outcome comes from the server's consecutive win count
	/// rather than from the local wParam.
	/// </summary>
	void OnNetworkCallback_FinishArena(Hashtable result) {
		battleSystem.RestoreBattleTimeScale();

		// 데이터 맵 확인
		Hashtable serverResult = (Hashtable)result["result"];
		// Logs every field of the server result.
		foreach (string key in serverResult.Keys) {
			UnityEngine.Debug.Log(string.Format("[Recv_ArenaResult] {0} = {1}", key, serverResult[key]));
		}
		
		// 디비 반영
		int rank = (int)(long)result["rank"];
		// Values in the inner result map are strings and are parsed, while rank at the top level
		// is a boxed long.
		GameDataManager.Instance.GetArenaInfo().myUserInfo.arenaPoint = int.Parse((string)serverResult["arenaPoint"]);
		GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList = (int)rank;

		uint battleResult = 0;
		// A count above 0 means a win and stores battleResult 1. Otherwise the match is a loss and
		// stores 2.
		if (int.Parse((string)serverResult["consecutiveWin"]) > 0) {
			FenvirioSDKManager.IncrementEvent(ECompletionType.VictoryArena, 1);

			battleResult = 1;
			ChangeState(EPlayState.Win);
		}
		else {
			battleResult = 2;
			ChangeState(EPlayState.Defeat);
		}
		GameDataManager.Instance.GetArenaInfo().battleResult = battleResult;
		GameDataManager.Instance.GetArenaInfo().rank = (int)rank;
		
		// The match count is incremented locally rather than read from the server.
		Root.Instance.UserInfo.ArenaRecord.totalMatchCount++;

		// The ally point total is parsed from the value's string form.
		Root.Instance.UserInfo.SetAllyPoint(int.Parse(serverResult["allyPoint"].ToString()));

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		
		// Posts the total arena points to the arena leaderboard.
		int arenaPoint = int.Parse((string)serverResult["totalArenaPoint"]);
		FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Arena, arenaPoint);
	}
}
