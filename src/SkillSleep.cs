/*
 * Sleep CC. Invincibility, skill immunity or stun immunity blocks it, where the other CCs check CC
 * immunity, and so does a failed hit check. Otherwise it forces the Sleep state and sets
 * IsSilence.
 */
using UnityEngine;

public class SkillSleep : ActiveSkill
{
	public SkillSleep( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		if( owner.isInvincible || owner.isSkillImmune || owner.isStunImmune )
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

		owner.ForceChangeState( "Sleep" );

		owner.IsSilence = true;

		return true;
	}

	public override void Release()
	{
		// When isApplied is false, release only logs and returns, leaving the owner's state and
		// silence untouched.
		if( isApplied == false )
		{
			Debug.LogError( "!!! not applied skill(Sleep) try to release !!! : " + owner.name + " currentState : " + owner.stateManager.currentName );
			return;
		}

		base.Release();

		owner.ChangeState( "Idle" );

		// Silence is lifted only if no other freeze, silence, stun or sleep is active.
		if( owner.skillController.IsAppliedSilenceSkill( this ) == false )
			owner.IsSilence = false;
	}
}
