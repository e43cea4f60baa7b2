using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The wave battle of the adventure, prologue and test scenes. The monster group of each wave
/// stands at its own battle point, two point offsets further along x than the one before; the
/// allies walk on after each cleared wave. The last wave won is a win for PlayWave, all allies
/// down or the HUD's time limit run out is a defeat.
/// </summary>
public class BattleSystemWave : BattleSystem
{
	protected BattleInfo battleInfo;
	protected Dictionary<int, List<BattleActor>> waveEnemies = new Dictionary<int, List<BattleActor>>();

	protected override void OnEnable()
	{
		base.OnEnable();
		Messenger<int>.AddListener("OnActiveWaveEnemy", OnActiveWaveEnemy);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Messenger<int>.RemoveListener("OnActiveWaveEnemy", OnActiveWaveEnemy);
	}

	/// <summary>
	/// Builds the battle of a dungeon: its ground, the deck, the first wave's monsters and the
	/// side buffs, a frame apart so the loading screen keeps moving.
	/// </summary>
	public virtual IEnumerator CreateBattleSystem(uint dungeonID)
	{
		battleInfo = GameDataManager.Instance.GetBattleInfo();
		DataDungeon dungeon = DataDungeon.GetByID(dungeonID);

		RemoveAllActors();
		waveEnemies.Clear();
		monsterIDList.Clear();
		battlePlayTime = 0f;
		battleBound.center = Vector3.zero;

		if (dungeon != null)
		{
			SpawnWaveGround(dungeon.GetBATTLEGROUND_PREFAB_NAME());
		}
		yield return null;

		InitAllyActor();
		yield return null;

		SpawnWave(battleInfo.CurrentWave, true);
		SetNationAndPartySkills();
		SpawnSkillEffectsForCache();
		SetupCamera();
		yield return null;

		ForceChangeStateAll("Ready");
	}

	/// <summary>
	/// Test and prologue battle: the battle info entered for the dungeon, set up at once.
	/// </summary>
	public void InitForTest(string dungeonID)
	{
		battleInfo = GameDataManager.Instance.GetBattleInfo();
		DataDungeon dungeon = DataDungeon.GetByEnumID(dungeonID);

		RemoveAllActors();
		waveEnemies.Clear();
		monsterIDList.Clear();
		battlePlayTime = 0f;
		battleBound.center = Vector3.zero;

		if (dungeon != null)
		{
			SpawnWaveGround(dungeon.GetBATTLEGROUND_PREFAB_NAME());
		}
		InitAllyActor();
		SpawnWave(battleInfo.CurrentWave, true);
		SetNationAndPartySkills();
		SetupCamera();
		ForceChangeStateAll("Ready");
	}

	protected void SpawnWaveGround(string name)
	{
		GameObject ground = SpawnBattlefieldByName(name);
		BattleGround battleGroundScript = ground == null ? null : ground.GetComponent<BattleGround>();
		if (battleGroundScript != null && battleInfo.TotalWave > 1)
		{
			// One more tile of ground for each wave after the first.
			battleGroundScript.SetGroundTiling(battleInfo.TotalWave - 1);
		}
	}

	protected override CharInfo[] GetAllyCharInfos()
	{
		if (battleInfo != null && battleInfo.DeckInfo != null)
		{
			return battleInfo.DeckInfo.GetCharInfos();
		}
		return base.GetAllyCharInfos();
	}

	/// <summary>
	/// The x of a wave's battle point.
	/// </summary>
	public float GetWavePointX(int wave)
	{
		return GetBattlePointOffest() * (wave - 1) * 2f;
	}

	/// <summary>
	/// Spawns a wave's monster group at its battle point; later waves wait hidden until
	/// "OnActiveWaveEnemy".
	/// </summary>
	protected List<BattleActor> SpawnWave(int wave, bool isActive)
	{
		List<BattleActor> spawned = new List<BattleActor>();
		BattleInfo.BattleDropInfo dropInfo = battleInfo.GetDropInfo(wave);
		DataMonsterGroup group = dropInfo == null ? null : DataMonsterGroup.GetByID(dropInfo.dropMonsterGroupID);
		if (group == null)
		{
			Debug.LogError("Not Exist Wave MonsterGroup : wave " + wave);
			return spawned;
		}
		spawned = SpawnMonsterGroup(group, new Vector3(GetWavePointX(wave), 0f, 0f));
		foreach (BattleActor enemy in spawned)
		{
			enemy.gameObject.SetActive(isActive);
		}
		waveEnemies[wave] = spawned;
		return spawned;
	}

	protected void OnActiveWaveEnemy(int wave)
	{
		List<BattleActor> enemies;
		if (!waveEnemies.TryGetValue(wave, out enemies))
		{
			return;
		}
		battleBound.center = new Vector3(GetWavePointX(wave), battleBound.center.y, battleBound.center.z);
		foreach (BattleActor enemy in enemies)
		{
			if (enemy != null && !enemy.gameObject.activeSelf)
			{
				enemy.gameObject.SetActive(true);
				enemy.ForceChangeState("Ready");
				SpawnHealthEffect(enemy);
			}
		}
	}

	public override void OnStartBattleActors()
	{
		if (battleInfo != null)
		{
			OnActiveWaveEnemy(battleInfo.CurrentWave);
		}
		base.OnStartBattleActors();
	}

