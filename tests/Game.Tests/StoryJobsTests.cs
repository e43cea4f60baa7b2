using System;
using System.Collections.Generic;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The story: a new player's opening and prologue, the scenario replay with its boss talks and the
/// guide after a lost stage, hosted as the Player hosts them, through the first commit's code
/// against the game server stand-in.
/// </summary>
public class StoryJobsTests : IDisposable
{
	GameHost host;

	public StoryJobsTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	public void Dispose()
	{
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	GameHost Start(Action<GameServer> setup = null)
	{
		host = GameHost.Start();
		if (setup != null)
			setup(host.Server);
		return host;
	}

	static void Click(UIManager screen, string button)
	{
		screen.GetControlGameObject(button).SendMessage("OnClick");
	}

	// Job 19: a new account has no user yet; the intro's tap leads to the opening, where the
	// player picks a nation, reads its heroes and names the user; the server makes the user, the
	// login chain loads it and the prologue comes up: its view, then its battle with a stand-in
	// user, and the lobby with the player's own user.
	[Fact]
	public void NewPlayerChoosesANationAndANicknameAndPlaysThePrologueIntoTheLobby()
	{
		Start(server => server.Accounts.UserAtLogin = false);
		Assert.True(EngineLoop.RunUntil(() =>
		{
			Scenes.TapWaitingScreen();
			return Application.loadedLevelName == "03.Openning";
		}, 3000));
		Assert.Null(Root.Instance.UserInfo);

		// Each nation shows its own leading hero; the last one read is chosen.
		UISelectCharacter select = UIWindowManager.Instance.GetUIWindowComponent<UISelectCharacter>("SelectCharacter");
		UICharacterInfo info = UIWindowManager.Instance.GetUIWindowComponent<UICharacterInfo>("CharacterInfo");
		uint[] leaders = { 100001, 100017, 100033, 100009, 100025 };
		ENation[] nations = { ENation.Green, ENation.SaintWest, ENation.Estoris, ENation.Wasted, ENation.Marinos };
		for (int i = 0; i < nations.Length; i++)
		{
			Click(select, nations[i].ToString());
			Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("CharacterInfo"), 300));
			Assert.Equal(nations[i], info.nation);
			Assert.Equal(leaders[i], (uint)info.charFrame[0].ID);
			if (i < nations.Length - 1)
				Click(info, "btnBack");
		}

		// The leader's skill frame held shows the skill's detail, let go hides it.
		info.SkillInfo[0].gameObject.SendMessage("OnPress", true);
		GameObject detail = Root.Instance.CommonUIManager.GetControlGameObject("SkillDetail");
		Assert.Equal(DataSkill.GetByID(info.SkillInfo[0].id).GetNAME() + " Lv 1", detail.GetComponent<UISkillDetailInfo>().labelTitle.text);
		info.SkillInfo[0].gameObject.SendMessage("OnPress", false);
		Assert.False(detail.activeSelf);

