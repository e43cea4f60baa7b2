using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The guild jobs against the game server stand-in: create, join, members and permissions, board,
/// skills, ranking, raid and siege entry and result. Each user comes to the lobby through the
/// Player and opens the guild window; the test taps the window's buttons and rows and those of
/// the battle scenes it enters.
/// </summary>
public class GuildJobsTests : IDisposable
{
	static readonly Assembly Game = typeof(UIGuild).Assembly;
	static readonly Type GuildType = Game.GetType("GuildDef.Guild");
	static readonly Type MemberType = Game.GetType("GuildDef.Member");

	GameHost host;
	GameServer server;
	UIGuild ui;
	string device = SystemInfo.deviceUniqueIdentifier;

	public GuildJobsTests()
	{
		EngineLoop.Reset();
		DatabaseHelper.bInitDatabaseLoader = true;
		DatabaseHelper.UnloadDatabase();
	}

	public void Dispose()
	{
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
		SystemInfo.deviceUniqueIdentifier = device;
	}

	#region Client

	/// <summary>
	/// The user of a device comes to the lobby (a first start, then back to the title and in
	/// again as the next device's user) and opens the guild window with the bottom menu's guild button.
	/// </summary>
	void Login(string user, Action atIdle = null)
	{
		SystemInfo.deviceUniqueIdentifier = "guild-test-" + user;
		if (host == null)
		{
			host = GameHost.Start();
			server = host.Server;
			server.Log = line => { };
			server.Accounts.StartHeroes[0] = 100018;
		}
		else
		{
			NetworkManager.Instance.ReturnToIntro();
			Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "02.Intro", 100));
		}
		Assert.True(host.RunToLobby(3000));
		// The attendance is closed (its Deadline state) from ten minutes before its reset hour to ten
		// after: a run in those minutes sets the client's server clock past them.
		DateTime now = TimeHelper.GetServerCurrentTime();
		DateTime open = now.Date.AddHours(NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "guildAttendanceRewardResetHour")).AddMinutes(UIGuild.HalfOfAttendanceDelayMinutes);
		if (now >= open.AddMinutes(-2 * UIGuild.HalfOfAttendanceDelayMinutes) && now < open)
			NetworkManager.Instance.ServerProperty.ServerTime += open - now;

		GameObject.Find("BottomMenu/btnGuild").SendMessage("OnClick");
		ui = UIWindowManager.Instance.GetUIWindowComponent<UIGuild>("Guild");
		Assert.True(EngineLoop.RunUntil(() => ui.CurrentState == UIGuild.State.Idle, 300));
		if (atIdle != null)
			atIdle();
		Settle();
	}

	/// <summary>Runs frames until the calls sent (and those their callbacks send) are answered.</summary>
	static void Settle()
	{
		do
		{
			Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 600));
			EngineLoop.RunFrames(2);
		}
		while (!NetworkManager.Instance.IsEmptyRequest());
	}

	/// <summary>A property or field of a GuildDef object (internal to the game, so read by reflection); a type for a static one.</summary>
	static object Get(object target, string name)
	{
		Type type = target as Type ?? target.GetType();
		object self = target is Type ? null : target;
		PropertyInfo p = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
		return p != null ? p.GetValue(self) : type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(self);
	}

	static object MyGuild
	{
		get { return Get(GuildType, "instance"); }
	}

	static List<uint> MemberKeys(object guild)
	{
		return ((IEnumerable)Get(guild, "members")).Cast<object>().Select(m => (uint)Get(m, "key")).ToList();
	}

	/// <summary>Taps a button of the guild window (its path below the window), or of a row.</summary>
	void Tap(string path, GameObject parent = null)
	{
		Part(parent ?? ui.gameObject, path).SendMessage("OnClick");
		Settle();
	}

	/// <summary>The lobby tab's menu button (the lobby tab tapped first), then a button of the menu it opens.</summary>
	void Menu(string button)
	{
		Tap("View/Main/Tab/btnTabLobby");
		Tap("View/Main/State/Lobby/btnMenu");
		Tap("View/Main/Menu/" + button);
	}

	/// <summary>The yes button of the message box a tap opened.</summary>
	static void Yes()
	{
		Root.Instance.CommonUIManager.GetControlGameObject("MessageBox").transform.Find("twoButton2").SendMessage("OnClick");
		Settle();
	}

	/// <summary>A member's row in the manage view's tab (Member or Permission), as the list names it.</summary>
	GameObject ManageRow(string tab, uint key)
	{
		Tap("View/Manage/Tab/btnTab" + tab);
		return Part(ui.uiManageTabState.gameObject, tab + "/List/Grid/" + key);
	}

	/// <summary>The create tab: types the guild's name and taps create; returns the new guild's key.</summary>
	uint CreateGuild(string name)
	{
		Tap("View/Office/Tab/btnTabCreate");
		GameObject input = Part(ui.uiOfficeTabState.gameObject, "Create/NickName/imgEditbox");
		input.SendMessage("OnSelect", true);
		input.SendMessage("OnInput", name);
		Tap("View/Office/State/Create/btnCreateGuild");
		return (uint)Get(MyGuild, "key");
	}

	/// <summary>The master's manage view, guild tab: the sign-up by permission chosen.</summary>
	void AskPermission()
	{
		Menu("btnManage");
		Tap("View/Manage/Tab/btnTabGuild");
		Tap("View/Manage/State/Guild/SignUp/btnPermit");
	}

	/// <summary>Taps the request button of a guild's row in the office search list (the list names each row after its guild).</summary>
	void Request(uint guildKey)
	{
		Transform row = ui.uiOfficeTabState.transform.Search(guildKey.ToString());
		Assert.NotNull(row);
		int calls = server.Calls.Count;
		Part(row.gameObject, "Func/btnRequest").SendMessage("OnClick");
		EngineLoop.RunUntil(() => server.Calls.Count > calls, 30);
		Settle();
	}

	/// <summary>The text a label of the guild window shows.</summary>
	static string Label(GameObject parent, string path)
	{
		return Part(parent, path).GetComponent<UILabel>().text;
	}

	/// <summary>A part of the guild window (see the lobby scene).</summary>
	static GameObject Part(GameObject parent, string path)
	{
		Transform part = parent.transform.Find(path);
		Assert.NotNull(part);
		return part.gameObject;
	}

	#endregion

	// Creating a guild spends its cost and the creator's guild shows them as master; a second
	// user finds it among the recommended guilds, joins it (it is open) and finds both in the
	// member list, then leaves it.
	[Fact]
	public void CreateAndJoinGuild()
	{
		Login("master");
		uint masterKey = Root.Instance.UserInfo.Key;
		Assert.Equal(GuildDef.View.Office, ui.CurrentView);

		uint guildKey = CreateGuild("Knights");
		Assert.Equal(10000 - 1000, Root.Instance.UserInfo.Gold);
		Assert.Equal(GuildDef.View.Main, ui.CurrentView);
		Assert.False(Part(ui.gameObject, "View/Main/Menu").activeSelf);
		Assert.Equal(masterKey, (uint)Get(MyGuild, "masterKey"));
		Assert.True((bool)Get(GuildType, "isMaster"));

		string masterName = Root.Instance.UserInfo.Nickname;

		Login("member");
		IList found = (IList)DataRef((int)GuildDef.View.Office, (int)GuildDef.OfficeTab.Search, typeof(List<>).MakeGenericType(GuildType));
		Assert.Equal("Knights", (string)Get(found.Cast<object>().Single(), "name"));
		// The office's search box, submitted, asks the server for the guild of that name.
		GameObject search = Part(ui.uiOfficeTabState.gameObject, "Search/Title/imgEditbox");
		search.SendMessage("OnSelect", true);
		search.SendMessage("OnInput", "Knights\n");
		Settle();
		Assert.Contains("GuildService.findGuildByName", server.Calls);
		Assert.Equal("Knights", Label(ui.uiOfficeTabState.gameObject, "Search/List/Grid/" + guildKey + "/labelName"));
		Request(guildKey);
		Assert.Equal(GuildDef.View.Main, ui.CurrentView);
		Assert.Equal(new[] { masterKey, Root.Instance.UserInfo.Key }.OrderBy(k => k), MemberKeys(MyGuild).OrderBy(k => k));
		Assert.False((bool)Get(GuildType, "isMaster"));

		// The lobby tab shows the guild; the member tab's rows the members, the master's titled.
		GameObject lobby = ui.uiMainTabState.GetActive();
		Assert.Equal("Knights", Label(lobby, "Main/NickName/labelTitle"));
		Assert.Equal(string.Format(Localization.Localize("UI_LABEL_GUILD_MAIN_LOBBY_CHIEF_TITLE"), masterName), Label(lobby, "Main/Info/labelChief"));
		Assert.Equal(string.Format(Localization.Localize("UI_LABEL_GUILD_MANAGE_MEMBER_COUNT"), "2/20"), Label(lobby, "Main/Info/labelMembers"));
		Assert.Equal("Lv.1", Label(lobby, "Main/Info/Exp/labelLevel"));
		Tap("View/Main/Tab/btnTabMember");
		GameObject masterRow = Part(ui.uiMainTabState.gameObject, "Member/List/Grid/" + masterKey);
		Assert.Equal("Lv.1 " + masterName, Label(masterRow, "labelName"));
		Assert.Equal(Localization.Localize("UI_LABEL_GUILD_CHIEF_TITLE"), Label(masterRow, "Chief/labelName"));
		Assert.True(Part(masterRow, "Chief/Ribbon").activeSelf);
		Assert.False(Part(ui.uiMainTabState.gameObject, "Member/List/Grid/" + Root.Instance.UserInfo.Key + "/Chief").activeSelf);

		// Leaving: the leave button and the yes of its warning.
		Menu("btnOut");
		Yes();
		Assert.False((bool)Get(GuildType, "isExist"));
		Assert.Equal(GuildDef.View.Office, ui.CurrentView);
		Assert.Equal(new[] { masterKey }, server.Api.Guilds.Get(guildKey).Members.Select(m => m.UserKey));
	}

	object DataRef(int view, int tab, Type type)
	{
		object data = null;
		return ui.GetDataRef(view, tab, ref data, type) ? data : null;
	}

	// A guild that asks for permission keeps a request pending: the applicant sees it among their
	// requests, the master sees the count and the applicant, permits them and makes them sub
	// master; the sub master's rows offer no ban of the master, the master bans them after
	// dismissing them, and their guild screen drops the guild as soon as it learns it.
	[Fact]
	public void PermitSignUpAssignSubMasterAndBan()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		uint masterKey = Root.Instance.UserInfo.Key;
		AskPermission();
		Assert.Equal(EGuildSignUpType.Permit, (EGuildSignUpType)Get(MyGuild, "signUpType"));

		Login("applicant");
		uint applicantKey = Root.Instance.UserInfo.Key;
		Request(guildKey);
		Assert.False((bool)Get(GuildType, "isExist"));
		IList requests = (IList)DataRef((int)GuildDef.View.Office, (int)GuildDef.OfficeTab.Request, typeof(List<>).MakeGenericType(GuildType));
		Assert.Equal(guildKey, (uint)Get(requests.Cast<object>().Single(), "key"));

		Login("master");
		Assert.Equal(1, (int)DataRef((int)GuildDef.View.Manage, -1, typeof(int)));
		Menu("btnManage");
		GameObject row = ManageRow("Permission", applicantKey);
		IList applicants = (IList)Get(MyGuild, "permissionMembers");
		Assert.Equal(applicantKey, (uint)Get(applicants.Cast<object>().Single(), "key"));

		Tap("Func/Permission/btnPermit", row);
		Assert.Empty(applicants);
		Assert.Contains(applicantKey, MemberKeys(MyGuild));
		Tap("Func/Member/btnAssign", ManageRow("Member", applicantKey));
		Yes();
		Assert.Contains(applicantKey, (HashSet<uint>)Get(MyGuild, "subMasterKeys"));

		Login("applicant");
		Assert.True((bool)Get(GuildType, "isSubMaster"));
		Assert.Equal(string.Format(Localization.Localize("UI_LABEL_GUILD_MAIN_LOBBY_SUBCHIEF_TITLE"), Root.Instance.UserInfo.Nickname), Label(ui.uiMainTabState.GetActive(), "Main/Info/labelSubChief"));
		Menu("btnManage");
		GameObject own = ManageRow("Member", applicantKey);
		Assert.Equal(Localization.Localize("UI_LABEL_GUILD_SUBCHIEF_TITLE"), Label(own, "Chief/labelName"));
		Assert.False(Part(own, "Chief/Ribbon").activeSelf);
		Assert.False(Part(ManageRow("Member", masterKey), "Func/Member/btnKick").activeSelf);

		Login("master");
		Menu("btnManage");
		Tap("Func/Member/btnDismiss", ManageRow("Member", applicantKey));
		Yes();
		Tap("Func/Member/btnKick", ManageRow("Member", applicantKey));
		Yes();
		Assert.Equal(new[] { masterKey }, MemberKeys(MyGuild));

		bool inGuild = true;
		Login("applicant", () => inGuild = (bool)Get(GuildType, "isExist"));
		Assert.False(inGuild);
		Assert.Equal(GuildDef.View.Office, ui.CurrentView);
	}

	// A user may keep at most maxes.guildSignUp requests to guilds that ask for permission: the
	// next request only warns. A full guild takes no one.
	[Fact]
	public void SignUpRequestsStopAtTheLimit()
	{
		List<uint> guilds = new List<uint>();
		for (int i = 0; i < 4; i++)
		{
			Login("master" + i);
			guilds.Add(CreateGuild("Guild" + i));
			AskPermission();
		}

		Login("applicant");
		foreach (uint guild in guilds)
			Request(guild);
		Assert.Equal(3, server.Calls.Count(api => api == "GuildService.applySignUp"));
		Assert.Equal(guilds.Take(3), server.Api.Guilds.AppliedBy(Root.Instance.UserInfo.Key).Select(g => g.Key));

		server.Api.Guilds.Get(guilds[3]).MaxMemberCount = 1;
		Tap("View/Office/Tab/btnTabRequest");
		Tap("View/Office/State/Request/List/Grid/" + guilds[0] + "/Func/btnRequestCancel");
		Tap("View/Office/Tab/btnTabSearch");
		Request(guilds[3]);
		Assert.Equal(4, server.Calls.Count(api => api == "GuildService.applySignUp"));
		Assert.Equal(guilds.Skip(1).Take(2), server.Api.Guilds.AppliedBy(Root.Instance.UserInfo.Key).Select(g => g.Key));
	}

	/// <summary>Opens the board tab and writes a post as the board's input box submits it.</summary>
	void Post(string text)
	{
		EngineLoop.RunFrames(40);
		Tap("View/Main/Tab/btnTabBoard");
		GameObject input = Part(ui.uiMainTabState.gameObject, "Board/Title/imgEditbox");
		input.SendMessage("OnSelect", true);
		input.SendMessage("OnInput", text + "\n");
		Settle();
	}

	/// <summary>The board table's shown slots: post text, and whether delete and edit show.</summary>
	List<string> BoardSlots()
	{
		Transform table = Part(ui.uiMainTabState.gameObject, "Board/List/tableBoard").transform;
		List<string> slots = new List<string>();
		for (int i = 0; i < table.childCount; i++)
		{
			GameObject slot = table.GetChild(i).gameObject;
			if (slot.activeSelf)
				slots.Add(server.Api.Guilds.ByKey.Values.SelectMany(g => g.Boards).Single(b => b.Key.ToString() == slot.name).Message
					+ (Part(slot, "Func/btnDelete").activeSelf ? " delete" : string.Empty) + (Part(slot, "Func/btnEdit").activeSelf ? " edit" : string.Empty));
		}
		return slots;
	}

	// The board lists posts newest first; the author edits and deletes their post, the master
	// deletes any post, a member only their own.
	[Fact]
	public void BoardPostsNewestFirstWithAuthorRights()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		Login("member");
		Request(guildKey);
		Post("hello from a member");
		System.Threading.Thread.Sleep(1100);

		Login("master");
		Post("welcome");
		Assert.Equal(new[] { "welcome delete edit", "hello from a member delete" }, BoardSlots());

		Login("member");
		Post("thanks");
		Assert.Equal(new[] { "thanks delete edit", "welcome", "hello from a member delete edit" }, BoardSlots());
		Assert.Equal("Lv." + Root.Instance.UserInfo.Level + " " + Root.Instance.UserInfo.Nickname, Label(Part(ui.uiMainTabState.gameObject, "Board/List/tableBoard").transform.GetChild(0).gameObject, "Labels/labelName"));
	}

	// Attendance brings the guild GP once a day (seen at the next entry); the master spends it on
	// the AddMember skill's first level, tapped in the skill view, which raises the member limit.
	[Fact]
	public void AttendanceGpOpensGuildSkill()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		Tap("View/Main/State/Lobby/Attendance/State/Attendance/btnAttendance");
		Tap("View/Main/State/Lobby/Attendance/State/Attendance/btnAttendance");
		Assert.Equal(1, (int)Get(MyGuild, "attendanceCount"));

		Login("master");
		Menu("btnSkill");
		Tap("View/Skill/Skills/AddMember/0");
		Tap("View/Skill/GP/btnSkillLevelUp");
		Yes();
		object skill = Get(MyGuild, "skill");
		Assert.Equal(1, skill.GetType().GetMethod("GetLevel").Invoke(skill, new object[] { EGuildSkill.AddMember }));
		Assert.Equal(0, (int)Get(MyGuild, "gp"));
		Assert.Equal(22, (int)Get(MyGuild, "maxMemberCount"));
		Assert.Equal(22, server.Api.Guilds.Get(guildKey).MaxMemberCount);

		// With the last day's attendance counted, the attendance's reward button mails its reward.
		server.Api.Guilds.Get(guildKey).LastAttendanceCount = 1;
		Login("master");
		Tap("View/Main/State/Lobby/Attendance/State/Attendance/btnReceiveReward");
		Assert.Equal(Localization.Localize("UI_LABEL_GUILD_SUCCESS_RECEIVE_ATTENDANCE_REWARD_DESC"), Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>().labelMessage.text);
	}

	// The rank popup lists guilds by rank, the one with the most experience (attendance) first.
	[Fact]
	public void RankListsGuildsByExperience()
	{
		Login("a");
		uint a = CreateGuild("A");
		Tap("View/Main/State/Lobby/Attendance/State/Attendance/btnAttendance");
		Login("b");
		uint b = CreateGuild("B");
		Login("c");
		uint c = CreateGuild("C");
		Tap("View/Main/State/Lobby/Attendance/State/Attendance/btnAttendance");
		Login("c2");
		Request(c);
		Tap("View/Main/State/Lobby/Attendance/State/Attendance/btnAttendance");

		Login("b");
		Tap("View/Main/State/Lobby/btnRank");
		IList top = (IList)DataRef((int)GuildDef.View.Main, (int)GuildDef.RankTab.Top, typeof(List<>).MakeGenericType(GuildType));
		Assert.Equal(new[] { c, a, b }, top.Cast<object>().Select(g => (uint)Get(g, "key")));
		Assert.Equal(new[] { 1, 2, 3 }, top.Cast<object>().Select(g => (int)Get(g, "rank")));
		// The popup's top list shows them so, a row a guild.
		GameObject list = Part(ui.gameObject, "View/Main/State/Lobby/Popup/Rank/State/Top/List/Grid");
		Assert.Equal(new[] { "1 C", "2 A", "3 B" }, new[] { c, a, b }.Select(k => Label(list, k + "/labelRank") + " " + Label(list, k + "/labelName").Split(' ')[1]));
		// Its My tab lists the guilds around the user's own.
		Tap("View/Main/State/Lobby/Popup/Rank/Tab/btnTabMy");
		Assert.Equal("3", Label(ui.gameObject, "View/Main/State/Lobby/Popup/Rank/State/My/List/Grid/" + b + "/labelRank"));
	}

	/// <summary>
	/// The guild raid entered with Enter, fought as its scene plays it until the boss has lost some
	/// hp; the screen's exit in a guild raid opens the result, which sends the damage. Returns it.
	/// </summary>
	uint FightRaid()
	{
		BattleActor boss = BattleSystem.Instance.enemyList[0];
		Assert.True(EngineLoop.RunUntil(() => boss.hp < boss.maxHp, 30 * 60));
		uint dealt = (uint)(boss.maxHp - boss.hp);
		GameObject.Find("RaidMain/btnExit").SendMessage("OnClick");
		Settle();
		return dealt;
	}

	/// <summary>
	/// Puts the user's first hero (grade 2: the popup lists heroes above grade 1 only) in the siege
	/// or raid team: the view's ready button opens the unit popup, the hero's row fills the first
	/// slot, back sends the team. Then taps enter on that view and waits until the battle scene has
	/// set its battle up.
	/// </summary>
	void Enter(GuildDef.View view)
	{
		Menu("btn" + view);
		Tap("View/" + view + "/Battle/btnReady" + view);
		Tap("Popup/Unit/Inventory/List/Grid/0/Func/btnUnitItem");
		Transform unit = ui.transform.Find("Popup/Unit");
		Assert.Equal(Root.Instance.UserInfo.characterList[0].ID, unit.Find("Deck/Grid/0/CharacterFrameLow").GetComponent<UICharacterFrameLow>().ID);
		Tap("Popup/Unit/btnBack");
		Assert.False(unit.gameObject.activeSelf);
		bool loaded = false;
		Callback onLoaded = () => loaded = true;
		Messenger.AddListener("OnLoadedSceneObject", onLoaded);
		Tap("View/" + view + "/Battle/btnEnter");
		Assert.True(EngineLoop.RunUntil(() => loaded, 600));
		Messenger.RemoveListener("OnLoadedSceneObject", onLoaded);
	}

	/// <summary>
	/// The siege battle, fought as its scene plays it, until the result comes up.
	/// </summary>
	void FightSiege()
	{
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "10.PlaySiegeBattle", 300));
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("SiegeResult"), 30 * 60));
		Settle();
	}

	static string Today(string prefix)
	{
		return prefix + TimeHelper.DayOfWeek("guildSiegeWarfareResetHour").ToUpper() + "_01";
	}

	// Entering the siege loads the day's siege battle with the siege deck; the battle is fought
	// and its result window sends the damage dealt as the score; the siege button brings the user
	// back to the guild's siege view. The results rank the members who fought (those who did not
	// get no rank) and grade the guild by its total; the next day's reward pays silver by the
	// grade the day before reached, and a draw of that grade's gachas, once.
	[Fact]
	public void SiegeIsFoughtAndItsScoresRankMembersAndGradeTheReward()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		uint master = Root.Instance.UserInfo.Key;
		Enter(GuildDef.View.Siege);
		BattleInfo battle = GameDataManager.Instance.GetBattleInfo();
		Assert.Equal(DataDungeon.GetIDByEnumID(Today("GUILD_")), battle.ID);
		Assert.Equal(Root.Instance.UserInfo.characterList[0].Key, battle.DeckInfo.GetCharInfo(0).Key);
		FightSiege();
		uint fought = server.Api.Guilds.Get(guildKey).Member(master).SiegeWarfareScore;
		Assert.Equal(60u, fought);
		GameObject.Find("SiegeResult/btnSiege").SendMessage("OnClick");
		Assert.True(host.RunToLobby(600));
		ui = UIWindowManager.Instance.GetUIWindowComponent<UIGuild>("Guild");
		Assert.True(EngineLoop.RunUntil(() => ui.gameObject.activeSelf && ui.CurrentView == GuildDef.View.Siege, 300));

		Login("fighter");
		uint fighter = Root.Instance.UserInfo.Key;
		Request(guildKey);
		Enter(GuildDef.View.Siege);
		FightSiege();
		Login("idle");
		uint idle = Root.Instance.UserInfo.Key;
		Request(guildKey);

		Login("master");
		Menu("btnSiege");
		Dictionary<uint, int> ranks = ((IEnumerable)Get(MyGuild, "members")).Cast<object>().ToDictionary(m => (uint)Get(m, "key"), m => (int)Get(Get(m, "siege"), "rank"));
		Assert.Equal(0, ranks[idle]);
		Assert.Equal(new[] { 1, 2 }, new[] { ranks[master], ranks[fighter] }.OrderBy(r => r));
		Assert.Equal(120u, (uint)Get(MyGuild, "currentSiegeScore"));
		Assert.Equal("120", Label(ui.gameObject, "View/Siege/Battle/Guild/labelScore"));
		// Under the first grade's bar (etc.guildSiegeWarfareRank) the guild has no grade yet.
		Assert.Equal(EGrade.None, (EGrade)Get(MyGuild, "currentSiegeGrade"));

		server.Api.Guilds.Get(guildKey).BeforeSiegeWarfareScore = 3500;
		Login("master");
		Menu("btnSiege");
		Tap("View/Siege/Battle/Grade/btnSiegeReward");
		Tap("View/Siege/Battle/Grade/btnSiegeReward");
		Assert.Equal(150, Root.Instance.UserInfo.Silver);
		// With the silver comes one draw of the grade's gachas (C: CHAR_SIEGE_D_C, ITEM_SIEGE_N_M_EQUIPMENT
		// and ITEM_SIEGE_N_M_MATERIAL), a hero or an item, added and shown in the result popup.
		Transform result = ui.transform.Find("View/Siege/Popup/Result");
		Assert.True(result.gameObject.activeSelf);
		Assert.Equal("150", result.Find("Silver/labelValue").GetComponent<UILabel>().text);
		GameObject drawn = result.Find("Item").GetComponent<XSUIState>().GetActive();
		if (drawn.name == "Character")
		{
			uint hero = drawn.GetComponent<UICharacterFrameLow>().ID;
			Assert.Contains(hero, new uint[] { 100009, 100017 });
			Assert.Contains(Root.Instance.UserInfo.characterList, c => (uint)c.ID == hero);
		}
		else
		{
			uint item = drawn.GetComponent<UIItemFrame>().GetID();
			Assert.Contains(item, new uint[] { 400001, 400002, 2200001, 2200112 });
			Assert.Equal(1, item < 2200000 ? Root.Instance.UserInfo.GetEquipItemCountByID(item) : Root.Instance.UserInfo.GetMaterialItemCountByID(item));
		}
	}

	// The guild raid, from the raid tab's enter button: the day's raid loads in guild mode with
	// the raid deck and is fought in the raid scene; the raid screen's exit opens the result
	// window, which sends the damage the boss took, which the server counts as the member's score;
	// its guild button brings the user back to the guild's raid view. The window's back steps to
	// the main view, then closes the window.
	[Fact]
	public void GuildRaidIsFoughtFromTheRaidTab()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		Enter(GuildDef.View.Raid);
		RaidInfo raid = GameDataManager.Instance.GetRaidInfo();
		Assert.Equal(RaidInfo.Mode.Guild, raid.mode);
		Assert.Equal((int)DataDungeon.GetIDByEnumID(Today("G_RAID_")), raid.dungeonID);
		Assert.Equal(Root.Instance.UserInfo.characterList[0].Key, BattleSystem.Instance.allyList[0].GetCharInfo().Key);

		// The raid screen's ready phase plays and starts the fight.
		UIRaidMain hud = UIWindowManager.Instance.GetUIWindowComponent<UIRaidMain>("RaidMain");
		Assert.True(hud.goScore.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => hud.raidState.GetActive().name == "03.Play", 300));
		uint dealt = FightRaid();
		Assert.Equal(dealt, server.Api.Guilds.Get(guildKey).Member(Root.Instance.UserInfo.Key).RaidScore);
		Assert.Equal(dealt, (uint)Get(Get(Get(MemberType, "instance"), "raid"), "score"));
		GameObject.Find("RaidResult/btnGuild").SendMessage("OnClick");
		Assert.True(host.RunToLobby(600));
		ui = UIWindowManager.Instance.GetUIWindowComponent<UIGuild>("Guild");
		Assert.True(EngineLoop.RunUntil(() => ui.gameObject.activeSelf && ui.CurrentView == GuildDef.View.Raid, 300));
		Tap("btnBack");
		Assert.Equal(GuildDef.View.Main, ui.CurrentView);
		Tap("btnBack");
		Assert.False(ui.gameObject.activeSelf);
	}

	// Raid damage adds up per member against the day's boss and grades the guild; the next day
	// the master opens the reward dungeon for the time the last day's grade gives, and wins it.
	[Fact]
	public void RaidDamageAddsUpAndOpensTheRewardDungeon()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		Enter(GuildDef.View.Raid);
		uint first = FightRaid();
		Login("fighter");
		Request(guildKey);
		Enter(GuildDef.View.Raid);
		uint second = FightRaid();

		Login("master");
		Assert.Equal(first + second, (uint)Get(MyGuild, "currentRaidScore"));
		Assert.Equal(EGrade.None, (EGrade)Get(MyGuild, "currentRaidGrade"));

		server.Api.Guilds.Get(guildKey).BeforeRaidScore = 3300;
		Login("master");
		Menu("btnRaid");
		Tap("View/Raid/Battle/Grade/RewardState/Receive/btnOpenDungeon");
		Yes();
		Assert.True((bool)Get(GuildType, "isExistRaidRewardDungeon"));
		Assert.Equal(TimeSpan.FromMinutes(40), (DateTime)Get(MyGuild, "raidRewardEndDateTime") - (DateTime)Get(MyGuild, "raidRewardDateTime"));
		// Open, the reward dungeon comes with the chat's keep-alive and opens on the event dungeons' screen.
		Assert.True(EngineLoop.RunUntil(() => HotTimeDungeon.GetEvent(0) != null, 600));
		Tap("View/Raid/Battle/Grade/RewardState/Open/btnEnterDungeon");
		UIDungeonEvent events = UIWindowManager.Instance.GetUIWindowComponent<UIDungeonEvent>("DungeonEvent");
		Tap("0", events.uiViewState.GetActive().GetComponentInChildren<UIGrid>().gameObject);
		Assert.Equal(840087u, events.CurrentDungeonID);
		Tap("btnEnter", events.uiViewState.GetActive());
		AdventureJobsTests.EnterWithNoHelper();
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("RewardShellGame"), 30 * 60));
		AdventureJobsTests.PickACard(1).btnConfirms[0].SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleResult"), 300));
	}
}
