/*
 * Grants the owner attack immunity while applied, and on release clears it only if no other
 * attack-immune skill remains on the owner.
 */
using UnityEngine;

public class SkillAttackImmune : ActiveSkill
{
    public SkillAttackImmune(BattleActor owner, BattleActor sender, DataSkill data, int skillLevel)
        : base(owner, sender, data, skillLevel)
    {

    }

	public override bool IsApplySkill()
    {
		return true;
    }


    public override bool Apply()
    {
        if (!this.IsApplySkill())
        {
            return false;
		}
		
		base.Apply();

		owner.attackImmune = true;


        return true;
    }

	public override void Release()
	{
		base.Release();

		if(!owner.skillController.IsExistAttackImmuneSkill(this))
		{
        	owner.attackImmune = false;
		}
	}
}
