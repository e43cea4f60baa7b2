/*
 * Freezing CC that works only in a playable battle. Invincibility, skill or CC immunity blocks it
 * with an immune tag, and a failed hit check blocks it with a miss effect. Otherwise it disables
 * attacks with the freezing type and forces the Freezing state.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillFreezing : ActiveSkill
{
	public SkillFreezing( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		if( BattleSystem.Instance.IsPlayableBattle == false )
			return false;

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

		owner.SetDisableAttackType( BattleActor.DISABLE_ATTACKTYPE.DAT_FREEZING, 999f );
		owner.ForceChangeState( "Freezing" );

		return true;
	}

	public override void Release()
	{
		// When isApplied is false, release only logs and returns, so a freeze that never took hold
		// doesn't push the owner to Idle.
		if( isApplied == false )
		{
			Debug.LogError( "!!! not applied skill(Freezing) try to release !!! : " + owner.name + " currentState : " + owner.stateManager.currentName );
			return;
		}

		base.Release();

		owner.SetDisableAttackType( BattleActor.DISABLE_ATTACKTYPE.None, 999f );
		owner.ChangeState( "Idle" );

		// Apply never sets IsSilence, but release still clears it unless another freeze, silence,
		// stun or sleep is active.
		if( owner.skillController.IsAppliedSilenceSkill( this ) == false )
			owner.IsSilence = false;
	}
}
