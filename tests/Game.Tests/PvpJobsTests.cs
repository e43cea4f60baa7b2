using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The arena, raid, hero tournament and treasure island jobs in a run started as the Player starts
/// it, each through the lobby's buttons and the screen code that runs it, against the game server
/// and battle server stand-ins.
/// </summary>
public class PvpJobsTests : IDisposable
{
	readonly GameHost host;
	readonly GameServer server;
	readonly string device = SystemInfo.deviceUniqueIdentifier;

	public PvpJobsTests()
	{
		PlayerPrefs.DeleteAll();
		DatabaseHelper.bInitDatabaseLoader = true;
		DatabaseHelper.UnloadDatabase();
		host = GameHost.Start();
		server = host.Server;
	}

	public void Dispose()
	{
		host.Stop();
		DatabaseHelper.UnloadDatabase();
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		SystemInfo.deviceUniqueIdentifier = device;
	}

	#region Harness

	/// <summary>
	/// The game, as the Player starts it, on the device of a channel user whose account setup has
	/// filled, up to the lobby.
	/// </summary>
	User LogIn(string channelUser, Action<User> setup = null)
	{
		SystemInfo.deviceUniqueIdentifier = channelUser;
		User user = Other(channelUser, setup).User;
		Assert.True(host.RunToLobby(3000));
		return user;
	}

	/// <summary>Another account on the server, with setup applied; it never logs in on this client.</summary>
	Account Other(string channelUser, Action<User> setup = null)
	{
		bool created;
		Account account = server.Accounts.Login(channelUser, out created);
		if (setup != null)
			setup(account.User);
		return account;
	}

	static void RunUntilIdle()
	{
		Assert.True(EngineLoop.RunUntil(() => NetworkManager.Instance.IsEmptyRequest(), 2000));
	}

	/// <summary>Runs frames until a play scene has set its battle up (OnLoadedSceneObject).</summary>
	static void RunUntilPlaySceneIsReady()
	{
		bool loaded = false;
		Callback onLoaded = () => loaded = true;
		Messenger.AddListener("OnLoadedSceneObject", onLoaded);
		try
		{
			Assert.True(EngineLoop.RunUntil(() => loaded, 600));
		}
		finally
		{
			Messenger.RemoveListener("OnLoadedSceneObject", onLoaded);
		}
	}

	/// <summary>Runs frames while the battle of the current play scene starts and fights, until it has ended.</summary>
	static void FightToTheEnd()
	{
		Assert.True(EngineLoop.RunUntil(() => BattleSystem.Instance.IsPlayableBattle, 30 * 10));
		Assert.True(EngineLoop.RunUntil(() => !BattleSystem.Instance.IsPlayableBattle, 30 * 120));
	}

	/// <summary>Fights the battle to its end (FightToTheEnd), and gives the results the screen broadcast as message.</summary>
	static List<bool> FightToTheEnd(string message)
	{
		List<bool> ends = new List<bool>();
		Callback<bool> onEnd = isWin => ends.Add(isWin);
		Messenger<bool>.AddListener(message, onEnd);
		try
		{
			FightToTheEnd();
			RunUntilIdle();
		}
		finally
		{
			Messenger<bool>.RemoveListener(message, onEnd);
		}
		return ends;
	}

	/// <summary>
	/// A second client of the raid, on its own connection: the game's battle server client, its
	/// packets written as BattleSender writes them but under this client's user key.
	/// </summary>
	class RaidClient
	{
		public readonly BattleServer Link = new BattleServer();
		public readonly Account Account;
		public readonly List<string> Heard = new List<string>();
		public int ChannelID;
		public List<UIRaid.RaidPartyInfo> Members;
		public string BattleIP;
		public int BattlePort;
		public List<int> Status;

		public RaidClient(Account account)
		{
			Account = account;
			Link.OnEnterChannel = (channel, dungeon, type, members) => { Heard.Add("EnterChannel"); ChannelID = channel; Members = members; return true; };
			Link.OnJoinUser = info => { Heard.Add("JoinUser"); return true; };
			Link.OnStartBattle = (channel, ip, port, members) => { Heard.Add(port == 0 ? "Search" : "StartBattle"); ChannelID = channel; BattleIP = ip; BattlePort = port; return true; };
			Link.OnPlayBattle = () => { Heard.Add("PlayBattle"); return true; };
			Link.OnPlayBattleP2PPacket = stream =>
			{
				int userKey, type;
				stream.Read(out userKey);
				stream.Read(out type);
				Heard.Add("P2P " + userKey + " " + (Protocol.BattleP2PPacketType)type);
				if (type == (int)Protocol.BattleP2PPacketType.RaidStatus && Status == null)
					stream.Read(out Status);
				return true;
			};
			Link.OnFinishBattle = result => { Heard.Add("FinishBattle " + result); return true; };
			Link.OnError = (code, message) => { Heard.Add("Error " + code); return true; };
		}

		public void Send(Protocol.Packet command, Action<PacketWriteStream> body)
		{
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen((short)command, 0);
			stream.Write(Account.User.Key);
			body(stream);
			Assert.True(Link.Socket.SendPending(stream.PacketClose()));
		}

		/// <summary>Runs frames, this client's link pumped in each, until done.</summary>
		public bool RunUntil(Func<bool> done, int maxFrames = 600)
		{
			return EngineLoop.RunUntil(() => { Link.Update(); return done(); }, maxFrames);
		}
	}

	/// <summary>Makes two users allies on the server, as an accepted request leaves them.</summary>
	static void Befriend(User a, User b)
	{
		a.Allies.Add(new AllyLink { AllyKey = 1, UserKey = b.Key, State = Api.AllyAllied, CreateDate = DateTime.Now });
		b.Allies.Add(new AllyLink { AllyKey = 1, UserKey = a.Key, State = Api.AllyAllied, CreateDate = DateTime.Now });
	}

	/// <summary>A tap on a button, its screen's requests answered and the answers shown.</summary>
	static void Tap(Transform button)
	{
		button.SendMessage("OnClick");
		EngineLoop.RunFrame();
		RunUntilIdle();
		EngineLoop.RunFrame();
	}

