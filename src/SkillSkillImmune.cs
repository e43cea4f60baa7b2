/*
 * Sets owner.skillImmune on Apply, which never fails, and logs the owner and skill name. Release
 * clears the flag only when no other skill-immune skill is active.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillSkillImmune : ActiveSkill
{
	public SkillSkillImmune( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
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

		owner.skillImmune = true;
		Debug.LogError("## SkillSkillImmune : " + owner.name + ", name : " + data.GetNAME() );		

		return true;
	}

	public override void Release()
	{
		base.Release();

		if( owner.skillController.IsExistSkillImmuneSkill( this ) == false )
		{
			owner.skillImmune = false;
		}
	}
}
