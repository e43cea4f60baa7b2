/*
 * Drives a raid scene from loading to exit in response to Messenger events. Start waits for the
 * common UI, loads the play UI, builds the battle system for the raid's dungeon, puts every actor
 * in Ready and then hides the battle object until another message enables it. Network and battle
 * events (disconnect, errors, user removal, battle finish) feed into ChangeState, which applies
 * each EPlayState's side effects and records playState. playState is shared: the error and
 * disconnect handlers ignore events once it reaches Result or later, and ChangeState skips a
 * repeat of the current state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayRaid : MonoBehaviour
{
	/// <summary>
	/// The order matters. Result, Win, Defeat and Exit sit above Pause, Ready and Play, which the
	/// &gt;= Result checks in OnDisconnect and OnError rely on. None is the default value of
	/// playState before any ChangeState call.
	/// </summary>
	public enum EPlayState
	{
		None = 0,
		Pause,
		Ready,
		Play,
		Result,
		Win,
		Defeat,
		Exit
	}

	public BattleSystemRaid	battleSystem;
	
	/// <summary>
	/// Written only at the end of ChangeState. It starts as None, so the first ChangeState(Ready)
	/// passes the same-state check.
	/// </summary>
	protected EPlayState			playState;
	/// <summary>
	/// Fetched once in Start; its dungeonID sizes the battle system, and its mode decides how
	/// Result is handled.
	/// </summary>
	protected RaidInfo				raidInfo;

	protected UIManager commonUIManager;
	protected UIManager playUIManager;

	public PlayRaid()
	{
		
	}

	void Awake()
	{
		Debug.Log("PlayRaid.Awake()");
	}

	void OnEnable()
	{
		// Every listener added here is removed in OnDisable with the same type arguments, so a
		// disabled object gets none of these messages.
		Messenger<EPlayState, string, string>.AddListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.AddListener("CompletedLoadingUI", CompletedLoadingUI);
		Messenger.AddListener("OnStartPlayRaid", OnStartPlayRaid);
		Messenger.AddListener("OnReadyBattle", OnReadyBattle);
		Messenger.AddListener("OnStartBattle", OnStartBattle);
		Messenger.AddListener("OnDisconnect", OnDisconnect);
		Messenger<int, string>.AddListener("OnError", OnError);
		Messenger<int, EChannelOutType>.AddListener("OnOutUser", OnOutUser);
		Messenger<EBattleResultType>.AddListener("OnFinishBattle", OnFinishBattle);
	}

	void OnDisable()
	{
		Messenger<EPlayState, string, string>.RemoveListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.RemoveListener("CompletedLoadingUI", CompletedLoadingUI);
		Messenger.RemoveListener("OnStartPlayRaid", OnStartPlayRaid);
		Messenger.RemoveListener("OnReadyBattle", OnReadyBattle);
		Messenger.RemoveListener("OnStartBattle", OnStartBattle);
		Messenger.RemoveListener("OnDisconnect", OnDisconnect);
		Messenger<int, EChannelOutType>.RemoveListener("OnOutUser", OnOutUser);
		Messenger<int, string>.RemoveListener("OnError", OnError);
		Messenger<EBattleResultType>.RemoveListener("OnFinishBattle", OnFinishBattle);
	}

	private void OnDisconnect()
	{
		// Once the raid has a result or is exiting, a dropped battle-server connection is ignored.
		if (playState >= EPlayState.Result)
			return;

		Debug.LogError("PlayRaid::OnDisconnect() : " + playState);
		Root.Instance.CommonUIManager.HideServerLoading();
		// Confirming the box goes through OnMessageBoxCallback_Error to Exit. Until then, Pause
		// freezes the battle time scale.
		MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_BATTLESERVER_DISCONNECT", "CONFIRM",
			new MessageBox.buttonDelegate(OnMessageBoxCallback_Error), string.Empty);
		ChangeState(EPlayState.Pause, string.Empty, string.Empty);
	}

	public void OnOutUser(int userKey, EChannelOutType outType)
	{
		// 내가 퇴장된 경우는 로비로 이동시킨다
		if (userKey == Root.Instance.UserInfo.Key)
		{
			ChangeState(EPlayState.Exit, string.Empty, string.Empty);
			return;
		}
	}

	public void OnError(int errorCode, string errorMessgae)
	{
		if (playState >= EPlayState.Result)
			return;

		// The numeric code becomes its Protocol.ErrorCode name, which is also used as a
		// localization key. If localizing it returns the name unchanged, the server's own message
		// is shown as text. Otherwise the key-based helper shows the localized entry. Either way,
		// confirming leads to Exit.
		string errorKey = ((Protocol.ErrorCode)errorCode).ToString();
		if (Localization.Localize(errorKey) == errorKey)
		{
			MessageBoxHelper.ShowMessageBox_OneButton(Localization.Localize("ALERT"), errorMessgae, Localization.Localize("CONFIRM"),
				new MessageBox.buttonDelegate(OnMessageBoxCallback_Error), errorKey);
		}
		else
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", errorKey, "CONFIRM",
				new MessageBox.buttonDelegate(OnMessageBoxCallback_Error), errorKey);
		}
		// Runs after either message box is queued, so both paths clear the server loading
		// indicator.
		Root.Instance.CommonUIManager.HideServerLoading();
	}

	private void OnFinishBattle(EBattleResultType battleResultType)
	{
		Root.Instance.CommonUIManager.HideServerLoading();

		if (battleResultType == EBattleResultType.Lose)
		{
			// Play time is truncated before sending, e.g. 93.8 becomes 93.
			var battlePlayTime = (int)BattleSystem.Instance.BattlePlayTime;
			// The exit request is sent while Defeat is applied locally; its callback only restores
			// the battle time scale.
			NetworkManager.Instance.Call(OnNetworkCallback_ExitRaid, "RaidService.exitRaid", new object[] { battlePlayTime });

			ChangeState(EPlayState.Defeat, string.Empty, string.Empty);
		}
		else if (battleResultType == EBattleResultType.Win)
		{
			// A win opens reward selection and notifies the battle system without calling
			// ChangeState, so playState is not changed here.
			UIWindowManager.Instance.OnShowUIWindow("SelectRewardRaid", true);
			battleSystem.OnKillRaidMonster();
		}
		
		// Runs for every result type, including values other than Win and Lose.
		battleSystem.IsPlayableBattle = false;
	}

	private void OnMessageBoxCallback_Error(int buttonIndex, string data)
	{
		// Any button press ends in Exit, which disconnects and, unless already in the lobby,
		// returns there.
		ChangeState(EPlayState.Exit, string.Empty, string.Empty);
	}

	private IEnumerator Start()
	{
		Debug.Log("PlayRaid.Start()");

		// Wait until CommonUIManager is loaded
		while (Root.Instance.CommonUIManager == null)
			yield return null;
		commonUIManager = Root.Instance.CommonUIManager;
		
		// ... load Play User UI (from asset bundle)
		yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
		// A load failure stops setup here. playState stays None, the battle system is never
		// created and OnLoadedSceneObject is never broadcast.
		if (SceneManager.HasError.Length > 0)
		{
			yield break;
		}
		playUIManager = Root.Instance.GetUIManager("[UI] Play");
		
		raidInfo = GameDataManager.Instance.GetRaidInfo();

		// Battle System 생성
		yield return StartCoroutine(battleSystem.CreateBattleSystem((uint)raidInfo.dungeonID));
		
		// All Actor를 Ready 상태로 변경시킨다.
		battleSystem.ForceChangeStateAll("Ready");

		// 나머지 전투 준비를 처리한다.
		ChangeState(EPlayState.Ready, string.Empty, string.Empty);
		// Hidden only after Ready setup has run; OnEnableBattleSystem shows it again.
		battleSystem.gameObject.SetActive(false); 

		Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void CompletedLoadingUI()
	{
		// If Start has already reached Ready, the same-state check turns this into a no-op, so
		// RaidMain and OnReadyRaidMain happen once. With playState still None, e.g. after a failed
		// UI load, this call does the Ready setup itself.
		ChangeState(EPlayState.Ready, string.Empty, string.Empty);
	}

	private void OnEnableBattleSystem()
	{
		battleSystem.gameObject.SetActive(true);
	}

	private void OnStartPlayRaid()
	{
		Debug.LogError("OnStartPlayRaid");
		ChangeState(EPlayState.Play, string.Empty, string.Empty);
	}

	private void OnReadyBattle()
	{
		battleSystem.OnReadyBattleActors();

		Debug.LogError("OnReadyBattle()");
	}

	private void OnStartBattle()
	{
		Debug.LogError("OnStartBattle()");
		// Actors are started before Play marks the battle playable.
		battleSystem.OnStartBattleActors();

		ChangeState(EPlayState.Play, string.Empty, string.Empty);
	}

	private void ChangeState(EPlayState state, string wParam = "", string lParam = "")
	{
		// Repeats are dropped, e.g. Ready while already Ready runs no setup.
		if (playState == state)
			return;

		switch (state)
		{
		case EPlayState.Ready:
			{
				AutomaticDef.Option.instance.raid.Enter();
				UIWindowManager.Instance.OnShowUIWindow("RaidMain", true);
				Messenger.Broadcast("OnReadyRaidMain", MessengerMode.DONT_REQUIRE_LISTENER);
			}
			break;
		case EPlayState.Result:
			{
				battleSystem.IsPlayableBattle = false;
				Time.timeScale = 1.0f;
				// wParam must hold the numeric value of an EBattleResultType as text. int.Parse
				// throws on anything else, including the empty default.
				EBattleResultType battleResult = (EBattleResultType)int.Parse(wParam);
				if(this.raidInfo.mode == RaidInfo.Mode.Multi)
				{
					// Multi raids leave the outcome to the battle server; Guild raids end at once;
					// other modes branch on the result here.
					NetworkManager.BattleInterface.SendFinishBattle(battleResult);
				}
				else if(this.raidInfo.mode == RaidInfo.Mode.Guild)
				{
					battleSystem.RestoreBattleTimeScale();
					battleSystem.IsPlayableBattle = false;
					Messenger<bool>.Broadcast("OnRaidEnd", battleResult == EBattleResultType.Win, MessengerMode.DONT_REQUIRE_LISTENER);
				}
				else
				{
					// In Single and other modes, a win opens reward selection. A loss goes through
					// Defeat, which restores the time scale and broadcasts OnRaidEnd(false).
					if (battleResult == EBattleResultType.Win)
					{
						UIWindowManager.Instance.OnShowUIWindow("SelectRewardRaid", true);
					}
					else
					{
						ChangeState (EPlayState.Defeat, string.Empty, string.Empty);
					}
				}
			}
			break;
		// Win and Defeat differ only in the flag sent with OnRaidEnd.
		case EPlayState.Win:
			{
				battleSystem.RestoreBattleTimeScale();
				battleSystem.IsPlayableBattle = false;
				Messenger<bool>.Broadcast("OnRaidEnd", true, MessengerMode.DONT_REQUIRE_LISTENER);
			}
			break;
		case EPlayState.Defeat:
			{
				battleSystem.RestoreBattleTimeScale();
				battleSystem.IsPlayableBattle = false;
				Messenger<bool>.Broadcast("OnRaidEnd", false, MessengerMode.DONT_REQUIRE_LISTENER);
			}
			break;
		case EPlayState.Exit:
			{
				// Disconnecting and restoring the time scale always run; the window and automation
				// handling below runs only outside the lobby scene.
				NetworkManager.BattleInterface.BattleServer.Disconnect();
				battleSystem.RestoreBattleTimeScale();

				if (!SceneManager.Instance.IsLobby())
				{
					var raidMode = GameDataManager.Instance.GetRaidInfo().mode;
					// With a navigated dungeon, scene windows are restored for every mode and the
					// windows to close depend on mode. Without one, Multi restores them, Single
					// does not, and other modes leave RestoreSceneWindow unchanged.
					if(UIMaterialNavigate.navigatedDungeonID != 0)
					{
						if (raidMode == RaidInfo.Mode.Multi && AutomaticDef.Option.instance.raid.active && wParam == "defeat")
						{
							UIWindowManager.Instance.AddReservedDisableUIWindow(new string[] { "SelectRaid" });
							// attempt is true only when bit 0 of ignore is clear: ignore 2 gives 2
							// & 1 = 0, so true, and ignore 3 gives 1, so false.
							AutomaticDef.Option.instance.raid.attempt = (AutomaticDef.Option.instance.raid.ignore & 1) <= 0;
						}
						else if (raidMode == RaidInfo.Mode.Single)
						{
							UIWindowManager.Instance.AddReservedDisableUIWindow(new string[] { "SelectRaid", "Raid", "SingleRaid" });
						}
						UIWindowManager.Instance.RestoreSceneWindow = true;
					}
					else if (raidMode == RaidInfo.Mode.Multi)
					{
						UIWindowManager.Instance.AddReservedDisableUIWindow(new string[] { "SelectRaid" });

						if (AutomaticDef.Option.instance.raid.active && wParam == "defeat")
						{
							AutomaticDef.Option.instance.raid.attempt = (AutomaticDef.Option.instance.raid.ignore & 1) <= 0;
						}
						UIWindowManager.Instance.RestoreSceneWindow = true;
					}
					else if (raidMode == RaidInfo.Mode.Single)
					{					
						UIWindowManager.Instance.RestoreSceneWindow = false;
					}

					// A positive repeat caps automatic runs: with repeat 5, current 5 exits
					// automation. A repeat of 0 skips this check.
					if (AutomaticDef.Option.instance.raid.repeat > 0 && AutomaticDef.Option.instance.raid.current >= AutomaticDef.Option.instance.raid.repeat)
					{
						AutomaticDef.Option.instance.raid.Exit();
					}
					// "quit" ends automation whatever the counters hold.
					if (wParam == "quit")
					{
						AutomaticDef.Option.instance.raid.Exit();
					}
					SceneManager.Instance.ChangeScene("04.Lobby", true);
				}
			}
			break;
		case EPlayState.Pause:
		{
			// Pause only freezes time and leaves IsPlayableBattle as it was.
			battleSystem.PauseTimeScale();
		}
		break;
		case EPlayState.Play:
		{	
			battleSystem.IsPlayableBattle = true;
		}
		break;
		}

		// Stored after the side effects, so code in the switch still sees the previous state.
		playState = state;
	}

	private void OnPlayChangeState(EPlayState state, string wParam, string lParam)
	{
		// Message entry point. wParam carries the numeric result for Result and "defeat" or "quit"
		// for Exit.
		ChangeState(state, wParam, lParam);
	}

	private void OnNetworkCallback_ExitRaid(Hashtable result)
	{
		battleSystem.RestoreBattleTimeScale();
	}
}
