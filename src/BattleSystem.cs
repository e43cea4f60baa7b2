using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The battle in progress. Actors, skills, projectiles and events ask it for sides, targets,
/// time and the end of the fight; it spawns the actors, runs the queued battle events each frame
/// and reports the end. This base runs the dungeon-block battle of Play.cs and the test battle;
/// the modes (wave, arena, raid, tournament, siege, treasure) derive from it and report their end
/// to their own Play* scene.
/// </summary>
public class BattleSystem : MonoBehaviour
{
	/// <summary>
	/// The field the actors may stand on, in unscaled units around center. Callers multiply the
	/// limits by scaleFactor. A class, so moving center (each wave moves it) changes the shared
	/// bound.
	/// </summary>
	public class BATTLE_BOUND
	{
		public Vector3 center = Vector3.zero;
		public float width = 16f;
		public float depth = 3f;

		public float LIMIT_LEFT_X
		{
			get { return center.x - width * 0.5f; }
		}

		public float LIMIT_RIGHT_X
		{
			get { return center.x + width * 0.5f; }
		}

		public float LIMIT_Z
		{
			get { return depth * 0.5f; }
		}
	}

	public static BattleSystem Instance { get; private set; }

	// Speed-up plays the battle at double speed.
	protected const float SPEEDUP_TIME_SCALE = 2f;
	// Hit-stop slows the game below 0.1, the scale the actors treat as frozen.
	protected const float HITSTOP_TIME_SCALE = 0.05f;
	// Bullet time while a focused main skill plays.
	protected const float BULLET_TIME_SCALE = 0.2f;

	/// <summary>
	/// Slot points, unscaled and relative to the battle centre, front slot first. Enemies stand on
	/// the mirrored points. The sixth ally slot is the summoned ally.
	/// </summary>
	protected static readonly Vector3[] SLOT_POINTS = new Vector3[]
	{
		new Vector3(2.0f, 0f, 0.0f),
		new Vector3(3.2f, 0f, 0.8f),
		new Vector3(3.2f, 0f, -0.8f),
		new Vector3(4.4f, 0f, 0.4f),
		new Vector3(4.4f, 0f, -0.4f),
		new Vector3(5.6f, 0f, 0.0f),
	};

	public BattleCameraController cameraController;
	public Camera uiCamera;
	public Transform actorRoot;
	public Transform battleGroundRoot;
	public GameObject[] frontObjects = new GameObject[0];

	public float scaleFactor = 1f;
	public float battlePointOffset = 10f;

	[HideInInspector]
	public List<BattleActor> actorList = new List<BattleActor>();
	[HideInInspector]
	public List<BattleActor> allyList = new List<BattleActor>();
	[HideInInspector]
	public List<BattleActor> enemyList = new List<BattleActor>();
	[HideInInspector]
	public List<uint> monsterIDList = new List<uint>();

	public BATTLE_BOUND battleBound = new BATTLE_BOUND();

	protected BattleMessenger battleMessenger = new BattleMessenger();
	protected HashSet<BattleActor> deadActors = new HashSet<BattleActor>();
	protected BattleActor[] commonTargets = new BattleActor[(int)EActorSide.MaxSide];
	protected BattleActor skillLockActor;
	protected BattleActor bulletTimeActor;
	protected GameObject battleGround;
	protected BattleActor summonAlly;

	// The sides' hp and max hp last broadcast with OnRefreshHP (ally hp, ally max, enemy hp, enemy max).
	protected int[] shownHp = new int[] { -1, -1, -1, -1 };

	protected float battleTimeScale = 1f;
	protected float battlePlayTime;
	protected bool isEndBattle;
	protected bool isSimulate;
	// A battle on the dungeon map starts with its HUD's OnStartBattle (Play leaves it to the battle).
	protected bool isDungeonBattle;

	public bool IsPlayableBattle { get; set; }
	public bool IsPauseBattle { get; set; }

	/// <summary>
	/// Seconds of battle time played so far; it only runs while the battle is playable.
	/// </summary>
	public float BattlePlayTime
	{
		get { return battlePlayTime; }
	}

	#region Unity

