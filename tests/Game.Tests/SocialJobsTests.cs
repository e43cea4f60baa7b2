using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[CollectionDefinition("Social lobby")]
public class SocialLobbyCollection : ICollectionFixture<SocialLobby>
{
}

/// <summary>The game started on this machine up to the lobby, once for the social tests.</summary>
public class SocialLobby : IDisposable
{
	public readonly GameHost Host;

	public SocialLobby()
	{
		// As at the app's launch: no data tables loaded (other tests fill some).
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		DatabaseHelper.bInitDatabaseLoader = true;
		DatabaseHelper.UnloadDatabase();
		Root.IsFirstEnterToLobby = true;
		Root.IsFirstEnterToExos = true;
		Host = GameHost.Start();
		Assert.True(Host.RunToLobby(3000), "the game did not reach the lobby");
	}

	public void Dispose()
	{
		Host.Stop();
		DatabaseHelper.UnloadDatabase();
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}
}

/// <summary>
/// The shop, mail, missions, allies and chat as a user runs them: the game in the lobby
/// (SocialLobby) against the game server stand-in, then each screen's own handler or network call
/// and callback; the screens are the lobby's and the common UI's, reached by name or by the
/// buttons that open them.
/// </summary>
[Collection("Social lobby")]
public class SocialJobsTests : IDisposable
{
	readonly GameHost host;
	readonly List<Action> unlisten = new List<Action>();

	public SocialJobsTests(SocialLobby lobby)
	{
		host = lobby.Host;
	}

	public void Dispose()
	{
		foreach (Action remove in unlisten)
			remove();
	}

	Api Server { get { return host.Server.Api; } }

	/// <summary>The logged-in user as the server keeps it.</summary>
	GameServerStandIn.User Me { get { return host.Server.Accounts.ByUserKey(Root.Instance.UserInfo.Key).User; } }

	static UserInfo Client { get { return Root.Instance.UserInfo; } }