	/// <summary>A tap on a button of the lobby's town.</summary>
	static void TapTown(string button)
	{
		Tap(GameObject.Find("Town/" + button).transform);
	}

	/// <summary>The town's raid button, the mode's button and the cyclops' easy level: the raid selection.</summary>
	static UISelectRaid RaidLevel(string mode)
	{
		TapTown("btnRaid");
		UISelectRaid select = UIWindowManager.Instance.GetUIWindowComponent<UISelectRaid>("SelectRaid");
		Tap(select.transform.Find("State/SelectMode/btnSelect" + mode));
		Tap(select.transform.Find("State/SelectLevel/Levels/Cyclop/Easy"));
		return select;
	}

	/// <summary>The ranking rows a list shows, each as "nickname place".</summary>
	static List<string> Rows(Component list)
	{
		return list.GetComponentsInChildren<UIArenaRankItem>().Select(r => r.labelNickName.text + " " + r.labelRank.text).ToList();
	}

	#endregion

	// Arena: the arena's battle button opens the wait screen with the user's place the arena
	// window loaded, whose paid refresh matches the other account nearest in points; the
	// challenge loads the arena, the user's two heroes beat the rival's lone hero, and the points
	// and rank the server gives are the ones the arena and its result show, from the place and
	// points before; the result's exit goes back to the lobby's arena.
	[Fact]
	public void ArenaFightAgainstAnotherAccountIsWonAndThePointsFollow()
	{
		Account rival = Other("pvp-rival", u => { u.Decks[0].Slots[1] = 0; u.ArenaPoint = 20; });
		User me = LogIn("pvp-me", u => { u.LastDungeonID = 800021; u.ArenaPoint = 15; u.Characters.ForEach(c => c.Exp = 1500); });

		UIArenaWait wait = UIWindowManager.Instance.GetUIWindowComponent<UIArenaWait>("ArenaWait");
		int gold = me.Gold;
		TapTown("btnArena");
		UIWindowManager.Instance.GetUIWindow("Arena").transform.Find("btnBattle").SendMessage("OnClick");
		Assert.Equal(me.Nickname, wait.nickAlly.text);
		Assert.Equal("5", wait.rankAlly.text);
		wait.btnRefreshMatchUser.SendMessage("OnClick");
		Root.Instance.CommonUIManager.GetUI("MessageBox").transform.Find("twoButton2").SendMessage("OnClick");
		RunUntilIdle();
		Assert.Equal(rival.User.Nickname, wait.nickEnemy.text);

		ArenaInfo arena = GameDataManager.Instance.GetArenaInfo();
		Assert.Equal(rival.User.Key, arena.enemyKey);
		Assert.Equal(gold - 100, Root.Instance.UserInfo.Gold);
		Assert.NotNull(arena.GetEnemyInfo(0));
		Assert.Null(arena.GetEnemyInfo(1));

		wait.transform.Find("btnChallenge").SendMessage("OnClick");
		RunUntilPlaySceneIsReady();
		Assert.Equal(2, BattleSystem.Instance.allyList.Count);
		Assert.Single(BattleSystem.Instance.enemyList);
		Assert.Equal(new List<bool> { true }, FightToTheEnd("OnArenaEnd"));
		Assert.Equal(25, me.ArenaPoint);
		Assert.Equal(me.ArenaPoint, arena.myUserInfo.arenaPoint);
		Assert.Equal(1u, arena.battleResult);
		// Ten points pass the rival; the generated users at 30, 60 and 90 stay ahead.
		Assert.Equal(4, arena.rank);
		Assert.Equal(4, arena.myUserInfo.rankingInList);
		Assert.Equal(9, me.PStamina);
		UIArenaMain hud = UIWindowManager.Instance.GetUIWindowComponent<UIArenaMain>("ArenaMain");
		Assert.Contains(" 5 > 4", hud.uiResultInfo[0].labelRankingValue.text);
		Assert.EndsWith(" 15 > 25(+10)", hud.uiResultInfo[0].labelArenaPointValue.text);

		GameObject.Find("ArenaMain/State/Victory/btnExit").SendMessage("OnClick");
		Assert.True(host.RunToLobby(600));
		Assert.True(UIWindowManager.Instance.IsShow("Arena"));
	}

