using System;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby (banner, notices, attendance sheet, town, the common UI's chat and content notices)
/// and the result cards' shell game, hosted as the Player hosts them, through the first commit's
/// screens against the game server stand-in.
/// </summary>
public class LobbyJobsTests : IDisposable
{
	GameHost host;

	public LobbyJobsTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		if (adventure != null)
			adventure.Dispose();
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
	}

	void ToLobby(Action<User> setup = null)
	{
		host = GameHost.Start();
		bool created;
		if (setup != null)
			setup(host.Server.Accounts.Login(SystemInfo.deviceUniqueIdentifier, out created).User);
		Assert.True(host.RunToLobby(3000));
	}

	static GameObject Common(string name)
	{
		return Root.Instance.CommonUIManager.GetControlGameObject(name);
	}

	static MessageBox Box()
	{
		return Common("MessageBox").GetComponent<MessageBox>();
	}

	// A tap on the first result's reshuffle.
	static void Retry(UIRewardShellGame cards)
	{
		cards.transform.Find("State/2.Result1/btnRetry").SendMessage("OnClick");
	}

	// Job 2, banner and notices: the first lobby entry opens the full banner (its back collider
	// holds the taps until the banner closes) and keeps the notices of the player's language;
	// a later entry shows neither again and asks only the badges.
	[Fact]
	public void FirstEntryShowsTheBannerAndNoticesLaterEntriesSkipThem()
	{
		host = GameHost.Start();
		host.Server.Api.Notices.Add(new Api.Notice { Language = "ko", Title = "점검", Contents = "02:00" });
		host.Server.Api.Notices.Add(new Api.Notice { Language = "en", Title = "Inspection", Contents = "02:00" });
		Assert.True(host.RunToLobby(3000));

		System.Collections.ArrayList notices = (System.Collections.ArrayList)GameDataManager.Instance.GetNotices()["notices"];
		Assert.Equal("점검", ((System.Collections.Hashtable)Assert.Single(notices))["title"]);
		Assert.True(Common("BannerBackCollider").activeSelf);
		Fenvirio.FenvirioSDK.InGameSP.closeFullBanner();
		EngineLoop.RunFrames(10);
		Assert.False(Common("BannerBackCollider").activeSelf);

		int calls = host.Server.Calls.Count;
		SceneManager.Instance.ChangeScene("04.Lobby");
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.Count > calls && GameHost.InLobby(), 600));
		Assert.Equal(new[] { "UserService.getBadgeCount" }, host.Server.Calls.GetRange(calls, host.Server.Calls.Count - calls));
		Assert.False(Common("BannerBackCollider").activeSelf);
	}

	static void Tap(string path)
	{
		GameObject.Find(path).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	// A press of the phone's back key (the Player's Escape, up in the next frame).
	static void Back()
	{
		Input.PressKey(KeyCode.Escape);
		EngineLoop.RunFrames(10);
	}

	// Job 2, the phone's back key: it closes the first entry's full banner, then the top window,
	// by the window's own back (the heroes window's sell panel back to the formation, then the
	// window closed) or else by closing it (the attendance sheet, the mail box); on the lobby
	// itself it asks to quit, and the lobby stays when the answer is no.
	[Fact]
	public void BackKeyLeavesTheTopWindowAndAsksToQuitOnTheLobby()
	{
		ToLobby();
		Back();
		Assert.False(Common("BannerBackCollider").activeSelf);
		Assert.True(UIWindowManager.Instance.IsShow("AttendanceCheck"));
		Back();
		Assert.False(UIWindowManager.Instance.IsShow("AttendanceCheck"));

		Tap("BottomMenu/btnUnit");
		UIUnit unit = UIWindowManager.Instance.GetUIWindowComponent<UIUnit>("Unit");
		unit.uiFormation.transform.Find("BottomButtons/btnChangeSell").SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.Equal(UIUnit.State.SELL, unit.CurrentState);
		Back();
		Assert.Equal("Formation", unit.uiState.GetActive().name);
		Back();
		Assert.False(unit.gameObject.activeSelf);

		Tap("BottomMenu/btnMailBox");
		Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 300));
		Back();
		Assert.False(UIWindowManager.Instance.IsShow("MailBox"));
		Assert.False(SceneManager.ShowPopup);

		Back();
		Assert.True(SceneManager.ShowPopup);
		EngineLoop.RunFrames(10);
		Assert.True(GameHost.InLobby());
		Assert.Equal("LobbyMain", UIWindowManager.Instance.topWindowName);
	}

	// Job 2, a lobby menu: the first entry of the day opens the month's attendance sheet on day
	// one; its confirm tells today's reward once. The lobby's attendance button opens the sheet
	// again, whose confirm now just closes it.
	[Fact]
	public void AttendanceSheetTellsTodaysRewardOnceAndReopensFromTheLobby()
	{
		ToLobby();
		UIAttendance sheet = UIWindowManager.Instance.GetUIWindowComponent<UIAttendance>("AttendanceCheck");
		Assert.True(sheet.gameObject.activeSelf);
		Assert.Equal("1", sheet.labelToDay.text);
		Transform grid = sheet.paneRewardList.transform.Find("Grid");
		Assert.Equal(28, grid.GetComponentsInChildren<UIAttendanceItem>().Length);
		Assert.Equal("ToDay", grid.Find("1").GetComponent<UIAttendanceItem>().stampState.GetActive().name);
		Assert.Equal("NextDay", grid.Find("2").GetComponent<UIAttendanceItem>().stampState.GetActive().name);

		Tap("AttendanceCheck/btnConfirm");
		Assert.True(Box().gameObject.activeSelf);
		Box().oneButton.SendMessage("OnClick");
		Assert.False(sheet.gameObject.activeSelf);

		Tap("btnAttendanceCheck");
		Assert.True(sheet.gameObject.activeSelf);
		Tap("AttendanceCheck/btnConfirm");
		Assert.False(Box().gameObject.activeSelf);
		Assert.False(sheet.gameObject.activeSelf);
	}

	// Job 2, the town: a new user's town shows the contents still closed (their stages not
	// reached, the hero tournament's level not either) and the shop's rebuy slot for sale; the
	// daily dungeon's button tells why and opens nothing. Its gold button opens the shop's VIP
	// recharge tab.
	[Fact]
	public void NewUsersTownKeepsItsContentsClosed()
	{
		ToLobby();
		LobbyTown town = UnityEngine.Object.FindObjectOfType(typeof(LobbyTown)) as LobbyTown;
		foreach (string content in new[] { "btnTreasureIsland", "btnRaid", "btnArena", "btnDailyDungeon", "btnHeroTournament" })
			Assert.Equal("Close", town.transform.Find(content + "/State").GetComponent<XSUIState>().GetActive().name);
		Assert.Equal("Free", town.transform.Find("Rebuy1/DelayState").GetComponent<XSUIState>().GetActive().name);

		Tap("btnDailyDungeon");
		Assert.True(Box().gameObject.activeSelf);
		Assert.False(UIWindowManager.Instance.IsShow("DailyDungeon"));
		Tap("Town/btnGold");
		Assert.Equal("VipRecharge", UIWindowManager.Instance.GetUIWindowComponent<UIShop>("Shop").uiState.GetActive().name);
	}

	// A user at the top level, past the stages that open them, sees the lobby with the top level's
	// exp bar and the town's daily dungeon, treasure island and hero tournament open; each button
	// opens its screen.
	[Fact]
	public void TopLevelUsersTownOpensItsContents()
	{
		ToLobby(u => { u.Exp = 1000000; u.LastDungeonID = 800021; });
		Assert.Equal(80, Root.Instance.UserInfo.Level);
		LobbyTown town = UnityEngine.Object.FindObjectOfType(typeof(LobbyTown)) as LobbyTown;
		foreach (string content in new[] { "btnTreasureIsland", "btnDailyDungeon", "btnHeroTournament" })
		{
			Assert.Equal("Open", town.transform.Find(content + "/State").GetComponent<XSUIState>().GetActive().name);
			Tap(content);
			Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 300));
			Assert.False(Box().gameObject.activeSelf);
		}
		foreach (string window in new[] { "TreasureIsland", "HeroTournament" })
			Assert.True(UIWindowManager.Instance.GetUIWindow(window).gameObject.activeSelf);
	}

	// The chat server's channel entry (once the lobby is up) names the channel in the common
	// UI's chat window and tells it in the one-line strip while the window is closed. Its
	// keep-alive tells the arena's rank update; once that is over the game asks the arena reward,
	// the title the user's place earns.
	[Fact]
	public void ChatChannelEntryNamesTheChannel()
	{
		User user = null;
		ToLobby(u => (user = u).ArenaTotalMatchCount = 1);
		Assert.True(EngineLoop.RunUntil(() => UIChatting.currentChannel == 1, 600));
		UIChatting chat = Common("Chatting").GetComponent<UIChatting>();
		Assert.Equal(1, chat.channelChatList.GetItemCount());
		Assert.True(Common("ChattingOneLine").activeSelf);

		host.Server.Api.Chat.RankUpdatingMinutes = 24 * 60;
		NetworkManager.ChatInterface.SendKeepAlive();
		Assert.True(EngineLoop.RunUntil(UIArena.GetIsResetArenaRank, 300));
		host.Server.Api.Chat.RankUpdatingMinutes = 0;
		NetworkManager.ChatInterface.SendKeepAlive();
		Assert.True(EngineLoop.RunUntil(() => Root.Instance.UserInfo.ArenaTitle != 0, 300));
		Assert.Equal(user.ArenaTitle, Root.Instance.UserInfo.ArenaTitle);
	}

	// A level up that opens a nation skill pushes its notice, shown in a copy of the common UI's
	// notice, and reminds of the nation skills (the reminder's button opens them); a notice pushed
	// while one shows (the clear's guerrilla shop) waits until the back key closes that one, then
	// shows with its own character.
	[Fact]
	public void ContentNoticesShowOneAtATime()
	{
		ToLobby();
		Root.Instance.UserInfo.Exp = GameHelper.GetMaxExpByUserLevel(9);
		Assert.Equal(10, Root.Instance.UserInfo.Level);
		UIRemind remind = Common("NoticeRemindPopup").GetComponent<UIRemind>();
		Assert.True(remind.gameObject.activeSelf);
		Assert.Equal(Localization.Localize("UI_LABEL_REMIND_TITLE_NationSkill"), remind.labelTitle.text);
		GameObject first = UIGameNotice.current;
		Assert.Equal("국가 스킬 열림: 활력의 가호", first.GetComponentInChildren<UILabel>().text);
		Assert.Equal("Default", first.GetComponentInChildren<XSUIState>().GetActive().name);

		Messenger<string>.Broadcast("OnPushNotice", "UI_LABEL_GUERRILLA_TITLE;Carlos");
		Messenger.Broadcast("OnShowNotice");
		Assert.Same(first, UIGameNotice.current);

		// The back key closes the first entry's full banner first, then the notice.
		Back();
		Assert.Same(first, UIGameNotice.current);
		Back();
		GameObject second = UIGameNotice.current;
		Assert.NotSame(first, second);
		Assert.Equal("UI_LABEL_GUERRILLA_TITLE", second.GetComponentInChildren<UILabel>().text);
		Assert.Equal("Carlos", second.GetComponentInChildren<XSUIState>().GetActive().name);
		// Left alone, the notice turns itself off after its three seconds.
		EngineLoop.RunFrames(30 * 3 + 5);
		Assert.Null(UIGameNotice.current);
		// The reminder's button opens the nation skills.
		remind.transform.Find("btnShow").SendMessage("OnClick");
		Assert.True(UIWindowManager.Instance.IsShow("NationSkillInfo"));
	}

	AdventureJobsTests adventure;

	// The first stage won up to its result cards, a chest picked and opened: the cards wait on
	// the first result.
	UIRewardShellGame FirstResult(out User user)
	{
		adventure = new AdventureJobsTests();
		user = adventure.ToLobby();
		AdventureJobsTests.EnterTheStage(AdventureJobsTests.TapToTheStage());
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "10.PlayWaveBattle", 300));
		adventure.WinTheBattle();
		return AdventureJobsTests.PickACard(0);
	}

	// Job 20, the shell game: after the first pick the paid reshuffle takes its cash and clears
	// with both picked cards' rewards, the chests shuffle and the first-picked one is out of the
	// second pick; the result's confirm shows the battle result.
	[Fact]
	public void ShellGameReshuffleGivesASecondCardForItsCash()
	{
		User user;
		UIRewardShellGame cards = FirstResult(out user);
		Retry(cards);
		Box().twoButton2.SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => cards.state.GetActive().name == "4.Select2", 300));
		Assert.Equal(95, Root.Instance.UserInfo.Cash);
		Assert.Equal(95, user.Cash);

		Assert.False(cards.collisionSelect2[0].gameObject.activeSelf);
		cards.collisionSelect2[2].SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => cards.state.GetActive().name == "5.Result2", 30));
		cards.state.GetActive().transform.Find("btnConfirmResult").SendMessage("OnClick");
		Assert.True(UIWindowManager.Instance.IsShow("BattleResult"));
		Assert.Equal(4, Root.Instance.UserInfo.GetMaterialItemCountByID(2200112));
		Assert.Equal(800002, Root.Instance.UserInfo.LastDungeonID);
	}

	// Job 2, events: the lobby's event dungeon button shows while the server's dungeon events
	// run, with the time left; once the chat server's keep-alive brings no event it goes.
	[Fact]
	public void EventDungeonButtonFollowsTheRunningEvents()
	{
		ToLobby();
		EngineLoop.RunFrames(10);
		GameObject button = GameObject.Find("Quest/DungeonEvent");
		Assert.True(button.activeSelf);
		Assert.Equal(HotTimeDungeon.remainTimeString, button.GetComponentInChildren<UILabel>().text);
		Assert.NotEmpty(HotTimeDungeon.remainTimeString);

		NetworkManager.ChatInterface.OnKeepAlive(0, 0, "[]", string.Empty, false);
		EngineLoop.RunFrames(10);
		Assert.False(button.activeSelf);
	}

	// Job 2, the lobby's menus: the top menu shows the user's goods and stamina, the bottom menu
	// the badge counts the lobby asked (the mail of the day's attendance); the top menu's chat
	// button opens the chat window over the one-line strip, the bottom menu's guild button the
	// guild window, the top menu's cash charge the shop's cash tab; the user info's party skill
	// (applied: the starting deck's two heroes make a group) opens the party skills, the deck's
	// group active under all, and their completed tab; a hero of the square tapped attacks or
	// cheers.
	[Fact]
	public void LobbyMenusShowTheUserAndOpenTheirScreens()
	{
		ToLobby();
		UserInfo user = Root.Instance.UserInfo;
		Assert.Equal(user.Gold.ToString(), GameObject.Find("TopMenu/Gold/labelGoldValue").GetComponent<UILabel>().text);
		Assert.Equal(user.Cash.ToString(), GameObject.Find("TopMenu/Cash/labelCashValue").GetComponent<UILabel>().text);
		Assert.Equal(user.Stamina + "/" + user.MaxStamina, GameObject.Find("TopMenu/Stamina/labelStaminaValue").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("BottomMenu/btnMailBox/Notice").activeSelf);
		Assert.Equal("1", GameObject.Find("BottomMenu/btnMailBox/Notice/labelCount").GetComponent<UILabel>().text);
		Assert.False(GameObject.Find("BottomMenu/btnAlly").transform.Find("Notice").gameObject.activeSelf);
		Assert.Equal(Localization.instance.Get("COMPLETION_QUEST_BOSS_E_PD_01_01"), GameObject.Find("LobbyMain/Quest/labelTitle").GetComponent<UILabel>().text);
		// The quest button's badge tells the open sub quest (the gold quest) at the first show and
		// again once the quest list has been opened and closed.
		XSUIState badge = GameObject.Find("LobbyMain/Quest/Tween/Off/State").GetComponent<XSUIState>();
		Assert.Equal("New", badge.GetActive().name);
		Tap("LobbyMain/Quest/btnShowServeQuest");
		Tap("LobbyMain/Quest/btnShowServeQuest");
		Assert.True(badge.gameObject.activeInHierarchy);
		Assert.Equal("New", badge.GetActive().name);

		Tap("TopMenu/btnChat");
		Assert.True(Common("Chatting").activeSelf);
		Assert.False(Common("ChattingOneLine").activeSelf);
		Tap("BottomMenu/btnGuild");
		Assert.True(UIWindowManager.Instance.IsShow("Guild"));

		Tap("TopMenu/Cash/btnChargeCash");
		Assert.Equal("Cash", UIWindowManager.Instance.GetUIWindowComponent<UIShop>("Shop").uiState.GetActive().name);
		Assert.Equal("Applied", GameObject.Find("UserInfo/btnPartySkill/State").GetComponent<XSUIState>().GetActive().name);
		Tap("UserInfo/btnPartySkill");
		UIPartySkillInfo party = UIWindowManager.Instance.GetUIWindowComponent<UIPartySkillInfo>("PartySkillInfo");
		Assert.Equal("PartySkillInfo", UIWindowManager.Instance.topWindowName);
		UILabel group = Array.Find(party.transform.Find("State/All/List").GetComponentsInChildren<UILabel>(), l => l.name == "labelPartyName");
		Assert.Equal(DataPartySkillGroup.GetByID(Root.Instance.UserInfo.GetCurrentDeckInfo().PartySkillID).GetNAME(), group.text);
		Assert.Equal("Active", group.transform.parent.Find("State").GetComponent<XSUIState>().GetActive().name);
		party.transform.Find("Tab/btnViewCompleted").SendMessage("OnClick");
		Assert.Equal("Completed", party.uiState.GetActive().name);
		LobbyActor hero = GameObject.Find("Square/Slot0").GetComponentInChildren<LobbyActor>();
		hero.gameObject.SendMessage("OnClick");
		EngineLoop.RunFrames(2);
		Assert.Contains(hero.anim.GetCurrentAnimation(), new[] { ECharAnimation.Attack1, ECharAnimation.Win });
	}

	// The reshuffle's price: with less cash than it the client offers none and asks nothing; a
	// client that counts cash the server no longer holds is refused, nothing is taken and the
	// cards stay on the first result.
	[Fact]
	public void ShellGameReshuffleNeedsItsPrice()
	{
		User user;
		UIRewardShellGame cards = FirstResult(out user);
		Root.Instance.UserInfo.SetCash(4);
		Retry(cards);
		Assert.Equal(Localization.Localize("ERROR_GAME_NOTENOUGH_CASH"), Box().labelMessage.text);
		Box().oneButton.SendMessage("OnClick");
		Assert.Equal(100, user.Cash);

		Root.Instance.UserInfo.SetCash(100);
		user.Cash = 4;
		Retry(cards);
		Box().twoButton2.SendMessage("OnClick");
		EngineLoop.RunFrames(30);
		Assert.True(Box().gameObject.activeSelf);
		Assert.Equal(4, user.Cash);
		Assert.Equal(0, user.PlayingRetries);
		Assert.Equal("2.Result1", cards.state.GetActive().name);
	}
}