	protected virtual void Awake()
	{
		Instance = this;
		if (actorRoot == null)
		{
			actorRoot = transform;
		}
		if (battleGroundRoot == null)
		{
			battleGroundRoot = transform;
		}
		if (GameDataManager.Instance != null && GameDataManager.Instance.IsSpeedUp())
		{
			battleTimeScale = SPEEDUP_TIME_SCALE;
		}
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	protected virtual void OnEnable()
	{
		// The battle system the scene switches on is the one the fighters ask.
		Instance = this;
		Messenger<float>.AddListener("OnAllyMoveToBattlePoint", OnAllyMoveToBattlePoint);
		Messenger.AddListener("OnBuffAlly", OnBuffAlly);
		Messenger.AddListener("OnBuffEnemy", OnBuffEnemy);
		Messenger<bool>.AddListener("OnChangeAutoPlay", OnChangeAutoPlay);
		Messenger<bool>.AddListener("OnChangeSpeedUp", OnChangeSpeedUp);
		Messenger.AddListener("OnSummonAlly", OnSummonAlly);
		Messenger.AddListener("OnUnsummonAlly", OnUnsummonAlly);
		Messenger.AddListener("OnContinueBattle", OnContinueBattle);
		isDungeonBattle = DungeonSystem.Instance != null;
		if (isDungeonBattle)
		{
			Messenger.AddListener("OnStartBattle", OnStartBattleActors);
		}
	}

	protected virtual void OnDisable()
	{
		Messenger<float>.RemoveListener("OnAllyMoveToBattlePoint", OnAllyMoveToBattlePoint);
		Messenger.RemoveListener("OnBuffAlly", OnBuffAlly);
		Messenger.RemoveListener("OnBuffEnemy", OnBuffEnemy);
		Messenger<bool>.RemoveListener("OnChangeAutoPlay", OnChangeAutoPlay);
		Messenger<bool>.RemoveListener("OnChangeSpeedUp", OnChangeSpeedUp);
		Messenger.RemoveListener("OnSummonAlly", OnSummonAlly);
		Messenger.RemoveListener("OnUnsummonAlly", OnUnsummonAlly);
		Messenger.RemoveListener("OnContinueBattle", OnContinueBattle);
		if (isDungeonBattle)
		{
			Messenger.RemoveListener("OnStartBattle", OnStartBattleActors);
		}
	}

	/// <summary>
	/// Runs the events the actors queued, counts play time and checks for the end of the battle.
	/// </summary>
	protected virtual void Update()
	{
		battleMessenger.Process();
		CheckDeadActors();
		RefreshHP();

		if (!IsPlayableBattle || isEndBattle)
		{
			return;
		}

		battlePlayTime += Time.deltaTime;

		if (IsDeadSide(enemyList))
		{
			isEndBattle = true;
			OnEndBattle(true);
		}
		else if (IsDeadSide(allyList))
		{
			isEndBattle = true;
			OnEndBattle(false);
		}
	}

	/// <summary>
	/// A continue bought on the defeat screen: the allies and the living enemies stand on their
	/// points again (where they last walked to or were placed), the fallen allies stand up there at
	/// full health (their Revival state), the others leave their win or ready pose, each side picks
	/// its front target anew and the fight goes on.
	/// </summary>
	protected virtual void OnContinueBattle()
	{
		List<BattleActor> fighters = actorList.FindAll(x => x != null && x.gameObject.activeInHierarchy && (x.isAlive || x.actorSide == EActorSide.Ally));
		foreach (BattleActor actor in fighters)
		{
			actor.position = actor.movePoint * scaleFactor;
			actor.RotateFrontDirection();
			actor.isReadyForBattle = false;
		}
		foreach (BattleActor actor in fighters)
		{
			if (actor.isAlive)
			{
				actor.ForceChangeState("Idle");
				continue;
			}
			actor.revivalHealth = 1f;
			actor.ForceChangeState("Revival");
			deadActors.Remove(actor);
		}
		PickCommonTarget(EActorSide.Ally);
		PickCommonTarget(EActorSide.Enemy);
		isEndBattle = false;
		IsPlayableBattle = true;
	}

	/// <summary>
	/// Each fighter's fall is handled once, the frame its hp reaches 0.
	/// </summary>
	protected void CheckDeadActors()
	{
		BattleActor[] actors = actorList.ToArray();
		for (int i = 0; i < actors.Length; i++)
		{
			if (actors[i] != null && !actors[i].isAlive && deadActors.Add(actors[i]))
			{
				OnActorDead(actors[i]);
			}
		}
	}

	/// <summary>
	/// The HUDs' hp totals follow the fighters: a change of either side's hp or max hp is
	/// broadcast with "OnRefreshHP".
	/// </summary>
	protected void RefreshHP()
	{
		int[] hp = new int[]
		{
			GetBattleActorTotalHp(EActorSide.Ally), GetBattleActorTotalMaxHp(EActorSide.Ally),
			GetBattleActorTotalHp(EActorSide.Enemy), GetBattleActorTotalMaxHp(EActorSide.Enemy)
		};
		if (!hp.SequenceEqual(shownHp))
		{
			shownHp = hp;
			Messenger.Broadcast("OnRefreshHP", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	#endregion

	#region End

	/// <summary>
	/// A side is beaten once every fighter on it is down; an unsummoned ally does not count. An
	/// empty side is not beaten.
	/// </summary>
	protected bool IsDeadSide(List<BattleActor> side)
	{
		int counted = 0;
		for (int i = 0; i < side.Count; i++)
		{
			BattleActor actor = side[i];
			if (actor == null || (actor.isSummonAlly && !actor.gameObject.activeSelf))
			{
				continue;
			}
			counted++;
			if (actor.isAlive)
			{
				return false;
			}
		}
		return counted > 0;
	}

	/// <summary>
	/// Stops the fight, lets the winners cheer and reports the result. The base reports it with
	/// "OnBattleEnd"; each mode reports to its own scene.
	/// </summary>
	protected virtual void OnEndBattle(bool isWin)
	{
		IsPlayableBattle = false;
		PlayWinners(isWin ? allyList : enemyList);
		Messenger<bool>.Broadcast("OnBattleEnd", isWin, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	protected void PlayWinners(List<BattleActor> winners)
	{
		foreach (BattleActor actor in winners)
		{
			if (actor != null && actor.isAlive && actor.gameObject.activeInHierarchy)
			{
				actor.ForceChangeState("Win");
			}
		}
	}

	public bool IsDeadAllEnemy()
	{
		foreach (BattleActor enemy in enemyList)
		{
			if (enemy != null && enemy.isAlive)
			{
				return false;
			}
		}
		return true;
	}

	#endregion

	#region Events

	public void QueueEvent(BattleEvent evt)
	{
		battleMessenger.AddEvent(evt);
	}

	/// <summary>
	/// Tells every fighter on the field about a trigger.
	/// </summary>
	public void BroadcastBattleTrigger(EBattleTrigger trigger, BattleActor triggerTarget, BattleActor triggerSender = null)
	{
		BattleActor[] actors = actorList.ToArray();
		for (int i = 0; i < actors.Length; i++)
		{
			if (actors[i] != null && actors[i].gameObject.activeInHierarchy)
			{
				actors[i].OnBattleTrigger(trigger, triggerTarget, triggerSender);
			}
		}
	}

	/// <summary>
	/// Killed monsters are remembered by data id for the clear record; a fallen fighter's skill
	/// no longer locks the others.
	/// </summary>
	protected virtual void OnActorDead(BattleActor actor)
	{
		if (actor.actorSide == EActorSide.Enemy && actor.actorData != null)
		{
			monsterIDList.Add(actor.actorData.GetID());
		}
		OnPlaySkillLockOff(actor);
	}

	/// <summary>
	/// Adds one hit to the play record: damage dealt by allies, damage taken by allies and, in the
	/// simulator, each fighter's own record.
	/// </summary>
	public void PlayRecord_Damage(BattleActor target, BattleActor sender, int hpBefore, int damage, bool isSkill, bool isKill)
	{
		if (GameDataManager.Instance == null)
		{
			return;
		}
		PlayRecordInfo record = GameDataManager.Instance.GetPlayRecordInfo();
		if (record == null)
		{
			return;
		}

		// Only the hp the hit could take counts, so overkill is not recorded.
		int dealt = Mathf.Min(hpBefore, damage);
		if (sender != null && sender.actorSide == EActorSide.Ally)
		{
			record.AddAttackedAmount(dealt);
			// The guild siege and the guild raid score the damage dealt (their HUDs show it, their
			// results send it).
			if (this is BattleSystemSiege || (this is BattleSystemRaid && GameDataManager.Instance.GetRaidInfo().mode == RaidInfo.Mode.Guild))
			{
				GuildDef.Siege.Record.instance.AddDamage(dealt);
			}
		}
		if (target.actorSide == EActorSide.Ally)
		{
			record.AddDamgedAmount(dealt);
		}

		if (!isSimulate)
		{
			return;
		}
		simulator.Record targetRecord = GetSimulateRecord(record, target);
		simulator.Record senderRecord = GetSimulateRecord(record, sender);
		uint[] sent = senderRecord == null ? null : (isSkill ? senderRecord.skill : senderRecord.normal);
		uint[] received = targetRecord == null ? null : (isSkill ? targetRecord.skill : targetRecord.normal);
		if (sent != null)
		{
			sent[(int)simulator.Record.damage.send] += (uint)dealt;
		}
		if (received != null)
		{
			received[(int)simulator.Record.damage.receive] += (uint)dealt;
		}
		if (isKill)
		{
			if (senderRecord != null)
			{
				senderRecord.kill++;
			}
			if (targetRecord != null)
			{
				targetRecord.death = true;
			}
		}
	}

	protected simulator.Record GetSimulateRecord(PlayRecordInfo record, BattleActor actor)
	{
		if (actor == null || actor.GetCharInfo() == null || (int)actor.actorSide >= record.simulateGroups.Length)
		{
			return null;
		}
		Dictionary<uint, simulator.Record> group = record.simulateGroups[(int)actor.actorSide];
		simulator.Record result = null;
		if (group != null)
		{
			group.TryGetValue(actor.GetCharInfo().Key, out result);
		}
		return result;
	}

	#endregion

	#region Actors

	public List<BattleActor> GetSideList(EActorSide side)
	{
		return side == EActorSide.Ally ? allyList : enemyList;
	}

	protected static EActorSide GetOtherSide(EActorSide side)
	{
		return side == EActorSide.Ally ? EActorSide.Enemy : EActorSide.Ally;
	}

	public int GetBattleActorTotalHp(EActorSide side)
	{
		int total = 0;
		foreach (BattleActor actor in GetSideList(side))
		{
			if (actor != null && !(actor.isSummonAlly && !actor.gameObject.activeSelf))
			{
				total += actor.hp;
			}
		}
		return total;
	}

	public int GetBattleActorTotalMaxHp(EActorSide side)
	{
		int total = 0;
		foreach (BattleActor actor in GetSideList(side))
		{
			if (actor != null && !(actor.isSummonAlly && !actor.gameObject.activeSelf))
			{
				total += actor.maxHp;
			}
		}
		return total;
	}

	public BattleActor GetActorByCharInfo(CharInfo charInfo)
	{
		if (charInfo == null)
		{
			return null;
		}
		foreach (BattleActor actor in actorList)
		{
			if (actor != null && actor.GetCharInfo() == charInfo)
			{
				return actor;
			}
		}
		return null;
	}

	/// <summary>
	/// Living actors of a side within distance (x only, scaled) of the given actor, which itself is
	/// left out.
	/// </summary>
	public List<BattleActor> FindAllyByDistance(BattleActor center, EActorSide side, float distance)
	{
		List<BattleActor> result = new List<BattleActor>();
		if (center == null)
		{
			return result;
		}
		foreach (BattleActor actor in GetSideList(side))
		{
			if (actor == null || actor == center || !actor.isAlive || !actor.gameObject.activeInHierarchy)
			{
				continue;
			}
			if (Mathf.Abs(actor.position.x - center.position.x) <= distance * scaleFactor)
			{
				result.Add(actor);
			}
		}
		return result;
	}

	/// <summary>
	/// Loads the actor's wrapper and model, adds the fighter script for its attack type and places
	/// it on its slot. Returns null when the data or the art is missing.
	/// </summary>
	protected virtual BattleActor SpawnActor(DataActor data, CharInfo info, EActorSide side, int slot, Vector3 center)
	{
		if (data == null)
		{
			return null;
		}

		GameObject wrapper = ResourceHelper.Load(PathDefine.BATTLE + "BattleActor", true) as GameObject;
		if (wrapper == null)
		{
			return null;
		}
		wrapper.name = string.Concat(data.GetNAME(), "[", side.ToString(), "]");
		wrapper.transform.parent = actorRoot;
		wrapper.transform.localScale = Vector3.one;

		GameObject model = ResourceHelper.Load("Prefab/Character/" + (ERace)data.GetRACE() + "/" + data.GetPREFAB_NAME(), true) as GameObject;
		if (model == null)
		{
			Destroy(wrapper);
			return null;
		}
		Transform resize = wrapper.transform.FindChild("Resize");
		model.transform.parent = resize != null ? resize : wrapper.transform;
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = CommonDefine.BATTLE_ACTOR_SCALE;
		if (model.GetComponent<ShakeTransform>() == null)
		{
			model.AddComponent<ShakeTransform>();
		}

		BattleActor actor = AddActorComponent(wrapper, data);
		actor.actorSide = side;
		actor.index = slot;
		actor.Init(data, info);

		Vector3 slotPoint = SLOT_POINTS[Mathf.Clamp(slot, 0, SLOT_POINTS.Length - 1)];
		if (side == EActorSide.Ally)
		{
			slotPoint.x = -slotPoint.x;
		}
		actor.startPoint = center + slotPoint;
		actor.movePoint = actor.startPoint;
		actor.position = actor.startPoint * scaleFactor;
		actor.RotateFrontDirection();
		// Enemies always ready their own skills; allies follow the auto play setting.
		actor.autoReadySkill = side == EActorSide.Enemy || (GameDataManager.Instance != null && GameDataManager.Instance.IsAutoPlay());

		AddActor(actor);
		actor.ForceChangeState("Ready");
		SpawnHealthEffect(actor);
		return actor;
	}

	protected virtual BattleActor AddActorComponent(GameObject wrapper, DataActor data)
	{
		switch ((EAttackType)data.GetATK_TYPE())
		{
		case EAttackType.Range:
			return wrapper.AddComponent<BattleActorRange>();
		case EAttackType.Magic:
			return wrapper.AddComponent<BattleActorMagic>();
		default:
			return wrapper.AddComponent<BattleActorMelee>();
		}
	}

	protected void AddActor(BattleActor actor)
	{
		actorList.Add(actor);
		GetSideList(actor.actorSide).Add(actor);
	}

	public void RemoveAllActors()
	{
		foreach (BattleActor actor in actorList)
		{
			if (actor != null)
			{
				actor.Release();
				DespawnHealthEffect(actor);
				Destroy(actor.gameObject);
			}
		}
		actorList.Clear();
		allyList.Clear();
		enemyList.Clear();
		deadActors.Clear();
		summonAlly = null;
		commonTargets = new BattleActor[(int)EActorSide.MaxSide];
		skillLockActor = null;
		bulletTimeActor = null;
		isEndBattle = false;
	}

	/// <summary>
	/// Spawns the current deck, plus the battle's ally as an unsummoned extra fighter.
	/// </summary>
	public virtual void InitAllyActor()
	{
		SpawnParty(GetAllyCharInfos(), EActorSide.Ally, battleBound.center);

		// In a dungeon the hired ally fights from the start; in other battles it waits to be
		// summoned.
		AllyInfo dungeonAlly = DungeonSystem.Instance != null ? GameDataManager.Instance.GetDungeonInfo().AllyInfo : null;
		if (dungeonAlly != null && dungeonAlly.GetMainCharInfo() != null && !dungeonAlly.GetMainCharInfo().IsDie())
		{
			CharInfo charInfo = dungeonAlly.GetMainCharInfo();
			SpawnActor(charInfo.CharacterData, charInfo, EActorSide.Ally, CommonDefine.ALLY_SLOTNO, battleBound.center);
			return;
		}

		AllyInfo allyInfo = GameDataManager.Instance.GetBattleInfo().AllyInfo;
		if (allyInfo != null && allyInfo.GetMainCharInfo() != null)
		{
			CharInfo charInfo = allyInfo.GetMainCharInfo();
			summonAlly = SpawnActor(charInfo.CharacterData, charInfo, EActorSide.Ally, CommonDefine.ALLY_SLOTNO, battleBound.center);
			if (summonAlly != null)
			{
				summonAlly.isSummonAlly = true;
				summonAlly.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The deck the allies fight with.
	/// </summary>
	protected virtual CharInfo[] GetAllyCharInfos()
	{
		return Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfos();
	}

	/// <summary>
	/// One fighter per living character, each on the slot of its index.
	/// </summary>
	protected List<BattleActor> SpawnParty(CharInfo[] charInfos, EActorSide side, Vector3 center)
	{
		List<BattleActor> spawned = new List<BattleActor>();
		for (int i = 0; charInfos != null && i < charInfos.Length && i < CommonDefine.MAX_DECKSLOT_COUNT; i++)
		{
			CharInfo charInfo = charInfos[i];
			if (charInfo == null || charInfo.IsDie())
			{
				continue;
			}
			BattleActor actor = SpawnActor(charInfo.CharacterData, charInfo, side, i, center);
			if (actor != null)
			{
				spawned.Add(actor);
			}
		}
		return spawned;
	}

	/// <summary>
	/// Spawns the monsters of a dungeon block's group, the first MAX_MONSTERSLOT_COUNT of them; the
	/// map's battle, set up after the allies, then takes each side's buffs and the speed-up choice
	/// (this system woke with the map, before the player chose).
	/// </summary>
	public virtual void InitMonsterActor(uint monsterGroupID, BlockDropInfo blockDropInfo)
	{
		DataMonsterGroup group = DataMonsterGroup.GetByID(monsterGroupID);
		if (group == null)
		{
			Debug.LogError("Not Exist MonsterGroup : " + monsterGroupID);
			return;
		}
		SpawnMonsterGroup(group, battleBound.center);
		SetNationAndPartySkills();
		battleTimeScale = GameDataManager.Instance.IsSpeedUp() ? SPEEDUP_TIME_SCALE : 1f;
	}

	protected List<BattleActor> SpawnMonsterGroup(DataMonsterGroup group, Vector3 center)
	{
		List<BattleActor> spawned = new List<BattleActor>();
		int count = Mathf.Min(group.GetMONSTER_IDCount(), CommonDefine.MAX_MONSTERSLOT_COUNT);
		for (int i = 0; i < count; i++)
		{
			BattleActor actor = SpawnActor(group.GetMONSTER_ID(i), null, EActorSide.Enemy, i, center);
			if (actor != null)
			{
				spawned.Add(actor);
			}
		}
		return spawned;
	}

	/// <summary>
	/// Test battle: allies and enemies from actor infos (enum id, level and up to three skills),
	/// or the enemies of a monster group when no enemy infos are given.
	/// </summary>
	public virtual void InitForTest(string dungeonID, TestPlayBattle.ActorInfo[] allyInfos, TestPlayBattle.ActorInfo[] enemyInfos, string monsterGroupID)
	{
		RemoveAllActors();
		for (int i = 0; allyInfos != null && i < allyInfos.Length; i++)
		{
			SpawnTestActor(allyInfos[i], EActorSide.Ally, i);
		}

		if (enemyInfos != null && enemyInfos.Length > 0)
		{
			for (int i = 0; i < enemyInfos.Length; i++)
			{
				SpawnTestActor(enemyInfos[i], EActorSide.Enemy, i);
			}
		}
		else if (!string.IsNullOrEmpty(monsterGroupID))
		{
			DataMonsterGroup group = DataMonsterGroup.GetByEnumID(monsterGroupID);
			if (group != null)
			{
				SpawnMonsterGroup(group, battleBound.center);
			}
		}

		DataDungeon dungeon = string.IsNullOrEmpty(dungeonID) ? null : DataDungeon.GetByEnumID(dungeonID);
		if (dungeon != null)
		{
			SpawnBattlefield(dungeon.GetBATTLEGROUND_PREFAB_NAME());
		}
	}

	protected BattleActor SpawnTestActor(TestPlayBattle.ActorInfo info, EActorSide side, int slot)
	{
		DataActor data = DataActor.GetByEnumID(info.id);
		BattleActor actor = SpawnActor(data, null, side, slot, battleBound.center);
		if (actor == null)
		{
			return null;
		}
		if (info.level > 0)
		{
			// Without a CharInfo the skill level follows the level as in BattleActor.Init.
			actor.level = info.level;
			actor.RebuildSkillLevel(Mathf.Max(1, (int)(info.level * 1.286f)));
		}
		string[] skills = new string[] { info.skill1, info.skill2, info.skill3 };
		foreach (string skill in skills)
		{
			DataSkill dataSkill = string.IsNullOrEmpty(skill) ? null : DataSkill.GetByEnumID(skill);
			if (dataSkill != null)
			{
				actor.skillController.EquipSkill(dataSkill, Mathf.Max(1, actor.level));
			}
		}
		return actor;
	}

	/// <summary>
	/// Simulator: the home group fights on the ally side, the away group on the enemy side, and
	/// each fighter gets a fresh record.
	/// </summary>
	public void CreateSimulateActor(simulator.Versus versus)
	{
		RemoveAllActors();
		isSimulate = true;
		// The simulator sets its speed-up choice after this system woke: each of its fights takes it here.
		battleTimeScale = GameDataManager.Instance.IsSpeedUp() ? SPEEDUP_TIME_SCALE : 1f;

		PlayRecordInfo record = GameDataManager.Instance.GetPlayRecordInfo();
		for (int i = 0; i < record.simulateGroups.Length; i++)
		{
			record.simulateGroups[i] = new Dictionary<uint, simulator.Record>();
		}

		simulator.Group[] groups = new simulator.Group[] { versus.home, versus.away };
		for (int side = 0; side < groups.Length; side++)
		{
			if (groups[side] == null)
			{
				continue;
			}
			for (int i = 0; i < groups[side].list.Count; i++)
			{
				simulator.Tester tester = groups[side].list[i];
				BattleActor actor = SpawnActor(tester.info.CharacterData, tester.info, (EActorSide)side, i, battleBound.center);
				if (actor != null)
				{
					actor.autoReadySkill = tester.isAutoSkill;
				}
			}
		}
	}

	public void DeleteSimulateActor()
	{
		RemoveAllActors();
	}

	public void ForceChangeStateAll(string state)
	{
		foreach (BattleActor actor in actorList)
		{
			if (actor != null && actor.isAlive)
			{
				actor.ForceChangeState(state);
			}
		}
	}

	public virtual void OnReadyBattleActors()
	{
		ForceChangeStateAll("Ready");
	}

	/// <summary>
	/// Starts the fight: actors go to Idle, battle-start skills fire and each side picks its first
	/// common target.
	/// </summary>
	public virtual void OnStartBattleActors()
	{
		isEndBattle = false;
		IsPlayableBattle = true;
		IsPauseBattle = false;

		foreach (BattleActor actor in actorList)
		{
			if (actor != null && actor.isAlive && actor.gameObject.activeInHierarchy)
			{
				actor.isReadyForBattle = false;
				actor.ChangeState("Idle");
			}
		}

		BroadcastBattleTrigger(EBattleTrigger.BTR_BattleStart, null, null);
		PickCommonTarget(EActorSide.Ally);
		PickCommonTarget(EActorSide.Enemy);
		RestoreBattleTimeScale();
	}

	/// <summary>
	/// True once no living actor is still walking to its point.
	/// </summary>
	public bool CheckStartBattle()
	{
		foreach (BattleActor actor in actorList)
		{
			if (actor != null && actor.isAlive && actor.gameObject.activeInHierarchy && actor.stateManager.currentName == "MoveToPoint")
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Walks the living allies to their slots at the given x offset.
	/// </summary>
	protected virtual void OnAllyMoveToBattlePoint(float offsetX)
	{
		foreach (BattleActor ally in allyList)
		{
			if (ally != null && ally.isAlive && ally.gameObject.activeInHierarchy)
			{
				Vector3 slotPoint = ally.startPoint - battleBound.center;
				ally.movePoint = new Vector3(offsetX + slotPoint.x, slotPoint.y, slotPoint.z);
				ally.ForceChangeState("MoveToPoint");
			}
		}
	}

	public void OnChangeAutoPlay(bool isAuto)
	{
		foreach (BattleActor ally in allyList)
		{
			if (ally != null)
			{
				ally.autoReadySkill = isAuto;
			}
		}
	}

	protected virtual void OnSummonAlly()
	{
		if (summonAlly == null || !IsPlayableBattle)
		{
			return;
		}
		summonAlly.gameObject.SetActive(true);
		summonAlly.position = new Vector3(battleBound.LIMIT_LEFT_X * scaleFactor, 0f, 0f);
		summonAlly.ForceChangeState("Idle");
		summonAlly.OnBattleTrigger(EBattleTrigger.BTR_BattleStart, null, null);
		SpawnHealthEffect(summonAlly);
	}

	protected virtual void OnUnsummonAlly()
	{
		if (summonAlly == null)
		{
			return;
		}
		if (GetCommonTargetBySide(EActorSide.Enemy) == summonAlly)
		{
			commonTargets[(int)EActorSide.Enemy] = null;
		}
		summonAlly.SaveCharInfo();
		DespawnHealthEffect(summonAlly);
		summonAlly.gameObject.SetActive(false);
		ChangeCommonTargetOfSide(EActorSide.Enemy);
	}

	#endregion

	#region Targets

	/// <summary>
	/// The actor the given side attacks together.
	/// </summary>
	public BattleActor GetCommonTargetBySide(EActorSide side)
	{
		if ((int)side < 0 || (int)side >= commonTargets.Length)
		{
			return null;
		}
		return commonTargets[(int)side];
	}

	/// <summary>
	/// The actor's side's common target, picking a new one when it is gone.
	/// </summary>
	public BattleActor GetCommonTarget(BattleActor actor)
	{
		BattleActor target = GetCommonTargetBySide(actor.actorSide);
		if (!IsTargetable(target))
		{
			target = PickCommonTarget(actor.actorSide);
		}
		return target;
	}

	/// <summary>
	/// Picks a fresh common target for the actor's side and hands it to every fighter on that side.
	/// </summary>
	public void OnChangeCommonTarget(BattleActor actor)
	{
		if (actor == null)
		{
			return;
		}
		BattleActor previous = GetCommonTargetBySide(actor.actorSide);
		BattleActor target = PickCommonTarget(actor.actorSide);
		// A fighter keeps a living target of its own, as a provoker, and takes the new common
		// target otherwise.
		foreach (BattleActor member in GetSideList(actor.actorSide))
		{
			if (member == null || !member.isAlive)
			{
				continue;
			}
			if (member.targetActor == null || !member.targetActor.isAlive || member.targetActor == previous)
			{
				member.targetActor = target;
			}
		}
	}

	/// <summary>
	/// Waits a frame, so a fighter that has just joined is on the field, then lets the side pick
	/// again.
	/// </summary>
	public IEnumerator OnChangeCommonTargetBySide(EActorSide side)
	{
		yield return null;
		ChangeCommonTargetOfSide(side);
	}

	protected void ChangeCommonTargetOfSide(EActorSide side)
	{
		foreach (BattleActor member in GetSideList(side))
		{
			if (member != null && member.isAlive)
			{
				OnChangeCommonTarget(member);
				break;
			}
		}
	}

	/// <summary>
	/// The front-most living, targetable actor of the other side: the smallest x for the allies
	/// (who face right), the largest for the enemies.
	/// </summary>
	protected virtual BattleActor PickCommonTarget(EActorSide side)
	{
		BattleActor best = null;
		foreach (BattleActor candidate in GetSideList(GetOtherSide(side)))
		{
			if (!IsTargetable(candidate))
			{
				continue;
			}
			if (best == null ||
				(side == EActorSide.Ally && candidate.position.x < best.position.x) ||
				(side == EActorSide.Enemy && candidate.position.x > best.position.x))
			{
				best = candidate;
			}
		}
		commonTargets[(int)side] = best;
		return best;
	}

	protected bool IsTargetable(BattleActor actor)
	{
		return actor != null && actor.isAlive && !actor.isExceptTargeting && actor.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// The targets a skill takes from its data: the target group, the life state, attack type and
	/// role filters, the range, the stat compare and the target count.
	/// </summary>
	public BattleActor[] FindSkillTarget(BattleActor owner, DataSkill data)
	{
		if (owner == null || data == null)
		{
			return new BattleActor[0];
		}

		List<BattleActor> candidates = new List<BattleActor>();
		EActorSide otherSide = GetOtherSide(owner.actorSide);
		switch ((ETargetGroup)data.GetTARGET_GROUP())
		{
		case ETargetGroup.TG_Me:
			candidates.Add(owner);
			break;
		case ETargetGroup.TG_Ally:
			candidates.AddRange(GetSideList(owner.actorSide));
			break;
		case ETargetGroup.TG_AllyWithoutMe:
			candidates.AddRange(GetSideList(owner.actorSide));
			candidates.Remove(owner);
			break;
		case ETargetGroup.TG_Enemy:
			foreach (BattleActor enemy in GetSideList(otherSide))
			{
				if (enemy != null && !enemy.isExceptTargeting)
				{
					candidates.Add(enemy);
				}
			}
			break;
		case ETargetGroup.TG_CurrentTarget:
			if (owner.targetActor == null || !owner.targetActor.isAlive)
			{
				owner.UpdateNextTarget();
			}
			if (owner.targetActor != null)
			{
				candidates.Add(owner.targetActor);
			}
			break;
		case ETargetGroup.TG_AllWithoutMe:
			candidates.AddRange(actorList);
			candidates.Remove(owner);
			break;
		}

		ETargetState targetState = (ETargetState)data.GetTARGET_STATE();
		EAttackType attackType = (EAttackType)data.GetTARGET_ATTACK_TYPE();
		ERole role = (ERole)data.GetTARGET_ROLE_TYPE();
		float range = data.GetTARGET_RANGE() * scaleFactor;

		List<BattleActor> targets = new List<BattleActor>();
		foreach (BattleActor actor in candidates)
		{
			if (actor == null || !actor.gameObject.activeInHierarchy)
			{
				continue;
			}
			if ((targetState == ETargetState.TS_Alive || targetState == ETargetState.TS_None) && !actor.isAlive)
			{
				continue;
			}
			if (targetState == ETargetState.TS_Dead && actor.isAlive)
			{
				continue;
			}
			if (attackType != EAttackType.None && attackType != EAttackType.All && actor.atkType != attackType)
			{
				continue;
			}
			if (role != ERole.None && role != ERole.All && actor.roleType != role)
			{
				continue;
			}
			if (range > 0f && actor != owner && Mathf.Abs(actor.position.x - owner.position.x) > range)
			{
				continue;
			}
			if (!IsMatchCompare(actor, data))
			{
				continue;
			}
			targets.Add(actor);
		}

		// Nearest first, or by the compared stat for highest/lowest.
		ECompareFunction compare = (ECompareFunction)data.GetCOMPARE_FUNCTION();
		EReadCurrentStat stat = (EReadCurrentStat)data.GetCOMPARE_STAT();
		if (stat != EReadCurrentStat.RCS_None && compare == ECompareFunction.CF_Highest)
		{
			targets.Sort((a, b) => b.ReadCurrentStat(stat).CompareTo(a.ReadCurrentStat(stat)));
		}
		else if (stat != EReadCurrentStat.RCS_None && compare == ECompareFunction.CF_Lowest)
		{
			targets.Sort((a, b) => a.ReadCurrentStat(stat).CompareTo(b.ReadCurrentStat(stat)));
		}
		else
		{
			targets.Sort((a, b) => Mathf.Abs(a.position.x - owner.position.x).CompareTo(Mathf.Abs(b.position.x - owner.position.x)));
		}

		int count = data.GetADD_TARGET_NUM();
		if (count > 0 && targets.Count > count)
		{
			targets.RemoveRange(count, targets.Count - count);
		}
		else if (count <= 0 && (compare == ECompareFunction.CF_Highest || compare == ECompareFunction.CF_Lowest) && targets.Count > 1)
		{
			targets.RemoveRange(1, targets.Count - 1);
		}

		return targets.ToArray();
	}

	protected static bool IsMatchCompare(BattleActor actor, DataSkill data)
	{
		EReadCurrentStat stat = (EReadCurrentStat)data.GetCOMPARE_STAT();
		if (stat == EReadCurrentStat.RCS_None)
		{
			return true;
		}
		float value = actor.ReadCurrentStat(stat);
		float compareValue = data.GetCOMPARE_VALUE();
		switch ((ECompareFunction)data.GetCOMPARE_FUNCTION())
		{
		case ECompareFunction.CF_Equal:
			return Mathf.Approximately(value, compareValue);
		case ECompareFunction.CF_NotEqual:
			return !Mathf.Approximately(value, compareValue);
		case ECompareFunction.CF_Less:
			return value < compareValue;
		case ECompareFunction.CF_LessEqual:
			return value <= compareValue;
		case ECompareFunction.CF_Greater:
			return value > compareValue;
		case ECompareFunction.CF_GreaterEqual:
			return value >= compareValue;
		}
		return true;
	}

	/// <summary>
	/// The camera follows its current target while it lives, else the front-most living ally.
	/// </summary>
	public BattleActor FindCameraTarget(BattleActor currentTarget)
	{
		if (currentTarget != null && currentTarget.isAlive && currentTarget.gameObject.activeInHierarchy)
		{
			return currentTarget;
		}
		BattleActor best = null;
		foreach (BattleActor ally in allyList)
		{
			if (IsTargetable(ally) && (best == null || ally.position.x > best.position.x))
			{
				best = ally;
			}
		}
		return best;
	}

	#endregion

	#region Skills

	/// <summary>
	/// A main active skill locks the others out until it ends.
	/// </summary>
	public void OnPlaySkillLockOn(BattleActor actor)
	{
		skillLockActor = actor;
	}

	public void OnPlaySkillLockOff(BattleActor actor)
	{
		if (skillLockActor == actor)
		{
			skillLockActor = null;
		}
	}

	public bool IsPlaySkillLockOn()
	{
		if (skillLockActor != null && (!skillLockActor.isAlive || !skillLockActor.gameObject.activeInHierarchy))
		{
			skillLockActor = null;
		}
		return skillLockActor != null;
	}

	/// <summary>
	/// Shows the skill banner and, for a focused skill, slows everyone else down and zooms on the
	/// caster until its bullet time is stopped.
	/// </summary>
	public virtual void PlaySkillOn(BattleActor actor, DataSkill dataSkill, bool isFocus)
	{
		if (dataSkill != null && actor.actorSide == EActorSide.Ally)
		{
			Messenger<uint>.Broadcast("OnPlaySkillUIEffect", dataSkill.GetID(), MessengerMode.DONT_REQUIRE_LISTENER);
		}
		if (isFocus && !IsPauseBattle)
		{
			bulletTimeActor = actor;
			actor.IgnoreTimeScale = true;
			Time.timeScale = BULLET_TIME_SCALE;
			Messenger.Broadcast("OnRefreshTimeScale", MessengerMode.DONT_REQUIRE_LISTENER);
			if (cameraController != null)
			{
				cameraController.ZoomTarget(actor);
			}
		}
	}

	public virtual void PlaySkillOff(BattleActor actor)
	{
		Messenger.Broadcast("OnDisableSkillUIEffect", MessengerMode.DONT_REQUIRE_LISTENER);
		StopBulletTime(actor);
		OnPlaySkillLockOff(actor);
	}

	public void StopBulletTime(BattleActor actor)
	{
		if (bulletTimeActor == null || bulletTimeActor != actor)
		{
			return;
		}
		bulletTimeActor.IgnoreTimeScale = false;
		bulletTimeActor = null;
		ShowFrontObjects();
		if (cameraController != null)
		{
			cameraController.Unlock();
			cameraController.GetBattleCamera().ZoomOut();
		}
		if (!IsPauseBattle)
		{
			RestoreBattleTimeScale();
		}
	}

	/// <summary>
	/// The name that "#cast" in an animation event stands for: the cast effect of the skill the
	/// player's actor is casting.
	/// </summary>
	public string GetCastEffectNameByAnimationPlayer(AnimationPlayer player)
	{
		foreach (BattleActor actor in actorList)
		{
			if (actor != null && actor.animPlayer == player && actor.castedData != null)
			{
				return actor.castedData.GetCAST_EFFECT();
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Party and nation skills wait here until the ready screen buffs each side.
	/// </summary>
	protected List<KeyValuePair<DataSkill, int>> allyBuffSkills = new List<KeyValuePair<DataSkill, int>>();
	protected List<KeyValuePair<DataSkill, int>> enemyBuffSkills = new List<KeyValuePair<DataSkill, int>>();

	/// <summary>
	/// Collects the user's nation skills for the allies and each side's party skill.
	/// </summary>
	public virtual void SetNationAndPartySkills()
	{
		allyBuffSkills.Clear();
		enemyBuffSkills.Clear();

		UserInfo userInfo = Root.Instance.UserInfo;
		if (userInfo == null)
		{
			return;
		}
		foreach (DataSkill skill in userInfo.GetHaveNationSkillList())
		{
			int level = userInfo.GetNationSkillLevelById(skill.GetID());
			if (level > 0)
			{
				allyBuffSkills.Add(new KeyValuePair<DataSkill, int>(skill, level));
			}
		}

		// Each side's party skill is the group its own fighters make (the raid's parties, the island's
		// deck, a rival's heroes), so the fighters are spawned first.
		DataSkill party = DataSkill.GetByID(GameHelper.GetAppliedPartySkillIDByBattleActorList(allyList));
		if (party != null)
		{
			allyBuffSkills.Add(new KeyValuePair<DataSkill, int>(party, 1));
		}
		party = DataSkill.GetByID(GameHelper.GetAppliedPartySkillIDByBattleActorList(enemyList));
		if (party != null)
		{
			enemyBuffSkills.Add(new KeyValuePair<DataSkill, int>(party, 1));
		}
	}

	protected void OnBuffAlly()
	{
		ApplyBuffSkills(allyList, allyBuffSkills);
	}

	protected void OnBuffEnemy()
	{
		ApplyBuffSkills(enemyList, enemyBuffSkills);
	}

	protected void ApplyBuffSkills(List<BattleActor> side, List<KeyValuePair<DataSkill, int>> skills)
	{
		foreach (BattleActor actor in side)
		{
			if (actor == null || !actor.isAlive)
			{
				continue;
			}
			foreach (KeyValuePair<DataSkill, int> skill in skills)
			{
				actor.skillController.AddActiveSkill(null, skill.Key, skill.Value);
			}
		}
	}

	/// <summary>
	/// Preloads every skill and cast effect of the fighters into the effect pool.
	/// </summary>
	public void SpawnSkillEffectsForCache()
	{
		HashSet<string> names = new HashSet<string>();
		foreach (BattleActor actor in actorList)
		{
			if (actor == null || actor.actorData == null)
			{
				continue;
			}
			for (int i = 0; i < actor.actorData.GetSKILL_IDCount(); i++)
			{
				DataSkill skill = actor.actorData.GetSKILL_ID(i);
				if (skill == null)
				{
					continue;
				}
				names.Add(skill.GetCAST_EFFECT());
				names.Add(skill.GetRECEIVER_EFFECT());
			}
		}
		foreach (string name in names)
		{
			if (!string.IsNullOrEmpty(name) && !name.EndsWith("_"))
			{
				ResourceHelper.Load("Prefab/Effect/Play/" + name);
			}
		}
	}

	#endregion

	#region Time

	public float GetBattleTimeScale()
	{
		return battleTimeScale;
	}

	public void SetBattleTimeScale(float timeScale)
	{
		battleTimeScale = timeScale;
		Time.timeScale = timeScale;
		Messenger.Broadcast("OnRefreshTimeScale", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public void RestoreBattleTimeScale()
	{
		Time.timeScale = battleTimeScale;
		Messenger.Broadcast("OnRefreshTimeScale", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public void PauseTimeScale()
	{
		Time.timeScale = 0f;
		Messenger.Broadcast("OnRefreshTimeScale", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Normal speed for the result screens; the speed-up choice stays for the next battle.
	/// </summary>
	public void SetDefaultTimeScale()
	{
		Time.timeScale = 1f;
		Messenger.Broadcast("OnRefreshTimeScale", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public void ResetBattleTimeScale()
	{
		battleTimeScale = 1f;
		SetDefaultTimeScale();
	}

	protected void OnChangeSpeedUp(bool isSpeedUp)
	{
		battleTimeScale = isSpeedUp ? SPEEDUP_TIME_SCALE : 1f;
		if (IsPlayableBattle && !IsPauseBattle && bulletTimeActor == null)
		{
			RestoreBattleTimeScale();
		}
	}

	/// <summary>
	/// Freezes the game for stopTime real seconds on a heavy hit, unless it is paused.
	/// </summary>
	public IEnumerator HitStopOnTimeScale(float stopTime)
	{
		if (IsPauseBattle || Time.timeScale <= 0f || bulletTimeActor != null)
		{
			yield break;
		}
		Time.timeScale = HITSTOP_TIME_SCALE;
		yield return StartCoroutine(TimeHelper.WaitForRealSeconds(stopTime));
		if (!IsPauseBattle && bulletTimeActor == null && Time.timeScale > 0f)
		{
			RestoreBattleTimeScale();
		}
	}

	#endregion

	#region Field and camera

	public float GetBattlePointOffest()
	{
		return battlePointOffset;
	}

	public BattleCameraController GetCameraController()
	{
		return cameraController;
	}

	public BattleCamera GetBattleCamera()
	{
		return cameraController != null ? cameraController.GetBattleCamera() : null;
	}

	public Camera GetUICamera()
	{
		return uiCamera;
	}

	/// <summary>
	/// Points the camera at the front-most ally.
	/// </summary>
	public void SetupCamera()
	{
		if (cameraController == null)
		{
			return;
		}
		BattleActor target = FindCameraTarget(null);
		if (target != null)
		{
			cameraController.SetPosition(target);
			cameraController.SetTarget(target);
		}
	}

	public void HideFrontObjects()
	{
		foreach (GameObject go in frontObjects)
		{
			if (go != null)
			{
				go.SetActive(false);
			}
		}
	}

	protected void ShowFrontObjects()
	{
		foreach (GameObject go in frontObjects)
		{
			if (go != null)
			{
				go.SetActive(true);
			}
		}
	}

	/// <summary>
	/// An object an animation event switches, found by name among those tagged
	/// AnimationActiveTarget.
	/// </summary>
	public GameObject GetAnimationActiveTarget(string name)
	{
		foreach (GameObject go in GameObjectHelper.FindGameObjectsWithTag("AnimationActiveTarget"))
		{
			if (go != null && go.name == name)
			{
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the ground with the named battleground prefab.
	/// </summary>
	public GameObject SpawnBattlefieldByName(string name)
	{
		if (battleGround != null)
		{
			Destroy(battleGround);
			battleGround = null;
		}
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		battleGround = ResourceHelper.Load(PathDefine.BATTLE_GROUND + name, true) as GameObject;
		if (battleGround != null)
		{
			battleGround.name = name;
			battleGround.transform.parent = battleGroundRoot;
			battleGround.transform.localPosition = Vector3.zero;
		}
		return battleGround;
	}

	public void SpawnBattlefield(string name)
	{
		SpawnBattlefieldByName(name);
	}

	/// <summary>
	/// Shows the actor's health bar, loading it the first time.
	/// </summary>
	public void SpawnHealthEffect(BattleActor actor)
	{
		if (actor.transUIHp == null)
		{
			GameObject hp = ResourceHelper.Load("Prefab/Effect/UI/UIBattleActorHP", true) as GameObject;
			GameObject circle = ResourceHelper.Load("Prefab/Effect/Play/Eff_CircleHealth", true) as GameObject;
			if (hp == null || circle == null)
			{
				return;
			}
			UIBattleActorHP uiHp = hp.GetComponent<UIBattleActorHP>();
			if (uiHp != null)
			{
				uiHp.Setup(actor);
			}
			UICircleHealth uiCircle = circle.GetComponent<UICircleHealth>();
			if (uiCircle != null)
			{
				uiCircle.Setup(actor);
			}
			circle.transform.parent = actor.transform;
			circle.transform.localPosition = Vector3.zero;
			actor.transUIHp = hp.transform;
			actor.transCircleHealth = circle.transform;
		}
		actor.transUIHp.gameObject.SetActive(true);
		actor.transCircleHealth.gameObject.SetActive(true);
	}

	public void DespawnHealthEffect(BattleActor actor)
	{
		if (actor.transUIHp != null)
		{
			actor.transUIHp.gameObject.SetActive(false);
		}
		if (actor.transCircleHealth != null)
		{
			actor.transCircleHealth.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Leaves the battle: the actors and the ground go, the field and the time scale are reset.
	/// </summary>
	public virtual void Release()
	{
		RemoveAllActors();
		if (battleGround != null)
		{
			Destroy(battleGround);
			battleGround = null;
		}
		IsPlayableBattle = false;
		IsPauseBattle = false;
		battleBound.center = Vector3.zero;
		SetDefaultTimeScale();
	}

	#endregion
}