	// Multi raid: the master's room (the raid selection's multi easy level) opens on the battle
	// manager; the master invites an ally online in chat, whose second client joins it, and the
	// master loads the joiner's heroes; the master's challenge starts both, each reaches the battle
	// server, the play begins once both ask for it, a party's status packet reaches the other party
	// unchanged, and the master's win is the joiner's too.
	[Fact]
	public void TwoClientsJoinAMultiRaidRoomAndBothSeeTheStart()
	{
		RaidClient joiner = new RaidClient(Other("pvp-joiner", u => u.Characters[0].Exp = 200));
		User me = LogIn("pvp-master", u => { u.LastDungeonID = 800021; Befriend(u, joiner.Account.User); });
		UIRaid room = RaidLevel("Multi").uiRaid;
		Assert.True(EngineLoop.RunUntil(() => room.CurrentState == UIRaid.State.READY, 600));
		Assert.True(UIRaid.isMaster);
		Assert.Equal(820004, UIRaid.DungeonID);

		// The joiner, an ally in the chat's channel, is picked in the room's invite popup: the invite
		// reaches his chat client and his slot waits for him.
		global::ChatServer chat = new global::ChatServer();
		List<string> invites = new List<string>();
		int entered = 0;
		chat.OnConnect = () => chat.Sender.Authorize(joiner.Account.AccountKey, joiner.Account.User.Key, joiner.Account.SessionKey, 1);
		chat.OnAuthorize += (channelNo, ip, port, max, now, arena, tournament) =>
		{
			chat.OnConnect = () => chat.Sender.EnterChannel(joiner.Account.User.Key, channelNo);
			return chat.Connect(ip, port);
		};
		chat.OnEnterChannel += result => { entered = result; return true; };
		chat.OnInviteUser += (key, nick, dungeon, channel) => { invites.Add(key + " " + dungeon + " " + channel); return true; };
		chat.Connect(server.ChatManagerServerIP, server.ChatManagerServerPort);
		try
		{
			Assert.True(EngineLoop.RunUntil(() => { chat.Update(); return entered != 0 && NetworkManager.ChatInterface.CanSendToChatServer(); }, 600));
			Tap(room.transform.Find("btnInvite"));
			Assert.True(EngineLoop.RunUntil(() => room.popupInvite.gameObject.activeSelf, 300));
			EngineLoop.RunFrame();
			UISelectAllyItem row = room.popupInvite.GetComponentsInChildren<UISelectAllyItem>().Single();
			Assert.Equal(joiner.Account.User.Nickname, row.labelAllyName.text);
			Tap(row.btnSelectAlly.transform);
			Tap(room.popupInvite.transform.Find("btnInvite"));
			Assert.True(EngineLoop.RunUntil(() => { chat.Update(); return invites.Count > 0; }, 300));
			Assert.Equal(me.Key + " 820004 " + UIRaid.ChannelID, invites[0]);
			Assert.True(room.partyInfoSlots[1].IsInviting());
		}
		finally
		{
			chat.Shutdown();
		}

		Assert.True(joiner.Link.Connect(server.Api.Battle.IP, server.Api.Battle.ManagerPort));
		Assert.True(joiner.RunUntil(() => joiner.Link.Socket.IsConnected()));
		joiner.Link.Sender.EnterChannel(joiner.Account.AccountKey, joiner.Account.User.Key, joiner.Account.SessionKey, (byte)EBattleServerType.Raid, 820004, 0,
			joiner.Account.User.Nickname, 1, joiner.Account.User.Decks[0].Slots, UIRaid.ChannelID);
		Assert.True(joiner.RunUntil(() => room.listRaidPartyInfo.Count == 2 && room.listRaidPartyInfo[1].charInfos[0].ID != 0));
		Assert.Equal(new List<string> { "EnterChannel" }, joiner.Heard);
		joiner.Heard.Clear();
		Assert.Equal((int)me.Key, joiner.Members.Single().userKey);
		UIRaid.RaidPartyInfo joined = room.listRaidPartyInfo[1];
		Assert.Equal((int)joiner.Account.User.Key, joined.userKey);
		Assert.Equal(joiner.Account.User.Characters[0].ID, joined.charInfos[0].ID);
		Assert.Equal(200, joined.charInfos[0].Exp);

		bool played = false;
		Callback onPlay = () => played = true;
		Messenger.AddListener("OnPlayBattle", onPlay);
		try
		{
			// Two of three: the party searches for a third, and with no wait set out starts as it is.
			server.Api.Battle.SearchSeconds = 0;
			int stamina = me.Stamina;
			room.transform.Find("btnChallenge").SendMessage("OnClick");
			Assert.True(joiner.RunUntil(() => joiner.Heard.Contains("StartBattle") && NetworkManager.BattleInterface.IsConnectedToBattleServer()));
			Assert.Equal(stamina - 5, me.Stamina);
			Assert.Equal(me.Stamina, Root.Instance.UserInfo.Stamina);
			// Entered, the raid hides the invite notice; no server fault shows.
			Assert.False(Root.Instance.CommonUIManager.IsShowMessageBox());
			Assert.False(Root.Instance.CommonUIManager.GetUI("RaidInvite").activeSelf);
			RaidInfo raidInfo = GameDataManager.Instance.GetRaidInfo();
			Assert.Equal(RaidInfo.Mode.Multi, raidInfo.mode);
			Assert.Equal(joiner.ChannelID, raidInfo.channelID);
			Assert.Equal(2, raidInfo.listRaidPartyInfo.Count);

			Assert.True(joiner.Link.Connect(joiner.BattleIP, joiner.BattlePort));
			Assert.True(joiner.RunUntil(() => joiner.Link.Socket.IsConnected()));
			joiner.Send(Protocol.Packet.EnterChannel, w => w.Write(joiner.ChannelID));
			Assert.True(joiner.RunUntil(() => Application.loadedLevelName == "10.PlayRaid"));
			// The raid screen's ready phase asks for the play, which waits for both parties.
			joiner.RunUntil(() => played, 30);
			Assert.False(played);
			joiner.Send(Protocol.Packet.PlayBattle, w => { });
			Assert.True(joiner.RunUntil(() => played && joiner.Heard.Contains("PlayBattle")));
			Assert.True(raidInfo.isPlay);
			Assert.Equal(new List<string> { "Search", "StartBattle", "PlayBattle" }, joiner.Heard);
			List<int> hp = BattleSystem.Instance.allyList.Where(a => a.partyIndex == 0).Select(a => a.hp).ToList();

			// One beaten party waits for the other; the master's fight goes to the joiner as it
			// happens: its party's hp, its skills, the boss killed, then the win of both parties.
			joiner.Send(Protocol.Packet.FinishBattle, w => w.Write((int)EBattleResultType.Lose));
			joiner.RunUntil(() => joiner.Heard.Exists(h => h.StartsWith("FinishBattle")), 30);
			Assert.DoesNotContain("FinishBattle Lose", joiner.Heard);
			UIWindowManager.Instance.GetUIWindowComponent<UIRaidMain>("RaidMain").btnCheckAutoPlay.SendMessage("OnClick");
			FightToTheEnd();
			Assert.True(joiner.RunUntil(() => joiner.Heard.Contains("FinishBattle Win")));
			string master = "P2P " + me.Key + " ";
			Assert.Equal(hp, joiner.Status);
			Assert.Contains(master + "RaidStatus", joiner.Heard);
			Assert.Contains(master + "RaidUseSkill", joiner.Heard);
			Assert.Equal(new[] { master + "RaidKilledRaidMonster", "FinishBattle Win" }, joiner.Heard.Skip(joiner.Heard.Count - 2));
		}
		finally
		{
			Messenger.RemoveListener("OnPlayBattle", onPlay);
			joiner.Link.Shutdown();
		}
	}