	/// <summary>
	/// Enemies of the current wave all down: the last wave ends the battle, any other moves the
	/// allies on to the next.
	/// </summary>
	protected override void Update()
	{
		// The simulator's fighters come in no waves: the plain battle's end rules apply.
		if (isSimulate)
		{
			base.Update();
			return;
		}
		battleMessenger.Process();
		CheckDeadActors();
		RefreshHP();

		if (!IsPlayableBattle || isEndBattle || battleInfo == null)
		{
			return;
		}

		battlePlayTime += Time.deltaTime;

		List<BattleActor> enemies;
		waveEnemies.TryGetValue(battleInfo.CurrentWave, out enemies);
		if (enemies != null && IsDeadSide(enemies))
		{
			if (battleInfo.IsLastWave())
			{
				isEndBattle = true;
				OnEndBattle(true);
			}
			else
			{
				OnClearWave();
			}
		}
		else if (IsDeadSide(allyList))
		{
			isEndBattle = true;
			OnEndBattle(false);
		}
	}

	protected virtual void OnClearWave()
	{
		IsPlayableBattle = false;
		Messenger.Broadcast("OnStopLimitTime", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnClearWave", MessengerMode.DONT_REQUIRE_LISTENER);

		battleInfo.GoNextWave();
		List<BattleActor> next = SpawnWave(battleInfo.CurrentWave, false);

		foreach (BattleActor ally in allyList)
		{
			if (ally != null && ally.isAlive && ally.gameObject.activeInHierarchy)
			{
				ally.ForceChangeState("Ready");
			}
		}

		Messenger.Broadcast("OnMoveNextWave", MessengerMode.DONT_REQUIRE_LISTENER);

		// The dungeon boss in the last wave gets its warning.
		DataActor boss = battleInfo.DataDungeon == null ? null : battleInfo.DataDungeon.GetDUNGEON_BOSS_MONSTER_ID();
		if (battleInfo.IsLastWave() && boss != null && next.Exists(x => x.actorData == boss))
		{
			Messenger.Broadcast("OnShowBossWarning", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	protected int GetWaveOf(BattleActor actor)
	{
		foreach (KeyValuePair<int, List<BattleActor>> wave in waveEnemies)
		{
			if (wave.Value.Contains(actor))
			{
				return wave.Key;
			}
		}
		return battleInfo.CurrentWave;
	}

	/// <summary>
	/// The monster's key in the drop table: its slot in its wave.
	/// </summary>
	public static int GetMonsterKey(int wave, int slot)
	{
		return wave * CommonDefine.MAX_MONSTERSLOT_COUNT + slot;
	}

	/// <summary>
	/// A continue counts on the run: the clear and the exit report it to the server.
	/// </summary>
	protected override void OnContinueBattle()
	{
		base.OnContinueBattle();
		if (battleInfo != null)
		{
			battleInfo.ContinueCount++;
		}
	}

	/// <summary>
	/// A wave monster drops its rewards and, the wave's gold monster, the wave's gold.
	/// </summary>
	protected override void OnActorDead(BattleActor actor)
	{
		base.OnActorDead(actor);
		if (battleInfo == null || actor.actorSide != EActorSide.Enemy)
		{
			return;
		}

		int wave = GetWaveOf(actor);
		Camera groundCamera = GetBattleCamera() != null && GetBattleCamera().groundCamera != null ? GetBattleCamera().groundCamera.camera : null;
		foreach (DropMonsterReward reward in battleInfo.GetRewardListByMonsterKey(GetMonsterKey(wave, actor.index)))
		{
			battleInfo.AddCurrentDropMonsterReward(reward);
			Messenger<Camera, Vector3, uint, EBattleRewardType>.Broadcast("OnSpawnDropItem", groundCamera, actor.position, reward.itemID, reward.type, MessengerMode.DONT_REQUIRE_LISTENER);
		}

		BattleInfo.BattleDropInfo dropInfo = battleInfo.GetDropInfo(wave);
		if (dropInfo != null && dropInfo.dropGold > 0 && dropInfo.dropMonsterIndex == actor.index)
		{
			battleInfo.DropMonsterGold += dropInfo.dropGold;
			battleInfo.Gold += dropInfo.dropGold;
			Messenger<Camera, Vector3, uint, EBattleRewardType>.Broadcast("OnSpawnDropItem", groundCamera, actor.position, (uint)dropInfo.dropGold, EBattleRewardType.Gold, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	/// <summary>
	/// The HUD hears the end as "OnBattleEnd" (its Victory or Defeat, the boss's end talk, the
	/// timeout mark the defeat screen reads), as the simulator does; then a wave scene takes it as
	/// PlayWave's Win or Defeat.
	/// </summary>
	protected override void OnEndBattle(bool isWin)
	{
		Messenger.Broadcast("OnStopLimitTime", MessengerMode.DONT_REQUIRE_LISTENER);
		base.OnEndBattle(isWin);
		if (!isSimulate)
		{
			ReportEnd(isWin);
		}
	}

	/// <summary>
	/// The HUD's time limit run out readies the fighters (the fight stopped, the timeout marked for
	/// the defeat screen): the scene takes it as its defeat.
	/// </summary>
	public override void OnReadyBattleActors()
	{
		base.OnReadyBattleActors();
		if (!isSimulate && battleInfo != null && battleInfo.isTimeout)
		{
			ReportEnd(false);
		}
	}

	protected virtual void ReportEnd(bool isWin)
	{
		Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", isWin ? PlayWave.EPlayState.Win : PlayWave.EPlayState.Defeat, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public override void Release()
	{
		base.Release();
		waveEnemies.Clear();
	}
}
