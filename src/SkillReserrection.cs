/*
 * Revival skill whose check always passes: it stores applyValue[0] as the owner's revival health
 * and forces the Revival state, with nothing undone on release.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillReserrection : ActiveSkill
{
	public SkillReserrection( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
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

		Debug.Log( "SkillReserrection.Apply() " + applyValue[0] );

		owner.revivalHealth = applyValue[0];
		owner.ForceChangeState( "Revival" );

		return true;
	}
}