	// Multi raid room: a joiner who leaves before the start is taken out of the master's room, and
	// the room, still hearing the battle manager, takes the next joiner.
	[Fact]
	public void MultiRaidRoomTakesAJoinerAfterAnotherLeft()
	{
		RaidClient leaver = new RaidClient(Other("pvp-leaver"));
		RaidClient next = new RaidClient(Other("pvp-next"));
		LogIn("pvp-room", u => u.LastDungeonID = 800021);
		UIRaid room = RaidLevel("Multi").uiRaid;
		Assert.True(EngineLoop.RunUntil(() => room.CurrentState == UIRaid.State.READY, 600));
		void Join(RaidClient joiner)
		{
			User user = joiner.Account.User;
			Assert.True(joiner.Link.Connect(server.Api.Battle.IP, server.Api.Battle.ManagerPort));
			Assert.True(joiner.RunUntil(() => joiner.Link.Socket.IsConnected()));
			joiner.Link.Sender.EnterChannel(joiner.Account.AccountKey, user.Key, joiner.Account.SessionKey, (byte)EBattleServerType.Raid, 820004, 0,
				user.Nickname, 1, user.Decks[0].Slots, UIRaid.ChannelID);
			Assert.True(joiner.RunUntil(() => room.listRaidPartyInfo.Count == 2 && room.listRaidPartyInfo[1].userKey == (int)user.Key));
		}
		try
		{
			Join(leaver);
			leaver.Link.Sender.OutUser(leaver.Account.User.Key, leaver.Account.User.Key);
			Assert.True(leaver.RunUntil(() => room.listRaidPartyInfo.Count == 1));
			Join(next);
		}
		finally
		{
			leaver.Link.Shutdown();
			next.Link.Shutdown();
		}
	}

