using System;
using System.Collections.Generic;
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
		DatabaseHelper.bInitDatabaseLoader = true;
		DatabaseHelper.UnloadDatabase();
		Root.IsFirstEnterToLobby = true;
		Root.IsFirstEnterToExos = true;
	}

	public void Dispose()
	{
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
	}

	User ToLobby()
	{
		host = GameHost.Start();
		Assert.True(host.RunToLobby(3000));
		return host.Server.Accounts.All()[0].User;
	}

	// The ally screen of the lobby (the window UISelectDungeonNew and the event screen open): only
	// its enter button, which the entry reply disables.
	static UISelectAlly SelectAllyWindow()
	{
		GameObject go = new GameObject("SelectAlly");
		go.SetActive(false);
		go.AddComponent<UIWindow>();
		UISelectAlly ally = go.AddComponent<UISelectAlly>();
		ally.btnEnter = new GameObject("btnEnter");
		ally.btnEnter.AddComponent<BoxCollider>();
		ally.btnEnter.transform.parent = go.transform;
		return ally;
	}

	// The fighters' art (BattleTests' fighter) at the deck's and the goblin's prefab paths, and
	// the drops a fallen monster leaves.
	static void BuildArt()
	{
		BattleTests.BuildPrefabs();
		foreach (string model in new[] { "Human/Human_Rachel01", "Human/Human_Baraka01", "Goblin/Goblin_Warrior01" })
			BattleTests.BuildModel("Prefab/Character/" + model);
		foreach (string drop in new[] { "Eff_DropItem", "Eff_DropGold" })
		{
			GameObject effect = (GameObject)Resources.Load("Prefab/Effect/Play/" + drop);
			if (effect.GetComponent<DropBattleItem>() != null)
				continue;
			effect.AddComponent<DropBattleItem>();
			// The copy that flies to the HUD's counters.
			GameObject flying = (GameObject)Resources.Load("Prefab/Effect/UI/" + drop + "UI");
			flying.AddComponent<TweenPosition>();
			flying.AddComponent<UIButtonActivateMessage>();
		}
	}

	GameObject playedPhase;

	// The HUD's phase animations: each phase, once shown, sends the HUD what its animation ends
	// with. The camera walk between waves moves the allies on, releases the focus on the next
	// wave and readies the start.
	void PlayHud()
	{
		UIBattleMain hud = UIWindowManager.Instance.GetUIWindowComponent<UIBattleMain>("BattleMain");
		GameObject phase = hud == null ? null : hud.battleState.GetActive();
		if (phase == null || phase == playedPhase)
			return;
		playedPhase = phase;
		string[] messages = null;
		switch (phase.name)
		{
		case "01.Ready": messages = new[] { "OnEnableBattleSystem", "OnReadyStartBattle" }; break;
		case "02.CameraWalk": messages = new[] { "OnAllyMoveToPoint", "OnReleaseFocus", "OnReadyStartBattle" }; break;
		case "03.StartBattle": messages = new[] { "OnStartBattle" }; break;
		}
		foreach (string message in messages ?? new string[0])
			hud.SendMessage(message, phase);
	}

	static bool InBattleScene()
	{
		return Application.loadedLevelName == "10.PlayWaveBattle";
	}

	// Job 6: the stage's enter button with no ally to pick quick-starts the entry: the deck is
	// refreshed, the dungeon entered for its stamina and the wave battle loaded; the battle is
	// won wave by wave, the result card confirmed and the clear reported; the user comes back to
	// the lobby with the reward and the next stage open.
	[Fact]
	public void StageIsEnteredWonAndCleared()
	{
		User user = ToLobby();
		BuildArt();
		UISelectAlly ally = SelectAllyWindow();
		ally.Set(800001);
		ally.OnQuickStart();
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(29, Root.Instance.UserInfo.Stamina);
		Assert.Equal(29, user.Stamina);
		Assert.Equal(800001u, user.PlayingDungeonID);
		Assert.True(EngineLoop.RunUntil(() => { PlayHud(); return UIWindowManager.Instance.IsShow("RewardShellGame"); }, 30 * 60));
		BattleInfo battle = GameDataManager.Instance.GetBattleInfo();
		Assert.Equal(2, (int)battle.CurrentWave);

		// The cards: the ready animation ends, a chest is picked, its opening ends, the pick is
		// confirmed.
		UIRewardShellGame cards = UIWindowManager.Instance.GetUIWindowComponent<UIRewardShellGame>("RewardShellGame");
		EngineLoop.RunFrame();
		cards.SendMessage("OnFinishedReady", cards.gameObject);
		cards.SendMessage("OnSelectChest1", cards.collisionSelect1[1].gameObject);
		cards.SendMessage("OnFinishedSelect1", cards.gameObject);
		cards.SendMessage("OnClickConfirmSelect", cards.btnConfirms[0]);
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleResult"), 300));
		UserInfo info = Root.Instance.UserInfo;
		Assert.Equal(10300, info.Gold);
		Assert.Equal(800002, info.LastDungeonID);
		Assert.Equal(2, info.GetMaterialItemCountByID(2200112));
		Assert.Equal(1, info.GetMaterialItemCountByID(2200106));
		Assert.Equal(user.Exp, info.Exp);
		Assert.Equal(0u, user.PlayingDungeonID);

		// Home: back to the lobby.
		UIWindowManager.Instance.GetUIWindow("BattleResult").SendMessage("OnClickHome");
		Assert.True(host.RunToLobby(600));
		Assert.Equal(800002, Root.Instance.UserInfo.LastDungeonID);
	}
}