		Click(info, "btnSelectCharacter");
		UICreateNickname nickname = UIWindowManager.Instance.GetUIWindowComponent<UICreateNickname>("CreateNickname");
		Assert.True(nickname.gameObject.activeSelf);
		nickname.GetControlComponent<UIInput>("NickName").text = "Hero01";
		Click(nickname, "btnConfirm");
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "03.PrologueBattle", 600));
		User user = host.Server.Accounts.All()[0].User;
		Assert.Equal("Hero01", user.Nickname);
		Assert.Equal((int)ENation.Marinos, user.SelectedNation);
		Assert.Equal(100025u, Assert.Single(user.Characters).ID);

		// The prologue's view is still up a second in, and its skip starts the battle: the
		// prologue's five heroes against its four waves, with the talks tapped through, and its
		// last talk leads to the lobby.
		EngineLoop.RunFrames(30);
		Assert.Equal("Test Ningen", Root.Instance.UserInfo.Nickname);
		GameObject.Find("Prologue/btnPrologueSkip").SendMessage("OnClick");
		List<string> talks = new List<string>();
		Assert.True(EngineLoop.RunUntil(() =>
		{
			TapTalk(talks);
			return GameHost.InLobby();
		}, 60 * 60));
		Assert.Equal(PrologueTalks, talks);
		Assert.Equal("Hero01", Root.Instance.UserInfo.Nickname);
	}

	static readonly string[] PrologueTalks =
	{
		"TUTORIAL_BATTLESCRIPT_START00", "TUTORIAL_BATTLESCRIPT_END00", "TUTORIAL_BATTLESCRIPT_START01", "TUTORIAL_BATTLESCRIPT_END01",
		"TUTORIAL_BATTLESCRIPT_START02", "TUTORIAL_BATTLESCRIPT_END02", "TUTORIAL_BATTLESCRIPT_START03", "TUTORIAL_BATTLESCRIPT_END03",
	};

	// Job 19: the options' scenario tab opens on the tutorial region and its prologue; the talk
	// replay loads the scenario over the lobby, which plays the prologue's talks one after another
	// as they are tapped through, then closes.
	[Fact]
	public void ScenarioReplayPlaysThePrologueTalksOverTheLobby()
	{
		Start();
		Assert.True(host.RunToLobby(3000));
		UIScenario scenario = OpenScenarioTab();
		Assert.Equal("SelectOn", scenario.scenarioState.GetActive().name);
		Assert.Equal("888888", scenario.scenarioInven.lineList[0].go[0].name);

		Assert.Equal(PrologueTalks, ReplayTalks(scenario));
		Assert.True(GameHost.InLobby());
	}

	// A boss stage the player has gone past replays the boss's talks for the player's nation and
	// the scenario after the stage: the talks are asked as a replay, whatever the furthest stage.
	[Fact]
	public void ReplayOfAPassedBossStagePlaysItsTalksAndScenario()
	{
		Start(server => server.Accounts.StartLastDungeonID = 800006);
		Assert.True(host.RunToLobby(3000));
		UIScenario scenario = OpenScenarioTab();
		Item(scenario.regionInven, "600001").SendMessage("OnClick");
		Item(scenario.scenarioInven, "800005").SendMessage("OnClick");

		Assert.Equal(new[] { "WAVE_BATTLESCRIPT_START_800005_SaintWest", "WAVE_BATTLESCRIPT_END_800005_SaintWest", "WAVE_BATTLESCRIPT_SCENARIO_800005" },
			ReplayTalks(scenario));
	}

	// The options' scenario tab, as the player opens it.
	static UIScenario OpenScenarioTab()
	{
		GameObject.Find("LobbyMain/btnOption").SendMessage("OnClick");
		UIOption option = (UIOption)UnityEngine.Object.FindObjectOfType(typeof(UIOption));
		EngineLoop.RunFrame();
		option.GetControlGameObject("btnTabScenario").SendMessage("OnClick");
		return option.GetComponentInChildren<UIScenario>();
	}

	static GameObject Item(XSUIDraggablePanelInventory list, string name)
	{
		foreach (XSUIDraggablePanelInventory.Line line in list.lineList)
			foreach (GameObject go in line.go)
				if (go.activeSelf && go.name == name)
					return go;
		throw new InvalidOperationException("no item " + name);
	}

	// The talk replay: the scenario comes up over the lobby and its talks are tapped through
	// until it closes.
	static List<string> ReplayTalks(UIScenario scenario)
	{
		scenario.GetControlGameObject("btnTalkReplay").SendMessage("OnClick");
		List<string> talks = new List<string>();
		Assert.True(EngineLoop.RunUntil(() =>
		{
			TapTalk(talks);
			return ScenarioRoot.Instance != null && !ScenarioRoot.Instance.gameObject.activeSelf;
		}, 3000));
		return talks;
	}

	// Job 19: a stage of the first region lost with an idle weapon in the bag offers the equipment
	// guide; its GO leaves the stage for the lobby, where the guide marks its target; the tap there
	// ends it, and it is not raised again.
	[Fact]
	public void LostFirstRegionStageOffersTheEquipmentGuideInTheLobby()
	{
		Start();
		bool created;
		User user = host.Server.Accounts.Login(SystemInfo.deviceUniqueIdentifier, out created).User;
		user.AddItem(400001, 1);
		user.LastDungeonID = 800004;
		Assert.True(host.RunToLobby(3000));
		AdventureJobsTests.EnterTheStage(AdventureJobsTests.TapToTheStage(1, 800004));
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "10.PlayWaveBattle", 300));
		GameObject box = Root.Instance.CommonUIManager.GetUI("MessageBox");
		Assert.True(EngineLoop.RunUntil(() => box.activeSelf, 30 * 60));
		Assert.Equal(new[] { UIGuide.eGuide.Max, UIGuide.eGuide.EquipEquipment }, Root.Instance.CommonUIManager.GetGuide().currentGuideList);

		box.GetComponent<MessageBox>().twoButton2.SendMessage("OnClick");
		Assert.True(host.RunToLobby(600));
		GuideState guide = GameObject.Find("GuideState").GetComponent<GuideState>();
		Assert.Equal("EquipEquipment", guide.state.GetActive().name);
		Assert.True(guide.effect.activeSelf);
		GameObject target = guide.effect.transform.parent.gameObject;
		Assert.Equal("btnHero", target.name);

		// The heroes' screens left by their back button take the guide back to its first step, the
		// hero button marked.
		GameObject.Find("BottomMenu/btnUnit").SendMessage("OnClick");
		UIWindowManager.Instance.GetUIWindow("Unit").transform.Find("btnBack").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.Equal(GuideState.eStep.STEP1, guide.CurrentState);
		Assert.Same(target, guide.effect.transform.parent.gameObject);
		Assert.True(guide.effect.activeSelf);

		target.SendMessage("OnClick");
		Assert.Equal("Max", guide.state.GetActive().name);
		Assert.False(guide.effect.activeSelf);
		Assert.False(SettingPrefs.Instance.EQUIP_EQUIPMENT_GUIDE);
		Assert.Equal(new[] { UIGuide.eGuide.Max }, Root.Instance.CommonUIManager.GetGuide().currentGuideList);
	}

	// The player's tap on an open talk box: the next line, or the talk's end.
	static void TapTalk(List<string> talks)
	{
		foreach (UIPortraitScript script in Resources.FindObjectsOfTypeAll(typeof(UIPortraitScript)))
		{
			if (!script.gameObject.activeInHierarchy || script.scriptList.Count == 0)
				continue;
			if (talks.Count == 0 || talks[talks.Count - 1] != script.scriptID)
				talks.Add(script.scriptID);
			script.gameObject.SendMessage("OnClick");
		}
	}
}
