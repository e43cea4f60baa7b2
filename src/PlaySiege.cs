/*
 * Runs a siege battle scene. Start releases unused assets, waits for the common UI, loads the play
 * UI, resets the battle info from GameDataManager and builds the battle system from its ID, then
 * hides the battle object and announces that the scene is loaded. Messenger events then enable the
 * battle object, ready and start its actors, and drive ChangeState. ChangeState switches the
 * playable and paused flags and the time scale for each EPlayState, and leaves for the lobby on
 * Exit. It has no same-state check, so a repeated call redoes its side effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PlaySiege : MonoBehaviour
{
	/// <summary>
	/// Pause is 0, so playState starts as Pause before any ChangeState call.
	/// </summary>
	public enum EPlayState
	{
		Pause = 0,
		Ready,
		Play,
		Result,
		Exit
	}
	
	public string[]		allyInfos;
	public string[]		enemyInfos;

	protected BattleInfo	battleInfo;
	
	public BattleSystemSiege	battleSystem;
	
	protected EPlayState		playState;

	protected UIManager commonUIManager;

	public PlaySiege()
	{
		
	}

	void Awake()
	{
		Debug.Log("PlaySiege.Awake()");
	}

	void OnEnable()
	{
		// Each listener added here is removed in OnDisable with the same signature.
		Messenger<EPlayState, string, string>.AddListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.AddListener("CompletedLoadingUI", CompletedLoadingUI);
	
		Messenger.AddListener("OnReadyBattle", OnReadyBattle);
		Messenger.AddListener("OnStartBattle", OnStartBattle);
	}

	void OnDisable()
	{
		Messenger<EPlayState, string, string>.RemoveListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.RemoveListener("CompletedLoadingUI", CompletedLoadingUI);
		
		Messenger.RemoveListener("OnReadyBattle", OnReadyBattle);
		Messenger.RemoveListener("OnStartBattle", OnStartBattle);
	}

	private IEnumerator Start()
	{
		// Unused assets are unloaded and a collection is forced before the new scene's data is
		// loaded.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		Debug.Log("PlaySiege.Start()");

		// Wait until CommonUIManager is loaded
		while (Root.Instance.CommonUIManager == null)
			yield return null;
		commonUIManager = Root.Instance.CommonUIManager;

		// ... load Play User UI (from asset bundle)
		yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
		// On a load failure, setup stops: the battle system is not created and OnLoadedSceneObject
		// is not sent.
		if (SceneManager.HasError.Length > 0)
		{
			yield break;
		}
		
		// Battle Info 생성
		battleInfo = GameDataManager.Instance.GetBattleInfo();

		// reset
		battleInfo.Reset();

		// Battle Siege
		yield return StartCoroutine(battleSystem.CreateBattleSystem(battleInfo.ID));
		
		// The battle object stays hidden until OnEnableBattleSystem. Ready is not set here but by
		// CompletedLoadingUI.
		battleSystem.gameObject.SetActive(false);

		Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void OnReadyBattle()
	{
		battleSystem.OnReadyBattleActors();
	}
	
	private void OnStartBattle()
	{
		battleSystem.OnStartBattleActors();
	}

	private void OnClearWave()
	{
	}

	private void CompletedLoadingUI()
	{
		ChangeState(EPlayState.Ready, string.Empty, string.Empty);
	}
	
	private void OnEnableBattleSystem()
	{
		battleSystem.gameObject.SetActive(true);
	}

	private void ChangeState(EPlayState state, string wParam = "", string lParam = "")
	{
		switch (state)
		{
		case EPlayState.Ready:
			{
				UIWindowManager.Instance.OnShowUIWindow("SiegeMain", true);
				Messenger.Broadcast("OnReadyBattleMain", MessengerMode.DONT_REQUIRE_LISTENER);
			}
			break;
		case EPlayState.Result:
			{
				DeviceHelper.OnVibrate();

				// Result and Exit use SetDefaultTimeScale, while Play uses RestoreBattleTimeScale
				// to undo PauseTimeScale.
				battleSystem.SetDefaultTimeScale();
				battleSystem.IsPlayableBattle = false;

				UIWindowManager.Instance.OnShowUIWindow("SiegeResult", true);
			}
			break;
		case EPlayState.Play:
			{
				// Play and Pause set the two flags opposite to each other, so afterwards exactly
				// one of IsPlayableBattle and IsPauseBattle is true.
				battleSystem.IsPauseBattle = false;
				battleSystem.IsPlayableBattle = true;

				battleSystem.RestoreBattleTimeScale();
			}
			break;
		case EPlayState.Pause:
			{
				battleSystem.IsPlayableBattle = false;
				battleSystem.IsPauseBattle = true;

				battleSystem.PauseTimeScale();
				Debug.LogError(" TimeHelper.timeScaleForIgnore ");
			}
			break;
		case EPlayState.Exit:
			{
				battleSystem.SetDefaultTimeScale();
				SceneManager.Instance.ChangeScene("04.Lobby", true);
			}
			break;
		}

		// Stored for every state, repeats included.
		playState = state;
	}

	/// <summary>
	/// wParam and lParam are passed on, but no siege state reads them.
	/// </summary>
	private void OnPlayChangeState(EPlayState state, string wParam, string lParam)
	{
		ChangeState(state, wParam, lParam);
	}
}