	// Hero tournament (the town's button, the user past its level): the user's three defense parties
	// (the first's new hero picked in the hero picker) enter it at the last place; the targets are the
	// places above; the challenge enters against the weakest of them, the offense picked there wins the
	// first two rounds in the tournament scene, and the user takes the target's place as the server
	// swapped them. The result's tournament button goes back to the window, whose back closes it.
	// A later challenge lost keeps the place, and its result shows no change.
	[Fact]
	public void HeroTournamentChallengeWinsTwoRoundsAndTakesTheTargetsPlace()
	{
		// The tournament takes no challenge from half an hour before to half an hour after its
		// ranks' update (the chat server's, each midnight): this run's is half a day off.
		server.Api.Chat.RankUpdateHours = DateTime.Now.Hour + 12;
		// The second place is held by a user whose parties each have three heroes of a high level.
		User champion = Other("pvp-champion", u =>
		{
			u.HeroTournamentRank = 2;
			for (int i = 0; i < 9; i++)
				u.HeroTournamentDefense[i / 3][i % 3] = u.AddHero(100022).Key;
			u.Characters.ForEach(c => c.Exp = 1000000);
		}).User;
		Character veteran = null;
		User me = LogIn("pvp-hero", u =>
		{
			u.Exp = 1000000;
			u.AddHero(100001);
			u.Characters.ForEach(c => c.Exp = 1500);
			u.HeroTournamentDefense[0][0] = u.Characters[1].Key;
			u.HeroTournamentDefense[1][0] = u.Characters[2].Key;
			u.HeroTournamentDefense[2][0] = u.AddHero(100010).Key;
			veteran = u.AddHero(100022);
			veteran.Exp = u.AddHero(100014).Exp = u.AddHero(100006).Exp = 30000;
		});
		TournamentInfo info = GameDataManager.Instance.GetTouramentInfo();
		TapTown("btnHeroTournament");
		UIHeroTournament window = UIWindowManager.Instance.GetUIWindowComponent<UIHeroTournament>("HeroTournament");
		RunUntilIdle();
		// The first defense party picked, the veteran (level 40 and up) added in the hero picker;
		// closing the picker sends the parties, which enters the user at the last place.
		window.transform.Find("Parties/0").SendMessage("OnClick");
		window.transform.Find("btnFormation").SendMessage("OnClick");
		Tap(window.SelectEnterCharacter.listInventory.transform.Find(veteran.Key + "/btnSelectCharacter"));
		Tap(window.SelectEnterCharacter.transform.Find("Close/btnClosePopup"));
		Assert.Equal(veteran.Key, me.HeroTournamentDefense[0][1]);
		// The window's half-minute poll shows the place.
		Assert.True(EngineLoop.RunUntil(() => info.rank == 4, 30 * 40));
		window.GetControlGameObject("btnSelectTarget").SendMessage("OnClick");
		RunUntilIdle();
		Assert.Equal(new[] { 1, 2, 3 }, Enumerable.Range(0, info.GetEnemyInfoCount()).Select(i => info.GetEnemyInfoByIndex(i).rank));
		TournamentInfo target = info.GetEnemyInfoByIndex(2);
		window.GetControlGameObject("listTarget").transform.Find(target.userKey + "/Challenge/btnChallengeTarget").SendMessage("OnClick");
		RunUntilIdle();
		Assert.Same(target, info.GetCurrentTargetTournamentInfo());
		Assert.Equal(1, me.AreaEntries[700102].EnterCount);
		Assert.Equal(1, Root.Instance.UserInfo.GetDungeonEnterCount(700102));
		Assert.NotEqual(0u, target.defensePartyInfos[0].GetCharInfo(0).ID);

		Assert.Equal("BattleReady", window.popupState.GetActive().name);
		Transform ready = window.popupState.GetActive().transform;
		Tap(ready.Find("btnFormation"));
		for (int i = 0; i < 3; i++)
		{
			Tap(ready.Find("My/" + i));
			Tap(window.SelectEnterCharacter.listInventory.transform.Find(me.Characters[4 + i].Key + "/btnSelectCharacter"));
		}
		Tap(window.SelectEnterCharacter.transform.Find("Close/btnClosePopup"));
		ready.Find("btnChallenge").SendMessage("OnClick");
		RunUntilPlaySceneIsReady();
		List<bool> ends = new List<bool>();
		Callback<bool> onEnd = isWin => ends.Add(isWin);
		Messenger<bool>.AddListener("OnTournamentEnd", onEnd);
		try
		{
			for (int round = 0; round < 2; round++)
			{
				Assert.Equal(round, info.currentRound);
				FightToTheEnd();
			}
			RunUntilIdle();
		}
		finally
		{
			Messenger<bool>.RemoveListener("OnTournamentEnd", onEnd);
		}

		Assert.Equal(new List<bool> { true }, ends);
		Assert.Equal(2, info.roundWinCount);
		Assert.Equal(3, me.HeroTournamentRank);
		Assert.Equal(3, info.rank);
		Assert.Equal(4, target.rank);
		Assert.Equal(me.HeroTournamentHistory[0].Target.HeroTournamentRank, target.rank);
		// The HUD named the target; the result comes up on the win.
		Assert.Equal(target.nickName, UIWindowManager.Instance.GetUIWindowComponent<UITournamentMain>("TournamentMain").uiReadyTournamentInfo[1].labelUserNickName.text);
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("TournamentResult"), 30 * 10));
		Assert.Equal("Win", UIWindowManager.Instance.GetUIWindowComponent<UITournamentResult>("TournamentResult").resultState.GetActive().name);
		// The climb from 4 to 3 is shown as up 1.
		Assert.EndsWith(string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_UP"), 1), UIWindowManager.Instance.GetUIWindowComponent<UITournamentResult>("TournamentResult").labelMyRank.text);

		GameObject.Find("TournamentResult/btnTournament").SendMessage("OnClick");
		Assert.True(host.RunToLobby(600));
		window = UIWindowManager.Instance.GetUIWindowComponent<UIHeroTournament>("HeroTournament");
		Assert.True(window.gameObject.activeSelf);
		// The record lists the match: one place won from the target.
		Tap(window.transform.Find("btnViewRecord"));
		Assert.Equal("1", window.transform.Find("Popup/Record/listHistory/" + target.userKey + "/State/MyWin/labelRankValue").GetComponent<UILabel>().text);
		Tap(window.transform.Find("Popup/Record/Close/btnClosePopup"));
		Assert.Null(window.popupState.GetActive());
		// The rewards list the daily tiers the served packages give, their names and trophies.
		Tap(window.transform.Find("btnViewReward"));
		Assert.Equal(Localization.instance.Get("P_HEROTOURNAMENT_DAILYREWARD_1"), window.transform.Find("Popup/Reward/List/Grid/1300200/labelTitle").GetComponent<UILabel>().text);
		Assert.Equal("1440", window.transform.Find("Popup/Reward/List/Grid/1300200/labelTrophyValue").GetComponent<UILabel>().text);
		Tap(window.transform.Find("Popup/Reward/Close/btnClosePopup"));
		// The ranking's my rank tab asks the places around the user's.
		Tap(window.transform.Find("btnViewRank"));
		Tap(window.transform.Find("Popup/Rank/Tab/btnMyRank"));
		Assert.Equal(UITournamentRank.State.MyRank, window.transform.Find("Popup/Rank").GetComponent<UITournamentRank>().CurrentState);
		Assert.Equal("HeroTournamentService.getMyRankings", server.Calls.Last());
		Tap(window.transform.Find("btnBack"));
		Assert.False(window.gameObject.activeSelf);

		// The cool time paid off, a challenge of the champion loses both rounds: the result shows
		// the place kept, no change.
		TapTown("btnHeroTournament");
		RunUntilIdle();
		Tap(window.transform.Find("btnInit"));
		Root.Instance.CommonUIManager.GetUI("MessageBox").transform.Find("twoButton2").SendMessage("OnClick");
		RunUntilIdle();
		Assert.True(EngineLoop.RunUntil(() => window.labelSelectTarget.text == Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_READY"), 30));
		window.GetControlGameObject("btnSelectTarget").SendMessage("OnClick");
		RunUntilIdle();
		window.GetControlGameObject("listTarget").transform.Find(champion.Key + "/Challenge/btnChallengeTarget").SendMessage("OnClick");
		RunUntilIdle();
		window.popupState.GetActive().transform.Find("btnChallenge").SendMessage("OnClick");
		RunUntilPlaySceneIsReady();
		FightToTheEnd();
		Assert.Equal(new List<bool> { false }, FightToTheEnd("OnTournamentEnd"));
		Assert.Equal(3, me.HeroTournamentRank);
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("TournamentResult"), 30 * 10));
		Assert.Equal(string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_CHANGE"), 3, 3) + "(-)", UIWindowManager.Instance.GetUIWindowComponent<UITournamentResult>("TournamentResult").labelMyRank.text);
	}

	// Treasure island: the lobby's first look matches the island's fights, weakest deck first;
	// the first fight's target popup readies it, the deck pick takes the user's hero of level 21
	// and up, which beats the enemy in the treasure scene; the server moves the user on to the
	// chest, and the beaten enemy and the deck's wounds come back as the fight left them. The
	// island's back sends the deck's state and closes it.
	[Fact]
	public void TreasureIslandFirstFightIsWonAndTheIslandMovesOn()
	{
		Account rival = Other("pvp-weak", u => { u.Decks[0].Slots[1] = 0; u.ArenaTitle = 2; });
		Character hero = null;
		User me = LogIn("pvp-islander", u => { u.LastDungeonID = 800021; hero = u.AddHero(100022); hero.Exp = 6450; });
		TapTown("btnTreasureIsland");
		TreasureIslandInfo island = Root.Instance.UserInfo.TreasureIslandInfo;
		Assert.Equal(0, island.Step);
		TreasureIslandInfo.EnemyUserInfo first = island.GetCurrentEnemyUserInfo();
		Assert.Equal(rival.User.Key, first.userKey);
		Assert.Equal(2, first.arenaTitle);
		Assert.NotNull(island.GetEnemyUserInfoByIndex(TreasureIslandInfo.MAX_BATTLE_COUNT - 1));

		UITreasureIsland window = UIWindowManager.Instance.GetUIWindowComponent<UITreasureIsland>("TreasureIsland");
		Transform popup = window.popupState.transform;
		Tap(window.listBattleArea.GetItemByName("0").transform);
		Assert.Equal(rival.User.Nickname, popup.Find("TargetDeckInfo/labelName").GetComponent<UILabel>().text);
		Tap(popup.Find("TargetDeckInfo/btnReadyBattle"));
		Tap(popup.Find("SelectEnterDeck/listInventory/" + hero.Key + "/Frame/btnSelectDeck"));
		// The deck's slot takes the hero out again; picked once more, he is back.
		Tap(popup.Find("SelectEnterDeck/SelectedDeck/0/btnRemoveDeck"));
		Assert.Empty(island.GetMyCharInfoInDeck());
		Tap(popup.Find("SelectEnterDeck/listInventory/" + hero.Key + "/Frame/btnSelectDeck"));
		popup.Find("SelectEnterDeck/btnEnterBattle").SendMessage("OnClick");
		RunUntilPlaySceneIsReady();
		Assert.Single(BattleSystem.Instance.allyList);
		Assert.Equal(rival.User.Nickname, UIWindowManager.Instance.GetUIWindowComponent<UITreasureMain>("TreasureMain").uiReadyTreasureInfo[1].labelUserNickName.text);
		Assert.Equal(new List<bool> { true }, FightToTheEnd("OnTreasureEnd"));
		Assert.Equal(1, me.TreasureStep);
		Assert.Equal(1, island.Step);
		Assert.True(island.IsClearedEnemyUser(island.GetEnemyUserInfoByIndex(0)));
		Assert.Equal(0, island.GetEnemyUserInfoByIndex(0).enemyCharacterInfo[0].hp);
		Assert.Single(island.GetMyCharInfoInDeck());
		Assert.Equal(me.TreasureMyCharacters.Count, island.GetUsedMyCharacterInfoList().Count);
		// Back on the island, the chest gives its first reward row (500 gold, 1 skull ring, a hero potion).
		Tap(GameObject.Find("TreasureMain/State/Victory/btnExit").transform);
		Assert.True(host.RunToLobby(600));
		window = UIWindowManager.Instance.GetUIWindowComponent<UITreasureIsland>("TreasureIsland");
		Tap(window.listBattleArea.GetItemByName("1").transform);
		EngineLoop.RunFrames(60);
		Assert.True(window.RewardPopup.activeSelf);
		Assert.Equal("500", window.RewardPopup.transform.Find("labelGoldValue").GetComponent<UILabel>().text);
		Assert.Equal("1", window.RewardPopup.transform.Find("labelSkullRingValue").GetComponent<UILabel>().text);
		Assert.Equal("1", window.RewardPopup.transform.Find("Items/2200106/Item/labelBundleCount").GetComponent<UILabel>().text);

		Tap(window.RewardPopup.transform.Find("btnConfirm"));
		// The island's shop button opens the special shop as the treasure shop, its goods from the server.
		Tap(window.transform.Find("btnTreasureShop"));
		UISpecialShop shop = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
		Assert.True(shop.gameObject.activeSelf);
		Assert.Equal("Treasure", shop.stateType[1].GetActive().name);
		Assert.Equal(me.SpecialShops[(int)ESpecialShopType.Treasure].Goods.Count, shop.listShopItem.GetItemCount());
		Tap(window.transform.Find("btnBack"));
		Assert.Contains("TreasureIslandService.updateMyCharacterInfos", server.Calls);
		Assert.False(window.gameObject.activeSelf);
	}

	// Treasure island deck: a hero the island used before is back in its deck slot with the
	// cooldown the server kept, and the slot's bar shows the share of the skill's cooldown left.
	[Fact]
	public void TreasureIslandDeckShowsTheCooldownLeft()
	{
		Other("pvp-cooled-rival", u => u.Decks[0].Slots[1] = 0);
		Character hero = null;
		LogIn("pvp-cooling", u => { u.LastDungeonID = 800021; hero = u.AddHero(100022); hero.Exp = 6450; u.TreasureMyCharacters[hero.Key.ToString()] = "1.000,6,0"; });
		TapTown("btnTreasureIsland");
		UITreasureIsland window = UIWindowManager.Instance.GetUIWindowComponent<UITreasureIsland>("TreasureIsland");
		Transform popup = window.popupState.transform;
		Tap(window.listBattleArea.GetItemByName("0").transform);
		Tap(popup.Find("TargetDeckInfo/btnReadyBattle"));
		float cooltime = DataActor.GetByID(100022).GetSKILL_ID(0).GetOCCUR_COOLTIME();
		Assert.Equal(6 / cooltime, popup.Find("SelectEnterDeck/SelectedDeck/0/Frame/CooltimeSlider/Front").GetComponent<UISlider>().sliderValue, 3);
	}

	// Single raid: the lobby's raid button, single mode and the cyclops' easy level open it; the hero
	// picker fills the first party, the challenge enters the raid (its stamina spent) against the easy
	// boss, the parties beat it in the raid scene, the chest picked in the reward choice is the one the
	// server gives, and the user's exp and items follow the server's answer.
	[Fact]
	public void SingleRaidIsClearedAndTheChosenChestIsGiven()
	{
		User me = LogIn("pvp-raider", u => { u.LastDungeonID = 800021; u.Characters.ForEach(c => c.Exp = 1500); });
		UISelectRaid select = RaidLevel("Single");
		UISingleRaid window = select.uiSingleRaid;
		// Its back leaves it for the levels, whose level opens it again.
		Tap(window.transform.Find("btnBack"));
		Assert.False(window.gameObject.activeSelf);
		Tap(select.transform.Find("State/SelectLevel/Levels/Cyclop/Easy"));
		// The first party picked, both heroes picked in the hero picker.
		Tap(window.transform.Find("Party0"));
		Tap(window.transform.Find("btnFormation"));
		foreach (Character c in me.Characters)
			Tap(window.SelectEnterCharacter.transform.Find("listInventory/" + c.Key + "/btnSelectCharacter"));
		// The party's second slot, tapped, takes its hero out; picked again, he is back.
		uint second = window.partyInfos[0].GetCharInfo(1).Key;
		Tap(window.transform.Find("Party0/Info/1/1"));
		Assert.Equal(1, window.partyInfos[0].GetCharCount());
		Tap(window.SelectEnterCharacter.transform.Find("listInventory/" + second + "/btnSelectCharacter"));
		Tap(window.SelectEnterCharacter.transform.Find("btnClosePopup"));
		Assert.Equal(2, window.partyInfos[0].GetCharCount());
		int stamina = me.Stamina;
		window.transform.Find("btnChallenge").SendMessage("OnClick");
		RunUntilPlaySceneIsReady();
		Assert.Equal(stamina - 5, me.Stamina);
		Assert.Equal(me.Stamina, Root.Instance.UserInfo.Stamina);
		Assert.Equal(1, me.AreaEntries[700100].EnterCount);
		Assert.Equal(2, BattleSystem.Instance.allyList.Count);
		Assert.IsAssignableFrom<BattleActorRaidMonster>(BattleSystem.Instance.enemyList[0]);
		Assert.Equal(DataDungeon.GetByID(820001).GetDUNGEON_BOSS_MONSTER_ID().GetNAME(), UIWindowManager.Instance.GetUIWindowComponent<UIRaidMain>("RaidMain").raidMonsterName.text);

		// The boss fights back: the allies' total hp the HUD shows drops more than once.
		UILabel allyHp = UIWindowManager.Instance.GetUIWindowComponent<UIRaidMain>("RaidMain").totalAllyHPSlider.labelHp;
		HashSet<string> shown = new HashSet<string>();
		Assert.True(EngineLoop.RunUntil(() => BattleSystem.Instance.IsPlayableBattle, 30 * 10));
		// The first hero's skill button, held while the skill cools, shows the skill's detail; let
		// go, it hides.
		ActiveSkillItem skill = GameObject.Find("RaidMain/Mode/Single/Party0/ActiveSkillItem0").GetComponent<ActiveSkillItem>();
		Assert.True(EngineLoop.RunUntil(() => skill.charInfo.CooldownRate(0) > 0, 30 * 10));
		skill.SendMessage("OnPress", true);
		UISkillDetailInfo detail = Root.Instance.CommonUIManager.GetControlComponent<UISkillDetailInfo>("SkillDetail");
		Assert.StartsWith(skill.charInfo.CharacterData.GetSKILL_ID(0).GetNAME(), detail.labelTitle.text);
		skill.SendMessage("OnPress", false);
		Assert.False(detail.gameObject.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => { shown.Add(allyHp.text); return !BattleSystem.Instance.IsPlayableBattle; }, 30 * 120));
		Assert.True(shown.Count(t => t.Split('/')[0] != t.Split('/')[1]) > 1);
		Assert.False(BattleSystem.Instance.enemyList[0].isAlive);

		Assert.True(UIWindowManager.Instance.IsShow("SelectRewardRaid"));
		UISelectRewardRaid choice = UIWindowManager.Instance.GetUIWindowComponent<UISelectRewardRaid>("SelectRewardRaid");
		choice.rewards[1].SendMessage("OnClick");
		Assert.Equal((int)me.Key, choice.rewards[1].SelectedUserKey);
		// The extra chest bought for the account's cash.
		choice.btnBuyExtraReward.SendMessage("OnClick");
		Assert.False(choice.btnBuyExtraReward.activeSelf);
		int exp = me.Exp, cash = me.Cash;
		Assert.True(EngineLoop.RunUntil(() => server.Calls.Contains("RaidService.finishRaid") && NetworkManager.Instance.IsEmptyRequest(), 30 * 8));
		Assert.Equal(exp + 5, me.Exp);
		Assert.Equal(string.Format(Localization.instance.Get("MSG_RAID_GETEXP"), 5), choice.labelUserExp.text);
		Assert.Equal(me.Exp, Root.Instance.UserInfo.Exp);
		Assert.Equal(cash - 50, me.Cash);
		Assert.Equal(me.Cash, Root.Instance.UserInfo.Cash);
		uint[] chests = { choice.rewards[1].chestState.GetActive().GetComponentInChildren<UIItemFrame>().GetID(), choice.extraChestState.GetActive().GetComponentInChildren<UIItemFrame>().GetID() };
		Assert.Equal(chests.Distinct().OrderBy(id => id), me.Stacks.Where(st => st.Count > 0).Select(st => st.ID).OrderBy(id => id));
	}

	// Arena ranking: the lobby's arena button opens the arena and its rank button the weekly
	// ranking, the top list first as the server ranks it; the tabs show the user's own place
	// among its neighbours and the allies' places.
	[Fact]
	public void ArenaRankingListsTheTopTheUsersPlaceAndTheAllies()
	{
		Account ally = Other("pvp-friend", u => u.ArenaPoint = 40);
		User me = LogIn("pvp-ranked", u => { u.LastDungeonID = 800021; u.ArenaPoint = 20; Befriend(u, ally.User); });
		TapTown("btnArena");
		UIWindow arena = UIWindowManager.Instance.GetUIWindow("Arena");
		Assert.True(arena.gameObject.activeSelf);
		Tap(arena.transform.Find("btnRank"));
		Transform rank = arena.transform.Find("Popup/Rank");
		List<string> top = Rows(rank);
		Assert.Equal(new[] { "Challenger3 1", "Challenger2 2", ally.User.Nickname + " 3", "Challenger1 4", me.Nickname + " 5" }, top.Take(5));
		Assert.Equal("KR", rank.GetComponentInChildren<UIArenaRankItem>().transform.Find("imgNation").GetComponent<UISprite>().spriteName);

		Tap(rank.Find("Tab/btnMyRank"));
		Assert.Contains(me.Nickname + " 5", Rows(rank));
		Tap(rank.Find("Tab/btnAllyRank"));
		Assert.Equal(new[] { ally.User.Nickname + " 3" }, Rows(rank));
	}

	// Friendship fight: the arena's ally button lists the allies; the picked ally's deck is
	// fought in the arena scene and the HUD shows the win at once, without the place and points
	// panel, nothing sent to the server (no points, no pvp stamina).
	[Fact]
	public void FriendshipFightAgainstAnAllyIsWonWithoutTheRanking()
	{
		Account ally = Other("pvp-sparring", u => u.Decks[0].Slots[1] = 0);
		User me = LogIn("pvp-sparrer", u => { u.LastDungeonID = 800021; u.Characters.ForEach(c => c.Exp = 1500); Befriend(u, ally.User); });
		TapTown("btnArena");
		Transform arena = UIWindowManager.Instance.GetUIWindow("Arena").transform;
		Tap(arena.Find("btnFriendship"));
		UISelectAllyItem row = arena.Find("Popup/SelectAlly").GetComponentsInChildren<UISelectAllyItem>().Single();
		Assert.Equal(ally.User.Nickname, row.labelAllyName.text);
		Tap(row.btnSelectAlly.transform);
		Assert.True(row.btnSelectAlly.GetComponent<UICheckbox>().isChecked);
		arena.Find("Popup/SelectAlly/btnEnter").SendMessage("OnClick");
		RunUntilPlaySceneIsReady();
		Assert.True(GameDataManager.Instance.GetArenaInfo().isFriendship);
		Assert.Equal(2, BattleSystem.Instance.allyList.Count);
		Assert.Single(BattleSystem.Instance.enemyList);

		Assert.Equal(new List<bool> { true }, FightToTheEnd("OnArenaEnd"));
		UIArenaMain hud = UIWindowManager.Instance.GetUIWindowComponent<UIArenaMain>("ArenaMain");
		Assert.Equal("Victory", hud.arenaState.GetActive().name);
		Assert.False(hud.uiResultInfo[0].newObj.activeSelf);
		Assert.DoesNotContain("ArenaService.finishArena", server.Calls);
		Assert.Equal(0, me.ArenaPoint);
		Assert.Equal(10, me.PStamina);
	}

	// A single raid level whose entries are all used today says so and opens nothing, until its
	// recharge is bought. The selection's back goes to the modes; the multi raid's room opened from there, once ready,
	// keeps no loading overlay, so the back key closes its options; it is left by its back (the battle manager puts the
	// user out), and the selection's back closes it.
	[Fact]
	public void RaidSelectionKeepsAUsedUpSingleRaidClosed()
	{
		User me = LogIn("pvp-used-up", u => { u.LastDungeonID = 800021; u.AreaEntries[700100] = new AreaEntries { EnterCount = 3, Updated = DateTime.Now }; });
		UISelectRaid select = RaidLevel("Single");
		Assert.False(select.uiSingleRaid.gameObject.activeSelf);
		GameObject box = Root.Instance.CommonUIManager.GetUI("MessageBox");
		Assert.True(box.activeSelf);

		Tap(box.transform.Find("oneButton"));
		// The cyclops' recharge, confirmed, buys the day's entries again for its cash.
		Transform entries = select.transform.Find("State/SelectLevel/Monsters/Cyclop/Stamina");
		Tap(entries.Find("btnChargeStamina"));
		Tap(box.transform.Find("twoButton2"));
		Assert.Equal(50, me.Cash);
		Assert.StartsWith("3[", entries.Find("labelStaminaValue").GetComponent<UILabel>().text);
		Tap(select.transform.Find("btnBack"));
		Assert.Equal("SelectMode", select.state.GetActive().name);
		Tap(select.transform.Find("State/SelectMode/btnSelectMulti"));
		Tap(select.transform.Find("State/SelectLevel/Levels/Cyclop/Easy"));
		Assert.True(EngineLoop.RunUntil(() => select.uiRaid.CurrentState == UIRaid.State.READY, 600));
		Tap(select.uiRaid.transform.Find("Automatic/btnAutomaticOption"));
		Assert.False(Root.Instance.CommonUIManager.GetUI("ServerLoading").activeSelf);
		Assert.True(UIWindowManager.Instance.IsShow("AutomaticOption"));
		// The first back closes the lobby's full banner.
		for (int i = 0; i < 2; i++)
		{
			Input.PressKey(KeyCode.Escape);
			EngineLoop.RunFrames(2);
		}
		Assert.False(UIWindowManager.Instance.IsShow("AutomaticOption"));
		Assert.True(select.uiRaid.gameObject.activeSelf);
		select.uiRaid.transform.Find("btnBack").SendMessage("OnClick");
		Assert.True(EngineLoop.RunUntil(() => !select.uiRaid.gameObject.activeSelf, 600));
		Tap(select.transform.Find("btnBack"));
		Tap(select.transform.Find("btnBack"));
		Assert.False(select.gameObject.activeSelf);
	}

	// Arena rewards: the arena's reward button shows them; the weekly tab lists each title's
	// package from the highest title down, with its cash; the season tab lists the titles from
	// the highest down, each with its title's icon.
	[Fact]
	public void ArenaRewardsListTheWeeklyPackagesAndSeasonTitlesFromTheHighest()
	{
		LogIn("pvp-rewarded", u => u.LastDungeonID = 800021);
		TapTown("btnArena");
		Transform arena = UIWindowManager.Instance.GetUIWindow("Arena").transform;
		Tap(arena.Find("btnReward"));
		UIMailBoxItem[] weekly = arena.Find("Popup/Reward/State/Weekly").GetComponentsInChildren<UIMailBoxItem>();
		Assert.Equal(new[] { "1300041", "1300042" }, weekly.Take(2).Select(r => r.name));
		Assert.Equal("150", weekly[0].listRewardItem.transform.Find("0/Cash/labelValue").GetComponent<UILabel>().text);
		Tap(arena.Find("Popup/Reward/Tab/btnSeasonReward"));
		UIArenaRewardItem[] rows = arena.Find("Popup/Reward/State/Season").GetComponentsInChildren<UIArenaRewardItem>();
		Assert.Equal(new[] { "Rank_15", "Rank_14", "Rank_13" }, rows.Take(3).Select(r => r.reward[1].imgIcon.spriteName));
	}
}
