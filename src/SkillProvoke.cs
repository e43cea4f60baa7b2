/*
 * Taunt that only skill immunity blocks: while active, the owner's targetActor is the sender, and
 * release restores the target held before.
 */
using UnityEngine;

public class SkillProvoke : ActiveSkill
{
	public BattleActor orgTarget;

	public SkillProvoke( BattleActor owner, BattleActor sender, DataSkill data, int skillLevel )
		: base( owner, sender, data, skillLevel )
	{
	}

	public override bool IsApplySkill()
	{
		if( owner.isSkillImmune )
		{
			owner.SpawnEffect( "Eff_ImmuneTag", ESocketId.High, false, true, true, false );
			return false;
		}

		return true;
	}

	public override bool Apply()
	{
		if (IsApplySkill() == false)
			return false;

		base.Apply();

		// Saved only when empty, so a later Apply keeps the original target instead of storing the
		// sender.
		if (orgTarget == null)
			orgTarget = owner.targetActor;

		owner.targetActor = sender;

		return true;
	}

	public override void Release()
	{
		base.Release();

		owner.targetActor = orgTarget;
		// Cleared so that the next Apply records whatever target is current at that time.
		orgTarget = null;
	}
}
