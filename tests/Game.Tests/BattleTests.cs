using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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

	static void WriteString(BinaryWriter w, string s)
	{
		if (s == null)
		{
			w.Write(0u);
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		w.Write((uint)(bytes.Length + 1));
		w.Write(bytes);
		w.Write((byte)0);
	}

	// One row in DataActor.Read's layout: a melee human fighter that never misses, blocks or
	// crits, so each hit takes exactly damage minus the target's defence.
	static void WriteActor(BinaryWriter w, ActorRow row)
	{
		w.Write(DataActor.GetIDByEnumID(row.id));
		w.Write(1);                 // LEVEL
		w.Write(10);                // MAX_LEVEL
		w.Write(1);                 // MAX_ATK_COUNT
		w.Write(0);                 // ADD_TARGET_COUNT
		w.Write(100000000);         // HIT_VALUE
		w.Write(row.damage);        // MIN_DAMAGE
		w.Write(row.damage);        // MAX_DAMAGE
		w.Write(row.damage);
		w.Write(row.damage);
		w.Write(row.defence);       // DEFENCE
		w.Write(row.hp);            // MAX_HP
		w.Write(row.defence);
		w.Write(row.hp);
		w.Write(0);                 // DODGE_VALUE
		w.Write(0);
		w.Write(1f);                // MOVE_SPEED
		w.Write(row.cooltime);      // ATK_COOLTIME
		w.Write(1f);                // ATK_SPEED
		w.Write(row.range);         // ATK_RANGE
		for (int i = 0; i < 12; i++)
		{
			w.Write(0f);            // splash, crits, knockback, combo, stun, block, reduce, projectile, strong
		}
		w.Write(1u);                // STATE
		w.Write(0u);                // NATION
		w.Write(0u);                // ELEMENT
		w.Write((uint)ERole.Dealer);
		w.Write(0u);                // RACE
		w.Write(0u);                // GRADE
		w.Write((uint)EAttackType.Slash);
		for (int i = 0; i < 8 + 11; i++)
		{
			w.Write(0u);            // sockets, graphs, types and the unused columns
		}
		WriteString(w, PREFAB);
		for (int i = 0; i < 5; i++)
		{
			WriteString(w, null);   // icon, projectile effects, projectile
		}
		w.Write(0u);                // ANIMATION_SOUND count
		WriteString(w, null);       // FEVER_EFFECT
		WriteString(w, null);       // PORTRAIT_NAME
		WriteString(w, "000000000000");
		w.Write(0u);                // SKILL_ID count
		for (int i = 0; i < 5; i++)
		{
			w.Write(0u);            // linked rows
		}
		WriteString(w, row.id);     // DESC
		WriteString(w, row.id);     // NAME
	}

	static void LoadActors(params ActorRow[] rows)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write((uint)rows.Length);
		foreach (ActorRow row in rows)
		{
			WriteActor(w, row);
		}
		stream.Position = 0;
		DataActor.Unload();
		Assert.True(DataActor.Read(new BinaryReader(stream)));
		Assert.Equal(stream.Length, stream.Position);
		DataActor.ResolveDependances();
	}

	#endregion

	#region Art

	// The battle system with its cameras, as the battle scene holds them.
	static T NewBattleSystem<T>() where T : BattleSystem
	{
		GameObject cameraRoot = new GameObject("BattleCamera");
		cameraRoot.SetActive(false);
		GameObject ground = new GameObject("Camera Ground");
		ground.transform.parent = cameraRoot.transform;
		ground.AddComponent<Camera>();
		cameraRoot.AddComponent<FollowTargetX>();
		BattleCamera battleCamera = cameraRoot.AddComponent<BattleCamera>();
		battleCamera.groundCamera = ground.AddComponent<OrthographicCamera>();
		battleCamera.backCamera = new GameObject("Camera Back").AddComponent<PerspectiveCamera>();
		battleCamera.frontCamera = new GameObject("Camera Front").AddComponent<PerspectiveCamera>();
		GameObject skill = new GameObject("Camera Skill");
		skill.transform.parent = cameraRoot.transform;
		skill.AddComponent<Camera>();
		battleCamera.skillOnCamera = skill.AddComponent<OrthographicCamera>();
		BattleCameraController controller = cameraRoot.AddComponent<BattleCameraController>();
		cameraRoot.SetActive(true);

		T battleSystem = new GameObject("BattleSystem").AddComponent<T>();
		battleSystem.cameraController = controller;
		battleSystem.uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		return battleSystem;
	}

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
		BattleSystem battle = NewBattleSystem<BattleSystem>();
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
		BattleSystem battle = NewBattleSystem<BattleSystem>();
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

	// The allies fight the front-most enemy first, and the battle is won only when the last
	// enemy is down.
	[Fact]
	public void FrontEnemyFallsFirstAndTheBattleLastsUntilTheLast()
	{
		LoadActors(new ActorRow { id = HERO, hp = 1000, damage = 50 },
			new ActorRow { id = FOE, hp = 50, damage = 1 },
			new ActorRow { id = FOE2, hp = 50, damage = 1 });
		BattleSystem battle = NewBattleSystem<BattleSystem>();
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
		BattleSystemRaid raid = NewBattleSystem<BattleSystemRaid>();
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

	// A monster group row in DataMonsterGroup.Read's layout.
	static void LoadMonsterGroups(params KeyValuePair<uint, string>[] groups)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write((uint)groups.Length);
		foreach (KeyValuePair<uint, string> group in groups)
		{
			w.Write(group.Key);
			w.Write(0);             // MIN_COIN_COUNT
			w.Write(0);             // MAX_COIN_COUNT
			w.Write(0f);            // DROP_CHARACTER_RATE
			w.Write(1u);            // STATE
			w.Write(0u);            // DROP_COIN_TYPE
			w.Write(0u);
			w.Write(0u);            // DROP_RATIO count
			WriteString(w, "group" + group.Key);
			w.Write(1u);            // MONSTER_ID count
			w.Write(DataActor.GetIDByEnumID(group.Value));
		}
		stream.Position = 0;
		DataMonsterGroup.Unload();
		Assert.True(DataMonsterGroup.Read(new BinaryReader(stream)));
		Assert.Equal(stream.Length, stream.Position);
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
			BattleSystemWave wave = NewBattleSystem<BattleSystemWave>();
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

	// Battle areas, dungeons (id and battle area) and drop rows (id, type, repeat, ratio, dungeon
	// and value) in their tables' layouts.
	static void LoadDungeons(uint[] areas, uint[][] dungeons, object[][] drops)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write((uint)areas.Length);
		foreach (uint area in areas)
		{
			w.Write(area);
			w.Write(0);             // LIMIT_USER_LEVEL
			w.Write(1u);            // OPEN_FLAG
			w.Write(1u);            // STATE
			w.Write(0u);            // TYPE
			w.Write(0u);            // EVENT_TYPE
			w.Write(0u);            // LIMIT_DAYS
			w.Write(0u);
			w.Write(0u);
			w.Write(0u);            // REGION_ID
			WriteString(w, "area" + area);
			WriteString(w, null);
		}
		stream.Position = 0;
		DataBattleArea.Unload();
		Assert.True(DataBattleArea.Read(new BinaryReader(stream)));
		Assert.Equal(stream.Length, stream.Position);

		stream = new MemoryStream();
		w = new BinaryWriter(stream);
		w.Write((uint)dungeons.Length);
		foreach (uint[] dungeon in dungeons)
		{
			w.Write(dungeon[0]);
			for (int i = 0; i < 9; i++)
			{
				w.Write(0);         // exp, stamina, block counts, coin values, enter count
			}
			for (int i = 0; i < 4; i++)
			{
				w.Write(0f);        // heal and trap rates
			}
			w.Write(1u);            // STATE
			w.Write(0u);            // TYPE
			for (int i = 0; i < 6; i++)
			{
				w.Write(0u);
			}
			for (int i = 0; i < 4; i++)
			{
				WriteString(w, null);   // names of the file, skybox and ground
			}
			w.Write(dungeon[1]);    // BATTLEAREA_ID
			for (int i = 0; i < 4; i++)
			{
				w.Write(0u);        // next dungeon, drop group, boss, open trigger
			}
			WriteString(w, "dungeon" + dungeon[0]);
			WriteString(w, null);
		}
		stream.Position = 0;
		DataDungeon.Unload();
		Assert.True(DataDungeon.Read(new BinaryReader(stream)));
		Assert.Equal(stream.Length, stream.Position);

		stream = new MemoryStream();
		w = new BinaryWriter(stream);
		w.Write((uint)drops.Length);
		foreach (object[] drop in drops)
		{
			w.Write((uint)drop[0]);
			w.Write((int)drop[2]);  // REPEAT_COUNT
			w.Write(1u);            // STATE
			w.Write((uint)(EDropInfoType)drop[1]);
			w.Write(0u);
			w.Write(0u);
			w.Write(0u);
			WriteString(w, "drop" + drop[0]);
			WriteString(w, (string)drop[3]);
			w.Write((uint)drop[4]);
			WriteString(w, (string)drop[5]);
		}
		stream.Position = 0;
		DataDropInfo.Unload();
		Assert.True(DataDropInfo.Read(new BinaryReader(stream)));
		Assert.Equal(stream.Length, stream.Position);

		DataDungeon.ResolveDependances();
		DataDropInfo.ResolveDependances();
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
		LoadDungeons(new uint[] { 700000u }, new uint[][] { new uint[] { 800001u, 700000u }, new uint[] { 800002u, 700000u } },
			new object[][]
			{
				new object[] { 1u, EDropInfoType.BattleMonster, 2, "1000", 800001u, "AG_E_N_01_01_01" },
				new object[] { 2u, EDropInfoType.Gold, 1, "1000", 800001u, "300" },
				new object[] { 3u, EDropInfoType.BattleResultReward, 3, "1000", 800001u, "500" },
				new object[] { 4u, EDropInfoType.BattleMonsterReward, 1, "1000", 800001u, "120" },
				new object[] { 5u, EDropInfoType.BattleMonster, 1, "1000", 800002u, "AG_E_N_01_01_01" },
			});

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

	// The clear sequence starts only when the last dungeon moves into another battle area, and
	// Reset forgets it.
	[Fact]
	public void AreaClearSequenceStartsOnlyOnANewBattleArea()
	{
		LoadDungeons(new uint[] { 700000u, 700001u },
			new uint[][] { new uint[] { 800001u, 700000u }, new uint[] { 800002u, 700000u }, new uint[] { 800003u, 700001u } },
			new object[0][]);
		AreaClearSequence.Reset();

		AreaClearSequence.ClearDungeon(800001u, 800002u);
		Assert.False(AreaClearSequence.isShow);

		AreaClearSequence.ClearDungeon(800002u, 800003u);
		Assert.True(AreaClearSequence.isShow);
		Assert.Equal(700000u, AreaClearSequence.currentID);
		Assert.Equal(700001u, AreaClearSequence.nextID);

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
