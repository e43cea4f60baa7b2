using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A raid: up to three parties against the dungeon's raid boss. Each party has its own row of
/// sockets on the boss (low, mid and high, one column per party); the party's fighters stand at
/// and aim for that column. The end goes to PlayRaid as Result with the EBattleResultType number.
/// </summary>
public class BattleSystemRaid : BattleSystem
{
	public static new BattleSystemRaid Instance
	{
		get { return BattleSystem.Instance as BattleSystemRaid; }
	}

	protected BattleActorRaidMonster raidMonster;

	/// <summary>
	/// In a multi raid, the party of this user, whose play goes to the other users; -1 otherwise.
	/// </summary>
	protected int myPartyIndex = -1;
	protected List<int> sentStatus = new List<int>();

	protected override void OnEnable()
	{
		base.OnEnable();
		Messenger<string>.AddListener("OnChangeRaidMonsterState", OnChangeRaidMonsterState);
		Messenger<BattleActor, EquipSkill>.AddListener("OnUsedEqupSkill", OnUsedEqupSkill);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Messenger<string>.RemoveListener("OnChangeRaidMonsterState", OnChangeRaidMonsterState);
		Messenger<BattleActor, EquipSkill>.RemoveListener("OnUsedEqupSkill", OnUsedEqupSkill);
	}

