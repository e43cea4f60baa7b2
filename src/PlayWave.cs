/*
 * Runs the wave-battle scene. Start frees memory, waits for the common UI manager and loads the
 * play UI. It then resets the shared battle info, builds the battle system from that info's ID,
 * switches the system off and broadcasts OnLoadedSceneObject. The Ready state comes from a later
 * CompletedLoadingUI message, not from Start. ChangeState applies each state's effects on the
 * battle system and windows, then records playState.
 */
using UnityEngine;
using System.Collections;

public class PlayWave : MonoBehaviour
{

	public enum EPlayState		{ Pause, Ready, Play, Win, Defeat, Exit, }
	/// <summary>
	/// Taken from GameDataManager and reset on every Start, so no values are kept from an earlier
	/// battle.
	/// </summary>
	protected BattleInfo battleInfo;
	public BattleSystemWave battleSystem;
	public string[] allyInfos;
	public string[] enemyInfos;

	protected EPlayState playState;

	protected UIManager commonUIManager;

	
	private void Awake()
	{
		Debug.Log("PlayWave.Awake()");
	}
	
	void OnEnable()
	{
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

	IEnumerator Start()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		Debug.Log ("PlayWave.Start()");

		while (Root.Instance.CommonUIManager == null)				yield return null;

		commonUIManager = Root.Instance.CommonUIManager;

		yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
		if (SceneManager.HasError.Length > 0) yield break;


		// 모든 로딩이 종료되서야 일단 이녀석들을 비활성화 시켜주세요
		// wave만 비활성화 시켜야 함.
		battleInfo = GameDataManager.Instance.GetBattleInfo();
		battleInfo.Reset();

		// Waits for the battle system's creation coroutine to finish before the system is switched
		// off.
		yield return StartCoroutine(battleSystem.CreateBattleSystem(battleInfo.ID));

		// Stays inactive until an OnEnableBattleSystem message arrives.
		battleSystem.gameObject.SetActive(false);


		// 준비가 완료되었음을 전송
		Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnReadyBattle()
	{
		battleSystem.OnReadyBattleActors();
	}
	
	void OnStartBattle()
	{
		battleSystem.OnStartBattleActors();
	}

	void OnClearWave()
	{
	}
	
	void CompletedLoadingUI()
	{
		// PlayWave의 실질적인 시작지점.
		ChangeState(EPlayState.Ready);
	}
	
	void OnEnableBattleSystem()
	{
		battleSystem.gameObject.SetActive(true);
	}

	void ChangeState(EPlayState state, string wParam = "", string lParam = "")
	{
		switch (state)
		{
		case EPlayState.Ready:
			// The wave option's Enter here is paired with its Exit in the Exit case.
			AutomaticDef.Option.instance.wave.Enter();

			UIWindowManager.Instance.OnShowUIWindow("BattleMain", true);
			Messenger.Broadcast("OnReadyBattleMain", MessengerMode.DONT_REQUIRE_LISTENER);
			break;
			
		case EPlayState.Win:
			DeviceHelper.OnVibrate();
			// Win and Defeat set the default time scale, while Play restores the battle's own time
			// scale.
			battleSystem.SetDefaultTimeScale();
			battleSystem.IsPlayableBattle = false;

			// A win opens the reward window; a defeat opens the defeat window instead.
			UIWindowManager.Instance.OnShowUIWindow("RewardShellGame", true);
			break;
			
		case EPlayState.Defeat:
			DeviceHelper.OnVibrate();
			battleSystem.SetDefaultTimeScale();
			battleSystem.IsPlayableBattle = false;

			UIWindowManager.Instance.OnShowUIWindow("BattleDefeat", true);
			break;

		case EPlayState.Play:
			battleSystem.IsPauseBattle = false;
			battleSystem.IsPlayableBattle = true;
			battleSystem.RestoreBattleTimeScale();
			break;

		case EPlayState.Pause:
			// Here Pause also clears IsPlayableBattle, and Play sets it again.
			battleSystem.IsPlayableBattle = false;
			battleSystem.IsPauseBattle = true;
			battleSystem.PauseTimeScale();
			Debug.LogError(" TimeHelper.timeScaleForIgnore ");
			break;

		case EPlayState.Exit:
			AutomaticDef.Option.instance.wave.Exit();
			battleSystem.SetDefaultTimeScale();
			// The wave option is exited and the time scale reset before the lobby scene is
			// requested.
			SceneManager.Instance.ChangeScene("04.Lobby", true);
			break;

		}

		playState = state;
	}
	
	void OnPlayChangeState(EPlayState state, string wParam, string lParam)
	{
		ChangeState(state, wParam, lParam);
	}
}
