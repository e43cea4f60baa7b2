/*
 * Runs the scripted prologue battle. Initialize saves the real user info and installs a temporary
 * user built from allyInfos, then enters the dungeon battle with the wave time limit lifted;
 * OnDisable restores that limit. An OnPlayPrologueBattle message swaps the Prologue UI for the
 * wave battle UI, finds the battle system by tag, opens BattleMain and turns on auto play. Each
 * wave start shows a numbered start script and shortens a skill cooldown, and each wave clear
 * shows the matching end script and advances the index. The final end script, or confirming the
 * skip dialog, puts back the saved user info and loads the lobby.
 */
using UnityEngine;

public class ProloguePlayBattle :MonoBehaviour
{
	public enum EState
	{
		PROLOGUE_VIEW = 0,
		PROLOGUE_BATTLE
	}

	/// <summary>
	/// The order matters: processPrologueIndex is cast to this enum, and the name is used to look
	/// up a character, so index 0 gives PROLOGUE_RERA.
	/// </summary>
	public enum PrologueSkillActor
	{
		PROLOGUE_RERA = 0,
		PROLOGUE_BATHORY,
		PROLOGUE_XIAKHAN,
		PROLOGUE_BARAKA,
		PROLOGUE_RACHEL

	}

	public bool manualMode = false;
	public string dungeonID;
	public TestPlayBattle.ActorInfo[] allyInfos;
	public TestPlayBattle.ActorInfo[] enemyInfos;
	public string monsterGroupID;

	/// <summary>
	/// Counts cleared waves. At 2, it selects the script "TUTORIAL_BATTLESCRIPT_START02" and the
	/// actor PROLOGUE_XIAKHAN.
	/// </summary>
	protected int processPrologueIndex = 0;
	public ETestCharacterState charState = ETestCharacterState.Ready;

	public ProloguePlayBattle.EState state = ProloguePlayBattle.EState.PROLOGUE_VIEW;
	protected UIPortraitScript portraitScript;
	protected BattleSystemWave battleSystem;
	protected GameObject goPrologue;
	protected GameObject goWaveBattleUI;
	protected GameObject rootUI;

	protected UserInfo orgUserInfo;

	public string groundPrefabName = string.Empty;

	/// <summary>
	/// Holds the time scale while the skip dialog freezes the game, so it can be put back when the
	/// skip is declined.
	/// </summary>
	private float lastTimeScale = 1f;

	private void Awake()
	{
		Debug.Log("ProloguePlayBattle.Awake()");
		// Looked up in Awake because OnEnable needs rootUI, and Awake runs before OnEnable.
		rootUI = GameObject.Find("[UI] PrologueBattle");

	}

	void Start()
	{
		Initialize();
	}

	void Initialize()
	{
		// Saved so ChangeSceneToOpenning can reinstall the real user after the prologue.
		orgUserInfo = Root.Instance.UserInfo; 

		UserInfo info = new UserInfo("Test Ningen");
		for (int i = 0; i < allyInfos.Length; ++i)
		{
			// Random.Range with ints excludes the maximum, so keys fall between 1 and 9,999,999.
			uint key = (uint)Random.Range(1, 10000000);
			uint id = DataActor.GetIDByEnumID(allyInfos[i].id);
			CharInfo c = info.AddNewCharInfo(key, id);
			c.Level = allyInfos[i].level;
			c.SkillLevel = "01010101";
			// Each ally goes into deck 0 at slot i.
			info.OnMoveCharInfoToDeck(id, 0, i);

			// Allies at index 4 and above are also set as the deck's extra character.
			if (i >= 4)
				info.GetCurrentDeckInfo().SetExtraCharInfo(c);
		}

		if (LocalRoot.Instance != null)
			LocalRoot.Instance.UserInfo = info;
		if (Root.Instance != null)
			Root.Instance.UserInfo = info;
		
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		battleInfo.Enter(DataDungeon.GetIDByEnumID(dungeonID), info.GetCurrentDeckInfo(), null, null);

		// Gives a practically unlimited wave time; OnDisable calls RestoreWaveBattleLimitTime.
		GameDataManager.Instance.SetWaveBattleLimitTime(999999f);
		
	}


	void OnPlayPrologueBattle()
	{
		// The battle system is found by tag when the message arrives, not at startup.
		battleSystem = GameObject.FindGameObjectWithTag("BattleSystem").GetComponent<BattleSystemWave>();

		if(rootUI == null )
			Debug.LogError( "Sibal" );

		portraitScript = GameObjectHelper.Search(rootUI.transform, "UIPortraitScript").gameObject.GetComponent<UIPortraitScript>();
		goWaveBattleUI = GameObjectHelper.Search(rootUI.transform, "WaveBattle").gameObject;
		goWaveBattleUI.gameObject.SetActive(true);

		// goPrologue is assigned in OnEnable, so this relies on OnEnable having run first.
		goPrologue.gameObject.SetActive(false);
		
		InitialzeBattle();

		GameObject MENU_NUMBER = GameObjectHelper.Search(rootUI.transform, "btnSkip").gameObject;
		if(MENU_NUMBER!=null)
			MENU_NUMBER.SetActive(true);


	}
	

	void InitialzeBattle()
	{
		// Activated for setup and switched off again below; OnEnableBattleSystem reactivates it.
		battleSystem.gameObject.SetActive(true);

		battleSystem.InitForTest(dungeonID);
		// Every call adds one more handler to the end-of-script event.
		portraitScript.callbackScriptEnd += ScriptEndEventFunction;

		if (UIWindowManager.Instance != null)
		{
			UIWindowManager.Instance.OnShowUIWindow("BattleMain", true);
		}

		Messenger.Broadcast("OnReadyBattleMain", MessengerMode.DONT_REQUIRE_LISTENER);

		battleSystem.gameObject.SetActive(false);

		GameObject[] animationActiveTargets = GameObject.FindGameObjectsWithTag("AnimationActiveTarget");

		processPrologueIndex = 0;

		battleSystem.OnChangeAutoPlay(true);
	}

