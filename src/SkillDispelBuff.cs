/*
 * Dispel that strips the owner's non-passive buffs, one per RemoveBuff call, using a count from
 * the data.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillDispelBuff : ActiveSkill
{
	public SkillDispelBuff( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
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

		// A count of 0 still removes one buff, 3 removes up to three, and a negative count removes
		// none.
		int releaseBuffCount = (int)data.GetADD_VALUE_DEFAULT( 0 );
		if( releaseBuffCount == 0 )
		{
			owner.skillController.RemoveBuff();
		}
		else
		{
			for( int i=0; i<releaseBuffCount; ++i )
			{
				owner.skillController.RemoveBuff();
			}
		}
		
		return true;
	}
}
