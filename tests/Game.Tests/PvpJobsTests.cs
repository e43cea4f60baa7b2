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
/// The arena, raid, hero tournament and treasure island jobs, each through the screen code that
/// runs it, against the game server and battle server stand-ins.
/// </summary>
public class PvpJobsTests : IDisposable
{
	GameServer server;

	public PvpJobsTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		Application.dataPath = CoreRulesTests.RepoFile("src");
		GameObject root = new GameObject("[Root]");
		root.AddComponent<Root>();
		new GameObject("[Manager] GameData").AddComponent<GameDataManager>().transform.parent = root.transform;
		server = GameServer.Start();
		PvpScenes.Register();
	}

	public void Dispose()
	{
		server.Stop();
		DatabaseHelper.UnloadDatabase();
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	#region Harness

	/// <summary>
	/// Logs a channel user in through the intro's callback chain (environment first, so the
	/// battle manager's address comes from the server), after setup has filled its account.
	/// </summary>
	User LogIn(string channelUser, Action<User> setup = null)
	{
		bool created;
		Account account = server.Accounts.Login(channelUser, out created);
		if (setup != null)
			setup(account.User);
		DatabaseHelper.LoadDatabase(new StreamReader(new MemoryStream(server.DataFile.Bytes)));
		NetworkManager.Instance.ServerProperty.ApiServerUrl = server.ApiUrl;
		Messenger.AddListener("OnReadyState", () => { });
		NetworkManager.Instance.Call(env =>
		{
			NetworkManager.Instance.ServerProperty.SettingEnvironmentInfos(env);
			NetworkManager.Instance.Call(r =>
			{
				NetworkManager.Instance.ServerProperty.AccountKey = (uint)(long)r["accountKey"];
				NetworkManager.Instance.ServerProperty.SessionKey = (string)r["sessionKey"];
				NetworkManager.Instance.CallWithoutProgressUI(Intro.OnNetworkCallback_GetGameExtraInfos, "GlobalService.getGameExtraInfos", "google", "ko", "1");
			}, "LoginService.login", 1, channelUser);
		}, "GlobalService.getEnvironmentInfos");
		Assert.True(EngineLoop.RunUntil(() => server.Calls.Contains("DungeonService.getMyClearedDungeonIDs") && NetworkManager.Instance.IsEmptyRequest(), 2000));
		PvpScenes.BuildArt();
		return account.User;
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

	/// <summary>A component on a new object under parent, the object inactive when asked (no Awake or OnEnable yet).</summary>
	static T Part<T>(string name, GameObject parent = null, bool active = true) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	static GameObject Child(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>A large hero frame with the slot its model goes in and no element marks.</summary>
	static UICharacterFrameMid MidFrame(string name, GameObject parent)
	{
		UICharacterFrameMid frame = Part<UICharacterFrameMid>(name, parent);
		frame.slot = new GameObject("Slot").transform;
		frame.slot.parent = frame.transform;
		frame.goElement = new GameObject[0];
		frame.itemFrame = new UIItemFrame[0];
		frame.skillFrame = new UISkillFrame[0];
		return frame;
	}

	static void Invoke(object target, string method, params object[] args)
	{
		target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	/// <summary>Runs frames while the battle of the current play scene fights, until it has ended.</summary>
	static void FightToTheEnd()
	{
		Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnReadyBattle", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
		Assert.True(EngineLoop.RunUntil(() => !BattleSystem.Instance.IsPlayableBattle, 30 * 120));
	}

	#endregion

	// Arena: the wait screen's paid refresh matches the other account nearest in points; the
	// challenge loads the arena, the user's two heroes beat the rival's lone hero, and the points
	// and rank the server gives are the ones the arena shows.
	[Fact]
	public void ArenaFightAgainstAnotherAccountIsWonAndThePointsFollow()
	{
		Account rival = Other("pvp-rival", u => u.Decks[0].Slots[1] = 0);
		User me = LogIn("pvp-me", u => u.Characters.ForEach(c => c.Exp = 1500));
		GameDataManager.Instance.GetArenaInfo().myUserInfo = new ArenaUserInfo(Root.Instance.UserInfo, 0);

		UIArenaWait wait = Part<UIArenaWait>("ArenaWait", null, false);
		wait.ally = new UICharacterFrameMid[0];
		wait.enemy = Enumerable.Range(0, 5).Select(i => MidFrame("Enemy" + i, wait.gameObject)).ToArray();
		wait.twEnemy = Part<PlayTweenOnEnable>("TweenEnemy", wait.gameObject);
		wait.btnRefreshMatchUser = Child("btnRefreshMatchUser", wait.gameObject);
		wait.nickEnemy = Part<UILabel>("nickEnemy", wait.gameObject);
		wait.rankEnemy = Part<UILabel>("rankEnemy", wait.gameObject);
		wait.deckPowerEnemy = Part<UILabel>("deckPowerEnemy", wait.gameObject);
		int gold = me.Gold;
		Invoke(wait, "OnMessageBoxCallback_RefreshMatchUser", 1, "100");
		RunUntilIdle();

		ArenaInfo arena = GameDataManager.Instance.GetArenaInfo();
		Assert.Equal(rival.User.Key, arena.enemyKey);
		Assert.Equal(gold - 100, Root.Instance.UserInfo.Gold);
		Assert.NotNull(arena.GetEnemyInfo(0));
		Assert.Null(arena.GetEnemyInfo(1));

		Invoke(wait, "OnClickChallenge", wait.gameObject);
		Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(PlayArena)) != null && BattleSystem.Instance != null && BattleSystem.Instance.enemyList.Count > 0, 600));
		EngineLoop.RunFrames(5);
		Assert.Equal(2, BattleSystem.Instance.allyList.Count);
		Assert.Single(BattleSystem.Instance.enemyList);
		List<bool> ends = new List<bool>();
		Callback<bool> onEnd = isWin => ends.Add(isWin);
		Messenger<bool>.AddListener("OnArenaEnd", onEnd);
		Messenger.Broadcast("OnStartPlayArena");
		FightToTheEnd();
		RunUntilIdle();
		Messenger<bool>.RemoveListener("OnArenaEnd", onEnd);

		Assert.Equal(new List<bool> { true }, ends);
		Assert.Equal(10, me.ArenaPoint);
		Assert.Equal(me.ArenaPoint, arena.myUserInfo.arenaPoint);
		Assert.Equal(1u, arena.battleResult);
		// Ten points pass the fresh rival; the generated users at 30, 60 and 90 stay ahead.
		Assert.Equal(4, arena.rank);
		Assert.Equal(4, arena.myUserInfo.rankingInList);
		Assert.Equal(9, me.PStamina);
	}
}
