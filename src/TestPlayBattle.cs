/*
 * Runs a test battle scene set up from the inspector. Start builds a throwaway user from
 * allyInfos, enters the dungeon battle with the wave time limit lifted and loads the play UI. It
 * then activates one of the assigned battle systems according to type, sets it up for testing,
 * opens the matching main window and switches it off until OnEnableBattleSystem. Ready and start
 * messages are forwarded to the chosen system. OnPlayChangeState, sent with PlayWave's enum,
 * handles Win and Defeat by broadcasting OnBattleEnd and opening the reward or defeat window.
 * Update and ChangeCharacterState let a tester force actor states.
 */
using UnityEngine;
using System.Collections;

public class TestPlayBattle :MonoBehaviour
{
	public bool manualMode = false;
	public string dungeonID;
	public ActorInfo[] allyInfos;
	public ActorInfo[] enemyInfos;
	public string monsterGroupID;

	/// <summary>
	/// Set in Start to whichever system type selects; the message handlers rely on Start having
	/// reached that point.
	/// </summary>
	public BattleSystem battleSystem;
	public EBattleSystemType type;
	public BattleSystem normal;
	public BattleSystemWave wave;
	public BattleSystemArena arena;
	public BattleSystemRaid raid;
	
	public ETestCharacterState charState = ETestCharacterState.Ready;
	public string groundPrefabName = string.Empty;

	/// <summary>
	/// Serializable so it can be edited in the inspector; id is an enum-ID string resolved through
	/// DataActor.GetIDByEnumID.
	/// </summary>
	[System.Serializable]
	public class ActorInfo
	{
		public string id;
		public int level;
		public string skill1;
		public string skill2;
		public string skill3;
	}

	
	private void Awake()
	{
		Debug.Log("TestPlayBattle.Awake()");
	}

