/*
 * Damage skill that works only in a playable battle. Any immunity flag on the owner blocks it with
 * an immune tag, and debuff immunity blocks it only when the skill is a debuff. Otherwise it deals
 * applyValue[0], scaled by fever and reduced by defence, then broadcasts a damaged trigger and
 * plays the sender's hit event.
 */
using UnityEngine;

// 스킬이 적용될때만 refresh. 빠른 계산처리가 필요 할 때 사용.
public class SkillDamage : ActiveSkill
{
	public SkillDamage( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		if( BattleSystem.Instance.IsPlayableBattle == false )
			return false;

		if( owner.isInvincible || owner.isSkillImmune || owner.isDamageImmune
			|| owner.isSkillDamageImmune )
		{
			owner.SpawnEffect( "Eff_ImmuneTag", ESocketId.High, false, true, true, false );
			return false;
		}

		if( isDebuff && owner.isDebuffImmune )
		{
			owner.SpawnEffect( "Eff_ImmuneTag", ESocketId.High, false, true, true, false );
			return false;
		}

		return true;
	}

	public override bool Apply()
	{
		if( IsApplySkill() == false )
			return false;

		base.Apply();

		int damageValue = (int)applyValue[0];
		// Fever example: 100 becomes (int)150.0 = 150.
		if( isFever == true )
		{
			damageValue = (int)( damageValue * 1.5f );
			Debug.LogError("Fever Damage : " + damageValue);
		}

		// Defence is subtracted with a floor of 1. Example: 150 against defence 200 gives max(-50,
		// 1) = 1.
		if( data.GetIGNORE_DEFENCE() == false )
			damageValue = Mathf.Max( damageValue - owner.defence, 1 );

		Debug.Log( "[SkillDamage] Damage=" + damageValue );

		// The sender must be non-null, since its hit event and bounce distance are read here.
		owner.Damage( sender, damageValue, ERelativity.Good, sender.skillHitEvent, sender.skillBounceDist, data );
		BattleSystem.Instance.BroadcastBattleTrigger( EBattleTrigger.BTR_Damaged, owner, sender );
		owner.ProcessHitEvent( sender.skillHitEvent, true );

		return true;
	}
}
