using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The guild jobs against the game server stand-in: create, join, members and permissions, board,
/// skills, ranking, raid and siege entry and result. The guild window opens as the lobby opens
/// it; each action then sends the call its handler sends, answered by GuildDef.NetworkCallback's
/// own callback.
/// </summary>
public class GuildJobsTests : IDisposable
{
	static readonly Assembly Game = typeof(UIGuild).Assembly;
	static readonly Type GuildType = Game.GetType("GuildDef.Guild");
	static readonly Type MemberType = Game.GetType("GuildDef.Member");
	static readonly Type CallbackType = Game.GetType("GuildDef.NetworkCallback");

	GameServer server;
	UIGuild ui;

	public GuildJobsTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		Application.dataPath = CoreRulesTests.RepoFile("src");
		new GameObject("[Root]").AddComponent<Root>();
		server = GameServer.Start();
		server.Log = line => { };
		NetworkManager.Instance.ServerProperty.ApiServerUrl = server.ApiUrl;
		DatabaseHelper.LoadDatabase(new StreamReader(new MemoryStream(server.DataFile.Bytes)));
	}

	public void Dispose()
	{
		server.Stop();
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	#region Client

	/// <summary>Logs a channel user in (login, extra infos and the user load chain) and opens a fresh guild window for them.</summary>
	void Login(string channelUserID)
	{
		if (ui != null)
			UnityEngine.Object.DestroyImmediate(ui.gameObject);
		GuildType.GetField("instance").SetValue(null, null);
		MemberType.GetField("instance").SetValue(null, null);

		ServerProperty sp = NetworkManager.Instance.ServerProperty;
		sp.SessionKey = string.Empty;
		Root.Instance.UserInfo = null;
		NetworkManager.Instance.Call(r =>
		{
			sp.AccountKey = (uint)(long)r["accountKey"];
			sp.SessionKey = (string)r["sessionKey"];
			sp.ResetSequence();
			NetworkManager.Instance.CallWithoutProgressUI(Intro.OnNetworkCallback_GetGameExtraInfos, "GlobalService.getGameExtraInfos", "google", "ko", "1");
		}, "LoginService.login", 0, channelUserID, "google", "ko", "1", 1);
		Assert.True(EngineLoop.RunUntil(() => Root.Instance.UserInfo != null && Root.Instance.UserInfo.characterList.Count > 0, 300));

		ui = NewGuildWindow();
		ui.gameObject.SetActive(true);
		Assert.True(EngineLoop.RunUntil(() => ui.CurrentState == UIGuild.State.Idle, 300));
		EngineLoop.RunFrames(10);
	}

	/// <summary>Sends a call the way the guild screen sends it, with the named GuildDef.NetworkCallback callback, and waits for the reply.</summary>
	void Send(string callback, string api, params object[] args)
	{
		int before = server.Calls.Count;
		Action<Hashtable> done = (Action<Hashtable>)Delegate.CreateDelegate(typeof(Action<Hashtable>), CallbackType.GetMethod(callback));
		bool replied = false;
		NetworkManager.Instance.Call(r => { replied = true; done(r); }, r => replied = true, api, args);
		Assert.True(EngineLoop.RunUntil(() => replied, 300));
		EngineLoop.RunFrames(2);
	}

	/// <summary>The confirm button of a guild message box: its GuildDef.MessageBoxCallback with button 1.</summary>
	static void Confirm(string callback, string data)
	{
		Game.GetType("GuildDef.MessageBoxCallback").GetMethod(callback).Invoke(null, new object[] { 1, data });
		EngineLoop.RunFrames(10);
	}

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

	#endregion

	#region The guild window's wired parts

	/// <summary>
	/// The guild window with the parts its inspector fields point at and the parts the screen
	/// reads without a check (view and tab states, input boxes, lists, the board table); the
	/// look of each part is left out.
	/// </summary>
	static UIGuild NewGuildWindow()
	{
		GameObject root = new GameObject("Guild");
		root.SetActive(false);
		root.AddComponent<UIWindow>();
		UIGuild ui = root.AddComponent<UIGuild>();
		ui.labelViewTitle = Part(root, "labelViewTitle").AddComponent<UILabel>();
		ui.goPortrait = Part(root, "Portrait");
		ui.uiViewState = States(root, "View", typeof(GuildDef.View));
		GameObject view = ui.uiViewState.gameObject;

		ui.uiOfficeTabState = States(Part(view, "Office"), "State", typeof(GuildDef.OfficeTab));
		Input(view, "Office/State/Search/Title/imgEditbox");
		Input(view, "Office/State/Create/NickName/imgEditbox");
		Input(view, "Office/State/Create/Introduction/imgEditbox");
		ui.officeTabPanelList = new[] { Panel(view, "Office/State/Search/List"), Panel(view, "Office/State/Request/List") };

		ui.uiMainTabState = States(Part(view, "Main"), "State", typeof(GuildDef.MainTab));
		States(Part(view, "Main/State/Lobby/Attendance"), "State", "Deadline", "Attendance");
		States(Part(view, "Main/State/Lobby/Popup/Rank"), "State", typeof(GuildDef.RankTab));
		Input(view, "Main/State/Search/Title/imgEditbox");
		Input(view, "Main/State/Board/Title/imgEditbox");
		Input(view, "Main/State/Board/EditBox/imgEditbox");
		Part(view, "Main/State/Board/List").AddComponent<UIDraggablePanel>();
		GameObject table = Part(view, "Main/State/Board/List/tableBoard");
		table.AddComponent<UITable>();
		for (int i = 0; i < 10; i++)
		{
			Part(table, "Slot" + i + "/btnDelete");
			Part(table, "Slot" + i + "/btnEdit");
		}
		ui.mainTabPanelList = new[] { Panel(view, "Main/State/Lobby/List"), Panel(view, "Main/State/Member/List"), Panel(view, "Main/State/Search/List") };

		ui.uiManageTabState = States(Part(view, "Manage"), "State", typeof(GuildDef.ManageTab));
		Input(view, "Manage/State/Guild/Notice/btnEditNotice");
		Input(view, "Manage/State/Guild/Intro/btnEditIntro");
		Input(view, "Manage/State/Guild/EditBox/imgEditbox");
		ui.manageTabPanelList = new[] { Panel(view, "Manage/State/Member/List"), Panel(view, "Manage/State/Guild/List"), Panel(view, "Manage/State/Permission/List") };

		ui.uiDetailTabState = States(Part(view, "Detail"), "State", typeof(GuildDef.DetailTab));
		ui.logPanelList = Panel(view, "Log/List");
		States(Part(view, "Siege"), "State", typeof(GuildDef.SiegeTab));
		States(Part(view, "Siege/Battle"), "TimeState", "Deadline", "RemainTime");
		States(Part(view, "Raid"), "State", typeof(GuildDef.RaidTab));
		States(Part(view, "Raid/Battle"), "TimeState", "Deadline", "RemainTime");
		States(Part(view, "Raid/Battle/Grade"), "RewardState", "Receive", "Open");
		return ui;
	}

	static GameObject Part(GameObject parent, string path)
	{
		GameObject go = parent;
		foreach (string name in path.Split('/'))
		{
			Transform child = go.transform.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = go.transform;
			}
			go = child.gameObject;
		}
		return go;
	}

	static XSUIState States(GameObject parent, string name, Type states)
	{
		return States(parent, name, Enum.GetNames(states).Where(s => s != "Max").ToArray());
	}

	static XSUIState States(GameObject parent, string name, params string[] states)
	{
		GameObject go = Part(parent, name);
		foreach (string state in states)
			Part(go, state);
		return go.AddComponent<XSUIState>();
	}

	static void Input(GameObject parent, string path)
	{
		GameObject go = Part(parent, path);
		Part(go, "label").AddComponent<UILabel>();
		go.AddComponent<UIInput>();
	}

	static XSUIDraggablePanelInventory Panel(GameObject parent, string path)
	{
		GameObject go = Part(parent, path);
		go.AddComponent<UIPanel>();
		XSUIDraggablePanelInventory inventory = go.AddComponent<XSUIDraggablePanelInventory>();
		GameObject grid = Part(go, "Grid");
		grid.AddComponent<UIGrid>();
		grid.AddComponent<XSUIList>().listItem = new GameObject("item");
		return inventory;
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

		Send("CreateGuild", "GuildService.createGuild", "Knights", "SaintWest", "Welcome", "ko");
		Assert.Equal(10000 - 1000, Root.Instance.UserInfo.Gold);
		Assert.Equal(GuildDef.View.Main, ui.CurrentView);
		Assert.Equal(masterKey, (uint)Get(MyGuild, "masterKey"));
		Assert.True((bool)Get(GuildType, "isMaster"));
		uint guildKey = (uint)Get(MyGuild, "key");

		Login("member");
		IList found = (IList)DataRef((int)GuildDef.View.Office, (int)GuildDef.OfficeTab.Search, typeof(List<>).MakeGenericType(GuildType));
		Assert.Equal("Knights", (string)Get(found.Cast<object>().Single(), "name"));
		Send("ApplySignUp", "GuildService.applySignUp", guildKey);
		Assert.Equal(GuildDef.View.Main, ui.CurrentView);
		Assert.Equal(new[] { masterKey, Root.Instance.UserInfo.Key }.OrderBy(k => k), MemberKeys(MyGuild).OrderBy(k => k));
		Assert.False((bool)Get(GuildType, "isMaster"));

		// Leaving: the confirm button of the leave warning.
		Confirm("OutGuildWarning", string.Empty);
		Assert.False((bool)Get(GuildType, "isExist"));
		Assert.Equal(GuildDef.View.Office, ui.CurrentView);
		Assert.Equal(new[] { masterKey }, server.Api.Guilds.Get(guildKey).Members.Select(m => m.UserKey));
	}

	/// <summary>Creates a guild for the user logged in and returns its key.</summary>
	uint CreateGuild(string name)
	{
		Send("CreateGuild", "GuildService.createGuild", name, "SaintWest", "Welcome", "ko");
		return (uint)Get(MyGuild, "key");
	}

	object DataRef(int view, int tab, Type type)
	{
		object data = null;
		return ui.GetDataRef(view, tab, ref data, type) ? data : null;
	}

	// A guild that asks for permission keeps a request pending: the applicant sees it among their
	// requests, the master sees the count and the applicant, permits them and makes them sub
	// master; the sub master may not ban the master.
	[Fact]
	public void PermitSignUpAndAssignSubMaster()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		uint masterKey = Root.Instance.UserInfo.Key;
		Send("UpdateGuildSignUpType", "GuildService.updateGuildSignUpType", guildKey, (int)EGuildSignUpType.Permit);
		Assert.Equal(EGuildSignUpType.Permit, (EGuildSignUpType)Get(MyGuild, "signUpType"));

		Login("applicant");
		uint applicantKey = Root.Instance.UserInfo.Key;
		Send("ApplySignUp", "GuildService.applySignUp", guildKey);
		Assert.False((bool)Get(GuildType, "isExist"));
		IList requests = (IList)DataRef((int)GuildDef.View.Office, (int)GuildDef.OfficeTab.Request, typeof(List<>).MakeGenericType(GuildType));
		Assert.Equal(guildKey, (uint)Get(requests.Cast<object>().Single(), "key"));

		Login("master");
		Assert.Equal(1, (int)DataRef((int)GuildDef.View.Manage, -1, typeof(int)));
		ui.SetView(GuildDef.View.Manage, true);
		ui.SendMessage("OnClickTabPermission", ui.gameObject);
		EngineLoop.RunFrames(10);
		IList applicants = (IList)Get(MyGuild, "permissionMembers");
		Assert.Equal(applicantKey, (uint)Get(applicants.Cast<object>().Single(), "key"));

		Send("PermitSignUp", "GuildService.permitSignUp", applicantKey, "applicant");
		Assert.Empty(applicants);
		Assert.Contains(applicantKey, MemberKeys(MyGuild));
		Send("AssignSubMaster", "GuildService.assignSubMaster", guildKey, applicantKey, "applicant");
		Assert.Contains(applicantKey, (HashSet<uint>)Get(MyGuild, "subMasterKeys"));

		Login("applicant");
		Assert.True((bool)Get(GuildType, "isSubMaster"));
		Send("BanGuildMember", "GuildService.banGuildMember", masterKey, "master");
		Assert.Contains(masterKey, MemberKeys(MyGuild));
		Assert.Equal(2, server.Api.Guilds.Get(guildKey).Members.Count);
	}

	/// <summary>Opens the board tab, writes a post as the board's input box submits it, and loads the first page again.</summary>
	void Post(string text)
	{
		EngineLoop.RunFrames(40);
		ui.SendMessage("OnClickTabBoard", ui.gameObject);
		EngineLoop.RunFrames(10);
		UIInput input = Part(ui.uiMainTabState.gameObject, "Board/Title/imgEditbox").GetComponent<UIInput>();
		input.text = text;
		input.onSubmit(input.text);
		EngineLoop.RunFrames(10);
		ui.SendMessage("OnClickMore", ui.gameObject);
		EngineLoop.RunFrames(10);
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
					+ (Part(slot, "btnDelete").activeSelf ? " delete" : string.Empty) + (Part(slot, "btnEdit").activeSelf ? " edit" : string.Empty));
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
		Send("ApplySignUp", "GuildService.applySignUp", guildKey);
		Post("hello from a member");
		System.Threading.Thread.Sleep(1100);

		Login("master");
		Post("welcome");
		Assert.Equal(new[] { "welcome delete edit", "hello from a member delete" }, BoardSlots());

		Login("member");
		Post("thanks");
		Assert.Equal(new[] { "thanks delete edit", "welcome", "hello from a member delete edit" }, BoardSlots());
	}

	void Click(string handler)
	{
		ui.SendMessage(handler, ui.gameObject);
		EngineLoop.RunFrames(10);
	}

	// Attendance brings the guild GP once a day; the master spends it on the AddMember skill,
	// which raises the member limit.
	[Fact]
	public void AttendanceGpOpensGuildSkill()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		Click("OnClickAttendance");
		Click("OnClickAttendance");
		Assert.Equal(1, (int)Get(MyGuild, "attendanceCount"));

		ui.SetView(GuildDef.View.Skill);
		EngineLoop.RunFrames(10);
		Confirm("SkillLevelUp", "AddMember");
		object skill = Get(MyGuild, "skill");
		Assert.Equal(1, skill.GetType().GetMethod("GetLevel").Invoke(skill, new object[] { EGuildSkill.AddMember }));
		Assert.Equal(0, (int)Get(MyGuild, "gp"));
		Assert.Equal(22, (int)Get(MyGuild, "maxMemberCount"));
		Assert.Equal(22, server.Api.Guilds.Get(guildKey).MaxMemberCount);
	}

	// The rank popup lists guilds by rank, the one with the most experience (attendance) first.
	[Fact]
	public void RankListsGuildsByExperience()
	{
		Login("a");
		uint a = CreateGuild("A");
		Click("OnClickAttendance");
		Login("b");
		uint b = CreateGuild("B");
		Login("c");
		uint c = CreateGuild("C");
		Click("OnClickAttendance");
		Login("c2");
		Send("ApplySignUp", "GuildService.applySignUp", c);
		Click("OnClickAttendance");

		Login("b");
		GameObject popup = Part(ui.uiMainTabState.gameObject, "Lobby/Popup/Rank");
		GameObject button = Part(ui.gameObject, "btnRank");
		button.AddComponent<UIButtonActivate>().target = popup;
		popup.SetActive(true);
		ui.SendMessage("OnClickRank", button);
		EngineLoop.RunFrames(10);
		IList top = (IList)DataRef((int)GuildDef.View.Main, (int)GuildDef.RankTab.Top, typeof(List<>).MakeGenericType(GuildType));
		Assert.Equal(new[] { c, a, b }, top.Cast<object>().Select(g => (uint)Get(g, "key")));
		Assert.Equal(new[] { 1, 2, 3 }, top.Cast<object>().Select(g => (int)Get(g, "rank")));
	}

	/// <summary>The siege result as UISiegeResult sends it: guild key, score, play time, battle and attack power.</summary>
	void FinishSiege(uint guildKey, int score)
	{
		Send("FinishSiegeWarfare", "GuildService.finishSiegeWarfare", guildKey, score, 60, 831001u, 100);
	}

	// Siege results rank the members who fought by their best score (those who did not get no
	// rank) and grade the guild by its total; the next day's reward pays silver by the grade the
	// day before reached, once.
	[Fact]
	public void SiegeScoresRankMembersAndGradeTheReward()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		uint master = Root.Instance.UserInfo.Key;
		Login("fighter");
		uint fighter = Root.Instance.UserInfo.Key;
		Send("ApplySignUp", "GuildService.applySignUp", guildKey);
		FinishSiege(guildKey, 2500);
		FinishSiege(guildKey, 900);
		Login("idle");
		uint idle = Root.Instance.UserInfo.Key;
		Send("ApplySignUp", "GuildService.applySignUp", guildKey);

		Login("master");
		FinishSiege(guildKey, 1500);
		ui.SetView(GuildDef.View.Siege);
		EngineLoop.RunFrames(10);
		Dictionary<uint, int> ranks = ((IEnumerable)Get(MyGuild, "members")).Cast<object>().ToDictionary(m => (uint)Get(m, "key"), m => (int)Get(Get(m, "siege"), "rank"));
		Assert.Equal(new Dictionary<uint, int> { { fighter, 1 }, { master, 2 }, { idle, 0 } }, ranks);
		Assert.Equal(4000u, (uint)Get(MyGuild, "currentSiegeScore"));
		Assert.Equal(EGrade.C, (EGrade)Get(MyGuild, "currentSiegeGrade"));

		server.Api.Guilds.Get(guildKey).BeforeSiegeWarfareScore = 3500;
		Login("master");
		Click("OnClickSiegeReward");
		Click("OnClickSiegeReward");
		Assert.Equal(150, Root.Instance.UserInfo.Silver);
	}

	// Raid damage adds up per member against the day's boss and grades the guild; the next day
	// the master opens the reward dungeon for the time the last day's grade gives.
	[Fact]
	public void RaidDamageAddsUpAndOpensTheRewardDungeon()
	{
		Login("master");
		uint guildKey = CreateGuild("Knights");
		Send("FinishRaid", "GuildService.finishRaid", guildKey, 1200, 60, 831008u, 100);
		Send("FinishRaid", "GuildService.finishRaid", guildKey, 1300, 60, 831008u, 100);
		Assert.Equal(2500u, (uint)Get(Get(Get(MemberType, "instance"), "raid"), "score"));
		Login("fighter");
		Send("ApplySignUp", "GuildService.applySignUp", guildKey);
		Send("FinishRaid", "GuildService.finishRaid", guildKey, 800, 60, 831008u, 100);

		Login("master");
		Assert.Equal(3300u, (uint)Get(MyGuild, "currentRaidScore"));
		Assert.Equal(EGrade.C, (EGrade)Get(MyGuild, "currentRaidGrade"));

		server.Api.Guilds.Get(guildKey).BeforeRaidScore = 3300;
		Login("master");
		ui.SetView(GuildDef.View.Raid);
		EngineLoop.RunFrames(10);
		Click("OnClickOpenDungeon");
		Confirm("ReceiveRaidRewardWarning", string.Empty);
		Assert.True((bool)Get(GuildType, "isExistRaidRewardDungeon"));
		Assert.Equal(TimeSpan.FromMinutes(40), (DateTime)Get(MyGuild, "raidRewardEndDateTime") - (DateTime)Get(MyGuild, "raidRewardDateTime"));
	}
}
