/*
 * Dispel that clears every non-passive buff and every debuff on the owner through
 * RemoveAllBuffAndDeBuff.
 */
using UnityEngine;

public class SkillDispelBuffAndDebuff : ActiveSkill
{
	public SkillDispelBuffAndDebuff( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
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

		// A count of 0 runs one full sweep and N runs N sweeps; each sweep spawns the dispel
		// effect, and a negative count runs none.
		int releaseBuffCount = (int)data.GetADD_VALUE_DEFAULT( 0 );
		if( releaseBuffCount == 0 )
		{
			owner.skillController.RemoveAllBuffAndDeBuff();
		}
		else
		{
			for( int i=0; i<releaseBuffCount; ++i )
			{
				owner.skillController.RemoveAllBuffAndDeBuff();
			}
		}

		return true;
	}
}
