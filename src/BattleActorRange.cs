/*
 * Defines a ranged battle actor that turns animation hit events into attacks, along with its own
 * attack state. RegisterState binds each named state to this actor, and every state comes from
 * BattleActor except "Attack", which uses the nested StateAttack. StateAttack picks one attack
 * animation by chance, plays it and records attackEventType. CallbackHitEvent receives a hit-event
 * string from an AnimationPlayer, parses it, filters the hit reaction against the target's
 * immunities, and then does one of three things: queues a direct AttackEvent, fires projectiles,
 * or applies a blast with optional splash.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleActorRange : BattleActor
{
	public BattleActorRange()
	{
	}

	public override void RegisterState()
	{
		base.stateManager.RegisterState("MoveToPoint", new BattleActor.StateMoveToPoint(this));
		base.stateManager.RegisterState("Ready", new BattleActor.StateReady(this));
		base.stateManager.RegisterState("CastSkill", new BattleActor.StateCastSkill(this));
		base.stateManager.RegisterState("InvokeSkill", new BattleActor.StateInvokeSkill(this));
		base.stateManager.RegisterState("Damage", new BattleActor.StateDamage(this));
		base.stateManager.RegisterState("Knockback", new BattleActor.StateKnockback(this));
		base.stateManager.RegisterState("Dead", new BattleActor.StateDead(this));
		base.stateManager.RegisterState("Revival", new BattleActor.StateRevival(this));
		base.stateManager.RegisterState("Stun", new BattleActor.StateStun(this));
		base.stateManager.RegisterState("Freezing", new BattleActor.StateFreezing(this));
		base.stateManager.RegisterState("Sleep", new BattleActor.StateSleep(this));
		base.stateManager.RegisterState("Block", new BattleActor.StateBlock(this));
		base.stateManager.RegisterState("Dodge", new BattleActor.StateDodge(this));
		base.stateManager.RegisterState("Idle", new BattleActor.StateIdle(this));
		base.stateManager.RegisterState("MoveToTarget", new BattleActor.StateMoveToTarget(this));
		base.stateManager.RegisterState("Attack", new BattleActorRange.StateAttack(this));
		base.stateManager.RegisterState("Win", new BattleActor.StateWin(this));
	}

	/// <summary>
	/// Parses a comma-separated value of the form name, optional bounce distance, optional hit
	/// type. For example, "Knockback,1.5,proj" gives hitEvent Knockback, bounceDist 1.5 and the
	/// projectile path, while "Stun" alone gives bounceDist 0 and one directly queued attack.
	/// </summary>
	public override void CallbackHitEvent(AnimationPlayer player, string value)
	{
		char separator = ',';
		string[] parts = value.Split(new char[]
		{
			separator
		});
		bool hasHitType = false;
		string eventName = parts[0];
		string hitType = string.Empty;
		EHitEvent hitEvent = EHitEvent.None;
		float bounceDist = 0f;
		// The name is matched against EHitEvent without regard to case; an unmatched name leaves
		// hitEvent at None, so the hit still lands with no special reaction.
		EHitEvent[] hitEvents = (EHitEvent[])Enum.GetValues(typeof(EHitEvent));
		for (int i = 0; i < hitEvents.Length; i++)
		{
			EHitEvent candidate = hitEvents[i];
			if (candidate.ToString().ToLower().Equals(eventName.ToLower()))
			{
				hitEvent = candidate;
				break;
			}
		}
		// A bounce distance that does not parse becomes 0 instead of failing.
		if (parts.Length > 1 && !float.TryParse(parts[1], out bounceDist))
		{
			bounceDist = 0f;
		}
		if (parts.Length > 2)
		{
			hitType = parts[2];
			hasHitType = true;
		}
		// A target that is fully in dodge state ignores the hit entirely, so nothing is queued and
		// no projectile is spawned.
		if (this.targetActor != null && this.targetActor.IsAllDodgeState())
		{
			return;
		}
		if (this.targetActor != null)
		{
			// Knockback immunity clears only the knockback hit event.
			if (this.targetActor.isKnockbackImmune && hitEvent == EHitEvent.Knockback)
			{
				hitEvent = EHitEvent.None;
			}
			if (this.targetActor.isStunImmune && hitEvent == EHitEvent.Stun)
			{
				hitEvent = EHitEvent.None;
			}
			// Damage-state immunity strips knockback, mid-up, up and pull reactions, but Stun
			// survives unless stun immunity also applies.
			if (this.targetActor.isDamageStateImmune && (hitEvent == EHitEvent.Knockback || hitEvent == EHitEvent.MidUp || hitEvent == EHitEvent.Up || hitEvent == EHitEvent.Pull || hitEvent == EHitEvent.Pull))
			{
				hitEvent = EHitEvent.None;
			}
		}
		// With no hit type, one AttackEvent goes to the current target, and the actor's animation
		// pauses for 0.2 seconds, the same value passed as the event's last argument.
		if (!hasHitType)
		{
			BattleSystem.Instance.QueueEvent(new AttackEvent(this, this.targetActor, this.targetRelativity, this.attackEventType, hitEvent, false, 0, bounceDist, 0.2f));
			base.StartCoroutine(this.OnPauseAnimationBySec(0.2f));
			return;
		}
		if (hitType.ToLower().Equals("proj"))
		{
			List<BattleActor> targets = new List<BattleActor>();
			// During a skill animation, apply type 7 uses only the first skill target, or the
			// current target if there are none. Any other apply type rolls GetHIT_RATE against 100
			// once per skill target, so targets that fail get no projectile and the list can end
			// up empty.
			if (this.animPlayer.IsSkillAnimation())
			{
				if (this.castedSkill.dataSkill.GetAPPLY_TYPE() != 7u)
				{
					for (int j = 0; j < this.skillTargets.Length; j++)
					{
						if (MathHelper.IsPercentChanceByFloat(this.castedData.GetHIT_RATE(), 100))
						{
							targets.Add(this.skillTargets[j]);
						}
					}
				}
				else if (this.skillTargets.Length > 0)
				{
					targets.Add(this.skillTargets[0]);
				}
				else
				{
					targets.Add(this.targetActor);
				}
			}
			else
			{
				targets.Add(this.targetActor);
			}
			// Basic attacks use the actor's projectile and socket, while skill animations swap in
			// the skill's projectile and socket and also count the hit in hitEventCount.
			string projectileName = this.actorData.GetPROJECTILE();
			ESocketId fireEvent_SocketID = (ESocketId)this.actorData.GetPROJECTILE_SOCKET();
			if (this.animPlayer.IsSkillAnimation())
			{
				this.hitEventCount++;
				projectileName = this.castedSkill.dataSkill.GetPROJECTILE();
				fireEvent_SocketID = (ESocketId)this.castedSkill.dataSkill.GetPROJECTILE_SOCKET();
			}
			// One projectile is spawned per chosen target, and a target is skipped when spawning
			// returns null. Speed, acceleration, target socket and despawn effect come from
			// actorData even for skill shots.
			using (List<BattleActor>.Enumerator enumerator = targets.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BattleActor target = enumerator.Current;
					Transform projectileTransform = base.SpawnProjectile(projectileName, fireEvent_SocketID);
					if (projectileTransform != null)
					{
						Projectile projectile = projectileTransform.gameObject.GetComponent<Projectile>();
						if (projectile == null)
						{
							projectile = projectileTransform.gameObject.AddComponent<Projectile>();
						}
						projectile.sender = this;
						projectile.accelerationValue = this.actorData.GetPROJECTILE_ACCELERATION();
						projectile.speed = this.actorData.GetPROJECTILE_SPEED();
						projectile.bounceDist = bounceDist;
						projectile.eventType = this.attackEventType;
						// Raid monsters resolve the target socket through BattleSystemRaid instead
						// of using the configured socket directly.
						if (this.targetActor is BattleActorRaidMonster)
						{
							projectile.targetSocketId = BattleSystemRaid.Instance.GetTargetRaidSocket(this, (ESocketId)this.actorData.GetPROJECTILE_TARGET_SOCKET());
						}
						else
						{
							projectile.targetSocketId = (ESocketId)this.actorData.GetPROJECTILE_TARGET_SOCKET();
						}
						projectile.despawnEffect = this.actorData.GetPROJECTILE_DESPAWN_EFFECT();
						projectile.hitEvent = hitEvent;
						projectile.target = target;
						if (this.animPlayer.IsSkillAnimation())
						{
							projectile.castedSkill = this.castedSkill;
							projectile.followEffect = this.castedSkill.dataSkill.GetPROJECTILE();
						}
						else
						{
							projectile.castedSkill = null;
						}
						projectile.relativity = this.targetRelativity;
						projectile.Fire();
					}
				}
			}
			return;
		}
		// Without the "proj" hit type, the hit lands at once as a blast on the target. For a
		// normal attack with a positive splash area, FindAllyByDistance returns actors of the side
		// opposite this actor near the target. For example, if 3 are found, the main target
		// included, the other 2 each get the blast effect and an AttackEvent with their own
		// element relativity and count 3, and the main target's event below also carries 3.
		int splashCount = 0;
		if (this.attackEventType == EAttackEventType.Normal && this.actorData.GetSPLASH_ATK_AREA() > 0f)
		{
			List<BattleActor> splashTargets = BattleSystem.Instance.FindAllyByDistance(this.targetActor, (this.actorSide != EActorSide.Ally) ? EActorSide.Ally : EActorSide.Enemy, this.actorData.GetSPLASH_ATK_AREA());
			using (List<BattleActor>.Enumerator enumerator2 = splashTargets.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					BattleActor splashTarget = enumerator2.Current;
					// The main target is skipped here because it gets its own event after the
					// loop.
					if (splashTarget != this.targetActor)
					{
						splashTarget.SpawnEffect(this.actorData.GetBLAST_DAMAGE_EFFECT(), ESocketId.Low, false, true, true, false);
						BattleSystem.Instance.QueueEvent(new AttackEvent(this, splashTarget, GameFormularHelper.GetRelativity(this.element, splashTarget.element), this.attackEventType, hitEvent, false, splashTargets.Count, bounceDist, 0.2f));
					}
				}
			}
			splashCount = splashTargets.Count;
		}
		this.targetActor.SpawnEffect(this.actorData.GetBLAST_DAMAGE_EFFECT(), ESocketId.Low, false, true, true, false);
		BattleSystem.Instance.QueueEvent(new AttackEvent(this, this.targetActor, this.targetRelativity, this.attackEventType, hitEvent, false, splashCount, bounceDist, 0.2f));
	}

	/// <summary>
	/// Attack state for ranged actors, which plays one chosen attack animation and goes to Idle
	/// once no animation is playing and no further attack is due.
	/// </summary>
	public class StateAttack : BattleActor.StateBase
	{
		private EAttackEventType eventType;

		private Projectile currentProjectile;

		private bool isAttackedStun;

		private bool isAttackedKnockback;

		public StateAttack(BattleActor owner) : base(owner)
		{
		}

		/// <summary>
		/// Every entry picks and plays a fresh attack and resets the owner's attack timer.
		/// </summary>
		public override void Enter(string prevState)
		{
			this.PlayAttack();
			base.owner.ResetAttackTimer();
		}

		public override void Exit(string nextState)
		{
		}

		/// <summary>
		/// Each frame advances the attack timer. When the animation stops, a queued animation plays
		/// only while currentAtkCount is below atkCount; with the 1 of 1 that PlayAttack sets, the
		/// state goes to Idle as soon as the first animation ends.
		/// </summary>
		public override void Update()
		{
			base.owner.UpdateAttackTimer(Time.deltaTime);
			if (!base.owner.animPlayer.animation.isPlaying)
			{
				if ((float)base.owner.currentAtkCount < base.owner.atkCount && base.owner.attackAnimQueue.Count > 0)
				{
					base.owner.animPlayer.PlayAnimaion(base.owner.attackAnimQueue.Dequeue(), false, false, true, true, true, false, base.owner.atkSpeed, false);
				}
				else
				{
					base.owner.ChangeState("Idle");
				}
			}
		}

		/// <summary>
		/// Rolls chances out of 1000 in a fixed priority of combo, then stun attack, then knockback
		/// attack, falling back to Attack1. A later chance is rolled only if every earlier one
		/// failed.
		/// </summary>
		private void PlayAttack()
		{
			base.owner.currentAtkCount = 0f;
			base.owner.attackAnimQueue.Clear();
			base.owner.atkCount = 1;
			bool isCombo = false;
			if (MathHelper.IsPercentChanceByFloat(base.owner.comboAtkChance, 1000))
			{
				isCombo = true;
			}
			if (isCombo)
			{
				base.owner.attackAnimQueue.Enqueue(ECharAnimation.Attack2);
			}
			else if (MathHelper.IsPercentChanceByFloat(base.owner.stunAtkChance, 1000))
			{
				base.owner.attackAnimQueue.Enqueue(ECharAnimation.StunAtk);
			}
			else if (MathHelper.IsPercentChanceByFloat(base.owner.knockbackAtkChance, 1000))
			{
				base.owner.attackAnimQueue.Enqueue(ECharAnimation.KnockbackAtk);
			}
			else
			{
				base.owner.attackAnimQueue.Enqueue(ECharAnimation.Attack1);
			}
			base.owner.animPlayer.PlayAnimaion(base.owner.attackAnimQueue.Dequeue(), false, false, true, true, true, false, base.owner.atkSpeed, false);
			// CallbackHitEvent reads attackEventType for every event it queues and every
			// projectile it fires.
			base.owner.attackEventType = this.eventType;
			base.owner.currentAtkCount += 1f;
		}
	}
}