	/// <summary>Runs frames until every call sent has been answered.</summary>
	static void Answered()
	{
		Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 600), "no answer");
	}

	/// <summary>Listens to a message the screens send, until the test ends.</summary>
	void Listen<T, U>(string name, Callback<T, U> callback)
	{
		Messenger<T, U>.AddListener(name, callback);
		unlisten.Add(() => Messenger<T, U>.RemoveListener(name, callback));
	}

	void Listen<T, U, V>(string name, Callback<T, U, V> callback)
	{
		Messenger<T, U, V>.AddListener(name, callback);
		unlisten.Add(() => Messenger<T, U, V>.RemoveListener(name, callback));
	}

	/// <summary>The player's tap on a button of the lobby's bottom menu: the window it opened.</summary>
	static T Menu<T>(string button, string window) where T : Component
	{
		UnityEngine.Object.FindObjectOfType<UIBottomMenu>().transform.Find(button).SendMessage("OnClick");
		Assert.True(UIWindowManager.Instance.IsShow(window), window + " did not open");
		return UIWindowManager.Instance.GetUIWindowComponent<T>(window);
	}

	/// <summary>The player's YES on the message box.</summary>
	static void Yes()
	{
		Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().twoButton2.SendMessage("OnClick");
	}

	/// <summary>The player's buy in the shop: the tab, the item's buy button, YES on the question.</summary>
	static void Buy(UIShop shop, UIShop.Tab tab, uint id)
	{
		shop.transform.Find("Tabs/btnTab" + tab).SendMessage("OnClick");
		shop.penalList[(int)tab].GetComponentInChildren<UIGrid>().transform.Find(id + "/btnBuy").SendMessage("OnClick");
		Yes();
	}

	/// <summary>
	/// The player's taps in the allies window: the tab, then the button of the row of the ally with
	/// that key (the row's state and button), or with no key a button of the window.
	/// </summary>
	static void Tap(UIAlly ally, string tab, uint key, string button)
	{
		ally.transform.Find("Tabs/" + tab).SendMessage("OnClick");
		Transform root = key == 0 ? ally.transform : ally.uiState.GetActive().GetComponentInChildren<UIGrid>().transform.Find(key + "/State");
		root.Find(button).SendMessage("OnClick");
	}

	// Shop and summons: a summon paid in cash puts the drawn hero in the list as the server
	// answered; the monthly item, sold for money, is refused while the store answers unpaid and
	// given once a paid receipt comes back: its cash (and a tenth more under a purchase hot time),
	// VIP exp, the monthly record and the day's reward by mail.
	[Fact]
	public void ShopSummonAndMoneyPurchase()
	{
		List<CharInfo> summoned = null;
		Listen<List<CharInfo>, bool>("OnSummonNewCharacter", (list, fixedReward) => summoned = list);
		int cash = Client.Cash;
		int gold = Client.Gold;
		UIShop shop = Menu<UIShop>("btnShop", "Shop");
		EngineLoop.RunFrames(1);

		shop.transform.Find("Tabs/btnTabCharacter").SendMessage("OnClick");
		Transform free = shop.penalList[(int)UIShop.Tab.Character].GetComponentInChildren<UIGrid>().transform.Find("1410007/btnBuy");
		free.SendMessage("OnClick");
		Answered();
		Assert.Single(summoned);
		Assert.True(UIWindowManager.Instance.IsShow("SummonSequence"));
		EngineLoop.RunFrames(2);
		// The summon's result shows the hero on its spot.
		Transform sequence = UIWindowManager.Instance.GetUIWindow("SummonSequence").transform;
		Assert.NotNull(sequence.Find("CharacterPosition/" + summoned[0].Key));
		sequence.Find("btnConfirm").SendMessage("OnClick");
		free.SendMessage("OnClick");
		Assert.True(Root.Instance.CommonUIManager.GetUI("MessageBox").activeSelf);
		Root.Instance.CommonUIManager.GetUI("MessageBox").transform.Find("twoButton1").SendMessage("OnClick");
		Answered();
		Assert.Equal(gold, Client.Gold);
		Assert.Equal(Me.Gold, Client.Gold);

		Buy(shop, UIShop.Tab.Character, 1410006);
		Answered();
		Assert.Single(summoned);
		Assert.Same(summoned[0], Client.GetCharInfoByKey(summoned[0].Key));
		Assert.Contains(Me.Characters, c => c.Key == summoned[0].Key && c.ID == summoned[0].ID);
		Assert.Equal(cash - 30, Client.Cash);

		Buy(shop, UIShop.Tab.Cash, 1410028);
		Answered();
		Assert.Equal(cash - 30, Client.Cash);
		Assert.Null(Client.GetMonthlyInfo(1410028));

		Server.Chat.Events = "[{\"mainType\":1,\"subType\":37,\"eventKey\":9,\"contents\":\"{\\\"rewardValue\\\":10}\",\"startDateTime\":\"2024-01-01 00:00:00\",\"endDateTime\":\"2099-01-01 00:00:00\"}]";
		Fenvirio.FenvirioSDK.Pay.SetPaidForTest(true);
		try
		{
			Buy(shop, UIShop.Tab.Cash, 1410028);
			Answered();
		}
		finally
		{
			Fenvirio.FenvirioSDK.Pay.SetPaidForTest(false);
		}
		Assert.Equal(cash - 30 + 330, Client.Cash);
		Assert.Equal(Me.Cash, Client.Cash);
		Assert.Equal(Me.VipExp, Client.VipExp);
		Assert.NotNull(Client.GetMonthlyInfo(1410028));
		Assert.Contains(Me.Mails, m => m.MainType == Api.MailMonthly && m.SubType == Api.GoodsCash && m.Value == "100");

		// The VIP benefits page opens over the lists (and closes again), its arrow showing the next
		// level's; the events popup has no unclaimed purchase bonus to list.
		shop.transform.Find("btnVIPBenefit").SendMessage("OnClick");
		Assert.False(shop.uiState.gameObject.activeSelf);
		shop.transform.Find("VIPBenefit/btnBenefitRight").SendMessage("OnClick");
		Assert.Equal("VIP" + (Client.VipLevel + 2) + " >>", shop.transform.Find("VIPBenefit/btnBenefitRight/labelVIPBenefit").GetComponent<UILabel>().text);
		shop.transform.Find("btnVIPBenefit").SendMessage("OnClick");
		Assert.True(shop.uiState.gameObject.activeSelf);
		shop.transform.Find("btnEvent").SendMessage("OnClick");
		Assert.True(shop.labelEmptyEvent.gameObject.activeSelf);

		// Two cash packs' VIP exp raise the VIP level: the message's OK shows the level-up, whose bar
		// reads the VIP exp into the new level as the shop's VIP bar does.
		int vipLevel = Client.VipLevel;
		Fenvirio.FenvirioSDK.Pay.SetPaidForTest(true);
		try
		{
			Buy(shop, UIShop.Tab.Cash, 1410021);
			Answered();
			Buy(shop, UIShop.Tab.Cash, 1410021);
			Answered();
			Assert.Equal(vipLevel + 1, Client.VipLevel);
			Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().oneButton.SendMessage("OnClick");
			Transform vipLevelUp = Root.Instance.CommonUIManager.GetUI("LevelUpDialog").transform.Find("State/Vip");
			Assert.Equal("VIP Lv. " + Client.VipLevel, vipLevelUp.Find("labelLevel").GetComponent<UILabel>().text);
			Assert.Equal(shop.transform.Find("VIPInfo/labelVIPExp").GetComponent<UILabel>().text, vipLevelUp.Find("labelExp").GetComponent<UILabel>().text);
			vipLevelUp.Find("btnCloseDialog").SendMessage("OnClick");
			// A pack that reaches the top VIP level (which has no next) shows its level-up too.
			Me.VipExp = Client.GetMaxVipLevelExp() - 100;
			Buy(shop, UIShop.Tab.Cash, 1410021);
			Answered();
			Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().oneButton.SendMessage("OnClick");
			Assert.Equal("VIP Lv. " + Client.VipLevel, vipLevelUp.Find("labelLevel").GetComponent<UILabel>().text);
			vipLevelUp.Find("btnCloseDialog").SendMessage("OnClick");
		}
		finally
		{
			Fenvirio.FenvirioSDK.Pay.SetPaidForTest(false);
		}
	}

	// Mail: the mailbox lists what the server holds; receiving a present adds it to the account as
	// the server answered, and receiving all takes the tab's other presents; a note on the message
	// tab, tapped, is read and shown; a summons' icon held shows the summons; a package, received,
	// is shown by the summons' result.
	[Fact]
	public void MailListReceiveAndReceiveAll()
	{
		Mail gold = Server.SendMail(Me, Api.MailPresent, Api.GoodsGold, "500", "present", string.Empty);
		Mail cash = Server.SendMail(Me, Api.MailPresent, Api.GoodsCash, "7", "present", string.Empty);
		Mail allyPoint = Server.SendMail(Me, Api.MailPresent, Api.GoodsAllyPoint, "30", "present", string.Empty);
		Mail note = Server.SendMail(Me, Api.MailMessage, Api.GoodsNone, "0", "note", "hello");
		Mail package = Server.SendMail(Me, Api.MailPresent, Api.GoodsPackage, "1300069", "package", string.Empty);
		Mail pick = Server.SendMail(Me, Api.MailPresent, Api.GoodsPackage, "1300070", "package", string.Empty);
		Mail summons = Server.SendMail(Me, Api.MailPresent, Api.GoodsCharacterGacha, "1510002", "summons", string.Empty);
		UIMailBox box = Menu<UIMailBox>("btnMailBox", "MailBox");
		Answered();
		EngineLoop.RunFrames(2);
		Assert.Equal(EMailConfirmType.UnConfirm, Client.GetMailInfo(gold.Key).confirm);
		Assert.Equal((int)EGoodsType.AllyPoint, Client.GetMailInfo(allyPoint.Key).subType);

		int goldBefore = Client.Gold;
		box.GetControlGameObject(gold.Key.ToString()).GetComponent<UIMailBoxItem>().btnGet.SendMessage("OnClick");
		Answered();
		Assert.Equal(goldBefore + 500, Client.Gold);
		Assert.Equal(Me.Gold, Client.Gold);
		Assert.Null(Client.GetMailInfo(gold.Key));

		int allyPointBefore = Client.AllyPoint;
		box.btnGetAll.SendMessage("OnClick");
		Yes();
		Answered();
		Assert.Equal(Me.Cash, Client.Cash);
		Assert.Equal(Me.AllyPoint, Client.AllyPoint);
		Assert.True(Client.AllyPoint >= allyPointBefore + 30);
		Assert.Null(Client.GetMailInfo(cash.Key));
		Assert.Null(Client.GetMailInfo(allyPoint.Key));

		box.transform.Find("Tab/btnTabMessage").SendMessage("OnClick");
		box.GetControlGameObject(note.Key.ToString()).SendMessage("OnClick");
		Answered();
		Assert.Equal(Api.MailConfirmMessage, note.Confirm);
		Assert.Equal("hello", Root.Instance.CommonUIManager.GetUI("Message").GetComponent<UIMessage>().GetLabel("ChattingMsg").text);

		box.transform.Find("Tab/btnTabGacha").SendMessage("OnClick");
		box.GetControlGameObject(package.Key.ToString()).GetComponent<UIMailBoxItem>().btnGet.SendMessage("OnClick");
		Answered();
		Transform sequence = UIWindowManager.Instance.GetUIWindow("SummonSequence").transform;
		Assert.True(EngineLoop.RunUntil(() => sequence.Find("Complete").gameObject.activeSelf, 30));
		sequence.Find("btnConfirm").SendMessage("OnClick");

		// A package of one hero of two opens the catalogue window; the hero tapped, its select
		// receives the mail with that hero.
		box.GetControlGameObject(pick.Key.ToString()).GetComponent<UIMailBoxItem>().btnGet.SendMessage("OnClick");
		Transform catalogue = UIWindowManager.Instance.GetUIWindow("SelectCatalogue").transform;
		catalogue.Find("List/Grid/100025/CharacterFrameLow").SendMessage("OnClick");
		Assert.Equal(DataActor.GetByID(100025).GetNAME(), catalogue.Find("labelName").GetComponent<UILabel>().text);
		catalogue.Find("btnSelect").SendMessage("OnClick");
		Answered();
		Assert.Contains(Me.Characters, c => c.ID == 100025);
		Assert.False(UIWindowManager.Instance.IsShow("SelectCatalogue"));
		Assert.True(UIWindowManager.Instance.IsShow("SummonSequence"));
		EngineLoop.RunFrames(2);
		sequence.Find("btnConfirm").SendMessage("OnClick");
		Transform icon = box.GetControlGameObject(summons.Key.ToString()).transform.Find("Rewards/CharacterGacha/CharacterGacha");
		icon.SendMessage("OnPress", true);
		Assert.Equal(DataGacha.GetByID(1510002).GetNAME(), Root.Instance.CommonUIManager.GetUI("OtherItemSimpleInfo").GetComponent<UIItemDetailInfo>().labelName.text);
		icon.SendMessage("OnPress", false);
	}

	// Missions, quests and level-up: buying gold completes the daily mission and the daily quest
	// (the quest list empties); their rewards come by mail and their exp levels the user up (the
	// level-up dialog opens). Attendance: the login brought day one of the month's sheet by mail;
	// logging in again after a long absence, the user is on its first comeback day, whose sheet the
	// lobby shows and whose reward comes by mail.
	[Fact]
	public void MissionQuestLevelUpAttendanceAndComeback()
	{
		UILobbyMain main = UIWindowManager.Instance.GetUIWindowComponent<UILobbyMain>("LobbyMain");
		main.transform.Find("Quest/btnShowServeQuest").SendMessage("OnClick");
		UIServeQuest quests = main.goServrQuest.GetComponent<UIServeQuest>();
		Assert.True(quests.gameObject.activeInHierarchy);
		Assert.Equal(1, quests.GetServeQuestCount());
		int levelBefore = Client.Level;
		int[] levelUp = null;
		Listen<UILevelUpDialog.ELevelUp, int, int>("OnShowLevelUp", (type, prev, current) => levelUp = new[] { prev, current });
		UIShop shop = Menu<UIShop>("btnShop", "Shop");
		Buy(shop, UIShop.Tab.VipRecharge, 1410019);
		Answered();
		shop.transform.Find("btnBack").SendMessage("OnClick");
		// The mission's popup closes by its back button and the quest's shows.
		GameObject popup = UIMissionPopup.head, next = popup.GetComponent<UIMissionPopup>().next;
		// The queue holds the mission's popup, with its description.
		List<string> descs = new List<string>();
		for (GameObject queued = popup; queued != null; queued = queued.GetComponent<UIMissionPopup>().next)
			descs.Add(queued.GetComponent<UIMissionPopup>().labelDesc[0].text);
		Assert.Contains(DataCompletion.GetByID(1130001).GetDESC(), descs);
		popup.transform.Find("btnBack").SendMessage("OnClick");
		Assert.False(popup.activeSelf);
		Assert.Same(next, UIMissionPopup.head);
		Assert.True(next.activeSelf);
		Assert.Equal((int)ECompletionRewardState.즉시실행, Client.GetCompletion(1130001).rewardState);
		Assert.Contains(Me.Mails, m => m.MainType == Api.MailMission && m.SubType == Api.GoodsGold && m.Value == "500");
		Assert.Equal(0, quests.GetServeQuestCount());
		Assert.Contains(Me.Mails, m => m.MainType == Api.MailQuest && m.SubType == Api.GoodsPStamina && m.Value == "5");
		Assert.Equal(Me.Exp, Client.Exp);
		Assert.True(Client.Level > levelBefore);
		Assert.Equal(new[] { levelBefore, Client.Level }, levelUp);
		Assert.Equal("User Lv. " + Client.Level, Root.Instance.CommonUIManager.GetUI("LevelUpDialog").GetComponent<UILevelUpDialog>().GetLabel("Level").text);
		UIMission missions = Menu<UIMission>("btnMission", "Mission");
		EngineLoop.RunFrames(1);
		UIMissionItem daily = missions.GetControlGameObject("1130001").GetComponent<UIMissionItem>();
		Assert.Equal(Client.GetCompletion(1130001).title, daily.labeTitle.text);
		Assert.True(daily.imgComplete.gameObject.activeSelf);

		Assert.Contains(Me.Mails, m => m.MainType == Api.MailAttendance && m.Title == "ATTENDANCE_DAY_1" && m.Value == "1000");
		Me.LastAttendance = DateTime.Now.AddDays(-20);
		Me.LastAttendanceRewardDay = DateTime.Now.Date.AddDays(-20);
		NetworkManager.Instance.ReturnToIntro();
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "02.Intro", 100));
		Assert.True(host.RunToLobby(3000));
		Assert.Equal(1, Client.ReturnCount);
		Assert.True(Client.IsAttendanceCheck);
		Transform comeback = UIWindowManager.Instance.GetUIWindow("Comeback").transform;
		Assert.True(comeback.gameObject.activeSelf);
		Assert.Equal("ToDay", comeback.Find("list/0").GetComponent<UIAttendanceItem>().stampState.GetActive().name);
		Assert.Contains(Me.Mails, m => m.MainType == Api.MailReturnAttendance && m.SubType == Api.GoodsGold && m.Value == "3000");
	}

	// Allies and friends: another user's request is in the list and accepted; a user found by
	// nickname gets a request; an ally point present reaches the ally's mailbox (the presents to
	// all then reach only the other ally, whose wait is over), a note to the ally
	// is addressed to him; the ally is removed from both lists; a friend code names who brought the
	// user to the game.
	[Fact]
	public void AlliesAcceptSearchPresentRemoveAndRecommend()
	{
		bool created;
		GameServerStandIn.User friend = host.Server.Accounts.Login("social-friend", out created).User;
		GameServerStandIn.User other = host.Server.Accounts.Login("social-other", out created).User;
		GameServerStandIn.User third = host.Server.Accounts.Login("social-third", out created).User;
		friend.Allies.Add(new AllyLink { AllyKey = 1, UserKey = Me.Key, State = Api.AllyRequest, CreateDate = DateTime.Now });
		Me.Allies.Add(new AllyLink { AllyKey = 1, UserKey = friend.Key, State = Api.AllyWaitingForAccept, CreateDate = DateTime.Now });
		third.Allies.Add(new AllyLink { AllyKey = 2, UserKey = Me.Key, State = Api.AllyAllied, CreateDate = DateTime.Now });
		Me.Allies.Add(new AllyLink { AllyKey = 2, UserKey = third.Key, State = Api.AllyAllied, CreateDate = DateTime.Now });
		// The window asks for the list again only a second after the lobby's.
		Assert.True(EngineLoop.RunUntil(() => TimeHelper.GetDiffTimeFromCurrentTime(Client.AllyReceiveTime).TotalSeconds > 1, 600));
		UIAlly ally = Menu<UIAlly>("btnAlly", "Ally");
		EngineLoop.RunFrames(2);
		Answered();
		Assert.Equal(EAllyStateType.WaittingForAccept, Client.GetAlly(friend.Key).State);
		Tap(ally, "btnTabReceive", friend.Key, "Receive/btnAllyConfirm");
		Answered();
		Assert.Equal(EAllyStateType.Allied, Client.GetAlly(friend.Key).State);
		Assert.Equal(Api.AllyAllied, friend.Allies.Single().State);

		ally.transform.Find("Find").SendMessage("OnSelect", true);
		ally.transform.Find("Find").SendMessage("OnInput", other.Nickname);
		Tap(ally, "btnTabRecommend", 0, "Find/btnFind");
		Answered();
		Tap(ally, "btnTabRecommend", other.Key, "Recommend/btnApplyAlly");
		Answered();
		Assert.Equal(EAllyStateType.Request, Client.GetAlly(other.Key).State);
		Assert.Equal(Api.AllyWaitingForAccept, other.Allies.Single(a => a.UserKey == Me.Key).State);

		Tap(ally, "btnTabMyAlly", friend.Key, "MyAlly/btnSendAllyPoint");
		Answered();
		Assert.Contains(friend.Mails, m => m.SendUserKey == Me.Key && m.SubType == Api.GoodsAllyPoint);
		Assert.True((TimeHelper.GetServerCurrentTime() - Client.GetAlly(friend.Key).AllyPointSendTimeWithMessage).TotalMinutes < 1);
		Tap(ally, "btnTabMyAlly", 0, "State/My/btnSendAllyPointToAll");
		UILabel sending = ally.transform.Find("State/My/Sending/labelMessage").GetComponent<UILabel>();
		Assert.True(EngineLoop.RunUntil(() => sending.text.StartsWith(third.Nickname + "\n"), 300));
		Assert.Contains(third.Mails, m => m.SendUserKey == Me.Key && m.SubType == Api.GoodsAllyPoint);
		Assert.Single(friend.Mails, m => m.SendUserKey == Me.Key);
		Tap(ally, "btnTabMyAlly", friend.Key, "MyAlly/btnSendMessage");
		UIMessage note = Root.Instance.CommonUIManager.GetUI("Message").GetComponent<UIMessage>();
		Assert.Equal("TO. " + friend.Nickname, note.GetLabel("Title").text);
		note.transform.Find("btnClose").SendMessage("OnClick");
		// The row's visit button shows the ally's lobby; its back button the user's again.
		Tap(ally, "btnTabMyAlly", friend.Key, "MyAlly/btnVisitAlly");
		Assert.True(EngineLoop.RunUntil(() => Root.IsVisitUser && NetworkManager.Instance.IsEmptyRequest(), 300));
		UILobbyMain visit = UIWindowManager.Instance.GetUIWindowComponent<UILobbyMain>("LobbyVisitUser");
		Assert.Equal(friend.Nickname, visit.GetLabel("UserNickName").text);
		visit.transform.Find("btnBackVisitUser").SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("LobbyMain") && NetworkManager.Instance.IsEmptyRequest(), 300));

		Tap(ally, "btnTabMyAlly", friend.Key, "MyAlly/btnDeleteAlly");
		Yes();
		Answered();
		Assert.Null(Client.GetAlly(friend.Key));
		Assert.Empty(friend.Allies);

		UILobbyMain main = UIWindowManager.Instance.GetUIWindowComponent<UILobbyMain>("LobbyMain");
		main.btnFriendRecommend.SendMessage("OnClick");
		Transform recommend = main.transform.Find("FriendRecommend");
		recommend.Find("Input").SendMessage("OnSelect", true);
		recommend.Find("Input").SendMessage("OnInput", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(friend.Key.ToString())));
		recommend.Find("btnConfirm").SendMessage("OnClick");
		Answered();
		Assert.False(recommend.gameObject.activeSelf);
		Assert.Contains(Me.Key, friend.Recommended);
	}

	// Chat: the lobby's chat client is in a channel of the chat server; a line typed into the chat
	// window's input reaches another client of that channel (the game's own chat client class) and
	// is shown in the window's list. The other's line of a hero summoned, tapped, shows that hero.
	[Fact]
	public void ChatMessageReachesAnotherClient()
	{
		Assert.True(RunFrames(() => NetworkManager.ChatInterface.CanSendToChatServer()), "the lobby's chat client did not enter a channel");
		bool created;
		Account friend = host.Server.Accounts.Login("social-chat", out created);
		global::ChatServer other = new global::ChatServer();
		List<string> heard = new List<string>();
		int entered = 0;
		other.OnConnect = () => other.Sender.Authorize(friend.AccountKey, friend.User.Key, friend.SessionKey, NetworkManager.ChatInterface.ChannelNo);
		other.OnAuthorize += (channelNo, ip, port, max, now, arena, tournament) =>
		{
			other.OnConnect = () => other.Sender.EnterChannel(friend.User.Key, channelNo);
			other.Connect(ip, port);
			return true;
		};
		other.OnEnterChannel += result => { entered = result; return true; };
		other.OnSendMessage += (type, key, nick, message) => { heard.Add(string.Join("/", type, key, nick, message)); return true; };
		other.Connect(host.Server.ChatManagerServerIP, host.Server.ChatManagerServerPort);
		try
		{
			Assert.True(RunFrames(() => { other.Update(); return entered == NetworkManager.ChatInterface.ChannelNo; }), "the other client did not enter the channel");
			GameObject.Find("TopMenu/btnChat").SendMessage("OnClick");
			UIChatting chat = Root.Instance.CommonUIManager.GetControlGameObject("Chatting").GetComponent<UIChatting>();
			chat.channelChatInput.SendMessage("OnSelect", true);
			chat.channelChatInput.SendMessage("OnInput", "hello\n");
			Assert.True(RunFrames(() => { other.Update(); return heard.Count > 0; }), "the message did not come");
			Assert.Equal(string.Join("/", Protocol.ChatMessageType.Normal, Client.Key, Client.ArenaTitle + "|" + Client.Nickname, "hello"), heard[0]);
			Assert.True(RunFrames(() => chat.channelChatList.GetComponentsInChildren<UILabel>().Any(label => label.text.Contains("hello"))), "the message is not shown");
			// The other's line is shown too; his name, tapped, asks the server for him and opens his card.
			other.Sender.SendMessage(friend.User.Key, "0|" + friend.User.Nickname, "hi", Protocol.ChatMessageType.Normal);
			UILabel name = null;
			Assert.True(RunFrames(() => { other.Update(); return (name = chat.channelChatList.GetComponentsInChildren<UILabel>().FirstOrDefault(label => label.name == "labelID" && label.text.StartsWith(friend.User.Nickname + " "))) != null; }), "the other's line is not shown");
			name.SendMessage("OnClick");
			Answered();
			UIAllyRequest card = Root.Instance.CommonUIManager.GetUI("AllyRequest").GetComponent<UIAllyRequest>();
			Assert.True(card.gameObject.activeSelf);
			Assert.Equal(friend.User.Nickname, card.GetLabel("AllyName").text);
			card.transform.Find("btnClose").SendMessage("OnClick");
			// He is no ally, so he stays out of the ally list until the card's request is sent.
			Assert.Null(Client.GetAlly(friend.User.Key));
			name.SendMessage("OnClick");
			Answered();
			card.transform.Find("btnAddAllyConfirm").SendMessage("OnClick");
			Answered();
			Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().oneButton.SendMessage("OnClick");
			Assert.Equal(EAllyStateType.Request, Client.GetAlly(friend.User.Key).State);
			other.Sender.SendMessage(friend.User.Key, "0|" + friend.User.Nickname, "100021", Protocol.ChatMessageType.GachaCharacter);
			UILabel summoned = null;
			Assert.True(RunFrames(() => { other.Update(); return (summoned = chat.channelChatList.GetComponentsInChildren<UILabel>().FirstOrDefault(label => label.text.Contains(DataActor.GetByID(100021).GetNAME()))) != null; }), "the summons' line is not shown");
			summoned.SendMessage("OnClick");
			Assert.Equal(DataActor.GetByID(100021).GetDESC(), Root.Instance.CommonUIManager.GetUI("CharacterSimpleInfo").GetComponent<UICharacterSimpleInfo>().labelDesc.text);
			chat.transform.Find("Tab/btnGuild").SendMessage("OnClick");
			Assert.Equal("GuildChatting", chat.uiState.GetActive().name);
		}
		finally
		{
			other.Shutdown();
		}
	}

	// Guild chat without a guild: a line typed on the guild tab sends nothing and the not-joined
	// notice is listed on the guild tab, which keeps its data; the channel tab keeps its rows.
	[Fact]
	public void GuildChatWithoutAGuildTellsOnTheGuildTab()
	{
		GameObject.Find("TopMenu/btnChat").SendMessage("OnClick");
		UIChatting chat = Root.Instance.CommonUIManager.GetControlGameObject("Chatting").GetComponent<UIChatting>();
		chat.transform.Find("Tab/btnGuild").SendMessage("OnClick");
		Answered();
		Assert.Equal(0, Client.GuildKey);
		int channelRows = chat.channelChatList.GetItemCount();
		int guildRows = chat.guildChatList.GetItemCount();
		chat.guildChatInput.SendMessage("OnSelect", true);
		chat.guildChatInput.SendMessage("OnInput", "hello\n");
		Assert.Equal(channelRows, chat.channelChatList.GetItemCount());
		Assert.Equal(guildRows + 1, chat.guildChatList.GetItemCount());
		Assert.Contains(chat.guildChatList.GetComponentsInChildren<UILabel>(), label => label.text == Localization.Localize("ERROR_MSG_GUILDCHAT_NOTJOIN_GUILD"));
		chat.transform.Find("Tab/btnChannel").SendMessage("OnClick");
	}

	/// <summary>Runs frames, a little real time apart for the chat sockets, until done.</summary>
	static bool RunFrames(Func<bool> done)
	{
		for (int i = 0; i < 1000; i++)
		{
			if (done())
				return true;
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(5);
		}
		return done();
	}
}
