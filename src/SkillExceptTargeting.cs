/*
 * Sets owner.isExceptTargeting while active, but only in a playable battle.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillExceptTargeting : ActiveSkill
{
	public SkillExceptTargeting( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		if( BattleSystem.Instance.IsPlayableBattle == false )
			return false;

		return true;
	}

	public override bool Apply()
	{
		if( IsApplySkill() == false )
			return false;

		base.Apply();

		Debug.Log( "SkillExceptTargeting.Apply()" );

		owner.isExceptTargeting = true;

		return true;
	}

	public override void Release()
	{
		base.Release();
		// Cleared on release without checking for another active except-targeting skill.
		owner.isExceptTargeting = false;
	}
}
