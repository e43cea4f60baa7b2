/*
 * Handles this actor's attack state, its state registration and the animation event strings passed
 * to CallbackHitEvent. StateAttack.Enter puts one clip, chosen by chance, into
 * owner.attackAnimQueue and plays it. Update waits for each clip to end before it dequeues another
 * or switches to Idle. CallbackHitEvent parses a comma-separated string and clears status effects
 * the target is immune to. It then fires projectiles, queues blast AttackEvents for the target and
 * nearby opponents, or queues one direct AttackEvent and pauses the animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleActorMagic : BattleActor
{
	/// <summary>
	/// Attack state that keeps its combo bookkeeping (attackAnimQueue, atkCount, currentAtkCount)
	/// on the owner rather than in its own fields.
	/// </summary>
	public class StateAttack : StateBase
	{
		private EAttackEventType		eventType;
		private Projectile				currentProjectile;
		private bool					isAttackedStun = false;
		private bool					isAttackedKnockback = false;

		public StateAttack(BattleActor owner) : base(owner) {}
		
		public override void Enter(string prevState)
		{
			PlayAttack();
			owner.ResetAttackTimer();
		}
		
		public override void Exit(string nextState)
		{
		}
		
		public override void Update()
		{
			// The attack timer keeps advancing every frame, including while a clip is still
			// playing.
			owner.UpdateAttackTimer(Time.deltaTime);
			if(false == owner.animPlayer.animation.isPlaying)
			{
				// Another clip plays only while the counter allows it and a clip is queued.
				// PlayAttack leaves atkCount 1, currentAtkCount 1 and an empty queue, so this test
				// fails and the state goes to Idle as soon as the first clip ends.
				if((owner.currentAtkCount < owner.atkCount)
				&& (0 < owner.attackAnimQueue.Count))
				{
					owner.animPlayer.PlayAnimaion(owner.attackAnimQueue.Dequeue(), false, false, true, true, true, false, owner.atkSpeed);
				}
				else
				{
					owner.ChangeState("Idle");
				}			
			}
		}

		/// <summary>
		/// Resets the combo counters, queues exactly one clip and plays it at atkSpeed. The chances
		/// are tried in order, each only if the earlier ones failed: combo gives Attack2, then stun
		/// gives StunAtk, then knockback gives KnockbackAtk, and otherwise Attack1 plays.
		/// </summary>
		private void PlayAttack()
		{
			owner.currentAtkCount	= 0;
			owner.attackAnimQueue.Clear();

			owner.atkCount	= 1;

			bool		is_combo_attack	= false;
			if(MathHelper.IsPercentChanceByFloat(owner.comboAtkChance))
			{
				is_combo_attack	= true;
			}

			if(is_combo_attack)
				owner.attackAnimQueue.Enqueue(ECharAnimation.Attack2);
			else
			{
				if(MathHelper.IsPercentChanceByFloat(owner.stunAtkChance))
					owner.attackAnimQueue.Enqueue(ECharAnimation.StunAtk);
				else if(MathHelper.IsPercentChanceByFloat(owner.knockbackAtkChance))
					owner.attackAnimQueue.Enqueue(ECharAnimation.KnockbackAtk);
				else
					owner.attackAnimQueue.Enqueue(ECharAnimation.Attack1);
			}
			// Dequeuing the only entry empties the queue, so Update finds nothing left to play.
			owner.animPlayer.PlayAnimaion(owner.attackAnimQueue.Dequeue(), false, false, true, true, true, false, owner.atkSpeed);
			// CallbackHitEvent later stamps attackEventType on projectiles and AttackEvents, and
			// uses it to decide whether splash applies.
			owner.attackEventType	= eventType;
			owner.currentAtkCount++;
		}
	}

	/// <summary>
	/// Maps the string names used in ChangeState calls, such as "Idle" and "Attack", to state
	/// objects. "Attack" gets the StateAttack defined in this class.
	/// </summary>
	public override void RegisterState()
	{
		//- Default States.
		stateManager.RegisterState("MoveToPoint",		new StateMoveToPoint(this)		);
		stateManager.RegisterState("Ready",				new StateReady(this)			);
		stateManager.RegisterState("CastSkill",			new StateCastSkill(this)		);
		stateManager.RegisterState("InvokeSkill",		new StateInvokeSkill(this)		);
		stateManager.RegisterState("Damage",			new StateDamage(this)			);
		stateManager.RegisterState("Knockback",			new StateKnockback(this)		);
		stateManager.RegisterState("Dead",				new StateDead(this)				);
		stateManager.RegisterState("Revival",			new StateRevival(this)			);
		stateManager.RegisterState("Stun",				new StateStun(this)				);
		stateManager.RegisterState("Freezing",			new StateFreezing(this)			);
		stateManager.RegisterState("Sleep",				new StateSleep(this)			);
		stateManager.RegisterState("Block",				new StateBlock(this)			);
		stateManager.RegisterState("Dodge",				new StateDodge(this)			);
		stateManager.RegisterState("Idle",				new StateIdle(this)				);
		stateManager.RegisterState("MoveToTarget",		new StateMoveToTarget(this)		);		

		//- Special States
		stateManager.RegisterState("Attack",			new StateAttack(this)			);
		
		stateManager.RegisterState("Win",				new StateWin(this)				);
	}

	/// <summary>
	/// Reads up to three tokens: hit event name, bounce distance and delivery mode. For example
	/// "Knockback,1.5,proj" gives EHitEvent.Knockback and bounceDist 1.5 and fires projectiles.
	/// "Stun" alone gives Stun, bounceDist 0 and one direct AttackEvent. Tokens after the third are
	/// ignored.
	/// </summary>
	public override void CallbackHitEvent(AnimationPlayer player, string value)
	{
		char[]				splitter	= new char[]{','};
		string[]			skill_event_array = value.Split(splitter);
	
		bool				isProjExist;
		string				projString;
		EHitEvent			hitEvent	= EHitEvent.None;

		float				bounceDist = 0;
		
		isProjExist			= false;
		projString			= skill_event_array[0];
	
		// Case-insensitive match against every EHitEvent name; a token that matches none leaves
		// hitEvent at None.
		foreach(EHitEvent loop in Enum.GetValues(typeof(EHitEvent)))
		{
			if(loop.ToString().ToLower().Equals(projString.ToLower()))
			{
				hitEvent	= loop;
				break;
			}
		}
		
		if(1 < skill_event_array.Length)
		{
			// A bounce token that is not a number gives 0 instead of throwing.
			if(false == float.TryParse(skill_event_array[1], out bounceDist))
			{
				bounceDist = 0;
			}
		}
		
		if(2 < skill_event_array.Length)
		{	
			// projString switches here from the hit event name to the delivery mode. Any third
			// token takes the delivery branch below, and a mode other than proj or blast queues no
			// damage at all.
			projString						= skill_event_array[2];
			isProjExist						= true;
		}
		
		// 대상이 특수 상태 이상에 면역일 때 무시.
		if(null != targetActor)
		{
			// Knockback immunity clears only the Knockback hit event.
			if(true == targetActor.isKnockbackImmune && EHitEvent.Knockback == hitEvent)		// 넉백 면역
			{
				hitEvent	= EHitEvent.None;
			}
			
			if(true == targetActor.isStunImmune && EHitEvent.Stun == hitEvent)					// 스턴 면역
			{
				hitEvent	= EHitEvent.None;
			}

			// Damage-state immunity clears the movement-type events listed below; Stun still
			// passes unless isStunImmune is also set.
			if(true == targetActor.isDamageStateImmune)	// 공격 상태 이상을 사용하지 않는다.
			{
				if( hitEvent == EHitEvent.Knockback ||
			   		hitEvent == EHitEvent.MidUp ||
			   		hitEvent == EHitEvent.Up ||
			   		hitEvent == EHitEvent.Pull ||
			   		hitEvent == EHitEvent.Pull
					)
					hitEvent = EHitEvent.None;
			}
		}
		
		if(true == isProjExist)
		{
			if(0 == string.Compare(projString.ToLower(), "proj"))
			{
				List<BattleActor> targets = new List<BattleActor>();
				
				if(true == animPlayer.IsSkillAnimation())
				{
					if(7 != castedSkill.dataSkill.GetAPPLY_TYPE())
					{
						for(int i=0; i<skillTargets.Length; i++)
						{
							// Each skill target is rolled separately against the cast's hit rate,
							// so none, some or all of them may get a projectile.
							if(MathHelper.IsPercentChanceByFloat(castedData.GetHIT_RATE(), 100))
							{
								targets.Add(skillTargets[i]);
							}
						}
					}
					else
					{
						// For apply type 7 exactly one projectile is aimed: at the first skill
						// target, or at targetActor when there are none.
						if(0 < skillTargets.Length)
							targets.Add(skillTargets[0]);
						else
							targets.Add(targetActor);
					}
				}
				else
				{
					targets.Add(targetActor);
				}
				
				foreach(BattleActor loop in targets)
				{
					Transform	proj			= null;
					if(animPlayer.IsSkillAnimation())
					{
						// The prefab comes from the skill data during skill animations and from
						// actorData otherwise; the spawn socket always comes from actorData.
						proj = SpawnProjectile(castedSkill.dataSkill.GetPROJECTILE(), (ESocketId)actorData.GetPROJECTILE_SOCKET());
					}
					else
					{
						proj = SpawnProjectile(actorData.GetPROJECTILE(), (ESocketId)actorData.GetPROJECTILE_SOCKET());
					}

					if(null != proj)
					{
						Projectile	projectile = proj.gameObject.GetComponent<Projectile>();
						
						if(null == projectile)
							projectile			= proj.gameObject.AddComponent<Projectile>();
						
						projectile.sender				= this;
						
						projectile.accelerationValue	= actorData.GetPROJECTILE_ACCELERATION();
						projectile.speed				= actorData.GetPROJECTILE_SPEED();
						projectile.bounceDist			= bounceDist;
						
						// The raid check looks at targetActor, so it decides the socket for every
						// projectile of this event.
						if(targetActor is BattleActorRaidMonster)
							projectile.targetSocketId		= BattleSystemRaid.Instance.GetTargetRaidSocket(this, (ESocketId)actorData.GetPROJECTILE_TARGET_SOCKET());
						else
							projectile.targetSocketId		= (ESocketId)actorData.GetPROJECTILE_TARGET_SOCKET();
						
						projectile.despawnEffect		= actorData.GetPROJECTILE_DESPAWN_EFFECT();
						projectile.hitEvent				= hitEvent;
						projectile.eventType			= attackEventType;
						projectile.relativity			= targetRelativity;
						projectile.target				= loop;
						
						if(true == animPlayer.IsSkillAnimation())
						{
							projectile.castedSkill	= castedSkill;
						}
						else
						{
							projectile.castedSkill	= null;
						}
						
						// Fire is called only after every field is set, so the projectile starts
						// with its final target, socket and hit event.
						projectile.Fire();
					}
				}
			}
			else if(0 == string.Compare(projString.ToLower(), "blast"))
			{
				int							splitCount		= 0;
				
				// Splash applies only to normal attack events with a positive splash area;
				// otherwise splitCount stays 0 and only the main target is hit.
				if(EAttackEventType.Normal == attackEventType && 0f < actorData.GetSPLASH_ATK_AREA())
				{
					List<BattleActor>			splashTarget	= BattleSystem.Instance.FindAllyByDistance(targetActor, 
																			actorSide == EActorSide.Ally ? EActorSide.Enemy : EActorSide.Ally,
																			actorData.GetSPLASH_ATK_AREA());
					
					foreach(BattleActor loop in splashTarget)
					{
						// The main target is skipped here because it gets its own event below,
						// using targetRelativity.
						if(loop == targetActor)
							continue;
						
						// VFX.
						loop.SpawnEffect(actorData.GetBLAST_DAMAGE_EFFECT(), ESocketId.Low);
						
						// Blast로 인한 Damage는 Chain으로 처리한다.
						BattleSystem.Instance.QueueEvent(
							new AttackEvent(
								            this, 
								            loop,
								            GameFormularHelper.GetRelativity(element, loop.element),
								            attackEventType,
								            hitEvent, 
								            false, 
								            splashTarget.Count, 
								            bounceDist,
								            0.2f));
					}
					
					// Example: a list holding the target and two neighbours queues two splash
					// events plus the main event, and all three carry split 3.
					splitCount	= splashTarget.Count;
				}
				
				// VFX.
				targetActor.SpawnEffect(actorData.GetBLAST_DAMAGE_EFFECT(), ESocketId.Low);
				
				BattleSystem.Instance.QueueEvent(
					new AttackEvent(
						            this, 
						            targetActor,
						            targetRelativity,
						            attackEventType,
						            hitEvent,
						            false,
						            splitCount,
						            bounceDist,
						            0.2f));
			}
		}
		else
		{
			BattleSystem.Instance.QueueEvent(
				new AttackEvent(
					            this, 
					            targetActor,
					            targetRelativity,
					            attackEventType,
					            hitEvent,
					            false,
					            0,
					            bounceDist,
					            0.2f));
			
			// Pauses the animation for the same 0.2 seconds given as the event's last argument.
			StartCoroutine(OnPauseAnimationBySec(0.2f));
		}
	}
}
