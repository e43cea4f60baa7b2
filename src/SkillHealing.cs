/*
 * Heals a living owner by applyValue[0] plus that value times owner.plusHealRate, with no block
 * check.
 */
using UnityEngine;

public class SkillHealing : ActiveSkill
{
	public SkillHealing( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		return true;
	}

	public override bool Apply()
	{
		if( IsApplySkill() == false )
			return false;

		base.Apply();

		Debug.Log( "SkillHealing.Apply()" );

		if( owner.isAlive )
		{
            // Each part is truncated to int separately. Example: 101 at rate 0.25 gives 101 +
            // (int)25.25 = 126.
            owner.Heal(sender, (int) applyValue[0] + (int) (applyValue[0]*owner.plusHealRate));
		}

		return true;
	}
}
