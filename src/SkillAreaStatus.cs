/*
 * Area stat skill. On apply, it adds each configured stat, using the matching applyValue, to the
 * owner and to nearby actors on its side, and records every target. It may also push each target
 * into a knockback or damage state. Release subtracts the same amounts from every recorded target.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillAreaStatus : ActiveSkill
{
	/// <summary>
	/// Holds one entry per application, so a target reached on several ticks appears several times.
	/// </summary>
	private List<BattleActor> appliedTargets = new List<BattleActor>();
	
	public List<BattleActor> targetList;
	public SkillAreaStatus(BattleActor owner, BattleActor sender, DataSkill data, int skillLevel)
        : base(owner, sender, data, skillLevel)
    {

    }

    /// <summary>
    /// Non-buffs are blocked by invincibility or skill immunity, and debuffs are also blocked by
    /// debuff immunity.
    /// </summary>
    public override bool IsApplySkill()
    {
		// 버프가 아닐때 체크
		if (this.isBuff == false)
		{
			if(this.owner.isInvincible || this.owner.isSkillImmune)
			{
				owner.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true);
				return false;
			}
		}

        if (this.isDebuff && owner.isDebuffImmune)
        {
			owner.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true);

            return false;
        }

        return true;
    }

    public override bool Apply()
    {
        if (!this.IsApplySkill())
        {
            return false;
		}

		base.Apply();

        float sendRange = applyValue[3];
        targetList = BattleSystem.Instance.FindAllyByDistance(owner, owner.actorSide, sendRange);
        targetList.Add(owner);   //OWNER포함

        foreach (BattleActor target in targetList)
        {
            for (int i = 0; i < this.data.GetAPPLY_STATCount(); ++i)
            {
                EAppliableStat applyStat = (EAppliableStat)data.GetAPPLY_STAT(i);
				// Stat i uses applyValue[i].
				target.AddCurrentStat(applyStat, applyValue[i]);
            }

			target.forceDamageEvent = true;
			appliedTargets.Add(target);

            // A reaction state is forced only on living targets that are not immune to damage
            // states and not in the ready state.
            if (target.isAlive && !target.isDamageStateImmune && !target.isReady)
			{
				ESkillReactionType reaction = (ESkillReactionType)data.GetREACTION_TYPE();
				switch(reaction)
				{
					case ESkillReactionType.SRT_Knockback:
						target.ChangeState("Knockback");
					break;
					case ESkillReactionType.SRT_Damaged:
						target.ChangeState("Damage");
					break;
					case ESkillReactionType.SRT_None:
					break;
				}
			}
        }

        return true;
    }
	
	public override void Release()
	{
		base.Release();
		
		foreach (BattleActor target in appliedTargets)
        {
			
			for (int i = 0; i < this.data.GetAPPLY_STATCount(); ++i)
            {
				EAppliableStat applyStat = (EAppliableStat)data.GetAPPLY_STAT(i);
				// Reverses each recorded application once. For example, +5 applied 3 times is undone with -15.
				target.AddCurrentStat(applyStat, -applyValue[i]);
			}
		}
		appliedTargets.Clear();
	}
}
