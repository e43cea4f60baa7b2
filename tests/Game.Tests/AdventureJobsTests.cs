using System;
using System.Collections.Generic;
using System.IO;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The adventure (dungeon entry, wave battle, result) and the daily and event dungeons, hosted as
/// the Player hosts them, through the first commit's screens against the game server stand-in.
/// </summary>
public class AdventureJobsTests : IDisposable
{
	GameHost host;

	public AdventureJobsTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
		// No hot time runs on (a dungeon buff would offer automatic play to later tests).
		HotTime.Sync(new System.Collections.ArrayList());
	}

	// The game started to the lobby; setup first fills the account this device logs in to.
	internal User ToLobby(Action<User> setup = null)
	{
		host = GameHost.Start();
		bool created;
		User user = host.Server.Accounts.Login(SystemInfo.deviceUniqueIdentifier, out created).User;
		if (setup != null)
			setup(user);
		Assert.True(host.RunToLobby(3000));
		// The lobby's loading screen is done (a player taps nothing below it).
		Assert.True(EngineLoop.RunUntil(() => !Root.Instance.CommonUIManager.sceneLoading.gameObject.activeSelf, 300));
		return user;
	}

	// A user allied with the player on the server (the stage's enter then opens the ally screen).
	User Friend(User user)
	{
		bool created;
		User friend = host.Server.Accounts.Login("adventure-friend", out created).User;
		friend.Allies.Add(new AllyLink { AllyKey = 1, UserKey = user.Key, State = Api.AllyAllied, CreateDate = DateTime.Now });
		user.Allies.Add(new AllyLink { AllyKey = 1, UserKey = friend.Key, State = Api.AllyAllied, CreateDate = DateTime.Now });
		return friend;
	}


	static bool InBattleScene()
	{
		return Application.loadedLevelName == "10.PlayWaveBattle";
	}

	// Runs the wave battle to its win: the HUD's phases play until the result cards come up.
	internal void WinTheBattle()
	{
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("RewardShellGame"), 30 * 60));
	}

	// The cards: once the ready animation ends a chest is tapped; its opening ends on the first result.
	internal static UIRewardShellGame PickACard(int chest)
	{
		UIRewardShellGame cards = UIWindowManager.Instance.GetUIWindowComponent<UIRewardShellGame>("RewardShellGame");
		Assert.True(EngineLoop.RunUntil(() => cards.collisionSelect1[chest].gameObject.activeInHierarchy, 30));
		cards.collisionSelect1[chest].SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => cards.btnConfirms[0].activeInHierarchy, 30));
		return cards;
	}

	// The picked card confirmed and the clear reported; the result comes up.
	static void ConfirmTheCard()
	{
		PickACard(1).btnConfirms[0].SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleResult"), 300));
	}

	// The result's home button: back to the lobby.
	void Home()
	{
		Tap(UIWindowManager.Instance.GetUIWindow("BattleResult"), "btnHome");
		Assert.True(host.RunToLobby(600));
	}

	// The town's daily dungeon button: the screen it opens.
	static UIDailyDungeon OpenDaily()
	{
		GameObject.Find("Town/btnDailyDungeon").SendMessage("OnClick");
		Assert.True(UIWindowManager.Instance.IsShow("DailyDungeon"));
		return UIWindowManager.Instance.GetUIWindowComponent<UIDailyDungeon>("DailyDungeon");
	}

	// The lobby's event dungeon button, then a tap on the event's row of the list it opens.
	static UIDungeonEvent OpenEvent(uint eventKey)
	{
		GameObject.Find("LobbyMain/Quest").transform.Find("DungeonEvent").SendMessage("OnClick");
		UIDungeonEvent events = UIWindowManager.Instance.GetUIWindowComponent<UIDungeonEvent>("DungeonEvent");
		EngineLoop.RunFrames(3);
		events.uiViewState.GetActive().GetComponentInChildren<UIGrid>().transform.Find(eventKey.ToString()).SendMessage("OnClick");
		Assert.Equal("Detail", events.uiViewState.GetActive().name);
		return events;
	}

	// Job 6: the stage's enter button, then the ally screen's with no helper picked: the deck is
	// refreshed, the dungeon entered for its stamina and the wave battle loaded; the battle is
	// won wave by wave, the result card confirmed and the clear reported; the user comes back to
	// the lobby with the reward and the next stage open.
	[Fact]
	public void StageIsEnteredWonAndCleared()
	{
		User user = ToLobby(u => u.Characters[1].Exp = 1490);
		EnterTheStage(TapToTheStage());
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(29, Root.Instance.UserInfo.Stamina);
		Assert.Equal(29, user.Stamina);
		Assert.Equal(800001u, user.PlayingDungeonID);

		// The HUD's first skill button, held while its skill cools, shows the skill's detail, let go
		// it hides; the automatic play checkbox turns the heroes' automatic skills on.
		UIBattleMain hud = UIWindowManager.Instance.GetUIWindowComponent<UIBattleMain>("BattleMain");
		Assert.True(EngineLoop.RunUntil(() => BattleSystem.Instance.IsPlayableBattle, 30 * 60));
		ActiveSkillItem skill = hud.transform.Find("ActiveSkillList/0").GetComponent<ActiveSkillItem>();
		skill.SendMessage("OnPress", true);
		UISkillDetailInfo detail = Root.Instance.CommonUIManager.GetControlComponent<UISkillDetailInfo>("SkillDetail");
		Assert.StartsWith(skill.charInfo.CharacterData.GetSKILL_ID(0).GetNAME(), detail.labelTitle.text);
		skill.SendMessage("OnPress", false);
		Assert.False(detail.gameObject.activeSelf);
		Tap(hud, "Menu/btnAuto");
		Assert.True(BattleSystem.Instance.allyList.TrueForAll(a => a.autoReadySkill));

		// The HUD's total of the enemies' hp drops as they are hit (from one frame to the next, its max the same).
		UITotalHPSlider enemyHp = hud.totalEnemyHPSlider;
		string shown = "";
		Assert.True(EngineLoop.RunUntil(() =>
		{
			string[] before = shown.Split('/');
			shown = enemyHp.labelHp.text;
			string[] now = shown.Split('/');
			return now.Length == 2 && before.Length == 2 && now[1] == before[1] && int.Parse(now[0]) < int.Parse(before[0]);
		}, 30 * 30));
		WinTheBattle();
		Assert.Equal(2, (int)GameDataManager.Instance.GetBattleInfo().CurrentWave);
		ConfirmTheCard();
		UserInfo info = Root.Instance.UserInfo;
		Assert.Equal(10300, info.Gold);
		Assert.Equal(800002, info.LastDungeonID);
		Assert.Equal(2, info.GetMaterialItemCountByID(2200112));
		Assert.Equal(1, info.GetMaterialItemCountByID(2200106));
		Assert.Equal(user.Exp, info.Exp);
		// The deck's heroes gain the stage's clear exp on both sides.
		Assert.Equal(10, user.Characters[0].Exp);
		Assert.Equal(10, info.GetCurrentDeckInfo().GetCharInfo(0).Exp);
		// The second reaches its top level (1500): the master's reward the popup shows comes by mail.
		Assert.Contains(user.Mails, m => m.MainType == Api.MailMasterSystem && m.SubType == Api.GoodsCash && m.Value == "10");
		Assert.Equal(0u, user.PlayingDungeonID);

		Home();
		Assert.Equal(800002, Root.Instance.UserInfo.LastDungeonID);

		// The stage list opens on the furthest stage, marked New, with no message; the one after it
		// is locked.
		UISelectDungeonNew stages = OpenTheStages(1);
		Assert.False(Box().gameObject.activeSelf);
		Assert.Equal(800002u, stages.selelectDungeonID);
		Assert.Equal("New", StageState(stages, 800002, "Normal"));
		Assert.Equal("Lock", StageState(stages, 800003, "DungeonState"));

		// The stage opened is cleared in turn: the furthest stage moves on to the one after it, which
		// the battle areas' progress counts and the stage screen opens; their quest box lists the
		// boss quest's reward.
		Tap(stages, "Dungeons/List/800002");
		EnterTheStage(stages);
		WinTheBattle();
		ConfirmTheCard();
		Assert.Equal(800003, user.LastDungeonID);
		Home();
		Assert.Equal(800003, Root.Instance.UserInfo.LastDungeonID);
		Assert.Equal(800003u, TapToTheStage(1, 800003).selelectDungeonID);
		Assert.False(Box().gameObject.activeSelf);
		Assert.Equal("2 / 5", GameObject.Find("SelectBattleArea/Quest/Slider/labelSliderValue").GetComponent<UILabel>().text);
		Assert.Equal("1000", GameObject.Find("SelectBattleArea/Quest/listReward/Gold/Gold/labelValue").GetComponent<UILabel>().text);
	}

	// Job 6, the dungeon map: the stage's entry downloads its dungeon file and loads the map; the
	// party walks the blocks, meets a companion on the way to the monster, wins its battle, which
	// opens the clear block, and the clear block's prop ends the run with the clear's result: the
	// deck's heroes gain the clear exp and the companion joins the heroes, on both sides.
	[Fact]
	public void DungeonMapIsWalkedFoughtAndCleared()
	{
		User user = ToLobby(u => u.LastDungeonID = 800007);
		TapEnterOnTheMapStage();
		// The download asks first (a mobile network warning); the player confirms.
		Assert.True(EngineLoop.RunUntil(() => Box().gameObject.activeSelf, 300));
		CloseBox();
		Assert.True(EngineLoop.RunUntil(() => DungeonSystem.Instance != null && DungeonSystem.Instance.IsPlayable(), 600));
		Assert.Contains("/patch/dungeon/E_PD_01_02_2_3.bytes", host.Server.Files);
		Assert.Equal(800007u, user.PlayingDungeonID);
		DungeonSystem map = DungeonSystem.Instance;
		Assert.Equal(map.GetBlockByID(1), map.PlayerActor.CurrentBlock);
		// The screen's speed-up, tapped as the map comes up, is saved for the battles.
		Tap(UIWindowManager.Instance.GetUIWindow("DungeonMain"), "btnSpeedUp");
		Assert.True(GameDataManager.Instance.IsSpeedUp());

		// The start shows the block next to it; walked to, that one shows the monster's.
		Assert.True(EngineLoop.RunUntil(() => map.GetBlockByID(2).CurrState == EBlockState.Active, 300));
		map.GetBlockByID(2).transform.Find("Tile_Stone01/Collision").gameObject.SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => map.PlayerActor.CurrentBlock == map.GetBlockByID(2) && !map.PlayerActor.IsExistPathList() && map.GetBlockByID(3).CurrState == EBlockState.Active, 30 * 60));
		Assert.True(EngineLoop.RunUntil(() => GameDataManager.Instance.GetDungeonInfo().GetCharacterCount() == 1, 300));
		map.GetBlockByID(3).transform.Find("Tile_Stone01/Collision").gameObject.SendMessage("OnClick");
		Play play = UnityEngine.Object.FindObjectOfType<Play>();
		Assert.True(EngineLoop.RunUntil(() => play.GetCurrentState() == Play.EPlayState.Battle, 30 * 60));
		// The monster's battle starts at the speed-up scale; the deck's heroes, given its party skill
		// (PARTYSKILL_01: 30 max hp) at the ready phase, have it once they fight.
		Assert.True(EngineLoop.RunUntil(() => BattleSystem.Instance.IsPlayableBattle, 30 * 60));
		Assert.Equal(2f, Time.timeScale);
		List<BattleActor> heroes = BattleSystem.Instance.allyList;
		Assert.Equal(2, heroes.Count);
		Assert.True(EngineLoop.RunUntil(() => heroes.TrueForAll(a => a.maxHp == a.GetCharInfo().FinalMaxHP + 30), 30));
		Assert.True(EngineLoop.RunUntil(() => play.GetCurrentState() == Play.EPlayState.Dungeon, 30 * 60));
		Assert.True(map.GetBlockByID(4).isOpened);

		map.GetBlockByID(4).transform.Find("Prop_Clear01/Collision").gameObject.SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("DungeonResult"), 300));
		Assert.Equal(0u, user.PlayingDungeonID);
		Assert.Equal(22, user.Exp);
		Assert.Equal(user.Gold, Root.Instance.UserInfo.Gold);
		Assert.Equal(29, user.Stamina);
		Assert.Equal(22, user.Characters[0].Exp);
		Assert.Equal(22, Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(0).Exp);
		Character companion = Assert.Single(user.Characters, ch => ch.ID == 100025);
		Assert.Equal(210, companion.Exp);
		Assert.Equal(210, Root.Instance.UserInfo.GetCharInfoByKey(companion.Key).Exp);

		Tap(UIWindowManager.Instance.GetUIWindow("DungeonResult"), "btnHome");
		Assert.True(host.RunToLobby(600));
	}

	// A user who has reached the second battle area's dungeon map stage taps it on the select
	// screens and enters with no helper: the ally screen fetches the map and enters.
	void TapEnterOnTheMapStage()
	{
		EnterTheStage(TapToTheStage(2, 800007));
	}

	// A dungeon file downloaded before and unchanged on the server is used again: its MD5 is
	// checked against the server's and the map loads without asking for a download.
	[Fact]
	public void DownloadedDungeonFileIsUsedAgain()
	{
		ToLobby(u => u.LastDungeonID = 800007);
		File.Copy(Path.Combine(host.Server.DataDirectory, "patch", "dungeon", "E_PD_01_02_2_3.bytes"), Path.Combine(Application.persistentDataPath, "E_PD_01_02_2_3.bytes"));
		TapEnterOnTheMapStage();
		Assert.True(EngineLoop.RunUntil(() => DungeonSystem.Instance != null && DungeonSystem.Instance.IsPlayable(), 600));
		Assert.Contains(host.Server.Files, f => f.StartsWith("/patch/dungeon/E_PD_01_02_2_3.txt"));
		Assert.DoesNotContain("/patch/dungeon/E_PD_01_02_2_3.bytes", host.Server.Files);
		Assert.False(Box().gameObject.activeSelf);
	}

	// The dungeon map's party slots: as the map comes up, each hero's health bar shows his health,
	// full at the start.
	[Fact]
	public void DungeonMapShowsTheHeroesHealth()
	{
		ToLobby(u => u.LastDungeonID = 800007);
		TapEnterOnTheMapStage();
		Assert.True(EngineLoop.RunUntil(() => Box().gameObject.activeSelf, 300));
		CloseBox();
		Assert.True(EngineLoop.RunUntil(() => DungeonSystem.Instance != null && DungeonSystem.Instance.IsPlayable(), 600));
		UIBattleActorHP hp = UIWindowManager.Instance.GetUIWindow("DungeonMain").transform.Find("Deck/1/HP").GetComponent<UIBattleActorHP>();
		Assert.Equal(1f, hp.healthFront.sliderValue);
	}

	// The player's tap on a button below a screen.
	internal static void Tap(Component screen, string button)
	{
		screen.transform.Find(button).gameObject.SendMessage("OnClick");
		EngineLoop.RunFrames(3);
	}

	// Job 6 through the screens: the lobby's adventure button opens the world map (a region tapped
	// on its globe is selected there), the region's enter button its battle areas, the area's
	// button its stages; the stage tapped and its enter button open the ally screen, where the
	// player's ally is picked and the battle started with it; the battle is won and cleared.
	[Fact]
	public void StageIsReachedThroughTheSelectScreens()
	{
		User friend = null;
		User user = ToLobby(u => friend = Friend(u));
		Tap(UnityEngine.Object.FindObjectOfType<UIBottomMenu>(), "btnSelectWorld");
		UISelectWorld world = UIWindowManager.Instance.GetUIWindowComponent<UISelectWorld>("SelectWorld");
		Assert.True(world.gameObject.activeSelf);
		Assert.Equal("Open", world.tableRegion.transform.Find("SaintWestSouth/State").GetComponent<XSUIState>().GetActive().name);
		// The region tapped on the globe is selected there.
		Tap(world, "Earth/User/SaintWestSouth");
		Assert.True(world.earth.transform.Find("Trigger/SaintWestSouth").gameObject.activeSelf);

		Tap(world, "Regions/SaintWestSouth/Buttons/btnEnter");
		UISelectBattleArea area = UIWindowManager.Instance.GetUIWindowComponent<UISelectBattleArea>("SelectBattleArea");
		Assert.True(area.gameObject.activeSelf);
		Assert.Equal(700000u, area.currentDistrictBattleAreaID);
		// The region's special dungeon opens its window, whose slot holds its stage back until the
		// story reaches it.
		Tap(area, "Region/SAINTWEST_SOUTH/SpecialDungeon");
		UISelectSpecialDungeon special = UIWindowManager.Instance.GetUIWindowComponent<UISelectSpecialDungeon>("SelectSpecialDungeon");
		Assert.Equal(DataDungeon.GetByID(840001).GetNAME(), special.labelName.text);
		Tap(special, "SelectBattleItem1");
		Assert.True(Box().gameObject.activeSelf);
		Assert.False(UIWindowManager.Instance.IsShow("SelectAlly"));
		CloseBox();
		// Its back closes it over the battle areas.
		Tap(special, "btnBack");
		Assert.False(special.gameObject.activeSelf);
		Assert.Equal("SelectBattleArea", UIWindowManager.Instance.topWindowName);

		Tap(area, "Region/SAINTWEST_SOUTH/BattleArea/1/BtnState/Active");
		UISelectDungeonNew stages = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>("SelectDungeon");
		Assert.True(stages.gameObject.activeSelf);
		// The furthest stage is offered first, with no message; the player picks it.
		Assert.False(Box().gameObject.activeSelf);
		Tap(stages, "Dungeons/List/800001");
		Assert.Equal(800001u, stages.selelectDungeonID);
		Assert.Equal("1", stages.labelCostStamina.text);

		Tap(stages, "btnEnter");
		UISelectAlly ally = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
		Assert.True(EngineLoop.RunUntil(() => ally.CurrentState == UISelectAlly.State.Idle, 300));
		// Its heroes button shows the heroes window.
		Tap(ally, "btnUnit");
		Assert.True(UIWindowManager.Instance.IsShow("Unit"));
		Tap(ally, "List/Grid/" + friend.Key + "/Select/btnSelectAlly");
		Tap(ally, "btnEnter");
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(800001u, user.PlayingDungeonID);
		Assert.Equal(friend.Key, GameDataManager.Instance.GetBattleInfo().AllyInfo.Key);
		WinTheBattle();
		ConfirmTheCard();
		Assert.Equal(800002, Root.Instance.UserInfo.LastDungeonID);
		// The result's retry: the lobby opens again the windows left for the battle.
		Tap(UIWindowManager.Instance.GetUIWindow("BattleResult"), "btnRetryBattle");
		Assert.True(host.RunToLobby(600));
		Assert.True(UIWindowManager.Instance.IsShow("SelectBattleArea"));
		Assert.True(UIWindowManager.Instance.IsShow("SelectDungeon"));
	}

	// Opens the stage screen of the region's battle area by the taps of the test above.
	static UISelectDungeonNew OpenTheStages(int area)
	{
		Tap(UnityEngine.Object.FindObjectOfType<UIBottomMenu>(), "btnSelectWorld");
		Tap(UIWindowManager.Instance.GetUIWindow("SelectWorld"), "Regions/SaintWestSouth/Buttons/btnEnter");
		Tap(UIWindowManager.Instance.GetUIWindow("SelectBattleArea"), "Region/SAINTWEST_SOUTH/BattleArea/" + area + "/BtnState/Active");
		return UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>("SelectDungeon");
	}

	// Opens the stage screen as above and picks the stage.
	internal static UISelectDungeonNew TapToTheStage(int area = 1, uint stage = 800001)
	{
		UISelectDungeonNew stages = OpenTheStages(area);
		Tap(stages, "Dungeons/List/" + stage);
		return stages;
	}

	// The mark a stage's row shows in its state (DungeonState: Lock or Normal; Normal: New, Clear or None).
	static string StageState(UISelectDungeonNew stages, uint stage, string state)
	{
		return stages.transform.Find("Dungeons/List/" + stage + "/" + state).GetComponent<XSUIState>().GetActive().name;
	}

	// The stage screen's enter button; the ally screen it opens (the game's built-in helpers are
	// always there to pick) enters with no helper.
	internal static void EnterTheStage(UISelectDungeonNew stages)
	{
		Tap(stages, "btnEnter");
		EnterWithNoHelper();
	}

	// The ally screen's enter button once its list is up, no helper picked.
	internal static void EnterWithNoHelper()
	{
		UISelectAlly ally = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
		Assert.True(EngineLoop.RunUntil(() => ally.CurrentState == UISelectAlly.State.Idle && NetworkManager.Instance.IsEmptyRequest(), 300));
		Tap(ally, "btnEnter");
	}

	// The player's confirm on a message box, when one is up.
	static void CloseBox()
	{
		if (Box().gameObject.activeSelf)
			Box().oneButton.SendMessage("OnClick");
	}

	// Instant clear: a stage cleared with three stars is cleared again at once for a dungeon
	// ticket and its stamina; the clear's gold, exp and rewards come to both sides and the
	// rewards screen lists them.
	[Fact]
	public void ThreeStarStageIsClearedInstantlyForATicket()
	{
		User user = ToLobby(u => { u.DungeonRating = "3"; u.AddItem(Api.DungeonTicketID, 2); });
		UISelectDungeonNew stages = TapToTheStage();
		Assert.Equal("2", stages.labelDungeonTicketCount.text);

		Tap(stages, "btnGetOnce");
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("InstantDropInfo"), 300));
		Assert.Equal(1, user.CountOf(Api.DungeonTicketID));
		Assert.Equal("1", stages.labelDungeonTicketCount.text);
		Assert.Equal(29, user.Stamina);
		UserInfo info = Root.Instance.UserInfo;
		Assert.Equal(29, info.Stamina);
		Assert.Equal(10300, info.Gold);
		Assert.Equal(10, info.Exp);
		Assert.Equal(2, info.GetMaterialItemCountByID(2200112));
		Assert.Equal(1, info.GetMaterialItemCountByID(2200106));
		Assert.Equal(10300, user.Gold);
		Assert.Equal(800001, user.LastDungeonID);
	}

	// Job 7's hot time on the adventure: while a dungeon gold buff runs (the chat server's
	// keep-alive brings it) automatic play is open on the ally screen the stage's enter button
	// opens; its list, from the server, holds the game's built-in helpers (a user with no allies),
	// and its enter button starts the battle, whose clear pays the gold raised by the buff's rate.
	[Fact]
	public void DungeonHotTimeOpensTheAllyScreen()
	{
		User user = ToLobby();
		string later = TimeHelper.GetServerCurrentTime().AddHours(2).ToString(Api.TimeFormat);
		host.Server.Api.Chat.Events = "[" + Event(1, (int)ECompletionType.BuffDungeonGold, 501, "{\\\"rewardType\\\":0,\\\"rewardValue\\\":\\\"50\\\"}", later) + "]";
		Assert.True(EngineLoop.RunUntil(() => HotTime.isExist(ECompletionType.BuffDungeonGold), 600));
		UISelectDungeonNew stages = TapToTheStage();
		Tap(stages, "btnEnter");
		UISelectAlly ally = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
		Assert.True(ally.gameObject.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.Contains("AllyService.getAlliesOnlyAlly") && ally.CurrentState == UISelectAlly.State.Idle, 300));
		Assert.Equal("3/" + Root.Instance.UserInfo.MaxAllyCount, ally.labelAllyCount.text);
		Assert.Equal("레이첼", ally.listAlly.transform.Find("Exos_0").GetComponent<UISelectAllyItem>().labelAllyName.text);

		Tap(ally, "btnEnter");
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(800001u, user.PlayingDungeonID);
		WinTheBattle();
		int gold = GameDataManager.Instance.GetBattleInfo().GetTotalClearGold();
		ConfirmTheCard();
		Assert.Equal(10000 + gold * 3 / 2, user.Gold);
	}

	// A stage with a helper: the ally screen lists the allied user, the pick and the enter button
	// bring his leader as the server has him into the battle; the HUD's summon button sends him
	// to fight, and the clear gives both users the ally points of a play together.
	[Fact]
	public void HelperFightsBesideTheUserAndTheClearPaysAllyPoints()
	{
		User user;
		User helper = ToTheAllyScreen(out user);
		UISelectAlly ally = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
		Tap(ally, "List/Grid/" + helper.Key + "/Select/btnSelectAlly");
		Tap(ally, "btnEnter");
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(200, GameDataManager.Instance.GetBattleInfo().AllyInfo.GetMainCharInfo().Exp);

		Assert.True(EngineLoop.RunUntil(() => BattleSystem.Instance != null && BattleSystem.Instance.IsPlayableBattle, 30 * 60));
		Tap(UIWindowManager.Instance.GetUIWindow("BattleMain"), "SummonAlly/btnSummon");
		Assert.True(BattleSystem.Instance.allyList.Exists(a => a.isSummonAlly && a.gameObject.activeSelf));
		WinTheBattle();
		ConfirmTheCard();
		Assert.Equal(10, user.AllyPoint);
		Assert.Equal(10, helper.AllyPoint);
		Assert.Equal(10, Root.Instance.UserInfo.AllyPoint);
	}

	// A user with an allied helper (his first hero at 200 exp) taps the first stage's enter
	// button; the ally screen lists the helper.
	internal User ToTheAllyScreen(out User user)
	{
		host = GameHost.Start();
		bool created;
		User helper = host.Server.Accounts.Login("helper", out created).User;
		helper.Characters[0].Exp = 200;
		user = host.Server.Accounts.Login(SystemInfo.deviceUniqueIdentifier, out created).User;
		user.Allies.Add(new AllyLink { AllyKey = 1, UserKey = helper.Key, State = Api.AllyAllied });
		helper.Allies.Add(new AllyLink { AllyKey = 2, UserKey = user.Key, State = Api.AllyAllied });
		Assert.True(host.RunToLobby(3000));
		Tap(TapToTheStage(), "btnEnter");
		UISelectAlly ally = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
		Assert.True(EngineLoop.RunUntil(() => ally.CurrentState == UISelectAlly.State.Idle && NetworkManager.Instance.IsEmptyRequest(), 300));
		return helper;
	}

	// The helper's visit button shows his lobby with his own heroes and gear (the inventory button
	// his first hero's page, whose skill held shows its detail); back from it, the stage screen
	// shows the stage picked before and enters it.
	[Fact]
	public void VisitedHelperShowsHisOwnHeroesAndGear()
	{
		User user;
		User helper = ToTheAllyScreen(out user);
		helper.Characters[0].EnchantCount = 2;
		helper.Worn.Add(new WornItem { Key = helper.NewKey(), ID = 400001, CharacterKey = helper.Characters[0].Key });
		Tap(UIWindowManager.Instance.GetUIWindow("SelectAlly"), "List/Grid/" + helper.Key + "/Visit/btnVisitUser");
		Assert.True(EngineLoop.RunUntil(() => Root.IsVisitUser && NetworkManager.Instance.IsEmptyRequest(), 300));
		CharInfo hero = Root.Instance.UserInfo.GetCharInfoByKey(helper.Characters[0].Key);
		Assert.Equal(2, hero.LvEnchant);
		Assert.Equal(400001u, Assert.Single(hero.equipList).id);
		UILobbyMain visit = UIWindowManager.Instance.GetUIWindowComponent<UILobbyMain>("LobbyVisitUser");
		Assert.Equal(helper.Nickname, visit.GetLabel("UserNickName").text);
		Tap(UnityEngine.Object.FindObjectOfType<UIBottomMenu>(), "btnInventory");
		UICharacterDetailInfo page = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
		Assert.Same(hero, page.GetCharInfo());
		page.skill[0].SendMessage("OnPress", true);
		Assert.True(Root.Instance.CommonUIManager.GetUI("SkillDetail").activeSelf);
		page.skill[0].SendMessage("OnPress", false);
		Tap(page, "btnBack");
		Tap(visit, "btnBackVisitUser");
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("LobbyMain"), 300));
		Assert.Null(Root.Instance.UserInfo.GetCharInfoByKey(hero.Key));
		UISelectDungeonNew stages = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>("SelectDungeon");
		Assert.Equal(800001u, stages.selelectDungeonID);
		Tap(stages, "btnEnter");
		Tap(UIWindowManager.Instance.GetUIWindow("SelectAlly"), "btnEnter");
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(800001u, user.PlayingDungeonID);
	}

	// A region the user has not reached (none of its first area's stages open) shows closed on the
	// world map, and its enter button holds the battle areas back.
	[Fact]
	public void UnreachedRegionStaysClosed()
	{
		ToLobby();
		Tap(UnityEngine.Object.FindObjectOfType<UIBottomMenu>(), "btnSelectWorld");
		UISelectWorld world = UIWindowManager.Instance.GetUIWindowComponent<UISelectWorld>("SelectWorld");
		Assert.Equal("Close", world.tableRegion.transform.Find("Phedas/State").GetComponent<XSUIState>().GetActive().name);
		Tap(world, "Regions/Phedas/Buttons/btnEnter");
		Assert.True(Box().gameObject.activeSelf);
		Assert.False(UIWindowManager.Instance.IsShow("SelectBattleArea"));
		// Its select button still shows the region: its emblem.
		CloseBox();
		Tap(world, "Regions/Phedas/Buttons/btnSelectRegion");
		Assert.Equal("Phedas", world.selectedRegionInfo.GetComponentInChildren<UISprite>().spriteName);
	}

	// The world map left with a region selected on its globe and opened again: the globe starts
	// unselected, and the same region tapped is selected there again.
	[Fact]
	public void GlobeSelectsTheSameRegionOnTheMapOpenedAgain()
	{
		ToLobby();
		Tap(UnityEngine.Object.FindObjectOfType<UIBottomMenu>(), "btnSelectWorld");
		UISelectWorld world = UIWindowManager.Instance.GetUIWindowComponent<UISelectWorld>("SelectWorld");
		Tap(world, "Earth/User/SaintWestSouth");
		Tap(world, "btnBack");
		Tap(UnityEngine.Object.FindObjectOfType<UIBottomMenu>(), "btnSelectWorld");
		Assert.False(world.earth.transform.Find("Trigger/SaintWestSouth").gameObject.activeSelf);
		Tap(world, "Earth/User/SaintWestSouth");
		Assert.True(world.earth.transform.Find("Trigger/SaintWestSouth").gameObject.activeSelf);
	}

	// Instant clear needs the stage's three stars: below them the button holds the clear back; a
	// client that counts stars the server has not recorded is refused, and nothing is taken.
	[Fact]
	public void InstantClearNeedsTheStagesThreeStars()
	{
		User user = ToLobby(u => u.AddItem(Api.DungeonTicketID, 1));
		UISelectDungeonNew stages = TapToTheStage();
		Tap(stages, "btnGetOnce");
		Assert.True(Box().gameObject.activeSelf);
		Assert.DoesNotContain("DungeonService.instantClearDungeon", host.Server.Calls);

		CloseBox();
		Root.Instance.UserInfo.SetDungeonRating(0, 3);
		Tap(stages, "btnGetOnce");
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.Contains("DungeonService.instantClearDungeon") && NetworkManager.Instance.IsEmptyRequest(), 300));
		EngineLoop.RunFrames(10);
		Assert.True(Box().gameObject.activeSelf);
		Assert.False(UIWindowManager.Instance.IsShow("InstantDropInfo"));
		Assert.Equal(1, user.CountOf(Api.DungeonTicketID));
		Assert.Equal(30, user.Stamina);
		Assert.Equal(10000, user.Gold);
		// The stage screen's nation skill button opens the nation skills.
		Tap(stages, "btnNationSkill");
		Assert.True(UIWindowManager.Instance.IsShow("NationSkillInfo"));
	}

	// Job 7: the stage that opens the daily dungeons cleared, the daily screen's first visit shows
	// their talk, which holds the game until it is tapped through; the screen shows today's
	// dungeon of the chosen level with its three entries; entering spends its stamina, the clear
	// counts the entry, and the screen opened again shows one entry fewer.
	[Fact]
	public void DailyDungeonCountsItsEntries()
	{
		User user = ToLobby(u => u.LastDungeonID = 800011);
		EnterTheStage(TapToTheStage(2, 800011));
		WinTheBattle();
		ConfirmTheCard();
		Home();
		UIDailyDungeon daily = OpenDaily();
		UIScriptPortrait talk = daily.scriptPortrait;
		Assert.Equal("UIScriptPortrait", UIWindowManager.Instance.topWindowName);
		Assert.Equal(0, Time.timeScale);
		talk.SendMessage("OnClick");
		Assert.True(talk.goPortrait[1].activeSelf);
		talk.SendMessage("OnClick");
		Assert.False(talk.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale);
		string today = TimeHelper.DayOfWeek("dungeonRetryDailyResetHour").ToUpper();
		Assert.Equal("DAILY_" + today + "01_1_3", DataDungeon.GetEnumIDByID(daily.currentDungeonID));
		Assert.Equal("입장 3/3", daily.labelEnterCount.text);
		Assert.Equal("2", daily.labelStamina.text);

		daily.transform.Find("btnEnter").SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(27, user.Stamina);
		WinTheBattle();
		ConfirmTheCard();
		Assert.Equal(1, Root.Instance.UserInfo.GetDungeonEnterCount((int)DataDungeon.GetByID(daily.currentDungeonID).GetBATTLEAREA_ID().GetID()));
		Home();

		daily = OpenDaily();
		Assert.Equal("입장 2/3", daily.labelEnterCount.text);
		Assert.Equal(27, Root.Instance.UserInfo.Stamina);
	}

	// The event screen's enter button.
	static void Enter(UIDungeonEvent events)
	{
		events.uiViewState.GetActive().transform.Find("btnEnter").SendMessage("OnClick");
	}

	static MessageBox Box()
	{
		return Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>();
	}

	// Runs until the entry call has been answered.
	void AnswerEntry()
	{
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.Contains("DungeonService.enterDungeon") && NetworkManager.Instance.IsEmptyRequest(), 300));
		EngineLoop.RunFrames(10);
	}

	// Stamina: the enter button holds the entry back when the stage costs more than the user
	// has; a server that finds the stamina short refuses the entry and takes nothing.
	[Fact]
	public void EntryNeedsTheStageStamina()
	{
		User user = ToLobby(u => u.Stamina = 0);
		UISelectDungeonNew stages = TapToTheStage();
		Tap(stages, "btnEnter");
		Assert.True(Box().gameObject.activeSelf);
		Assert.DoesNotContain("DungeonService.enterDungeon", host.Server.Calls);

		Box().twoButton1.SendMessage("OnClick");
		Root.Instance.UserInfo.Stamina = 30;
		EnterTheStage(stages);
		AnswerEntry();
		Assert.True(Box().gameObject.activeSelf);
		Assert.Equal("04.Lobby", Application.loadedLevelName);
		Assert.Equal(0, user.Stamina);
		Assert.Equal(0u, user.PlayingDungeonID);
	}

	// The event's entries: with the day's entries used, the event screen holds the entry back; a
	// client that has not counted them is refused by the server, which counts no more.
	[Fact]
	public void EventDungeonStopsAtItsDailyEntries()
	{
		User user = ToLobby(u => u.AreaEntries[710002] = new AreaEntries { EnterCount = 2, Updated = DateTime.Now });
		UIDungeonEvent events = OpenEvent(1);
		Assert.Equal(840003u, events.CurrentDungeonID);
		Assert.Equal(0, events.CurrentGameDungeonInfo.remainCount);
		// The event screen's heroes button shows the heroes window.
		Tap(events, "btnUnit");
		Assert.True(UIWindowManager.Instance.IsShow("Unit"));
		Enter(events);
		EngineLoop.RunFrames(10);
		Assert.True(Box().gameObject.activeSelf);
		Assert.DoesNotContain("DungeonService.enterDungeon", host.Server.Calls);

		CloseBox();
		Root.Instance.UserInfo.DungeonRetry = null;
		Enter(events);
		EnterWithNoHelper();
		AnswerEntry();
		Assert.True(Box().gameObject.activeSelf);
		Assert.Equal("04.Lobby", Application.loadedLevelName);
		Assert.Equal(2, user.AreaEntries[710002].EnterCount);
		Assert.Equal(30, user.Stamina);
	}

	// A special event's dungeon is cleared once an event: the event screen enters it with the
	// event's key, the clear records the area on both sides, and the event screen then holds the
	// next entry back; a client that has not recorded the clear is refused by the server.
	[Fact]
	public void SpecialEventDungeonIsClearedOnceAnEvent()
	{
		User user = ToLobby();
		UIDungeonEvent events = OpenEvent(2);
		Assert.Equal(1, events.CurrentGameDungeonInfo.remainCount);
		Enter(events);
		EnterWithNoHelper();
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(2u, GameDataManager.Instance.GetBattleInfo().eventDungeon.eventKey);
		WinTheBattle();
		ConfirmTheCard();
		Assert.True(user.ClearedAreas.ContainsKey(710001));
		Home();

		events = OpenEvent(2);
		Assert.Equal(0, events.CurrentGameDungeonInfo.remainCount);
		Enter(events);
		EngineLoop.RunFrames(10);
		Assert.True(Box().gameObject.activeSelf);
		Assert.Single(host.Server.Calls, "DungeonService.enterDungeon");

		CloseBox();
		GameDataManager.Instance.SettingClearedDungeonIDs(new System.Collections.Hashtable { { "clearedDungeonIDs", new System.Collections.ArrayList() } });
		Enter(events);
		EnterWithNoHelper();
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.FindAll(c => c == "DungeonService.enterDungeon").Count == 2 && NetworkManager.Instance.IsEmptyRequest(), 300));
		EngineLoop.RunFrames(10);
		Assert.True(Box().gameObject.activeSelf);
		Assert.Equal("04.Lobby", Application.loadedLevelName);
		Assert.Equal(27, user.Stamina);
	}

	// Progress only moves forward: clearing an earlier stage again leaves the furthest stage
	// where it was, on the server and in UserInfo.
	[Fact]
	public void ReplayOfAnEarlierStageKeepsTheFurthestStage()
	{
		User user = ToLobby(u => u.LastDungeonID = 800003);
		EnterTheStage(TapToTheStage());
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		WinTheBattle();
		ConfirmTheCard();
		Assert.Equal(800003, user.LastDungeonID);
		Assert.Equal(800003, Root.Instance.UserInfo.LastDungeonID);
		Assert.Equal(10300, user.Gold);
	}

	// A lost battle: the defeat screen comes up with its popup, leaving it ends the run on the
	// server with the stamina spent and no reward, back in the lobby.
	[Fact]
	public void LostBattleEndsTheRunWithoutReward()
	{
		User user = ToLobby(u => u.LastDungeonID = 800004);
		EnterTheStage(TapToTheStage(1, 800004));
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		// The HUD's exit asks first; NO takes the fight on.
		Assert.True(EngineLoop.RunUntil(() => BattleSystem.Instance.IsPlayableBattle, 30 * 60));
		Tap(UIWindowManager.Instance.GetUIWindow("BattleMain"), "Menu/btnMenu");
		Box().twoButton1.SendMessage("OnClick");
		Assert.True(BattleSystem.Instance.IsPlayableBattle);
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleDefeat"), 30 * 60));
		Assert.Equal(800004u, user.PlayingDungeonID);
		// The defeat popup follows the defeat screen; its confirm closes it.
		GameObject popup = Root.Instance.CommonUIManager.GetUI("DefeatPopup");
		Assert.True(EngineLoop.RunUntil(() => popup.activeSelf, 30 * 3));
		popup.transform.Find("btnConfirm").SendMessage("OnClick");
		Assert.False(popup.activeSelf);

		Tap(UIWindowManager.Instance.GetUIWindow("BattleDefeat"), "btnHome");
		Assert.True(host.RunToLobby(600));
		Assert.Contains("DungeonService.exitDungeon", host.Server.Calls);
		Assert.Equal(0u, user.PlayingDungeonID);
		Assert.Equal(29, user.Stamina);
		Assert.Equal(10000, user.Gold);
		Assert.Equal(10000, Root.Instance.UserInfo.Gold);
	}

	// A lost battle continued: the defeat screen's continue pays its cash on both sides, the
	// fallen allies stand up at full health, the run counts the continue and the fight goes on
	// (four heroes: the boss ends the first fight among them) to its end. Lost again, the select-battle
	// button leaves the run and the lobby opens the world map and the battle areas on the region
	// and district of the stage just played.
	[Fact]
	public void LostBattleIsContinuedWithTheAlliesRevived()
	{
		User user = ToLobby(u => { u.LastDungeonID = 800004; u.Decks[0].Slots[2] = u.AddHero(100021).Key; u.Decks[0].Slots[3] = u.AddHero(100585).Key; });
		EnterTheStage(TapToTheStage(1, 800004));
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleDefeat"), 30 * 60));

		Tap(UIWindowManager.Instance.GetUIWindow("BattleDefeat"), "btnContinue");
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.Contains("DungeonService.continueDungeon") && !UIWindowManager.Instance.IsShow("BattleDefeat"), 300));
		Assert.Equal(90, user.Cash);
		Assert.Equal(90, Root.Instance.UserInfo.Cash);
		Assert.Equal(1, GameDataManager.Instance.GetBattleInfo().ContinueCount);
		foreach (BattleActor fighter in BattleSystem.Instance.allyList)
			Assert.Equal(fighter.maxHp, fighter.hp);
		Assert.True(BattleSystem.Instance.IsPlayableBattle);

		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleDefeat"), 30 * 60));
		Tap(UIWindowManager.Instance.GetUIWindow("BattleDefeat"), "btnSelectBattle");
		Assert.True(host.RunToLobby(600));
		EngineLoop.RunFrames(10);
		Assert.Equal(0u, user.PlayingDungeonID);
		Assert.True(UIWindowManager.Instance.IsShow("SelectWorld"));
		UISelectBattleArea area = UIWindowManager.Instance.GetUIWindowComponent<UISelectBattleArea>("SelectBattleArea");
		Assert.True(area.gameObject.activeSelf);
		Assert.Equal(700000u, area.currentDistrictBattleAreaID);
	}

	// Hot time: the chat server's keep-alive brings the current events; a dungeon gold buff still
	// running shows its rate, one already over is dropped, and a dungeon event joins the event
	// dungeons with its area's stages, entered from the event screen. The list replaces the
	// events known before.
	[Fact]
	public void HotTimeFollowsTheChatServersEvents()
	{
		User user = ToLobby();
		Assert.NotNull(HotTimeDungeon.GetEvent(1));
		string later = TimeHelper.GetServerCurrentTime().AddHours(2).ToString(Api.TimeFormat);
		string earlier = TimeHelper.GetServerCurrentTime().AddHours(-1).ToString(Api.TimeFormat);
		host.Server.Api.Chat.Events = "[" +
			Event(1, (int)ECompletionType.BuffDungeonGold, 501, "{\\\"rewardType\\\":0,\\\"rewardValue\\\":\\\"50\\\"}", later) + "," +
			Event(1, (int)ECompletionType.BuffDungeonUserExp, 502, "{\\\"rewardType\\\":0,\\\"rewardValue\\\":\\\"30\\\"}", earlier) + "," +
			Event(2, 0, 503, "710002", later) + "," +
			Event(3, 0, 504, "{\\\"materialID\\\":2200106,\\\"eventShopID\\\":2500037}", later) + "]";
		Assert.True(EngineLoop.RunUntil(() => HotTime.isExist(ECompletionType.BuffDungeonGold), 600));

		Assert.True(HotTime.isExist(ECompletionType.BuffDungeonGold));
		Assert.Equal(50, HotTime.GetRate(ECompletionType.BuffDungeonGold));
		Assert.False(HotTime.isExist(ECompletionType.BuffDungeonUserExp));
		Assert.Null(HotTimeDungeon.GetEvent(1));
		GameDungeonInfo hotTimeDungeon = HotTimeDungeon.GetEvent(503);
		Assert.True(hotTimeDungeon.isValid);
		Assert.Equal(new uint[] { 840003 }, hotTimeDungeon.dungeons.ConvertAll(d => d.GetID()).ToArray());
		Assert.Equal(2, hotTimeDungeon.remainCount);
		// The lobby shows the running gold buff with its time left, not the one over.
		Transform buffs = GameObject.Find("LobbyMain/Buff").transform;
		Assert.True(EngineLoop.RunUntil(() => buffs.Find("BuffDungeonGold").gameObject.activeSelf, 300));
		Assert.Equal(HotTime.GetRemainTimeToString(ECompletionType.BuffDungeonGold, 0), buffs.Find("BuffDungeonGold/labelTime").GetComponent<UILabel>().text);
		Assert.False(buffs.Find("BuffDungeonUserExp").gameObject.activeSelf);
		// A buff that ends while the gold buff runs leaves the buff row and the gold buff shown.
		string events = host.Server.Api.Chat.Events;
		host.Server.Api.Chat.Events = events.Replace(earlier, later);
		Assert.True(EngineLoop.RunUntil(() => buffs.Find("BuffDungeonUserExp").gameObject.activeSelf, 600));
		host.Server.Api.Chat.Events = events;
		Assert.True(EngineLoop.RunUntil(() => !buffs.Find("BuffDungeonUserExp").gameObject.activeSelf, 600));
		Assert.True(buffs.gameObject.activeSelf);
		Assert.True(buffs.Find("BuffDungeonGold").gameObject.activeSelf);
		// The shop event shows the side menu's event shop button, which opens the event's shop.
		Transform eventShop = GameObject.Find("LobbyMain/SideMenu/btnEventShop").transform;
		eventShop.SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 300));
		UISpecialShop shop = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
		Assert.Equal(ESpecialShopType.Event, shop.currentShopType);
		Assert.Equal(DataSpecialShop.GetByID(2500037).GetNAME(), shop.transform.Find("StateNPC/Event/labelTitle").GetComponent<UILabel>().text);
		Tap(shop, "btnBack");

		// The event screen enters the hot-time dungeon with the event's key (through the ally
		// screen, automatic play being open under the buff).
		Enter(OpenEvent(503));
		UISelectAlly ally = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
		Assert.True(EngineLoop.RunUntil(() => ally.CurrentState == UISelectAlly.State.Idle, 300));
		Tap(ally, "btnEnter");
		AnswerEntry();
		Assert.Equal(840003u, user.PlayingDungeonID);
	}

	static string Event(int mainType, int subType, int key, string contents, string end)
	{
		return string.Format("{{\"storeType\":\"all\",\"language\":\"all\",\"mainType\":{0},\"subType\":{1},\"eventKey\":{2},\"title\":\"HOT_TIME_{2}\",\"contents\":\"{3}\",\"startDateTime\":\"2024-01-01 00:00:00\",\"endDateTime\":\"{4}\"}}",
			mainType, subType, key, contents, end);
	}
}
