/*
 * Area damage skill. On apply, it takes damage from value 0 and, for fever, raises it by half. It
 * picks actors on the owner's side within the radius in value 1, keeps at most the count in value
 * 2 of them, damages each one, and broadcasts a damaged trigger per target.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillAreaDamage : ActiveSkill 
{
    public SkillAreaDamage(BattleActor owner, BattleActor sender, DataSkill data, int skillLevel)
        : base(owner, sender, data, skillLevel)
    {
    }

    public override bool IsApplySkill()
    {
		if(!BattleSystem.Instance.IsPlayableBattle)
		{
			return false;
		}
		
        // Refuses when the battle is not playable, or when the owner has any of the listed
        // immunities, showing the immune tag in that case.
        if (this.isDebuff && owner.isDebuffImmune)
        {
			owner.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true);
			return false;
		}
		
		if(this.owner.isInvincible || this.owner.isSkillImmune 
				|| this.owner.isDamageImmune || this.owner.isSkillDamageImmune)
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

        int attackDamage = (int)applyValue[0];
		Debug.Log("[SkillAreaDamage] Damage=" + attackDamage);
        // Fever multiplies after the int cast, so 100 becomes 150.
        if (this.isFever) attackDamage = (int)(attackDamage * 1.5f);

        float areaOfEffect = applyValue[1];
        int addTargetCount = (int)applyValue[2];

        BattleActor[] findAlly = SetSkillAreaTargets(sender, owner, areaOfEffect, addTargetCount);

        foreach (BattleActor target in findAlly)
        {
            int damage = attackDamage;
            // Defence is subtracted per target with a floor of 1. For example, 100 damage against
            // 120 defence deals 1.
            if(data.GetIGNORE_DEFENCE() == false)
                damage = Mathf.Max(damage - target.defence, 1);

            target.Damage(sender, damage, ERelativity.Good, sender.skillHitEvent, sender.skillBounceDist, data);
			target.ProcessHitEvent(sender.skillHitEvent, true);

			BattleSystem.Instance.BroadcastBattleTrigger(EBattleTrigger.BTR_Damaged, target, owner);
        }
        return true;
    }

    /// <summary>
    /// Finds nearby actors on the target's side and removes random entries until addCount remain.
    /// For example, 5 found with addCount 2 removes 3. With a sender, the result is also stored in
    /// sender.areaSkillTargets.
    /// </summary>
    public static BattleActor[] SetSkillAreaTargets(BattleActor sender, BattleActor target, float distance, int addCount)
    {
        List<BattleActor> result = BattleSystem.Instance.FindAllyByDistance(target, target.actorSide, distance);

		if(result.Count > addCount)
		{
			int deleteCount = result.Count-addCount;
			for(int i=0; i<deleteCount; ++i)
			{
				int deleteIndex = Random.Range(0, result.Count);
				result.RemoveAt(deleteIndex);
			}
		}
			
        if (sender != null)
        { 
            sender.areaSkillTargets = result.ToArray();
        }
        else
        {
            return result.ToArray();
        }

        return sender.areaSkillTargets;
    }
}
