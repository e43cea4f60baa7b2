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
		// The art goes back to blank placeholders, as later tests find it.
		foreach (string path in ArtPaths)
			UnityEngine.Object.DestroyImmediate(Resources.Load(path), true);
	}

	static readonly string[] ArtPaths =
	{
		PathDefine.BATTLE + "BattleActor", "Prefab/Character/None/TestFighter",
		"Prefab/Character/Human/Human_Rachel01", "Prefab/Character/Human/Human_Baraka01", "Prefab/Character/Goblin/Goblin_Warrior01",
		"Prefab/Effect/UI/Eff_DamageAmountUI", "Prefab/Effect/UI/Eff_DamageAmountCriticalUI", "Prefab/Effect/UI/Eff_DamageAmountSkillUI",
		"Prefab/Effect/Play/Eff_DropItem", "Prefab/Effect/Play/Eff_DropGold", "Prefab/Effect/UI/Eff_DropItemUI", "Prefab/Effect/UI/Eff_DropGoldUI",
	};

	User ToLobby()
	{
		host = GameHost.Start();
		Assert.True(host.RunToLobby(3000));
		return host.Server.Accounts.All()[0].User;
	}

	// Lobby windows the jobs open, as the lobby scene holds them (only the parts their code
	// reads), described as Player's scene files are.
	static void LoadWindows(string description)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, description);
		SceneFile.Load(file);
		File.Delete(file);
	}

	// The ally screen (UISelectDungeonNew, the special and event screens open it): its enter
	// button, which the entry reply disables.
	const string SelectAlly = @"
SelectAlly -                            UIWindow UISelectAlly btnEnter=@./btnEnter
SelectAlly/btnEnter                     BoxCollider";

	// The daily dungeon screen: the title, count and cost labels, the three level buttons (each
	// with its dungeon's description), the reward and monster lists with the rows they copy.
	const string DailyDungeon = @"