	IEnumerator Start()
	{
		UserInfo info = new UserInfo("Test Ningen");
		for (int i = 0; i < allyInfos.Length; ++i)
		{
			uint key = (uint)Random.Range(1, 10000000);
			uint id = DataActor.GetIDByEnumID(allyInfos[i].id);
			CharInfo c = info.AddNewCharInfo(key, id);
			c.Level = allyInfos[i].level;
			c.SkillLevel = "01010101";
			info.OnMoveCharInfoToDeck(id, 0, i);
		}

		// Only LocalRoot receives the test user here.
		LocalRoot.Instance.UserInfo = info;

		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		battleInfo.Enter(DataDungeon.GetIDByEnumID(dungeonID), info.GetCurrentDeckInfo(), null, null);

		GameDataManager.Instance.SetWaveBattleLimitTime(999999f);
		
		yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
		if (SceneManager.HasError.Length > 0) yield break;

		// Every assigned system is deactivated first, and the branch below activates the chosen one.
		if (raid != null) raid.gameObject.SetActive(false);
		if (normal != null) normal.gameObject.SetActive(false);
		if (wave != null) wave.gameObject.SetActive(false);
		if (arena != null) arena.gameObject.SetActive(false);

		// The Normal, Wave and Raid branches use normal and wave directly, so both must be
		// assigned for those types; Raid also needs raid.
		if (type == EBattleSystemType.Normal)
		{
			normal.gameObject.SetActive(true);
			wave.gameObject.SetActive(false);
			battleSystem = normal;
		}
		else if (type == EBattleSystemType.Wave)
		{
			normal.gameObject.SetActive(false);
			wave.gameObject.SetActive(true);
			battleSystem = wave;
		}
		else if (type == EBattleSystemType.Raid)
		{
			normal.gameObject.SetActive(false);
			wave.gameObject.SetActive(false);
			raid.gameObject.SetActive(true);
			battleSystem = raid;
		}
		else
		{
			// Any type other than Normal, Wave or Raid selects the arena system.
			arena.gameObject.SetActive(true);
			battleSystem = arena;
		}

		// Each type's InitForTest takes different arguments; the arena system gets no InitForTest
		// call here.
		if (type == EBattleSystemType.Normal) normal.InitForTest(dungeonID, allyInfos, enemyInfos, monsterGroupID);
		else if (type == EBattleSystemType.Wave) wave.InitForTest(dungeonID);
		else if (type == EBattleSystemType.Raid) raid.InitForTest(dungeonID, allyInfos);

		// The Raid type opens RaidMain; every other type opens BattleMain. Both are skipped when
		// no UIWindowManager exists.
		if (UIWindowManager.Instance != null)
		{
			if (type == EBattleSystemType.Raid)
			{
				UIWindowManager.Instance.OnShowUIWindow("RaidMain", true);
				Messenger.Broadcast("OnReadyRaidMain", MessengerMode.DONT_REQUIRE_LISTENER);
			}
			else
			{
				UIWindowManager.Instance.OnShowUIWindow("BattleMain", true);
				Messenger.Broadcast("OnReadyBattleMain", MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}
		
		// The chosen system stays inactive until an OnEnableBattleSystem message.
		battleSystem.gameObject.SetActive(false);

		GameObject[] animationActiveTargets = GameObject.FindGameObjectsWithTag("AnimationActiveTarget");
	}
	
	void OnEnable()
	{
		// Uses PlayWave's enum so broadcasts sent with that type reach this handler.
		Messenger<PlayWave.EPlayState, string, string>.AddListener("OnPlayChangeState", ChangePlayWaveState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
				
		Messenger.AddListener("OnReadyBattle", OnReadyBattle);
		Messenger.AddListener("OnStartBattle", OnStartBattle);
	}
	
	void OnDisable()
	{
		Messenger<PlayWave.EPlayState, string, string>.RemoveListener("OnPlayChangeState", ChangePlayWaveState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		
		Messenger.RemoveListener("OnReadyBattle", OnReadyBattle);
		Messenger.RemoveListener("OnStartBattle", OnStartBattle);

	}
	
	
	void OnReadyBattle()
	{
		battleSystem.OnReadyBattleActors();
	}
	
	void OnStartBattle()
	{
		battleSystem.OnStartBattleActors();
	}

	void OnEnableBattleSystem()
	{
		battleSystem.gameObject.SetActive(true);
	}
	
	void Update() 
	{
		// In manual mode, every enemy is forced back to Ready on each frame.
		if (BattleSystem.Instance != null && manualMode == true)
		{
			foreach (BattleActor enemy in BattleSystem.Instance.enemyList)
			{
				enemy.ForceChangeState("Ready");
			}
		}
	}

	

	/// <summary>
	/// Forces all allies and enemies into the state named by charState; it does nothing when there
	/// is no battle system.
	/// </summary>
	public void ChangeCharacterState()
	{
		if ( BattleSystem.Instance == null )
		{
			return;
		}
		
		foreach (BattleActor ally in BattleSystem.Instance.allyList)
		{
			ally.ForceChangeState(charState.ToString());
		}
		
		foreach (BattleActor enemy in BattleSystem.Instance.enemyList)
		{
			enemy.ForceChangeState(charState.ToString());
		}
	}

	
	void ChangePlayWaveState(PlayWave.EPlayState state, string wParam = "", string lParam = "")
	{
		switch (state)
		{
		case PlayWave.EPlayState.Ready:
			
			break;
			
		case PlayWave.EPlayState.Win:
			// The broadcast is sent even when no UIWindowManager exists; only the window is
			// skipped.
			Messenger<bool>.Broadcast("OnBattleEnd", true, MessengerMode.DONT_REQUIRE_LISTENER);
			if (UIWindowManager.Instance != null) UIWindowManager.Instance.OnShowUIWindow("RewardShellGame", true);
			break;
			
		case PlayWave.EPlayState.Defeat:
			Messenger<bool>.Broadcast("OnBattleEnd", false, MessengerMode.DONT_REQUIRE_LISTENER);
			if (UIWindowManager.Instance != null) UIWindowManager.Instance.OnShowUIWindow("BattleDefeat", true);
			break;
		}
	}
}