	void OnEnable()
	{

		// Listens with PlayWave's enum type so it receives the OnPlayChangeState broadcasts meant
		// for wave battles.
		Messenger<PlayWave.EPlayState, string, string>.AddListener("OnPlayChangeState", ChangePlayWaveState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
				
		Messenger.AddListener("OnReadyBattle", OnReadyBattle);
		Messenger.AddListener("OnStartBattle", OnStartBattle);
		Messenger.AddListener("OnClearWave", OnClearWave);

		Messenger.AddListener("OnPlayPrologueBattle", OnPlayPrologueBattle);


		// The prologue UI is shown every time this component is enabled.
		goPrologue = GameObjectHelper.Search(rootUI.transform, "Prologue").gameObject;
		goPrologue.gameObject.SetActive(true);

	}
	
	void OnDisable()
	{
		Messenger<PlayWave.EPlayState, string, string>.RemoveListener("OnPlayChangeState", ChangePlayWaveState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		
		Messenger.RemoveListener("OnReadyBattle", OnReadyBattle);
		Messenger.RemoveListener("OnStartBattle", OnStartBattle);
		Messenger.RemoveListener("OnClearWave", OnClearWave);

		Messenger.RemoveListener("OnPlayPrologueBattle", OnPlayPrologueBattle);
		
		if (GameDataManager.Instance != null) 
		{
			GameDataManager.Instance.RestoreWaveBattleLimitTime();

		}
		
	}

	
	void OnReadyBattle()
	{
		battleSystem.OnReadyBattleActors();
	}
	
	void OnStartBattle()
	{
		Debug.LogError( "OnStartBattle()" );
		battleSystem.OnStartBattleActors();

		portraitScript.gameObject.SetActive(true);
		// Combines the prefix with the wave index, for example "TUTORIAL_BATTLESCRIPT_START00" on
		// the first wave.
		portraitScript.Set("TUTORIAL_BATTLESCRIPT_START0"+processPrologueIndex.ToString(),string.Empty);

		CharInfo ci = Root.Instance.UserInfo.GetCharInfoByEnumID (((ProloguePlayBattle.PrologueSkillActor)processPrologueIndex).ToString());
		ci.SetCooldownTimer(0, 1.5f);

		// On the fourth wave, the next actor in the enum also gets a short cooldown, so two
		// characters are ready together.
		if(processPrologueIndex == 3)
		{
			ci = Root.Instance.UserInfo.GetCharInfoByEnumID (((ProloguePlayBattle.PrologueSkillActor)(processPrologueIndex+1)).ToString());
			ci.SetCooldownTimer(0, 1.7f);
		}
	}
	

	void OnClearWave()
	{
		portraitScript.gameObject.SetActive(true);
		portraitScript.Set("TUTORIAL_BATTLESCRIPT_END0"+processPrologueIndex.ToString(), string.Empty);
		// The index advances after the end-script key is built, so the next wave start uses the
		// next number.
		processPrologueIndex++;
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

			Messenger<bool>.Broadcast("OnBattleEnd", true, MessengerMode.DONT_REQUIRE_LISTENER);

			portraitScript.gameObject.SetActive(true);
			// Shows the last end script; when it finishes, ScriptEndEventFunction moves to the
			// lobby.
			portraitScript.Set("TUTORIAL_BATTLESCRIPT_END03",string.Empty);

			break;
			
		case PlayWave.EPlayState.Defeat:
			Messenger<bool>.Broadcast("OnBattleEnd", false, MessengerMode.DONT_REQUIRE_LISTENER);

			break;
		}
	}

	public void ScriptEndEventFunction(string id)
	{
		Debug.LogError("ScriptEndEventFunction()");

		// Only this script id changes the scene; every id still triggers an HP refresh.
		if(id.Equals("TUTORIAL_BATTLESCRIPT_END03"))
		{
			ChangeSceneToOpenning();
		}

		Messenger.Broadcast("OnRefreshHP", MessengerMode.DONT_REQUIRE_LISTENER );

	}


	void ChangeSceneToOpenning()
	{
		// Puts the time scale back to 1, since the skip dialog sets it to 0.
		Time.timeScale = 1f;
		Root.Instance.UserInfo.ClearCharNewFlag();

		Root.Instance.UserInfo = null;
		battleSystem.IsPlayableBattle = false;
		
		// Reinstalls the user info saved in Initialize before the lobby loads.
		Root.Instance.UserInfo = orgUserInfo;
		SceneManager.Instance.ChangeScene("04.Lobby", true);

	}

	void OnClickSkip(GameObject go)
	{
		lastTimeScale = Time.timeScale;
		// Freezes the game while the dialog is open.
		Time.timeScale = 0;
		MessageBoxHelper.ShowMessageBoxKey_TwoButton(
			"ALERT", "MSG_EXIT_PROLOGUEBATTLE", "NO", "YES", OnMessageBoxCallback_SkipPrologueBattle);
	}
	
	void OnMessageBoxCallback_SkipPrologueBattle(int buttonIndex, string data)
	{
		// Button index 1 records the skip flag and leaves; any other index puts back the saved
		// time scale.
		if (buttonIndex == 1)
		{
			Root.Instance.SetUserActionFlag( ENewUserAction.ExceptPrologueBattleSkip );
			ChangeSceneToOpenning();
		}
		else
		{
			Time.timeScale = lastTimeScale;
		}
	}
}
