/*
 * Runs one dungeon play scene. Start waits for the common UI, loads the play UI, enters the
 * dungeon, sets up the skybox and switches to the Dungeon state. After that, transitions between
 * exploring, battling, clearing and leaving arrive through the "OnPlayChangeState" message. Every
 * transition goes through ChangeState, which reads playState as the previous state and overwrites
 * it only at the end. On a clear, the run is sent to the server, and
 * OnNetworkCallback_ClearDungeon applies the returned rewards to the user data and opens the
 * result window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using PathologicalGames;

public class Play : MonoBehaviour {
	public DungeonSystem dungeonSystem													= null;
	public BattleSystem battleSystem													= null;

	public enum EPlayState {
		Loading,
		
		Dungeon,
		
		Battle,
		
		Clear,
		
		Defeat,
		
		AllyRequest,
		
		Play,
		
		Pause,
		
		Exit,
	}
	
	/// <summary>
	/// Holds the previous state while ChangeState runs, because it is assigned only after the
	/// switch.
	/// </summary>
	protected EPlayState playState														= new EPlayState();
	
	protected UIManager commonUIManager													= null;
	protected UIManager playUIManager													= null;
	/// <summary>
	/// Created in Start only when a dungeon system exists, so the state cases null-check it before
	/// toggling.
	/// </summary>
	protected GameObject skyboxDungeon													= null;

	// Public

	public EPlayState GetCurrentState()
	{
		return playState;
	}

	// Override

	void Awake() {
		Debug.Log("Play.Awake()");

		// The scene starts in Loading until Start reaches the Dungeon or Battle state.
		playState = EPlayState.Loading;

		// Collects garbage and unloads assets left over from the previous scene before this one
		// loads its own.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	IEnumerator Start() 
	{
		Debug.Log("Play.Start()");
		
		// Polls once per frame, because the common UI manager may not exist yet when this scene
		// starts.
		while (Root.Instance.CommonUIManager == null)
		{
			yield return null;
		}
		
		commonUIManager = Root.Instance.CommonUIManager;
		
		Root.Instance.UserInfo.GetCurrentDeckInfo().ResetDungeonSkill();
		
		yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
		// Stops setup entirely if loading the play UI reported an error, leaving the state at
		// Loading.
		if (SceneManager.HasError.Length > 0) {
			yield break;
		}

		playUIManager = Root.Instance.GetUIManager("[UI] Play");

		// A local root has no server to enter the dungeon, so entry is recorded locally from the
		// scene's configured dungeon ID.
		if (Root.Instance is LocalRoot) {
			GameDataManager.Instance.GetDungeonInfo().Enter(
				DataDungeon.GetByEnumID(dungeonSystem.dungeonID).GetID(), 
				null
			);
		}

		// 던전 플레이(클라이언트 중심)
		if (dungeonSystem != null) {
			DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();

			// LocalDataFile을 이용해 로드하는 것은 서버에서 데이터를 받아와 로드 받게 할 시에만 사용
			if (!(Root.Instance is LocalRoot)) {
				// Only a non-local root loads the dungeon from the data file, and this flag must
				// be set before Init runs.
				dungeonSystem.isLoadDungeonFile = true;
			}

			yield return StartCoroutine(dungeonSystem.Init());
			
			DataDungeon dataDungeon = dungeonInfo.data;
			GameObject skyboxCamera = playUIManager.GetControlGameObject("SkyboxCamera", null);
			// The sky prefab is parented under the skybox camera at unit scale and renamed to its
			// prefab name.
			skyboxDungeon = ResourceHelper.Load("Prefab/Dungeon/DungeonSky/" + dataDungeon.GetSKYBOX_PREFAB_NAME(), true) as GameObject;
			skyboxDungeon.transform.parent = skyboxCamera.transform;
			skyboxDungeon.transform.localScale = Vector3.one;
			skyboxDungeon.name = dataDungeon.GetSKYBOX_PREFAB_NAME();
			
			DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
			// Character stats are initialised before the Dungeon state starts play.
			deckInfo.InitCharStat();
			
			ChangeState(EPlayState.Dungeon);

			// DONT_REQUIRE_LISTENER lets these broadcasts go out even when nothing listens.
			Messenger.Broadcast("OnLoadedSceneObject", MessengerMode.DONT_REQUIRE_LISTENER);
			Messenger.Broadcast("OnShowDungeonTitle", MessengerMode.DONT_REQUIRE_LISTENER);
		} else if (battleSystem != null) {
			ChangeState(EPlayState.Battle);
		}
   	}

	// Event

	void OnEnable() {
		// Listeners are added here and removed in OnDisable, so a disabled object never receives
		// these messages.
		Messenger<EPlayState, string, string>.AddListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.AddListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.AddListener("CompletedLoadingUI", CompletedLoadingUI);
	}

	void OnDisable() {
		Messenger<EPlayState, string, string>.RemoveListener("OnPlayChangeState", OnPlayChangeState);
		Messenger.RemoveListener("OnEnableBattleSystem", OnEnableBattleSystem);
		Messenger.RemoveListener("CompletedLoadingUI", CompletedLoadingUI);
	}
	
	// 배틀신의 유닛을 로드할 수 있으면 배틀신을 활성화시킨다.
	void OnEnableBattleSystem() {
		// Acts only in the Battle state, and playState is set after ChangeState returns, so this
		// must arrive after the Battle transition completes.
		if (playState == EPlayState.Battle) {
			battleSystem.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Shows the dungeon window, hides the battle window and starts dungeon play.
	/// </summary>
	void CompletedLoadingUI() {
		UIWindowManager.Instance.OnShowUIWindow("DungeonMain", true);
		UIWindowManager.Instance.OnShowUIWindow("DungeonBattleMain", false);
		
		dungeonSystem.ChangeState(DungeonSystem.EDungeonState.Play);
	}

	// Update
	
	void Update() {
	}
	
	// Message
	
	void ChangeState(EPlayState state, string wParam = "", string lParam = "") {		
		// 이전 상태 정리		
		switch (state) {
		// Entering the dungeon hides and releases any battle, then resumes the dungeon at normal
		// time scale.
		case EPlayState.Dungeon:
			if (battleSystem) {
				battleSystem.GetBattleCamera ().gameObject.SetActive(false);
				battleSystem.gameObject.SetActive(false);
				battleSystem.Release();
			}
			
			if (dungeonSystem) {
				dungeonSystem.gameObject.SetActive(true);
				
				UnityEngine.Time.timeScale = 1;
				// Only a return from Battle settles the current block and resets dungeon skills,
				// because playState still holds the previous state here.
				if (playState == EPlayState.Battle) {
					dungeonSystem.Discharge(dungeonSystem.PlayerActor.CurrentBlock, dungeonSystem.GetIsClearDungeonBlock(dungeonSystem.PlayerActor.CurrentBlock), new ClearBlockEvent());
					
					Root.Instance.UserInfo.GetCurrentDeckInfo().ResetDungeonSkill();
					Messenger.Broadcast("OnRefreshDungeonSkill", MessengerMode.DONT_REQUIRE_LISTENER);
				}

				UIWindowManager.Instance.OnShowUIWindow("DungeonMain", true);
				UIWindowManager.Instance.OnShowUIWindow("DungeonBattleMain", false);
				if (skyboxDungeon != null) {
					skyboxDungeon.SetActive(true);
				}
				dungeonSystem.ChangeState(DungeonSystem.EDungeonState.Play);
			}
			
			break;
			
		case EPlayState.Battle:
			// The battle object is activated for setup and deactivated again at the end of this
			// case, and "OnEnableBattleSystem" turns it back on later.
			if (battleSystem) {
				UIWindowManager.Instance.OnShowUIWindow("DungeonMain", false);
				UIWindowManager.Instance.OnShowUIWindow("DungeonBattleMain", true);
				battleSystem.GetBattleCamera ().gameObject.SetActive(true);
				battleSystem.gameObject.SetActive(true);
				
				// wParam must be an integer string naming the block whose drop info supplies the
				// monster group, and lParam names the battlefield to spawn. For example, "3" loads
				// the drop info of block 3.
				BlockDropInfo blockDropInfo = GameDataManager.Instance.GetDungeonInfo().GetBlockDropInfo(int.Parse(wParam));
				battleSystem.InitAllyActor();
				battleSystem.InitMonsterActor(blockDropInfo.dropMonsterGroupID, blockDropInfo);
				battleSystem.SpawnBattlefield(lParam);
				battleSystem.SetupCamera();

				// Tells the battle UI whether the current dungeon block is a boss block.
				Messenger<bool>.Broadcast("OnReadyDungeonBattleMain", dungeonSystem.GetCurrentDungeonBlock().IsBossMonsterBlock(), MessengerMode.DONT_REQUIRE_LISTENER);
				
				if (skyboxDungeon != null) {
					skyboxDungeon.SetActive(false);
				}
				battleSystem.gameObject.SetActive(false);
			}
			
			if (dungeonSystem) {
				dungeonSystem.ChangeState(DungeonSystem.EDungeonState.Battle);
				dungeonSystem.gameObject.SetActive(false);
			}
			
			break;
			
		case EPlayState.Clear:
			{
				DeviceHelper.OnVibrate();
				
				Messenger.Broadcast("OnClearDungeonPlay", MessengerMode.DONT_REQUIRE_LISTENER);

				DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
				
				SettingPlayRecordInfo();
				
				AllyInfo allyInfo = GameDataManager.Instance.GetBattleInfo().AllyInfo;
				// Sends 0 unless a summoned ally is present, so a null ally or a non-summoned ally
				// both give 0.
				uint allyID = allyInfo != null && allyInfo.IsSummonAlly == true ? allyInfo.Key : 0;
				// Battle time is truncated to whole units, so 83.7 becomes 83.
				int playTime = (int)BattleSystem.Instance.BattlePlayTime;
				int AttackPower = Root.Instance.UserInfo.GetCurrentDeckInfo().GetAttackPower();
				// The result is handled asynchronously in OnNetworkCallback_ClearDungeon.
				NetworkManager.Instance.Call(
					OnNetworkCallback_ClearDungeon,
					"DungeonService.clearDungeon", 
					0,
					string.Empty,
					dungeonInfo.Gold, 
					dungeonInfo.GetCharacterIDAndLevelString(), 
					dungeonInfo.GetItemString(), 
					dungeonInfo.ContinueCount,
					playTime,
					AttackPower,
					0, 
					allyID,
					TimeHelper.GetServerCurrentTime(),
					GameDataManager.Instance.GetSibalsakiString()
				);
			}
			
			break;
		
		case EPlayState.Defeat:
			DeviceHelper.OnVibrate();

			break;
			
		case EPlayState.AllyRequest:
			playState = EPlayState.AllyRequest;
			
			DungeonInfo dgnInfo = GameDataManager.Instance.GetDungeonInfo();
			
			// A request is offered only for a mercenary ally with a nonzero key that is not
			// already among the user's allies. Otherwise the scene exits to the lobby.
			if (dgnInfo.AllyInfo != null && dgnInfo.AllyInfo.Key > 0 && dgnInfo.AllyInfo.AllyInfoType == AllyInfo.AllyType.MERCENARY) {
				AllyInfo allyInfoCheck = Root.Instance.UserInfo.GetAlly(dgnInfo.AllyInfo.Key);
				
				if (allyInfoCheck != null) {
					ChangeState(EPlayState.Exit);
				}
				else {
					UIAllyRequest uiAllyRequest = Root.Instance.CommonUIManager.GetControlGameObject("AllyRequest").GetComponent<UIAllyRequest>();
					uiAllyRequest.AllyInfo = dgnInfo.AllyInfo;
					uiAllyRequest.gameObject.SetActive(true);
				}
				
			}
			else {
				ChangeState(EPlayState.Exit);
			}
			
			break;
			
		case EPlayState.Pause:
			// Freezes the whole game. Play and Exit are the cases that undo this.
			Time.timeScale = 0;
			break;
			
		case EPlayState.Play:
			// Resumes battle by restoring the battle system's own time scale instead of setting 1.
			battleSystem.IsPlayableBattle = true;
			battleSystem.RestoreBattleTimeScale();
			break;
			
		case EPlayState.Exit:
			// Resets the time scale so a paused or slowed game does not carry into the lobby.
			Time.timeScale = 1;
			SceneManager.Instance.ChangeScene("04.Lobby", true);
			break;
		}
		
		// 새로운 상태를 설정
		playState = state;
	}
	
	/// <summary>
	/// Rebuilds the play record from scratch from the dungeon info and the battle's monster list.
	/// The lists are cleared first, so repeated calls do not duplicate entries.
	/// </summary>
	void SettingPlayRecordInfo() {
		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		PlayRecordInfo playRecordInfo = GameDataManager.Instance.GetPlayRecordInfo();
		
		playRecordInfo.ClearCharacterList();
		for (int i = 0; i < dungeonInfo.GetCharacterCount(); i++) {
			KeyValuePair<uint, int> c = dungeonInfo.GetCharacterValueByIndex(i);
			playRecordInfo.AddCharacter(c.Key, c.Value);
		}
		
		playRecordInfo.ClearItemList();
		for (int i = 0; i < dungeonInfo.GetItemCount(); i++) {
			ItemInfo item = dungeonInfo.GetItem(i);
			// Each entry in the item list is recorded with a count of 1, so duplicate items appear
			// as separate entries.
			playRecordInfo.AddItem(item.ID, 1);
		}

		playRecordInfo.clearDungeonID						= dungeonInfo.ID;
		playRecordInfo.GainGold								= dungeonInfo.Gold;
		playRecordInfo.ContinueCount						= dungeonInfo.ContinueCount;
		
		// Needs a battle system, because the killed monster IDs come from it.
		foreach (uint monID in battleSystem.monsterIDList) {
			// DB에 잡은 몬스터 기록
			playRecordInfo.AddKilledMonsterID(monID);
		}
	}
	
	/// <summary>
	/// Applies the server's clear result: it leaves the dungeon, adds reward characters and items,
	/// grants clear experience, updates progress and currency, then shows the result window.
	/// </summary>
	private void OnNetworkCallback_ClearDungeon(Hashtable result) {
		// Restores normal speed before the result window appears.
		Time.timeScale = 1;

		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		dungeonInfo.Exit();

		// Numeric fields arrive boxed as long, so each is unboxed as long before narrowing to int.
		int allyPoint = (int)(long)result["allyPoint"];
		if (allyPoint != 0) {
			Root.Instance.UserInfo.SetAllyPoint(allyPoint);
			Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		}

		Root.Instance.UserInfo.ClearCharNewFlag();

		// Each entry is a comma string of at least three fields. The first two are passed to
		// AddNewCharInfo, and the third is the character's level.
		ArrayList rewardCharInfos = (ArrayList)result["rewardCharacterInfos"];
		if (rewardCharInfos != null && rewardCharInfos.Count > 0) {
			int i = 0;
			foreach (string info in rewardCharInfos) {
				string[] infos = info.Split(',');
				CharInfo charInfo = Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(infos[0]), uint.Parse(infos[1]));			
				int charLvNum = int.Parse(infos[2]);
				
				// The new character's experience is taken from its table at index level minus one,
				// so "12,34,5" sets it from entry 4.
				charInfo.Exp = charInfo.CharacterData.GetEXP_TABLE().GetLEVEL(charLvNum - 1);				
				++i;
			}
		}
	
		ArrayList rewardItemInfos = (ArrayList)result["rewardItemInfos"];
		if (rewardItemInfos != null && rewardItemInfos.Count > 0) {
			int i = 0;
			foreach (string info in rewardItemInfos) {
				string[] infos = info.Split(',');
				uint userKey = uint.Parse(infos[0]);
				// A user key of 0 marks an entry that is skipped. Since the key is unsigned, this
				// test only catches 0.
				if(userKey <= 0)
					continue;
				uint itemID = uint.Parse(infos[1]);
				EBattleRewardType itemType = GameHelper.GetBattleRewardTypeByID(itemID);
				int itemNum = int.Parse(infos[2]);

				// Only Equipment and Material rewards are added, and any other type is ignored.
				if (itemType == EBattleRewardType.Equipment) {
					Root.Instance.UserInfo.AddNewEquipItem(userKey, itemID, itemNum);
				} else if (itemType == EBattleRewardType.Material) {
					Root.Instance.UserInfo.AddNewMaterialItem(userKey, itemID, itemNum);
				}

				++i;
			}	
		}
		
		UIDungeonResult uiDungeonResult = UIWindowManager.Instance.GetUIWindowComponent<UIDungeonResult>("DungeonResult");
		
		// Holds the keys of characters that earned experience, joined by commas.
		string[] a_expUpCharacterKeys = ((string)result["expUpCharacterKeysString"]).Split(',');
		DeckInfo playerDeck = Root.Instance.UserInfo.GetCurrentDeckInfo();
		for (int i = 0; i < 5; i++) {
			CharInfo charInfo = playerDeck.GetCharInfo(i);
			if (charInfo != null) {
				// Matching is on exact strings, so key 7 matches "7" but not "17".
				string targetResult = Array.Find(a_expUpCharacterKeys, element => element.Equals(charInfo.Key.ToString()));
				if (targetResult != null) {
					// The result slot gets the character before its experience is raised, along
					// with the gain amount. Characters that did not match show 0.
					uiDungeonResult.SetResultDeckItem(i, charInfo, dungeonInfo.data.GetCLEAR_EXP());
					charInfo.Exp += dungeonInfo.data.GetCLEAR_EXP();	
				} else {
					uiDungeonResult.SetResultDeckItem(i, charInfo, 0);					
				}				
			}
		}

		// The last dungeon ID only ever increases, so replaying an earlier dungeon never lowers
		// progress.
		if (Root.Instance.UserInfo.LastDungeonID < (int)(long)result["nextDungeonID"]) {
			Root.Instance.UserInfo.LastDungeonID = (int) (long) result["nextDungeonID"];
        }
		
		// Gold and cash are replaced with the server's totals rather than adjusted.
		Root.Instance.UserInfo.Gold = (int)(long)result["gold"];
		Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);

		// Retry data is replaced only when the server sends it.
		if(result["dungeonRetry"] != null)
			Root.Instance.UserInfo.DungeonRetry = (Hashtable)result["dungeonRetry"];

		UIWindowManager.Instance.OnShowUIWindow("DungeonResult", true);

		// Posts the updated gold total to the gold leaderboard.
		FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
	}
	
	/// <summary>
	/// This is the message entry point for other components. It forwards both parameters unchanged,
	/// and the Battle and AllyRequest cases depend on them.
	/// </summary>
	void OnPlayChangeState(EPlayState state, string wParam, string lParam) {
		ChangeState(state, wParam, lParam);
	}
}
