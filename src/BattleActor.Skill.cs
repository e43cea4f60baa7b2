/*
 * Three ActiveSkill effects on a BattleActor owner: a stun, a thorns effect and a vampire effect.
 * The stun blocks attacks and holds the owner in the Stun state until Release. The thorns effect
 * fires when the owner is damaged and hits the last attacker and nearby actors on that attacker's
 * side. The vampire effect fires when the owner attacks and heals the owner and nearby allies.
 * Each Apply runs IsApplySkill before base.Apply, and Thorns and Vampire then cache rate, distance
 * and count from applyValue, so Apply must come before OnDamage or OnAttack.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillStun : ActiveSkill {
	public SkillStun(BattleActor owner, BattleActor sender, DataSkill data, int skillLevel)
	   : base(owner, sender, data, skillLevel) {
	}

	/// <summary>
	/// Order matters: outside a playable battle nothing is shown, and an immune owner gets the
	/// immune tag before any hit roll, so only a non-immune owner can show a miss.
	/// </summary>
	public override bool IsApplySkill() {
		if (!BattleSystem.Instance.IsPlayableBattle) {
			return false;
		}
		if (owner.isInvincible
		|| owner.isSkillImmune
		|| owner.isStunImmune
		|| owner.isCCImmune) {
			owner.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true, false);
			return false;
		}
		if (!IsApplyHitSkill()) {
			owner.SpawnEffect("Eff_Miss", ESocketId.High, false, true, true, false);
			return false;
		}
		return true;
	}

	public override bool Apply() {
		if (!IsApplySkill()) {
			return false;
		}
		base.Apply();
		// The 999f span is lifted by Release, which sets the disable type back to None with 0.
		owner.SetDisableAttackType(BattleActor.DISABLE_ATTACKTYPE.DAT_STUN, 999f);
		owner.ForceChangeState("Stun");
		owner.IsSilence = true;
		return true;
	}

	public override void Release() {
		// A release without a successful Apply only logs and leaves the owner's state, attack type
		// and silence untouched.
		if (!isApplied) {
			Debug.LogError("!!! not applied skill(Stun) try to release !!! : " + owner.name + " currentState : " + owner.stateManager.currentName);
			return;
		}
		owner.SetDisableAttackType(BattleActor.DISABLE_ATTACKTYPE.None, 0f);
		base.Release();
		owner.ChangeState("Idle");
		// Silence stays on if the skill controller, asked with this skill, still reports a silence
		// skill applied to the owner.
		if (!owner.skillController.IsAppliedSilenceSkill(this)) {
			owner.IsSilence = false;
		}
	}
}

public class SkillThorns : ActiveSkill {
	private float rate;
	private float distance;
	private int addCount;

	public SkillThorns(BattleActor owner, BattleActor sender, DataSkill data, int skillLevel)
	   : base(owner, sender, data, skillLevel) {
	}

	public override bool IsApplySkill() {
		return true;
	}

	public override bool Apply() {
		if (!IsApplySkill()) {
			return false;
		}
		base.Apply();
		rate = applyValue[0];
		distance = applyValue[1];
		// The third value is truncated, so 2.9 gives a count of 2.
		addCount = (int)applyValue[2];
		return true;
	}

	public override int OnDamage(int amount) {
		BattleActor excludeActor = owner.lastAttackedActor;
		List<BattleActor> targets = BattleSystem.Instance.FindAllyByDistance(excludeActor, excludeActor.actorSide, distance);
		// Random trim to addCount: 5 found with addCount 2 removes 3 at random, and once the
		// attacker is added 3 actors are hit; with addCount 0 only the attacker is hit.
		if (targets.Count > addCount) {
			int remove = targets.Count - addCount;
			for (int i = 0; i < remove; ++i) {
				targets.RemoveAt(UnityEngine.Random.Range(0, targets.Count));
			}
		}
		targets.Add(excludeActor);
		foreach (var target in targets) {
			// Reflected damage comes from the owner's last hit taken, not from amount, truncated:
			// 120 at rate 0.25 deals 30. Amount itself is returned unchanged.
			target.Damage(owner, (int)(owner.lastAttackedDamage * rate), ERelativity.Good, EHitEvent.None, 0f, data, false);
			var effectObj = target.SpawnEffect(data.GetRECEIVER_EFFECT(), (ESocketId)data.GetRECEIVER_EFFECT_SOCKET(), data.GetIS_EFFECT_FOLLOW_SOCKET(), false, false, false);
			target.forceDamageEvent = false;
			if (target.isAlive && !target.ignoreDamageState) {
				target.ChangeState("Damage");
			}
		}
		return amount;
	}
}

public class SkillVampire : ActiveSkill {
	private float rate;
	private float distance;
	private int addCount;

	public SkillVampire(BattleActor owner, BattleActor sender, DataSkill data, int skillLevel)
	   : base(owner, sender, data, skillLevel) {
	}

	public override bool IsApplySkill() {
		if (!BattleSystem.Instance.IsPlayableBattle) {
			return false;
		}
		if (owner.isInvincible
		|| owner.isSkillImmune) {
			owner.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true, false);
			return false;
		}
		return true;
	}

	public override bool Apply() {
		if (!IsApplySkill()) {
			return false;
		}
		base.Apply();
		rate = applyValue[0];
		distance = applyValue[1];
		addCount = (int)applyValue[2];
		return true;
	}

	public override void OnAttack(int amount) {
		List<BattleActor> targets = BattleSystem.Instance.FindAllyByDistance(owner, owner.actorSide, distance);
		if (targets.Count > addCount) {
			int remove = targets.Count - addCount;
			for (int i = 0; i < remove; ++i) {
				targets.RemoveAt(UnityEngine.Random.Range(0, targets.Count));
			}
		}
		targets.Add(owner);
		foreach (var target in targets) {
			// Each target, the owner always among them, is healed amount times rate truncated: 200
			// at 0.1 heals 20.
			target.Heal(owner, (int)(amount * rate), false);
		}
	}
}