DailyDungeon -                          UIWindow UIDailyDungeon labelTitle=@./labelTitle labelEnterCount=@./labelEnterCount labelStamina=@./labelStamina rewardItemList=@./Reward/List monsterItemList=@./Monster/List btnRefreshEnterCount=@./btnRefreshEnterCount levelBtns=@./Levels/btnEasy,@./Levels/btnNormal,@./Levels/btnHard
DailyDungeon/labelTitle                 UILabel
DailyDungeon/labelEnterCount            UILabel
DailyDungeon/labelStamina               UILabel
DailyDungeon/btnRefreshEnterCount -     BoxCollider
DailyDungeon/Levels
DailyDungeon/Levels/btnEasy             UICheckbox radioButtonRoot=@DailyDungeon/Levels eventReceiver=@DailyDungeon functionName=OnCheckLevel
DailyDungeon/Levels/btnEasy/labelDesc   UILabel
DailyDungeon/Levels/btnNormal           UICheckbox radioButtonRoot=@DailyDungeon/Levels eventReceiver=@DailyDungeon functionName=OnCheckLevel
DailyDungeon/Levels/btnNormal/labelDesc UILabel
DailyDungeon/Levels/btnHard             UICheckbox radioButtonRoot=@DailyDungeon/Levels eventReceiver=@DailyDungeon functionName=OnCheckLevel
DailyDungeon/Levels/btnHard/labelDesc   UILabel
DailyDungeon/Reward                     UIPanel
DailyDungeon/Reward/List                XSUIList listItem=@DailyDungeon/RewardItem
DailyDungeon/RewardItem -
DailyDungeon/RewardItem/Type            XSUIState
DailyDungeon/RewardItem/Type/Item -     UIItemFrame spriteFrame=@./spriteFrame spriteIcon=@./spriteIcon stateCurrent=@./State
DailyDungeon/RewardItem/Type/Item/spriteFrame   UISprite
DailyDungeon/RewardItem/Type/Item/spriteIcon    UISprite
DailyDungeon/RewardItem/Type/Item/State         XSUIState
DailyDungeon/Monster                    UIPanel
DailyDungeon/Monster/List               XSUIList listItem=@DailyDungeon/MonsterItem
DailyDungeon/MonsterItem -
DailyDungeon/MonsterItem/Frame          UICharacterFrameLow element=@./Element
DailyDungeon/MonsterItem/Frame/Element  XSUIState";

	// The fighters' art (BattleTests' fighter) at the deck's and the goblin's prefab paths, and
	// the drops a fallen monster leaves.
	static void BuildArt()
	{
		BattleTests.BuildPrefabs();
		foreach (string model in new[] { "Human/Human_Rachel01", "Human/Human_Baraka01", "Goblin/Goblin_Warrior01" })
			BattleTests.BuildModel("Prefab/Character/" + model);
		foreach (string drop in new[] { "Eff_DropItem", "Eff_DropGold" })
		{
			((GameObject)Resources.Load("Prefab/Effect/Play/" + drop)).AddComponent<DropBattleItem>();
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

	// Runs the wave battle to its win: the HUD's phases play until the result cards come up.
	void WinTheBattle()
	{
		Assert.True(EngineLoop.RunUntil(() => { PlayHud(); return UIWindowManager.Instance.IsShow("RewardShellGame"); }, 30 * 60));
	}

	// The cards: the ready animation ends, a chest is picked, its opening ends, the pick is
	// confirmed and the clear reported; the result comes up.
	static void ConfirmTheCard()
	{
		UIRewardShellGame cards = UIWindowManager.Instance.GetUIWindowComponent<UIRewardShellGame>("RewardShellGame");
		EngineLoop.RunFrame();
		cards.SendMessage("OnFinishedReady", cards.gameObject);
		cards.SendMessage("OnSelectChest1", cards.collisionSelect1[1].gameObject);
		cards.SendMessage("OnFinishedSelect1", cards.gameObject);
		cards.SendMessage("OnClickConfirmSelect", cards.btnConfirms[0]);
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("BattleResult"), 300));
	}

	// The result's home button: back to the lobby.
	void Home()
	{
		UIWindowManager.Instance.GetUIWindow("BattleResult").SendMessage("OnClickHome");
		Assert.True(host.RunToLobby(600));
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
		LoadWindows(SelectAlly);
		UISelectAlly ally = UIWindowManager.Instance.GetUIWindowComponent<UISelectAlly>("SelectAlly");
		ally.Set(800001);
		ally.OnQuickStart();
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(29, Root.Instance.UserInfo.Stamina);
		Assert.Equal(29, user.Stamina);
		Assert.Equal(800001u, user.PlayingDungeonID);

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
		Assert.Equal(0u, user.PlayingDungeonID);

		Home();
		Assert.Equal(800002, Root.Instance.UserInfo.LastDungeonID);
	}

	// Job 7: the daily screen shows today's dungeon of the chosen level with its three entries;
	// entering spends its stamina, the clear counts the entry, and the screen opened again shows
	// one entry fewer.
	[Fact]
	public void DailyDungeonCountsItsEntries()
	{
		User user = ToLobby();
		BuildArt();
		LoadWindows(DailyDungeon);
		UIDailyDungeon daily = UIWindowManager.Instance.GetUIWindowComponent<UIDailyDungeon>("DailyDungeon");
		daily.gameObject.SetActive(true);
		string today = TimeHelper.DayOfWeek("dungeonRetryDailyResetHour").ToUpper();
		Assert.Equal("DAILY_" + today + "01_1_3", DataDungeon.GetEnumIDByID(daily.currentDungeonID));
		Assert.Equal(3, daily.remainEnterCount);
		Assert.Equal("2", daily.labelStamina.text);

		daily.SendMessage("OnClickEnter", daily.gameObject);
		Assert.True(EngineLoop.RunUntil(InBattleScene, 300));
		Assert.Equal(28, user.Stamina);
		WinTheBattle();
		ConfirmTheCard();
		Assert.Equal(1, Root.Instance.UserInfo.GetDungeonEnterCount((int)DataDungeon.GetByID(daily.currentDungeonID).GetBATTLEAREA_ID().GetID()));
		Home();

		LoadWindows(DailyDungeon);
		daily = UIWindowManager.Instance.GetUIWindowComponent<UIDailyDungeon>("DailyDungeon");
		daily.gameObject.SetActive(true);
		Assert.Equal(2, daily.remainEnterCount);
		Assert.Equal(28, Root.Instance.UserInfo.Stamina);
	}
}
