/*
 * Stat-changing skill. Each successful Apply adds applyValue[i] to every stat the data lists and
 * counts the application, and Release subtracts value times count. Non-buffs are blocked by
 * invincibility or skill immunity, and debuffs by debuff immunity. A failed hit check blocks any
 * of them. A blocked Apply changes no stat.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillStatus : ActiveSkill
{
	/// <summary>
	/// Number of successful Applys; Release multiplies by it to undo every stack. Example: a value
	/// of 10 applied 3 times adds 30, and release subtracts 10 * 3 = 30.
	/// </summary>
	private int applyCount;

	public SkillStatus( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
		Debug.LogError("SkillStatus : " + data.GetNAME());
	}

	public override bool IsApplySkill()
	{
		// Buffs skip the invincible and skill-immune block.
		if( isBuff == false )
		{
			if( owner.isInvincible || owner.isSkillImmune )
			{
				owner.SpawnEffect( "Eff_ImmuneTag", ESocketId.High, false, true, true, false );
				return false;
			}
		}

		if( isDebuff && owner.isDebuffImmune )
		{
			owner.SpawnEffect( "Eff_ImmuneTag", ESocketId.High, false, true, true, false );
			return false;
		}

		// 명중 불일치
		if( IsApplyHitSkill() == false )
		{
			owner.SpawnEffect("Eff_Miss", ESocketId.High, false, true, true, false );
			return false;
		}

		return true;
	}

	public override bool Apply()
	{
		if( IsApplySkill() == false )
			return false;

		base.Apply();

		for( int i=0; i<data.GetAPPLY_STATCount(); ++i )
		{
			EAppliableStat stat = (EAppliableStat)data.GetAPPLY_STAT( i );
			owner.AddCurrentStat( stat, applyValue[i] );
		}

		owner.forceDamageEvent = true;

		if( owner.isAlive && !owner.isDamageStateImmune )
		{
            // The reaction state changes only for a living owner that isn't damage-state immune
            // and isn't ready; SRT_None changes nothing.
            if (!owner.isReady)
            {
                ESkillReactionType reactionType = (ESkillReactionType) data.GetREACTION_TYPE();
                switch (reactionType)
                {
                    case ESkillReactionType.SRT_Knockback:
                        owner.ChangeState("Knockback");
                        break;
                    case ESkillReactionType.SRT_Damaged:
                        owner.ChangeState("Damage");
                        break;
                    case ESkillReactionType.SRT_None:
                        break;
                }
            }
		}

		applyCount++;

		return true;
	}

	public override void Release()
	{
		base.Release();

		// Undoes each stat by index i in the same order as Apply, so it depends on applyValue[i]
		// being the amount each stack added.
		for( int i=0; i<data.GetAPPLY_STATCount(); ++i )
		{
			EAppliableStat stat = (EAppliableStat)data.GetAPPLY_STAT( i );

			// 빠지는 값은 -로
			owner.AddCurrentStat( stat, -applyValue[i] * applyCount );
		}
	}
}
