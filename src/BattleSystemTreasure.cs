using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A treasure island fight: the island deck against the current island enemy. Both sides keep
/// the hp they left the last fight with, and hand it back to TreasureIslandInfo at the end. The
/// end goes to PlayTreasure as Result with the EArenaResultType number.
/// </summary>
public class BattleSystemTreasure : BattleSystemArena
{
	public string treasureGroundName = "BattleGroundTreasure";

	protected TreasureIslandInfo TreasureIsland
	{
		get { return Root.Instance.UserInfo.TreasureIslandInfo; }
	}

	/// <summary>
	/// The island deck, each fighter at its saved hp rate and skill cooldown.
	/// </summary>
	public override void InitAllyActor()
	{
		foreach (TreasureIslandInfo.MyCharacterInfo myInfo in TreasureIsland.GetMyCharInfoInDeck())
		{
			CharInfo charInfo = myInfo.GetCharInfo();
			if (charInfo == null || myInfo.hpRate <= 0f)
			{
				continue;
			}
			BattleActor actor = SpawnActor(charInfo.CharacterData, charInfo, EActorSide.Ally, myInfo.slotNo, battleBound.center);
			if (actor == null)
			{
				continue;
			}
			actor.hp = Mathf.Max(1, (int)(actor.maxHp * myInfo.hpRate));
			charInfo.Hp = actor.hp;
			charInfo.SetCooldownTimer(0, myInfo.cooltime);
		}
	}

	/// <summary>
	/// The current island enemy, each fighter at its saved hp (0 means untouched).
	/// </summary>
	public override void InitEnemyActor()
	{
		TreasureIslandInfo.EnemyUserInfo enemyUser = TreasureIsland.GetCurrentEnemyUserInfo();
		if (enemyUser == null)
		{
			return;
		}
		for (int i = 0; i < enemyUser.enemyCharacterInfo.Length; i++)
		{
			TreasureIslandInfo.EnemyCharacterInfo enemyInfo = enemyUser.enemyCharacterInfo[i];
			if (enemyInfo == null || enemyInfo.data == null)
			{
				continue;
			}
			CharInfo charInfo = enemyInfo.GetCharInfo();
			BattleActor actor = SpawnActor(enemyInfo.data, charInfo, EActorSide.Enemy, i, battleBound.center);
			if (actor != null && enemyInfo.hp > 0)
			{
				actor.hp = Mathf.Min(enemyInfo.hp, actor.maxHp);
				charInfo.Hp = actor.hp;
			}
		}
	}

	public void SpawnBattleGround()
	{
		SpawnBattlefieldByName(treasureGroundName);
	}

	/// <summary>
	/// Writes back what is left: each ally's hp rate and first skill cooldown, each enemy's hp. A
	/// beaten enemy is left with none.
	/// </summary>
	public void UpdateTreasureIslandInfo(EArenaResultType result)
	{
		foreach (BattleActor ally in allyList)
		{
			CharInfo charInfo = ally == null ? null : ally.GetCharInfo();
			TreasureIslandInfo.MyCharacterInfo myInfo = charInfo == null ? null : TreasureIsland.GetUsedMyCharacterInfo(charInfo.Key);
			if (myInfo == null)
			{
				continue;
			}
			myInfo.hpRate = ally.maxHp > 0 ? (float)ally.hp / ally.maxHp : 0f;
			EquipSkill skill = ally.skillController.GetSkillByIndex(0);
			myInfo.cooltime = skill == null ? 0f : Mathf.Max(0f, skill.CooldownTimer);
		}

		TreasureIslandInfo.EnemyUserInfo enemyUser = TreasureIsland.GetCurrentEnemyUserInfo();
		if (enemyUser == null)
		{
			return;
		}
		foreach (BattleActor enemy in enemyList)
		{
			if (enemy == null || enemy.index < 0 || enemy.index >= enemyUser.enemyCharacterInfo.Length || enemyUser.enemyCharacterInfo[enemy.index] == null)
			{
				continue;
			}
			TreasureIslandInfo.EnemyCharacterInfo enemyInfo = enemyUser.enemyCharacterInfo[enemy.index];
			enemyInfo.hp = result == EArenaResultType.Win ? 0 : enemy.hp;
			EquipSkill skill = enemy.skillController.GetSkillByIndex(0);
			enemyInfo.cooltime = skill == null ? 0f : Mathf.Max(0f, skill.CooldownTimer);
		}
	}

	protected override void ReportEnd(bool isWin)
	{
		Messenger<PlayTreasure.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTreasure.EPlayState.Result, ((int)(isWin ? EArenaResultType.Win : EArenaResultType.Lose)).ToString(), string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
