/*
 * Runs a hero tournament scene made of consecutive rounds. Start waits for the common UI, builds
 * ally and enemy actors (from the inspector arrays under LocalRoot, otherwise from game data),
 * spawns the arena, sets Ready and hides the battle object until OnEnableBattleSystem. Result with
 * wParam "1" leads to Win and any other number to Defeat. Both ask TournamentInfo.OnNextRound
 * whether another round follows, then either rebuild the actors through OnNextRoundBattle or
 * report the final outcome to the server. The reply updates ranks and trophies, and the result
 * window then opens after a delay, using isWinTournament, which is set before the request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PlayTournament : MonoBehaviour
{
	/// <summary>
	/// Pause is 0, so playState starts as Pause. Play checks for Pause to decide whether to restore
	/// the time scale.
	/// </summary>
	public enum EPlayState
	{
		Pause = 0,
		Ready,
		Play,
		Result,
		Win,
		Defeat,
		Exit
	}
	
	public string[]		allyInfos;
	public string[]		enemyInfos;

	public BattleSystemTournament	battleSystem;
	
	protected EPlayState		playState;
	
	protected UIManager commonUIManager;
	protected UIManager playUIManager;

	/// <summary>
	/// Set just before the finish request and read by its callback and by the result window to
	/// choose between the win and loss paths.
	/// </summary>
	protected bool				isWinTournament;

	public PlayTournament()
	{
	}

	void Awake()
	{
		Debug.Log("PlayTournament.Awake()");
	}

	void OnEnable()
	{
		Messenger<EPlayState, string, string>.AddListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.AddListener("OnStartPlayTournament", OnStartPlayTournament);

		Messenger.AddListener("OnReadyBattle", OnReadyBattle);
		Messenger.AddListener("OnStartBattle", OnStartBattle);
	}

	void OnDisable()
	{
		Messenger<EPlayState, string, string>.RemoveListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.RemoveListener("OnStartPlayTournament", OnStartPlayTournament);

		Messenger.RemoveListener("OnReadyBattle", OnReadyBattle);
		Messenger.RemoveListener("OnStartBattle", OnStartBattle);
	}

	private void OnEnableBattleSystem()
	{
		battleSystem.gameObject.SetActive(true);
	}

	private IEnumerator Start()
	{
		Debug.Log("PlayTournament.Start()");

		// Wait until CommonUIManager is loaded
		while (Root.Instance.CommonUIManager == null)
			yield return null;
		commonUIManager = Root.Instance.CommonUIManager;

		playUIManager = Root.Instance.GetUIManager("[UI] Play");

		// The battle object is active while actors and the arena are set up, then hidden again
		// below.
		battleSystem.gameObject.SetActive(true);

		if (Root.Instance is LocalRoot)
		{
			// The test path needs both arrays to be non-empty; otherwise no actors are built
			// before skills and the arena are set.
			if (allyInfos.Length > 0 && enemyInfos.Length > 0)
			{
				battleSystem.InitForTest(allyInfos, enemyInfos);
			}
		}
		else
		{		
			battleSystem.InitAllyActor();
			battleSystem.InitEnemyActor();
		}

		battleSystem.SetNationAndPartySkills();
		battleSystem.SpawnBattleGroundTournament();
		battleSystem.SpawnSkillEffectsForCache();
		battleSystem.ForceChangeStateAll("Ready");

		// 나머지 전투 준비를 처리한다.
		ChangeState(EPlayState.Ready, string.Empty, string.Empty);
		battleSystem.gameObject.SetActive(false);

		Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);

		// This wait comes after every step, so it only delays the end of the coroutine.
		yield return new WaitForSeconds(2.0f);
	}

	private IEnumerator OnNextRoundBattle()
	{
		// Previous actors are cleared and new ones are built from game data, so the inspector test
		// arrays play no part in later rounds.
		battleSystem.RemoveAllActors();

		battleSystem.InitAllyActor();
		battleSystem.InitEnemyActor();
		
		battleSystem.SetNationAndPartySkills();
		
		battleSystem.ForceChangeStateAll("Ready");
		
		ChangeState(EPlayState.Ready, string.Empty, string.Empty);
		
		// WaitForSeconds counts scaled time; Win and Defeat restore the battle time scale before
		// starting this coroutine.
		yield return new WaitForSeconds(2.0f);

		ChangeState(EPlayState.Play, string.Empty, string.Empty);
	}

	private void OnStartPlayTournament()
	{
		ChangeState(EPlayState.Play, string.Empty, string.Empty);
	}

	private void OnReadyBattle()
	{
		battleSystem.OnReadyBattleActors();
	}

	private void OnStartBattle()
	{
		battleSystem.OnStartBattleActors();
	}

	private void ChangeState(EPlayState state, string wParam = "", string lParam = "")
	{
		// Fetched on every call, though only Win and Defeat use it.
		TournamentInfo tournamentInfo = GameDataManager.Instance.GetTouramentInfo();

		switch (state)
		{
		case EPlayState.Ready:
			{
				UIWindowManager.Instance.OnShowUIWindow("TournamentMain", true);
				Messenger.Broadcast("OnReadyTournamentMain", MessengerMode.DONT_REQUIRE_LISTENER);
			}
			break;
		case EPlayState.Result:
			{
				battleSystem.IsPlayableBattle = false;

				// wParam must be numeric text: "1" means a win and any other number a defeat.
				// int.Parse throws on the empty default.
				int isWin = int.Parse(wParam);
				if(isWin == 1)
				{
					ChangeState(EPlayState.Win, string.Empty, string.Empty);
				}
				else
				{
					ChangeState(EPlayState.Defeat, string.Empty, string.Empty);
				}
			}
			break;
		case EPlayState.Win:
			{
				DeviceHelper.OnVibrate();

				battleSystem.RestoreBattleTimeScale();
				battleSystem.IsPlayableBattle = false;

				// If OnNextRound returns true, another round follows: the actors are rebuilt and
				// Play resumes after two seconds. If it returns false, the tournament ends and the
				// outcome is reported.
				bool result = tournamentInfo.OnNextRound(true);
				if (result == true)
				{
					StartCoroutine(OnNextRoundBattle());
					Messenger.Broadcast("OnNextRoundBattle", MessengerMode.DONT_REQUIRE_LISTENER);
				}
				else
				{
					Messenger<bool>.Broadcast("OnTournamentEnd", true, MessengerMode.DONT_REQUIRE_LISTENER);
				
					isWinTournament = true;

					var battlePlayTime = (int)BattleSystem.Instance.BattlePlayTime;
					// The arguments are the opponent's userKey, an outcome of 1 for a win (2 in
					// Defeat), the play time truncated to int, and the server's current time.
					NetworkManager.Instance.Call(OnNetworkCallback_FinishTournament, "HeroTournamentService.finishHeroTournament", new object[] {tournamentInfo.GetCurrentTargetTournamentInfo().userKey, 1, battlePlayTime, TimeHelper.GetServerCurrentTime() });
				}
			}
			break;
		case EPlayState.Defeat:
			{
				DeviceHelper.OnVibrate();

				battleSystem.RestoreBattleTimeScale();
				battleSystem.IsPlayableBattle = false;

				bool result = tournamentInfo.OnNextRound(false);
				if (result == true)
				{
					StartCoroutine(OnNextRoundBattle());
					Messenger.Broadcast("OnNextRoundBattle", MessengerMode.DONT_REQUIRE_LISTENER);
				}
				else
				{
					Messenger<bool>.Broadcast("OnTournamentEnd", false, MessengerMode.DONT_REQUIRE_LISTENER);

					isWinTournament = false;

					var battlePlayTime = (int)BattleSystem.Instance.BattlePlayTime;
					NetworkManager.Instance.Call(OnNetworkCallback_FinishTournament, "HeroTournamentService.finishHeroTournament", new object[] {tournamentInfo.GetCurrentTargetTournamentInfo().userKey, 2, battlePlayTime, TimeHelper.GetServerCurrentTime() });

				}
			}
			break;
		case EPlayState.Exit:
			battleSystem.RestoreBattleTimeScale();

			UIWindowManager.Instance.AddReservedEnableUIWindow(new string[] { "LobbyMain", "HeroTournament" });
			SceneManager.Instance.ChangeScene("04.Lobby", true);
			break;
		case EPlayState.Pause:
		{
			battleSystem.PauseTimeScale();
			// Pause sets only the pause flag and leaves IsPlayableBattle as it was.
			battleSystem.IsPauseBattle = true;
		}
		break;
		case EPlayState.Play:
		{	
			// The time scale is restored only when resuming from Pause; going from Ready to Play
			// keeps the current scale.
			if (playState == EPlayState.Pause)
				battleSystem.RestoreBattleTimeScale();
			battleSystem.IsPlayableBattle = true;
			battleSystem.IsPauseBattle = false;
		}
		break;
		}

		playState = state;
	}

	private void OnNetworkCallback_FinishTournament(Hashtable result)
	{
		TournamentInfo tournamentInfo = GameDataManager.Instance.GetTouramentInfo();
		// These three fields are read before the error check, so every response must carry them.
		// Numbers arrive boxed as long, so they are unboxed to long before being narrowed to int.
		tournamentInfo.endPlayTime = DateTime.ParseExact((string)result["endPlayTime"], "yyyy-MM-dd HH:mm:ss", null);
		tournamentInfo.accumTrophy = (int)(long)result["accumTrophy"];
		tournamentInfo.lastAccumTrophyUpdateTime = DateTime.ParseExact((string)result["lastAccumTrophyUpdateTime"], "yyyy-MM-dd HH:mm:ss", null);

		bool isError = false;

		if (result.ContainsKey("error") == false)
		{
			// The rank before the match is kept in prevRank, won or lost, for the result's change.
			tournamentInfo.prevRank = tournamentInfo.rank;
			if( isWinTournament)
			{
				// On a win the user takes targetRank; the opponent gets rank.
				tournamentInfo.rank = (int)(long)result["targetRank"];
				tournamentInfo.GetCurrentTargetTournamentInfo().rank = (int)(long)result["rank"];
			}
		}
		else
		{
			// On error, the retry table is replaced from the response and a notice about the
			// target's changed rank is shown. Ranks are left as they were.
			Root.Instance.UserInfo.DungeonRetry = (Hashtable)result["dungeonRetry"];	

			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_GAME_TOURNAMENT_CHANGED_TARGETRANK", "CONFIRM",
				null, string.Empty);

			isError = true;
		}

		//show result.
		StartCoroutine(OnShowTournamentResult(3.0f, isError));
	}

	private IEnumerator OnShowTournamentResult(float delayTime, bool isError)
	{
		// With a zero or negative delay, the window opens at once.
		if (delayTime > 0.0f)
			yield return new WaitForSeconds(delayTime);

		Messenger.Broadcast("OnHideTournamentResultUI", MessengerMode.DONT_REQUIRE_LISTENER);

		UIWindow window = UIWindowManager.Instance.OnShowUIWindow("TournamentResult", true);
		// The window must carry a UITournamentResult component. isError marks that the response
		// held an error key.
		window.GetComponent<UITournamentResult>().Set(isWinTournament, isError);		
	}

	private void OnPlayChangeState(EPlayState state, string wParam, string lParam)
	{
		ChangeState(state, wParam, lParam);
	}
}