	/// <summary>
	/// In a multi raid, the hp of the user's own party goes to the other users each time it
	/// changes, with the boss's pattern step and hp.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (myPartyIndex < 0 || !IsPlayableBattle || raidMonster == null)
		{
			return;
		}
		List<int> status = allyList.FindAll(actor => actor.partyIndex == myPartyIndex).ConvertAll(actor => actor.hp);
		if (!status.SequenceEqual(sentStatus))
		{
			sentStatus = status;
			NetworkManager.BattleInterface.SendPlayBattleP2PPacket_Status(status, raidMonster.GetCurrentActionSeq(), raidMonster.hp);
		}
	}

	/// <summary>
	/// The raid screen's ready sequence moves the boss on ("Show" once the parties stand ready).
	/// </summary>
	protected void OnChangeRaidMonsterState(string state)
	{
		if (raidMonster != null && raidMonster.isAlive)
		{
			raidMonster.ChangeState(state);
		}
	}

	/// <summary>
	/// Builds the raid of a dungeon: its ground, the parties and the boss.
	/// </summary>
	public IEnumerator CreateBattleSystem(uint dungeonID)
	{
		DataDungeon dungeon = DataDungeon.GetByID(dungeonID);
		RemoveAllActors();
		battlePlayTime = 0f;
		if (dungeon != null)
		{
			SpawnBattlefieldByName(dungeon.GetBATTLEGROUND_PREFAB_NAME());
		}
		yield return null;

		InitAllyActor();
		yield return null;

		if (dungeon != null)
		{
			SpawnRaidMonster(dungeon.GetDUNGEON_BOSS_MONSTER_ID());
		}
		SetNationAndPartySkills();
		SpawnSkillEffectsForCache();
		SetupCamera();
	}

	/// <summary>
	/// Test raid: one party from the actor infos against the dungeon's boss.
	/// </summary>
	public void InitForTest(string dungeonID, TestPlayBattle.ActorInfo[] allyInfos)
	{
		RemoveAllActors();
		for (int i = 0; allyInfos != null && i < allyInfos.Length; i++)
		{
			SpawnTestActor(allyInfos[i], EActorSide.Ally, i);
		}
		DataDungeon dungeon = DataDungeon.GetByEnumID(dungeonID);
		if (dungeon != null)
		{
			SpawnBattlefieldByName(dungeon.GetBATTLEGROUND_PREFAB_NAME());
			SpawnRaidMonster(dungeon.GetDUNGEON_BOSS_MONSTER_ID());
		}
		ForceChangeStateAll("Ready");
	}

	/// <summary>
	/// The parties of the raid mode: each user of a multi raid, or each single raid party, in list
	/// order.
	/// </summary>
	public override void InitAllyActor()
	{
		RaidInfo raidInfo = GameDataManager.Instance.GetRaidInfo();
		myPartyIndex = -1;
		sentStatus.Clear();
		List<CharInfo[]> parties = new List<CharInfo[]>();
		if (raidInfo.mode == RaidInfo.Mode.Single)
		{
			foreach (UISingleRaid.RaidPartyInfo party in raidInfo.listRaidSinglePartyInfo)
			{
				parties.Add(party.charInfos);
			}
		}
		else if (raidInfo.mode == RaidInfo.Mode.Guild)
		{
			// A guild raid fights with the member's guild raid deck (the raid screen shows its skills).
			parties.Add(GuildDef.Member.instance.raid.deck.GetCharInfos());
		}
		else if (raidInfo.listRaidPartyInfo != null)
		{
			foreach (UIRaid.RaidPartyInfo party in raidInfo.listRaidPartyInfo)
			{
				if (party.userKey == (int)Root.Instance.UserInfo.Key)
				{
					myPartyIndex = parties.Count;
				}
				parties.Add(party.charInfos);
			}
		}
		if (parties.Count == 0)
		{
			parties.Add(GetAllyCharInfos());
		}

		for (int p = 0; p < parties.Count && p < CommonDefine.MAX_RAIDPARTY_COUNT; p++)
		{
			// Each party stands on its own depth line.
			Vector3 center = new Vector3(0f, 0f, (p - 1) * battleBound.depth / CommonDefine.MAX_RAIDPARTY_COUNT);
			foreach (BattleActor actor in SpawnParty(parties[p], EActorSide.Ally, center))
			{
				actor.partyIndex = p;
			}
		}
	}

	protected void SpawnRaidMonster(DataActor data)
	{
		isSpawningRaidMonster = true;
		BattleActor actor = SpawnActor(data, null, EActorSide.Enemy, 0, battleBound.center);
		isSpawningRaidMonster = false;
		raidMonster = actor as BattleActorRaidMonster;
	}

	protected bool isSpawningRaidMonster;

	protected override BattleActor AddActorComponent(GameObject wrapper, DataActor data)
	{
		if (isSpawningRaidMonster)
		{
			// The spider queen boss runs its own attack script.
			if (DataActor.GetEnumIDByID(data.GetID()).ToUpper().Contains("SPIDERQUEEN"))
			{
				return wrapper.AddComponent<BattleActorRaidSpiderQueen>();
			}
			return wrapper.AddComponent<BattleActorRaidMonster>();
		}
		return base.AddActorComponent(wrapper, data);
	}

	public int GetRaidPartyIndex(BattleActor actor)
	{
		if (actor == null)
		{
			return 0;
		}
		return Mathf.Clamp(actor.partyIndex, 0, CommonDefine.MAX_RAIDPARTY_COUNT - 1);
	}

	/// <summary>
	/// Turns a plain socket on the boss into the sender's party column: low, mid and high become
	/// RaidLow, RaidMid and RaidHigh of the party.
	/// </summary>
	public ESocketId GetTargetRaidSocket(BattleActor sender, ESocketId socketId)
	{
		int index = GetRaidPartyIndex(sender);
		switch (socketId)
		{
		case ESocketId.Low:
			return ESocketId.RaidLow1 + index;
		case ESocketId.Mid:
			return ESocketId.RaidMid1 + index;
		case ESocketId.High:
			return ESocketId.RaidHigh1 + index;
		}
		return socketId;
	}

	/// <summary>
	/// Where the actor's party hits the boss: the low socket of its column.
	/// </summary>
	public Vector3 GetRaidAttackPosition(BattleActor actor)
	{
		if (raidMonster == null)
		{
			return actor.position;
		}
		Transform socket = raidMonster.sockets[(int)GetTargetRaidSocket(actor, ESocketId.Low)];
		return socket != null ? socket.position : raidMonster.position;
	}

	/// <summary>
	/// The server reports the boss killed: it falls and the parties cheer.
	/// </summary>
	public void OnKillRaidMonster()
	{
		isEndBattle = true;
		if (raidMonster != null && raidMonster.isAlive)
		{
			raidMonster.hp = 0;
			raidMonster.ForceChangeState("Dead");
		}
		PlayWinners(allyList);
	}

	/// <summary>
	/// A skill used by the user's own party in a multi raid goes to the other users.
	/// </summary>
	protected void OnUsedEqupSkill(BattleActor actor, EquipSkill skill)
	{
		if (myPartyIndex >= 0 && actor.actorSide == EActorSide.Ally && actor.partyIndex == myPartyIndex)
		{
			NetworkManager.BattleInterface.SendPlayBattleP2PPacket_UseSkill((int)actor.GetCharInfo().Key, raidMonster.hp, skill.dataSkill.GetID());
		}
	}

	/// <summary>
	/// The boss killed here is told to the other users of a multi raid before the result.
	/// </summary>
	protected override void OnEndBattle(bool isWin)
	{
		IsPlayableBattle = false;
		if (isWin && myPartyIndex >= 0)
		{
			NetworkManager.BattleInterface.SendPlayBattleP2PPacket_KilledRaidMonster();
		}
		PlayWinners(isWin ? allyList : enemyList);
		Messenger<PlayRaid.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayRaid.EPlayState.Result, ((int)(isWin ? EBattleResultType.Win : EBattleResultType.Lose)).ToString(), string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public override void Release()
	{
		base.Release();
		raidMonster = null;
	}
}
