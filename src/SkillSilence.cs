/*
 * Silence CC. Invincibility, skill or CC immunity blocks it, and so does a failed hit check.
 * Otherwise it sets IsSilence, and release lifts that only when no other freeze, silence, stun or
 * sleep is active.
 */
using UnityEngine;

public class SkillSilence : ActiveSkill
{
	public SkillSilence( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		if( owner.isInvincible || owner.isSkillImmune || owner.isCCImmune )
		{
			owner.SpawnEffect( "Eff_ImmuneTag", ESocketId.High, false, true, true, false );
			return false;
		}

		// 명중 불일치
		if( IsApplyHitSkill() == false )
		{
			owner.SpawnEffect( "Eff_Miss", ESocketId.High, false, true, true, false );
			return false;
		}

		return true;
	}

	public override bool Apply()
	{
		if( IsApplySkill() == false )
			return false;

		base.Apply();

		owner.IsSilence = true;

		// An owner that is mid-skill is forced back to Idle as well.
		if( owner.IsSkillState() )
		{
			owner.ForceChangeState( "Idle" );
		}

		return true;
	}

	// 타임오버
	public override void Release()
	{
		base.Release();

		if( owner.skillController.IsAppliedSilenceSkill( this ) == false )
			owner.IsSilence = false;
	}
}
