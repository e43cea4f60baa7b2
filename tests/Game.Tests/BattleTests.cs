using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles run through the game's battle system: fighters from a small actor table, the Player's
/// art, and the engine stand-in's frame loop driving the fight to its end.
/// </summary>
public class BattleTests : IDisposable
{
	const string HERO = "PROLOGUE_BATHORY";
	const string FOE = "PROLOGUE_BARAKA";
	const string FOE2 = "PROLOGUE_RACHEL";
	const string PREFAB = "TestFighter";

	readonly List<bool> battleEnds = new List<bool>();

	public BattleTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		Application.dataPath = RepoFile("src");
		new GameObject("[Root]").AddComponent<Root>();
		new GameObject("[GameDataManager]").AddComponent<GameDataManager>();
		GameDataManager.Instance.GetPlayRecordInfo().Reset();
		new GameObject("GUI").AddComponent<PathologicalGames.SpawnPool>();
		new GameObject("Battle").AddComponent<PathologicalGames.SpawnPool>();
		GamePlayer.Art.Register();
		Messenger<bool>.AddListener("OnBattleEnd", OnBattleEnd);
	}

	public void Dispose()
	{
		Messenger<bool>.RemoveListener("OnBattleEnd", OnBattleEnd);
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
	}

	void OnBattleEnd(bool isWin)
	{
		battleEnds.Add(isWin);
	}

	static string RepoFile(string relative)
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return Path.Combine(dir, relative);
	}

	#region Data

	class ActorRow
	{
		public string id;
		public int hp = 100;
		public int damage = 10;
		public int defence;
		public float range = 5f;
		public float cooltime = 1f;
	}

	// One row in DataActor's table: a melee human fighter that never misses, blocks or crits, so
	// each hit takes exactly damage minus the target's defence.
	static string ActorRecord(ActorRow row)
	{
		return string.Format(CultureInfo.InvariantCulture, "[record]\nID {0}\nLEVEL 1\nMAX_LEVEL 10\nMAX_ATK_COUNT 1\nHIT_VALUE 100000000\n"
			+ "MIN_DAMAGE {1}\nMAX_DAMAGE {1}\nFINAL_MIN_DAMAGE {1}\nFINAL_MAX_DAMAGE {1}\nDEFENCE {2}\nFINAL_DEFENCE {2}\nMAX_HP {3}\nFINAL_MAX_HP {3}\n"
			+ "MOVE_SPEED 1\nATK_COOLTIME {4}\nATK_SPEED 1\nATK_RANGE {5}\nSTATE 1\nROLE {6}\nATK_TYPE {7}\nPREFAB_NAME {8}\nIMM_TYPE 000000000000\nDESC {9}\nNAME {9}\n",
			DataActor.GetIDByEnumID(row.id), row.damage, row.defence, row.hp, row.cooltime, row.range, (uint)ERole.Dealer, (uint)EAttackType.Slash, PREFAB, row.id);
	}

	static void LoadActors(params ActorRow[] rows)
	{
		DataActor.Unload();
		Assert.True(DataActor.Read(CoreRulesTests.Table("DataActor", string.Concat(Array.ConvertAll(rows, ActorRecord)))));
		DataActor.ResolveDependances();
	}

	#endregion

	#region Art

	static TestPlayBattle.ActorInfo Info(string id)
	{
		TestPlayBattle.ActorInfo info = new TestPlayBattle.ActorInfo();
		info.id = id;
		return info;
	}

	static TestPlayBattle.ActorInfo[] Infos(params string[] ids)
	{
		return Array.ConvertAll(ids, Info);
	}

	#endregion

	// The hero strikes every second for 40 against a foe of 100 hp; the foe strikes every 2.5 s
	// for 15 against the hero's defence of 5. The foe falls to the hero's third blow (40, 40,
	// then the last 20 of its hp) after landing one blow of 10.
	[Fact]
	public void ShortBattleEndsWithTheRulesWinner()
	{
		LoadActors(new ActorRow { id = HERO, hp = 100, damage = 40, defence = 5, cooltime = 1f },
			new ActorRow { id = FOE, hp = 100, damage = 15, cooltime = 2.5f });
		BattleSystem battle = AdventureScenes.BattleRig<BattleSystem>();
		battle.InitForTest(null, Infos(HERO), Infos(FOE), null);
		Assert.Single(battle.allyList);
		Assert.Single(battle.enemyList);
		Assert.True(battle.CheckStartBattle());

		battle.OnStartBattleActors();
		Assert.True(EngineLoop.RunUntil(() => battleEnds.Count > 0, 30 * 20));

		Assert.Equal(new List<bool> { true }, battleEnds);
		Assert.False(battle.IsPlayableBattle);
		// Three blows a second apart, each held back a little by the hit pauses.
		Assert.InRange(battle.BattlePlayTime, 3f, 4f);
		BattleActor hero = battle.allyList[0];
		BattleActor foe = battle.enemyList[0];
		Assert.Equal(0, foe.hp);
		Assert.Equal(40, foe.lastAttackedDamage);
		Assert.Equal(90, hero.hp);
		Assert.Equal(10, hero.lastAttackedDamage);
		Assert.Equal(new List<uint> { DataActor.GetIDByEnumID(FOE) }, battle.monsterIDList);

		PlayRecordInfo record = GameDataManager.Instance.GetPlayRecordInfo();
		Assert.Equal(100, record.GetTotalAttackedAmount());
		Assert.Equal(10, record.GetTotalDamagedAmount());
	}

	// Damage below the target's defence still takes 1 hp per blow: a hero of 1 damage against a
	// foe with 10 defence chips 1 off each time and loses the fight.
	[Fact]
	public void BlowBelowDefenceTakesOneAndTheWeakSideLoses()
	{
		LoadActors(new ActorRow { id = HERO, hp = 30, damage = 1 },
			new ActorRow { id = FOE, hp = 100, damage = 10, defence = 10 });
		BattleSystem battle = AdventureScenes.BattleRig<BattleSystem>();
		battle.InitForTest(null, Infos(HERO), Infos(FOE), null);

		battle.OnStartBattleActors();
		Assert.True(EngineLoop.RunUntil(() => battleEnds.Count > 0, 30 * 20));

		Assert.Equal(new List<bool> { false }, battleEnds);
		BattleActor hero = battle.allyList[0];
		BattleActor foe = battle.enemyList[0];
		Assert.Equal(0, hero.hp);
		Assert.Equal(1, foe.lastAttackedDamage);
		PlayRecordInfo record = GameDataManager.Instance.GetPlayRecordInfo();
		Assert.Equal(foe.maxHp - foe.hp, record.GetTotalAttackedAmount());
		Assert.Equal(30, record.GetTotalDamagedAmount());
		Assert.Empty(battle.monsterIDList);
	}

	// A hero that falls under its own buff of 50 max hp gives the buff up with the fall, and the
	// battle ends in the defeat.
	[Fact]
	public void HeroFallingUnderItsOwnBuffLosesTheBattle()
	{
		LoadActors(new ActorRow { id = HERO, hp = 30, damage = 1 },
			new ActorRow { id = FOE, hp = 100, damage = 10, defence = 10 });
		DataSkill.Unload();
		Assert.True(DataSkill.Read(CoreRulesTests.Table("DataSkill", "[record]\nID 300999\nDURATION_TIME 20\nSTATE 3\nSKILL_TYPE 1\nAPPLY_STAT 4\nADD_VALUE_DEFAULT 50,0,0\nNAME BUFF\nDESC BUFF\n")));
		BattleSystem battle = AdventureScenes.BattleRig<BattleSystem>();
		battle.InitForTest(null, Infos(HERO), Infos(FOE), null);
		BattleActor hero = battle.allyList[0];
		battle.OnStartBattleActors();
		hero.skillController.AddActiveSkill(hero, DataSkill.GetByID(300999), 1);

		Assert.True(EngineLoop.RunUntil(() => battleEnds.Count > 0, 30 * 20));
		Assert.Equal(new List<bool> { false }, battleEnds);
		Assert.Equal(30, hero.maxHp);
	}

	// The allies fight the front-most enemy first, and the battle is won only when the last
	// enemy is down.
	[Fact]
	public void FrontEnemyFallsFirstAndTheBattleLastsUntilTheLast()
	{
		LoadActors(new ActorRow { id = HERO, hp = 1000, damage = 50 },
			new ActorRow { id = FOE, hp = 50, damage = 1 },
			new ActorRow { id = FOE2, hp = 50, damage = 1 });
		BattleSystem battle = AdventureScenes.BattleRig<BattleSystem>();
		battle.InitForTest(null, Infos(HERO), Infos(FOE, FOE2), null);
		BattleActor front = battle.enemyList[0];
		Assert.True(front.position.x < battle.enemyList[1].position.x);

		battle.OnStartBattleActors();
		Assert.Same(front, battle.GetCommonTargetBySide(EActorSide.Ally));
		Assert.True(EngineLoop.RunUntil(() => !front.isAlive, 30 * 10));
		EngineLoop.RunFrame();
		Assert.Empty(battleEnds);
		Assert.True(battle.IsPlayableBattle);

		Assert.True(EngineLoop.RunUntil(() => battleEnds.Count > 0, 30 * 10));
		Assert.Equal(new List<bool> { true }, battleEnds);
		Assert.Equal(new List<uint> { DataActor.GetIDByEnumID(FOE), DataActor.GetIDByEnumID(FOE2) }, battle.monsterIDList);
	}

	// Each raid party aims at its own column of the boss: a plain low, mid or high socket becomes
	// that party's raid socket, other sockets stay, and a party index past the last column uses the
	// last one.
	[Fact]
	public void RaidSocketsFollowThePartyColumn()
	{
		BattleSystemRaid raid = AdventureScenes.BattleRig<BattleSystemRaid>();
		Assert.Same(raid, BattleSystemRaid.Instance);
		GameObject go = new GameObject("PartyMember");
		go.SetActive(false);
		BattleActor member = go.AddComponent<BattleActorMelee>();

		member.partyIndex = 1;
		Assert.Equal(ESocketId.RaidLow2, raid.GetTargetRaidSocket(member, ESocketId.Low));
		Assert.Equal(ESocketId.RaidMid2, raid.GetTargetRaidSocket(member, ESocketId.Mid));
		Assert.Equal(ESocketId.RaidHigh2, raid.GetTargetRaidSocket(member, ESocketId.High));
		Assert.Equal(ESocketId.WeaponL, raid.GetTargetRaidSocket(member, ESocketId.WeaponL));

		member.partyIndex = 7;
		Assert.Equal(ESocketId.RaidHigh3, raid.GetTargetRaidSocket(member, ESocketId.High));
	}

	// Monster groups of one monster each.
	static void LoadMonsterGroups(params KeyValuePair<uint, string>[] groups)
	{
		string records = string.Empty;
		foreach (KeyValuePair<uint, string> group in groups)
		{
			records += "[record]\nID " + group.Key + "\nSTATE 1\nNAME group" + group.Key + "\nMONSTER_ID " + DataActor.GetIDByEnumID(group.Value) + "\n";
		}
		DataMonsterGroup.Unload();
		Assert.True(DataMonsterGroup.Read(CoreRulesTests.Table("DataMonsterGroup", records)));
		DataMonsterGroup.ResolveDependances();
	}

	// Clearing the first of two waves moves the battle on: the next wave's monster waits hidden
	// at the next battle point until the allies have walked there; clearing the last wave is the
	// win PlayWave hears.
	[Fact]
	public void ClearedWaveLeadsToTheNextAndTheLastWaveWins()
	{
		LoadActors(new ActorRow { id = HERO, hp = 1000, damage = 100 },
			new ActorRow { id = FOE, hp = 50, damage = 1 },
			new ActorRow { id = FOE2, hp = 50, damage = 1 });
		LoadMonsterGroups(new KeyValuePair<uint, string>(900000u, FOE), new KeyValuePair<uint, string>(900001u, FOE2));

		BattleInfo info = GameDataManager.Instance.GetBattleInfo();
		info.Reset();
		info.battleDropInfoList.Clear();
		info.battleDropInfoList.Add(new BattleInfo.BattleDropInfo { index = 0, dropMonsterGroupID = 900000u });
		info.battleDropInfoList.Add(new BattleInfo.BattleDropInfo { index = 1, dropMonsterGroupID = 900001u });
		info.TotalWave = 2;
		info.DeckInfo = new DeckInfo(0);
		info.DeckInfo.SetCharInfo(0, new CharInfo(1u, DataActor.GetIDByEnumID(HERO)));

		List<string> heard = new List<string>();
		Callback onMoveNextWave = () => heard.Add("OnMoveNextWave");
		Callback<PlayWave.EPlayState, string, string> onPlayChangeState = (state, w, l) => heard.Add(state.ToString());
		Messenger.AddListener("OnMoveNextWave", onMoveNextWave);
		Messenger<PlayWave.EPlayState, string, string>.AddListener("OnPlayChangeState", onPlayChangeState);
		try
		{
			BattleSystemWave wave = AdventureScenes.BattleRig<BattleSystemWave>();
			wave.InitForTest("NO_SUCH_DUNGEON");
			BattleActor hero = wave.allyList[0];
			BattleActor first = wave.enemyList[0];

			wave.OnStartBattleActors();
			Assert.True(EngineLoop.RunUntil(() => heard.Count > 0, 30 * 10));
			Assert.Equal(new List<string> { "OnMoveNextWave" }, heard);
			Assert.Equal(2, (int)info.CurrentWave);
			Assert.False(wave.IsPlayableBattle);
			Assert.False(first.isAlive);
			BattleActor second = wave.enemyList[1];
			Assert.False(second.gameObject.activeSelf);
			Assert.Equal(wave.GetWavePointX(2), second.startPoint.x - 2f, 3);

			Messenger<float>.Broadcast("OnAllyMoveToBattlePoint", wave.GetWavePointX(2));
			Assert.False(wave.CheckStartBattle());
			Assert.True(EngineLoop.RunUntil(() => wave.CheckStartBattle(), 30 * 3));
			Assert.Equal(wave.GetWavePointX(2) - 2f, hero.position.x, 3);
			Messenger<int>.Broadcast("OnActiveWaveEnemy", 2);
			Assert.True(second.gameObject.activeSelf);

			wave.OnStartBattleActors();
			Assert.True(EngineLoop.RunUntil(() => heard.Count > 1, 30 * 10));
			Assert.Equal(new List<string> { "OnMoveNextWave", "Win" }, heard);
			Assert.False(second.isAlive);
			Assert.True(hero.isAlive);
		}
		finally
		{
			Messenger.RemoveListener("OnMoveNextWave", onMoveNextWave);
			Messenger<PlayWave.EPlayState, string, string>.RemoveListener("OnPlayChangeState", onPlayChangeState);
		}
	}

	// The served battle areas and dungeons (800001 to 800003 in the first area, 830001 in a daily
	// area), with the served drop rows or these.
	static void LoadDungeons(string drops = null)
	{
		DataBattleArea.Unload();
		DataDungeon.Unload();
		DataDropInfo.Unload();
		Assert.True(DataBattleArea.Read(CoreRulesTests.Table("DataBattleArea")));
		Assert.True(DataDungeon.Read(CoreRulesTests.Table("DataDungeon")));
		Assert.True(DataDropInfo.Read(CoreRulesTests.Table("DataDropInfo", drops)));
		DataDungeon.ResolveDependances();
		DataDropInfo.ResolveDependances();
	}

	// A drop row (id, type, repeat, dungeon and value) that is always picked.
	static string Drop(uint id, EDropInfoType type, int repeat, uint dungeon, string value)
	{
		return "[record]\nID " + id + "\nREPEAT_COUNT " + repeat + "\nSTATE 1\nTYPE " + (uint)type + "\nNAME drop" + id
			+ "\nRANDOM_RATIO 1000\nDUNGEON_ID " + dungeon + "\nRANDOM_VALUE " + value + "\n";
	}

	// Entering a wave dungeon rolls its drops from its own drop rows: the BattleMonster row gives
	// two waves of its group, the Gold row the clear gold, the result rewards one entry per
	// repeat, and the monster reward gold lands on one monster of one wave; another dungeon's row
	// is not used.
	[Fact]
	public void EnteringAWaveDungeonRollsItsDrops()
	{
		LoadActors(new ActorRow { id = FOE });
		LoadMonsterGroups(new KeyValuePair<uint, string>(900000u, FOE));
		LoadDungeons(Drop(1, EDropInfoType.BattleMonster, 2, 800001, "AG_E_N_01_01_01") + Drop(2, EDropInfoType.Gold, 1, 800001, "300")
			+ Drop(3, EDropInfoType.BattleResultReward, 3, 800001, "500") + Drop(4, EDropInfoType.BattleMonsterReward, 1, 800001, "120")
			+ Drop(5, EDropInfoType.BattleMonster, 1, 800002, "AG_E_N_01_01_01"));

		BattleInfo info = new BattleInfo();
		info.Enter(800001u, new DeckInfo(0), null, null);

		Assert.Equal(2, (int)info.TotalWave);
		Assert.Equal(900000u, info.GetMonsterGroupID(1));
		Assert.Equal(900000u, info.GetMonsterGroupID(2));
		Assert.Equal(3, info.BattleResultReward.Count);
		Assert.Equal(500u, info.GetBattleResultRewardIDByIndex(2));
		// Clear gold, plus the first result reward, which is gold.
		Assert.Equal(300 + 500, info.GetTotalClearGold());
		Assert.Equal(150, info.WaveClearGold);
		Assert.Equal(1, info.GetBattleMonsterRewardCount());
		BattleInfo.BattleDropInfo goldWave = info.GetDropInfo(1).dropGold > 0 ? info.GetDropInfo(1) : info.GetDropInfo(2);
		Assert.Equal(120, goldWave.dropGold);
		Assert.Equal(EDropCoinType.Silver, goldWave.coinType);
		Assert.Equal(0, goldWave.dropMonsterIndex);
	}

	// The stage screen's drop list reads a dungeon's item drop rows; an empty entry (a trailing
	// ';') is passed over, the entries before it are listed.
	[Fact]
	public void DungeonDropListPassesOverAnEmptyEntry()
	{
		LoadActors(new ActorRow { id = FOE });
		LoadDungeons(Drop(1, EDropInfoType.BattleMonsterReward, 1, 800001, FOE + ";"));

		Assert.Equal(new List<uint> { DataActor.GetByEnumID(FOE).GetID() }, GameDropHelper.GetDropItemByDungeonID(800001u));
	}

	// The clear sequence starts only when the last dungeon moves into another battle area, and
	// Reset forgets it.
	[Fact]
	public void AreaClearSequenceStartsOnlyOnANewBattleArea()
	{
		LoadDungeons();
		AreaClearSequence.Reset();

		AreaClearSequence.ClearDungeon(800002u, 800003u);
		Assert.False(AreaClearSequence.isShow);

		AreaClearSequence.ClearDungeon(800003u, 830001u);
		Assert.True(AreaClearSequence.isShow);
		Assert.Equal(700000u, AreaClearSequence.currentID);
		Assert.Equal(710004u, AreaClearSequence.nextID);

		AreaClearSequence.Reset();
		Assert.False(AreaClearSequence.isShow);
		Assert.Equal(0u, AreaClearSequence.nextID);
	}

	// A walk on the dungeon map takes the shortest way over shown blocks but never passes through
	// a monster block not yet fought; hidden blocks are not walked at all.
	[Fact]
	public void DungeonWalkGoesAroundAnUnfoughtMonster()
	{
		DungeonSystem dungeon = new GameObject("DungeonSystem").AddComponent<DungeonSystem>();
		Dictionary<string, DungeonBlock> blocks = new Dictionary<string, DungeonBlock>();
		string[] names = { "A", "B", "C", "D", "E", "F", "G", "H" };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject go = new GameObject(names[i]);
			go.transform.parent = dungeon.transform;
			DungeonBlock block = go.AddComponent<DungeonBlock>();
			block.ID = i + 1;
			block.BlockType = EBlockType.Blank;
			blocks[names[i]] = block;
		}
		blocks["A"].BlockType = EBlockType.Start;
		blocks["C"].BlockType = EBlockType.Monster;
		// A-B-C-D is the short way, A-E-F-G-D the long one; H, hidden, would shorten the long way.
		string[] links = { "AB", "BC", "CD", "AE", "EF", "FG", "GD", "EH", "HD" };
		foreach (string link in links)
		{
			DungeonBlock from = blocks[link.Substring(0, 1)];
			DungeonBlock to = blocks[link.Substring(1, 1)];
			from.linkedBlock[Array.IndexOf(from.linkedBlock, null)] = to;
			to.linkedBlock[Array.IndexOf(to.linkedBlock, null)] = from;
		}
		foreach (DungeonBlock block in blocks.Values)
		{
			block.Init(dungeon);
			block.ChangeState(block.name == "H" ? EBlockState.Inactive : EBlockState.Active);
		}

		Stack<DungeonBlock> path = dungeon.FindPath(blocks["A"], blocks["D"]);
		Assert.Equal(new string[] { "E", "F", "G", "D" }, path.ToArray().Select(b => b.name));

		// Once fought, the monster block is on the way like any other.
		blocks["C"].IsEntered = true;
		Assert.Equal(new string[] { "B", "C", "D" }, dungeon.FindPath(blocks["A"], blocks["D"]).ToArray().Select(b => b.name));
		// The monster block itself can be walked to.
		blocks["C"].IsEntered = false;
		Assert.Equal(new string[] { "B", "C" }, dungeon.FindPath(blocks["A"], blocks["C"]).ToArray().Select(b => b.name));
	}
}
