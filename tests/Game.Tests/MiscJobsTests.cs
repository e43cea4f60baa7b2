using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's own parts run as a player runs them, through the game's code against the game
/// server stand-in: the lobby and its menus, options, story, mini-games and the battle simulator;
/// then the rules those rest on.
/// </summary>
public class MiscJobsTests : IDisposable
{
	public MiscJobsTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		// No game data loaded yet, as in a new run (tables an earlier test read are dropped).
		DatabaseHelper.bInitDatabaseLoader = true;
		DatabaseHelper.UnloadDatabase();
		DataLocalization.Unload();
		Application.dataPath = CoreRulesTests.RepoFile("src");
	}

	public void Dispose()
	{
		if (host != null)
			host.Stop();
		DatabaseHelper.UnloadDatabase();
		DataLocalization.Unload();
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	GameHost host;
	readonly List<string> serverLog = new List<string>();

	/// <summary>The game from its first scene against a fresh server, setup filling the server first.</summary>
	GameHost Start(Action<GameServer> setup = null)
	{
		// A new run of the game: its first lobby shows the banner and the notices.
		Root.IsFirstEnterToLobby = true;
		host = GameHost.Start();
		host.Server.Log = line => { lock (serverLog) serverLog.Add(line); };
		if (setup != null)
			setup(host.Server);
		return host;
	}

	User ServerUser()
	{
		return host.Server.Accounts.ByUserKey(Root.Instance.UserInfo.Key).User;
	}

	static T Find<T>(string name) where T : Component
	{
		foreach (T c in Resources.FindObjectsOfTypeAll(typeof(T)))
		{
			if (c.name == name)
				return c;
		}
		return null;
	}

	/// <summary>The common message box's answer: button 1 (yes) or 0.</summary>
	static void Answer(int button)
	{
		MessageBox box = Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>();
		Assert.True(box.gameObject.activeSelf);
		(button == 1 ? box.twoButton2 : box.twoButton1).SendMessage("OnClick");
	}

	// A player's tap on an object shown.
	static void Tap(string path)
	{
		GameObject.Find(path).SendMessage("OnClick");
		EngineLoop.RunFrames(3);
	}

	static bool Idle()
	{
		return NetworkManager.Instance.IsEmptyRequest();
	}

	// Localization rows holding only a Korean and a Japanese text.
	static void LoadScripts(params string[] idKorJpn)
	{
		string records = string.Empty;
		for (int i = 0; i < idKorJpn.Length; i += 3)
		{
			records += string.Format("[record]\nID {0}\nSTATE 1\nENUM_ID {1}\nKOR {2}\nJPN {3}\n", i + 1, idKorJpn[i], idKorJpn[i + 1], idKorJpn[i + 2]);
		}
		DataLocalization.Unload();
		Assert.True(DataLocalization.Read(CoreRulesTests.Table("DataLocalization", records)));
	}

	#region Story rules

	// A script in a language other than Korean or English takes only its text from that language:
	// speaker, side, emotion mark and voice tag come from the Korean lines, line by line.
	[Fact]
	public void ScriptInAnotherLanguageKeepsKoreanSpeakersMarksAndVoice()
	{
		SceneFile.Load(Path.Combine(AppContext.BaseDirectory, "Scenes", "01.Logo.txt"));
		Root.Instance.buildSettings.languageType = BuildSettings.LanguageType.ja;
		LoadScripts("TUTORIAL_BATTLESCRIPT_START00", "L_Rera:!어서 와{Rera_01};R_Baraka:좋아", "L_Rera:ようこそ;R_Baraka:よし",
			"TUTORIAL_BATTLESCRIPT_END00", "L_Rera:하나;L_Rera:둘", "L_Rera:ひとつ");
		Art.Register();

		// The prologue's talks box, as its scene holds it (no frame run: its battle stays unstarted).
		SceneFile.Load(Path.Combine(AppContext.BaseDirectory, "Scenes", "03.PrologueBattle.txt"));
		UIPortraitScript script = Find<UIPortraitScript>("UIPortraitScript");
		GameObject go = script.gameObject;
		go.SetActive(true);
		script.Set("TUTORIAL_BATTLESCRIPT_START00");
		Assert.Equal("ようこそ", script.labelScript.text);
		UICharacterPortrait rera = script.currentPortrait[0];
		Assert.Equal("Portrait_Rera", rera.name);
		Assert.Equal("Angry", rera.emotionState.GetActive().name);

		go.SendMessage("OnClick");
		Assert.Equal("よし", script.labelScript.text);
		Assert.Equal("Portrait_Baraka", script.currentPortrait[1].name);
		Assert.Equal("Deactive", rera.activeState.GetActive().name);

		go.SendMessage("OnClick");
		Assert.False(go.activeSelf);

		// A translation with another number of lines than the Korean script is not shown.
		go.SetActive(true);
		script.Set("TUTORIAL_BATTLESCRIPT_END00");
		Assert.False(go.activeSelf);
		Assert.Empty(script.scriptList);
	}

	#endregion

	#region Options rules

	// Automatic play's options as set on its screen: the heroes whose skills go off by
	// themselves, the chest to pick, the repeat count (a new count starts again from none) and
	// the stops. A wave battle counts a repeat only while automatic play is open to the player,
	// here by a monthly pass whose reward time runs; leaving ends the run but keeps the options.
	[Fact]
	public void AutomaticPlayOptionsCountRepeatsOnlyWhileAPassRuns()
	{
		// Opened by the option button of the ally screen a stage's enter opens.
		using AdventureJobsTests adventure = new AdventureJobsTests();
		User user;
		adventure.ToTheAllyScreen(out user);
		Tap("Automatic/btnAutomaticOption");
		UIAutomaticOption screen = UIWindowManager.Instance.GetUIWindowComponent<UIAutomaticOption>("AutomaticOption");
		EngineLoop.RunFrames(2);
		Assert.Equal("Wave", screen.uiViewState.GetActive().name);

		Action<string> tap = path => screen.uiViewState.transform.Find("Wave/" + path).SendMessage("OnClick");
		AutomaticDef.Option.Wave wave = AutomaticDef.Option.instance.wave;
		tap("Skill/Grid/2");
		Assert.Equal(4, wave.auto & 4);
		tap("Skill/Grid/2");
		Assert.Equal(0, wave.auto & 4);
		tap("Reward/Grid/1");
		Assert.Equal(1, wave.reward);
		tap("Ignore/btnDefeat");
		Assert.Equal(1, wave.ignore & 1);
		wave.current = 3;
		tap("Repeat/Grid/10");
		Assert.Equal(10, wave.repeat);
		Assert.Equal(0, wave.current);

		wave.active = true;
		wave.Enter();
		Assert.False(wave.active);
		Assert.Equal(0, wave.current);

		DateTime now = TimeHelper.GetServerCurrentTime();
		Root.Instance.UserInfo.SetRebuyLocalInfo((uint)DataShop.eShopID.MONTHLY,
			new RebuyInfo(now.AddDays(-1).ToString("G"), now.AddDays(1).ToString("G"), 1));
		wave.active = true;
		wave.Enter();
		wave.Enter();
		Assert.True(wave.active);
		Assert.Equal(2, wave.current);
		AutomaticDef.Option.instance.Exit();
		Assert.False(wave.active);
		Assert.Equal(0, wave.current);
		Assert.Equal(10, wave.repeat);
	}

	#endregion

	#region Mini-game rules

	// The wheel of destiny shows the chat server's count: the lobby's wheel takes the first count
	// (40 of 100) at once, later counts turn it on from where it stands, always the same way round,
	// past the top as the count restarts.
	[Fact]
	public void WheelSnapsToTheCountThenTurnsOnOneWay()
	{
		// The lobby's first keep-alive brings another player's count; the next comes ten seconds later.
		Start(server => { bool created; server.Accounts.Login("other-buyer", out created).User.BuyCharacterCount = 40; });
		Assert.True(host.RunToLobby(3000));
		Assert.True(EngineLoop.RunUntil(() => Root.Instance.Destiny.Current == 40, 30 * 30));
		UIWheelOfDestiny wheel = Find<UIWheelOfDestiny>("WheelOfDestiny");
		Transform t = wheel.tw.transform;
		Assert.True(t.gameObject.activeSelf);
		Assert.Equal(216f, t.localEulerAngles.z, 2);

		NetworkManager.ChatInterface.OnKeepAlive(120, 60, string.Empty, string.Empty, false);
		Assert.Equal(216f, wheel.tw.from.z, 2);
		Assert.Equal(180f, wheel.tw.toForRotation.z, 2);
		EngineLoop.RunFrames(30);
		Assert.Equal(180f, t.localEulerAngles.z, 2);

		NetworkManager.ChatInterface.OnKeepAlive(120, 90, string.Empty, string.Empty, false);
		EngineLoop.RunFrames(30);
		NetworkManager.ChatInterface.OnKeepAlive(120, 12, string.Empty, string.Empty, false);
		Assert.Equal(90f, wheel.tw.from.z, 2);
		Assert.Equal(-36f, wheel.tw.toForRotation.z, 2);

		// No count from the server yet (a total of 0) leaves the wheel at the top.
		NetworkManager.ChatInterface.OnKeepAlive(0, 0, string.Empty, string.Empty, false);
		Assert.Equal(0f, Root.Instance.Destiny.ratio);
	}

	#endregion

	#region Jobs

	// The first lobby of the day: notices and badges are asked, the attendance names the hero
	// event the server runs and its page opens on day one with the first days' hero shown once; the lobby's hero
	// event button opens the page again.
	[Fact]
	public void LobbyOpensTheDaysHeroEventPage()
	{
		Start(server => server.Accounts.HeroEvents = new uint[] { 1700001, 1700002 });
		Assert.True(host.RunToLobby(3000));
		Assert.Contains("GlobalService.getNotices", host.Server.Calls);
		Assert.Contains("UserService.getBadgeCount", host.Server.Calls);
		Assert.NotNull(GameDataManager.Instance.GetNotices());

		UserInfo user = Root.Instance.UserInfo;
		Assert.Equal(1700001, user.heroEventID);
		Assert.Equal(1, user.heroEventCount);
		UIHeroEvent page = UIWindowManager.Instance.GetUIWindowComponent<UIHeroEvent>("EventPage");
		Assert.True(page.gameObject.activeSelf);
		Assert.Equal("ToDay", page.GetControlComponent<XSUIState>("State", page.GetControlGameObject("Day1")).GetActive().name);
		GameObject day2 = page.GetControlGameObject("Day2");
		Assert.Equal("NextDay", page.GetControlComponent<XSUIState>("State", day2).GetActive().name);
		Assert.Equal(100009u, page.GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", day2).ID);
		UILobbyMain lobbyMain = UIWindowManager.Instance.GetUIWindowComponent<UILobbyMain>("LobbyMain");
		Assert.True(lobbyMain.goTempHeroEvent.activeSelf);
		Assert.Equal(user.Key.ToString(), PlayerPrefs.GetString("TempHeroEvent"));

		page.GetControlGameObject("btnClose").SendMessage("OnClick");
		Assert.False(page.gameObject.activeSelf);
		Assert.True(lobbyMain.btnHeroEvent.activeSelf);
		lobbyMain.btnHeroEvent.SendMessage("OnClick");
		Assert.True(page.gameObject.activeSelf);
	}

	// The options, opened by the lobby's button, show the sign-in's user number and, asked, the
	// user's recommend code (the user key in Base64); the music and effects sliders set the
	// music's and the effects' volume, which the options' back (nothing confirmed) gives back as
	// it closes them; the language chosen is asked to confirm, kept in the settings file, and the
	// game goes back to the intro, which loads that language's text and logs in with it.
	[Fact]
	public void LanguageChosenInTheOptionsIsKeptAndTheGameRestartsInIt()
	{
		Start();
		Assert.True(host.RunToLobby(3000));
		GameObject.Find("LobbyMain/btnOption").SendMessage("OnClick");
		UIOption option = Find<UIOption>("Option");
		option.GetControlComponent<UISlider>("SliderMusic").sliderValue = 0.5f;
		Assert.Equal(0.5f, Root.Instance.transform.Find("BGM/Lobby").GetComponent<AudioSource>().volume);
		option.GetControlComponent<UISlider>("SliderFX").sliderValue = 0.25f;
		Assert.Equal(0.25f, Root.Instance.transform.Find("FX").GetComponent<AudioSource>().volume);
		option.transform.Find("btnBack").SendMessage("OnClick");
		Assert.False(option.gameObject.activeSelf);
		Assert.Equal(1f, Root.Instance.transform.Find("BGM/Lobby").GetComponent<AudioSource>().volume);
		Assert.Equal(1f, Root.Instance.transform.Find("FX").GetComponent<AudioSource>().volume);
		GameObject.Find("LobbyMain/btnOption").SendMessage("OnClick");
		Assert.Equal(host.Server.Accounts.All()[0].AccountKey.ToString(), option.labelLoginID.text);
		option.transform.Find("Account/RecommendCode").SendMessage("OnClick");
		Assert.Equal(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Root.Instance.UserInfo.Key.ToString())), option.popupState.GetActive().GetComponentInChildren<UILabel>().text);
		option.GetControlGameObject("btnSelectLanguage").SendMessage("OnClick");
		EngineLoop.RunFrames(1);
		GameObject popup = option.popupState.GetActive();
		Assert.Equal("Localization", popup.name);
		Assert.True(option.GetControlComponent<UICheckbox>("btnko", popup).isChecked);
		Assert.False(option.GetControlGameObject("btnja", popup).activeSelf);

		option.GetControlGameObject("btnen", popup).SendMessage("OnClick");
		option.GetControlGameObject("btnConfirm", popup).SendMessage("OnClick");
		Answer(1);
		Assert.Equal("02.Intro", SceneManager.Instance.CurrentSceneName);
		Assert.Equal("Eng", Localization.instance.currentLanguage);
		Assert.Equal("Alert", Localization.Localize("ALERT"));
		PlayerPrefs.Save();
		Assert.Contains("LANGUAGE_0", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));

		serverLog.Clear();
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "02.Intro", 300));
		Assert.True(host.RunToLobby(3000));
		Assert.Contains(serverLog, line => line.Contains("LoginService.login(") && line.Contains(", en, "));
	}

	// A new player's tutorial comes up in the lobby on its first point and holds it, the player's taps
	// moving it on: the first stage's tutorial copy won, a card, home, and the shop's tutorial summon,
	// whose hero saves the point; the hero the point's quest mails joins the deck of four; the second
	// stage's copy beside the tutorial's ally, and the weapon and potion its quest mails; the third
	// stage's copy, whose cards give the weapon's materials, the weapon equipped, enchanted and upgraded
	// a grade; the fourth stage's copy and the quest's enchant material hero, hero potion and material;
	// the summoned hero given the potion, enchanted and upgraded ends the tutorial (its skip offered
	// all along).
	[Fact]
	public void NewPlayersTutorialHoldsTheLobbyToItsEnd()
	{
		UITutorial tutorial = NewPlayersTutorial();
		EngineLoop.RunFrames(30);
		Assert.Equal(Lobby.State.TUTORIAL, (UnityEngine.Object.FindObjectOfType(typeof(Lobby)) as Lobby).CurrentState);
		// The first point is up, framing the adventure button, whose tap moves it on to the battle's step.
		Assert.Equal("1", tutorial.currentPoint.name);
		void Stage(int stage, params string[] ally)
		{
			// The stage list opens on the last stage reached, with no lock message.
			Taps("BottomMenu/btnSelectWorld", "SaintWestSouth/Buttons/btnEnter", "SAINTWEST_SOUTH/BattleArea/1/BtnState/Active", "List/" + stage, "List/" + stage, "SelectDungeon/btnEnter");
			Taps(ally);
			Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("RewardShellGame"), 30 * 60));
			Assert.Equal(stage + 50000, (int)GameDataManager.Instance.GetBattleInfo().ID);
			AdventureJobsTests.PickACard(1).btnConfirms[0].SendMessage("OnClick");
			Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleResult"), 300));
			GameObject.Find("BattleResult/btnHome").SendMessage("OnClick");
			Assert.True(EngineLoop.RunUntil(() => tutorial.currentPoint.CurrentStep.code != "ReadyLobby", 600));
			Assert.Equal(stage + 1, ServerUser().LastDungeonID);
		}
		void Mail(params string[] taps)
		{
			Taps("BottomMenu/btnMailBox", "Tab/btnTabGacha", ServerUser().Mails.Last().Key + "/Func/btnGet", "SummonSequence/btnConfirm");
			Taps(taps);
		}
		uint Key(uint id) => Root.Instance.UserInfo.GetCharInfoByID(id).Key;
		Stage(800001);
		Taps("BottomMenu/btnShop", "1420001/btnBuy", "SummonSequence/btnConfirm");
		Assert.Equal("2", tutorial.currentPoint.name);
		Mail("BottomMenu/btnUnit", "List/Grid/" + Key(100585), "Formation/btnJoinDeck", "Decks/Grid/0/CharacterFrame2");
		Taps("List/Grid/" + Key(100001), "Formation/btnJoinDeck", "Decks/Grid/0/CharacterFrame3");
		Stage(800002, "List/Grid/0/Select/btnSelectAlly", "SelectAlly/btnEnter");
		Assert.Equal(2, ServerUser().TutorialPoint);
		Mail();
		Assert.Equal(3, ServerUser().TutorialPoint);
		Assert.True(tutorial.GetControlGameObject("btnSkip").activeSelf);
		Stage(800003);
		Taps("BottomMenu/btnInventory", "CharacterDetailInfo/Tabs/Item", "Equip/List/Grid/0/Frame", "Buttons/btnEquip", "Buttons/btnEnchant", "EquipEnchant/List/Grid/0/Frame", "EquipEnchant/btnEnchant", "Buttons/btnEquipUpgrade", "EquipUpgrade/btnUpgrade");
		Assert.True(EngineLoop.RunUntil(() => tutorial.currentPointIndex == 4, 60));
		Assert.Equal(400049u, ServerUser().Worn.Single().ID);
		Stage(800004);
		Mail("SummonSequence/btnConfirm");
		Assert.True(EngineLoop.RunUntil(() => tutorial.currentPointIndex == 5, 60));
		uint she = Key(100585);
		Taps("BottomMenu/btnUnit", "List/Grid/" + she, "BottomButtons/btnDetailInfo", "CharacterDetailInfo/Tabs/Item", "Tabs/btnTabConsume", "Consume/List/Grid/0/Frame", "MaterialConsume/btnConsume", "CharacterDetailInfo/btnBack", "BottomButtons/btnChangeEnchant",
			"Enchant/List/Grid/" + Key(100289) + "/Line/CharacterFrame", "Enchant/btnEnchant", "CharacterDetailInfo/btnBack", "BottomButtons/btnChangeUpgrade", "Upgrade/btnUpgrade");
		Assert.True(EngineLoop.RunUntil(() => !tutorial.isWorking, 300));
		Assert.True(host.RunToLobby(600));
		Assert.True(Root.Instance.UserInfo.isCompleteTutorial);
		Assert.Equal(6, ServerUser().TutorialPoint);
		Assert.Equal(100586u, Root.Instance.UserInfo.GetCharInfoByKey(she).ID);
		Assert.False(tutorial.gameObject.activeSelf);
	}

	// A new player's skip, offered from the first point, asks first; its YES saves the last point
	// and closes the tutorial.
	[Fact]
	public void NewPlayersTutorialIsSkipped()
	{
		UITutorial tutorial = NewPlayersTutorial();
		Taps("Resources/btnSkip");
		Answer(1);
		Assert.True(host.RunToLobby(600));
		Assert.True(Root.Instance.UserInfo.isCompleteTutorial);
		Assert.Equal(6, ServerUser().TutorialPoint);
		Assert.False(tutorial.gameObject.activeSelf);
	}

	UITutorial NewPlayersTutorial()
	{
		Start(server => server.Accounts.StartTutorialPoint = 0);
		Assert.True(EngineLoop.RunUntil(() =>
		{
			Scenes.TapWaitingScreen();
			return Root.Instance != null && Root.Instance.tutorialUIManager != null && Root.Instance.tutorialUIManager.isWorking;
		}, 3000));
		return Root.Instance.tutorialUIManager;
	}

	/// <summary>The player's taps on the scene's objects (by their paths' ends), each answered.</summary>
	static void Taps(params string[] paths)
	{
		foreach (string tap in paths)
		{
			GameObject.Find(tap).SendMessage("OnClick");
			Assert.True(EngineLoop.RunUntil(Idle, 300));
			EngineLoop.RunFrames(3);
		}
	}

	// The wheel of destiny turns to the share of its places the heroes bought by everyone fill, as
	// the chat server's keep-alive tells it; a tap shows the player's rank among the buyers.
	[Fact]
	public void WheelOfDestinyShowsHeroesBoughtAndThePlayersRank()
	{
		Start(server =>
		{
			bool created;
			server.Accounts.Login("other-buyer", out created).User.BuyCharacterCount = 40;
		});
		Assert.True(host.RunToLobby(3000));
		ServerUser().BuyCharacterCount = 10;
		UIWheelOfDestiny wheel = Find<UIWheelOfDestiny>("WheelOfDestiny");

		Assert.True(EngineLoop.RunUntil(() => Root.Instance.Destiny.Current == 50, 30 * 30));
		Assert.Equal(100, Root.Instance.Destiny.Max);
		EngineLoop.RunFrames(30);
		Assert.Equal(180f, wheel.tw.transform.localEulerAngles.z, 2);

		wheel.GetControlGameObject("btnWheel").SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(Idle, 300));
		Assert.Equal(2, Root.Instance.Destiny.totalUser);
		Assert.Equal(10, Root.Instance.Destiny.buyCharacterCount);
		Assert.Equal(2, Root.Instance.Destiny.rank);
	}


	// The battle simulator, started as the Player starts it (its own scene): it loads the server's
	// config, data and values by itself; the player's taps make two groups, add a hero to each and start,
	// which plays the groups against each other in the wave battle scene; the versus adds its
	// testers' records to the group totals, counts the winner and saves both groups' files, and
	// the boards show it, a frame a member.
	[Fact]
	public void SimulatorPlaysAVersusAndSavesTheGroupsRecords()
	{
		string saved = Environment.CurrentDirectory;
		host = GameHost.StartAt(Program.SimulatorScene);
		try
		{
			Environment.CurrentDirectory = host.WorkDirectory;
			Simulator sim = null;
			Assert.True(EngineLoop.RunUntil(() => (sim = UnityEngine.Object.FindObjectOfType<Simulator>()) != null && sim.uiSimulator.gameObject.activeInHierarchy, 600));
			UISimulator ui = sim.uiSimulator;
			Assert.Equal(new[] { "GlobalService.getEnvironmentInfos", "GlobalService.getGameExtraInfos" }, host.Server.Calls.ToArray());

			Scenes.TapSimulatorVersus(ui);
			Assert.Equal("Simulate", ui.uiMainState.GetActive().name);
			simulator.Group home = ui.dicGroups.Values.OrderBy(g => g.key).First();
			simulator.Group away = ui.dicGroups.Values.OrderBy(g => g.key).Last();
			Assert.Equal(100017u, home.list[0].info.ID);
			Assert.Equal(100009u, away.list[0].info.ID);
			// The versus board shows a frame a member.
			Assert.True(EngineLoop.RunUntil(() => ui.uiBattleState.GetActive() != null && ui.uiBattleState.GetActive().name == "Versus", 30 * 10));
			Assert.Equal(new[] { home.list[0].info.Key.ToString() }, ui.transform.Find("BattleState/Versus/Home/Grid").GetComponentsInChildren<ActiveSkillItem>().Select(f => f.name));
			// The play time shown keeps to the battle's seconds, not a frame's time per 0.8 s.
			float start = Time.time;
			string shown = null;
			Assert.True(EngineLoop.RunUntil(() => { if (home.battleCount == 0) shown = ui.playTime.text; return home.battleCount > 0; }, 30 * 120));
			Assert.True(TimeSpan.Parse(shown).TotalSeconds > (Time.time - start) / 2);

			Assert.Equal(1u, away.battleCount);
			Assert.Equal(1u, home.winCount + away.winCount);
			simulator.Tester tester = home.list[0];
			Assert.Equal(1u, tester.battleCount);
			Assert.True(tester.accumulateDamage[0] > 0);
			Assert.Equal(tester.accumulateDamage[0], away.list[0].accumulateDamage[1]);
			Hashtable file = LitJson.JsonMapper.ToObject<Hashtable>(File.ReadAllText(Path.Combine(host.WorkDirectory, "Simulator", "Save", home.key + ".txt")));
			simulator.Group reloaded = new simulator.Group();
			reloaded.LoadFromHashTable(file);
			Assert.Equal(home.winCount, reloaded.winCount);
			Assert.Equal(tester.accumulateDamage[0], reloaded.list[0].accumulateDamage[0]);

			Assert.True(EngineLoop.RunUntil(() => ui.uiBattleState.GetActive() != null && ui.uiBattleState.GetActive().name == "Result", 30 * 10));
			Assert.Equal(home.winCount > 0 ? "W" : "L", ui.uiBattleState.GetActive().transform.Find("Home/labelResult").GetComponent<UILabel>().text);
			Assert.Single(ui.uiBattleState.GetActive().transform.Find("Away/Grid").GetComponentsInChildren<UICharacterFrameLow>());
			Assert.True(EngineLoop.RunUntil(() => ui.uiMainState.GetActive().name == "Simulator", 30 * 30));

			// The first group's buttons: a hero added to it, its page (record, members), renamed and
			// saved; the second deleted once confirmed; the battle page's match count and stage list; a
			// member's page and an item picked into its slot.
			Action<string> tap = path => { ui.transform.Find(path).SendMessage("OnClick"); EngineLoop.RunFrames(2); };
			tap("Groups/Grid/" + home.key + "/Menu/btnAddMember");
			ui.panelCharacterList.GetComponentsInChildren<UICharacterFrameLow>()[2].SendMessage("OnClick");
			Assert.Equal(2, home.list.Count);
			tap("Groups/Grid/" + home.key + "/Menu/btnDetail");
			Transform page = ui.uiSimulatorState.GetActive().transform;
			Assert.Equal(home.key, ui.labelGroupNickName.text);
			Assert.EndsWith(" " + home.battleCount, page.Find("labelRecord").GetComponent<UILabel>().text);
			Assert.Equal(2, page.Find("Members").GetComponentsInChildren<UICharacterFrameLow>().Length);
			ui.labelGroupNickName.SendMessage("OnSelect", true);
			ui.labelGroupNickName.SendMessage("OnInput", "Knights\n");
			tap("SimulatorState/Group/btnSaveGroup");
			reloaded.LoadFromHashTable(LitJson.JsonMapper.ToObject<Hashtable>(File.ReadAllText(Path.Combine(host.WorkDirectory, "Simulator", "Save", "Knights.txt"))));
			Assert.Equal(2, reloaded.list.Count);
			// Renamed to the other group's name, it is not saved and both groups stay.
			ui.labelGroupNickName.SendMessage("OnSelect", true);
			ui.labelGroupNickName.SendMessage("OnInput", new string('\b', "Knights".Length) + away.key + "\n");
			tap("SimulatorState/Group/btnSaveGroup");
			Assert.Equal(new[] { away.key, "Knights" }, ui.dicGroups.Keys.OrderBy(k => k));
			tap("Groups/Grid/" + away.key + "/Menu/btnDeleteGroup");
			tap("MessageBox/twoButton2");
			Assert.Equal(new[] { "Knights" }, ui.dicGroups.Keys);
			tap("MainState/Simulator/btnBattle");
			tap("SimulatorState/Battle/MatchCount/btnUp_MatchCount");
			Assert.Equal("2", ui.transform.Find("SimulatorState/Battle/MatchCount/labelCount").GetComponent<UILabel>().text);
			tap("SimulatorState/Battle/btnShowStageList");
			tap("SimulatorState/Battle/Stage/List/Grid/BattleGround_Forest.prefab");
			Assert.Equal("BattleGround_Forest", ui.labelStageName.text);
			// A member of the group's row: a tap opens its page.
			tap("Groups/Grid/Knights/Grid/" + tester.info.Key);
			Assert.Equal("in Knights", ui.uiSimulatorState.GetActive().transform.Find("labelGroup").GetComponent<UILabel>().text);
			// Its weapon slot: a tap opens the picker; a tap on the list's first item and select put it in the slot.
			tap("SimulatorState/Edit/Items/Weapon/0");
			UIItemFrame picked = ui.transform.Find("ItemPopup/Items/Weapon/Grid").GetComponentsInChildren<UIItemFrame>()[0];
			picked.SendMessage("OnClick");
			tap("ItemPopup/Info/btnSelectItem");
			Assert.Equal(picked.spriteIcon.spriteName, ui.transform.Find("SimulatorState/Edit/Items/Weapon/0/spriteIcon").GetComponent<UISprite>().spriteName);
			// The data files page: a double-click on the deleted group's file loads it back; with speed up
			// their versus plays at the battle's speed-up scale.
			tap("MainState/Simulator/btnFile");
			ui.transform.Find("SimulatorState/File/List/Grid/" + away.key + ".txt").SendMessage("OnDoubleClick");
			Assert.Contains(away.key, ui.dicGroups.Keys);
			tap("MainState/Simulator/btnBattle");
			tap("SimulatorState/Battle/SpeedUp/Checkbox");
			tap("SimulatorState/Battle/btnStartSimulate");
			Assert.True(EngineLoop.RunUntil(() => Time.timeScale == 2f, 30 * 10));
		}
		finally
		{
			Environment.CurrentDirectory = saved;
		}
	}

	#endregion

	#region Mini-game rules with the server

	// The tip board of the stage the player is at: a tip written there is filtered and posted in
	// the player's language and shows with the writer's name and level; the writer can delete it
	// but not like it. Four tips make two pages of three, paged on and back.
	[Fact]
	public void TipWrittenOnTheStageBoardShowsAndIsDeletedByItsWriter()
	{
		Start();
		Assert.True(host.RunToLobby(3000));
		// Opened from the battle areas of the region the player has reached.
		Tap("BottomMenu/btnSelectWorld");
		Tap("SaintWestSouth/Buttons/btnEnter");
		Tap("SelectBattleArea/btnTipBoard");
		UITipBoard board = UIWindowManager.Instance.GetUIWindowComponent<UITipBoard>("TipBoard");
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.Contains("DungeonBoardService.getDungeonBoards") && Idle(), 300));
		Assert.Equal(Tip.LODTab.Easy, board.CurrentLODTab);
		Transform row = board.GetControlGameObject("list").transform.GetChild(0);
		Assert.False(row.gameObject.activeSelf);

		board.GetControlComponent<UIInput>("imgTypeSqure").label.text = "Kill the archers first";
		board.GetControlGameObject("btnPosting").SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(Idle, 300));
		Assert.True(row.gameObject.activeSelf);
		Assert.Equal("Kill the archers first", board.GetControlComponent<UILabel>("labelDesc", row.gameObject).text);
		Assert.Equal(Root.Instance.UserInfo.Nickname, board.GetControlComponent<UILabel>("labelName", row.gameObject).text);
		Assert.False(board.GetControlGameObject("btnLike", row.gameObject).activeSelf);
		Assert.True(board.GetControlGameObject("btnDelete", row.gameObject).activeSelf);
		Assert.Contains(serverLog, line => line.Contains("DungeonBoardService.posting(") && line.Contains(", ko, Kill the archers first)"));

		board.GetControlGameObject("btnDelete", row.gameObject).SendMessage("OnClick");
		Answer(1);
		Assert.True(EngineLoop.RunUntil(Idle, 300));
		Assert.False(row.gameObject.activeSelf);
		Assert.Contains(serverLog, line => line.Contains("DungeonBoardService.deletePosting(") && line.Contains("dungeonBoardKey"));

		for (int i = 0; i < 4; i++)
		{
			board.GetControlComponent<UIInput>("imgTypeSqure").label.text = "Tip " + i;
			board.GetControlGameObject("btnPosting").SendMessage("OnClick");
			Assert.True(EngineLoop.RunUntil(Idle, 300));
		}
		UILabel page = board.GetControlComponent<UILabel>("labelPage");
		Assert.Equal("1 / 2", page.text);
		board.GetControlGameObject("btnNext").SendMessage("OnClick");
		Assert.Equal("2 / 2", page.text);
		board.GetControlGameObject("btnPrev").SendMessage("OnClick");
		Assert.Equal("1 / 2", page.text);
	}

	#endregion
}
