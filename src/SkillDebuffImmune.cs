/*
 * Sets owner.debuffImmune on Apply, which never fails. Release clears the flag only when no other
 * debuff-immune skill is active, so overlapping sources keep the owner covered.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillDebuffImmune : ActiveSkill
{
	public SkillDebuffImmune( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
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

		owner.debuffImmune = true;

		return true;
	}

	public override void Release()
	{
		base.Release();

		if( owner.skillController.IsExistDebuffImmuneSkill( this ) == false )
		{
			owner.debuffImmune = false;
		}
	}
}
