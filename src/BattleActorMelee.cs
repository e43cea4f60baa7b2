/*
 * Handles this actor's attack state, a block-bounce state, its state registration and the
 * animation event strings passed to CallbackHitEvent. StateAttack runs its own sub-state switch.
 * ATTACK plays queued clips, and RUN chases targetActor in FixedUpdate until IsPossibleAttack
 * reports it in range. DASH_ATTACK waits for its clip and then returns to Idle. CallbackHitEvent
 * uses the same token layout as the other handler, but its third token can be either a pause
 * duration or a delivery mode. Its direct path also applies splash damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleActorMelee : BattleActor
{
	public class StateAttack : StateBase	
	{
		/// <summary>
		/// Sub-states of the attack, switched only through the private ChangeState below, never
		/// through the owner's state manager.
		/// </summary>
		public enum STATE			{
			RUN, 		DASH_ATTACK, ATTACK
		}

		/// <summary>
		/// Step time passed to ProcessMoveToTarget. It is 0 on the first RUN tick after Enter and
		/// Time.fixedDeltaTime afterwards.
		/// </summary>
		protected float					deltaTime;
		protected STATE					state				= STATE.ATTACK;
		/// <summary>
		/// Chase speed multiplier; ChangeState(RUN) raises it to 2.5 and nothing in this class
		/// lowers it again.
		/// </summary>
		protected float					moveSpeedRate 		= 1.5f;

		public StateAttack(BattleActor owner) : base(owner) {}
		
		public override void Enter(string prevState)
		{
			PlayAttack();
			owner.ResetAttackTimer();
			deltaTime			= 0;
		}
		
		public override void Exit(string nextState)
		{
		}

		/// <summary>
		/// Movement happens in the physics step and only in RUN; the other sub-states do nothing
		/// here.
		/// </summary>
		public override void FixedUpdate()
		{
			switch(state)
			{
				case STATE.RUN:
					// The actor moves one step first and range is tested after, so the chase ends
					// on the tick the target comes within AtkRange.
					float		distance = owner.ProcessMoveToTarget(owner.targetActor, deltaTime, moveSpeedRate);
					if(owner.IsPossibleAttack(owner.targetActor, owner.AtkRange))
					{
						ChangeState(STATE.ATTACK);
					}			
					// Set after the move so that every later tick moves by one fixed step.
					deltaTime = Time.fixedDeltaTime;
					break;
			}
		}
		
		public override void Update()
		{
			owner.UpdateAttackTimer(Time.deltaTime);
			
			switch(state)
			{
				case STATE.RUN:
				break;
				case STATE.DASH_ATTACK:
				if(false == owner.animPlayer.animation.isPlaying)
				{
					owner.ChangeState("Idle");
				}
				break;
				case STATE.ATTACK:
					if(false == owner.animPlayer.animation.isPlaying)
					{
						// When a clip ends and another is queued and allowed, it plays at once if
						// the target is in range. Otherwise the actor runs to the target first,
						// and RUN plays the clip on arrival. With the values PlayAttack leaves
						// (empty queue, count 1 of 1), this goes straight to Idle.
						if((0 < owner.attackAnimQueue.Count) && (owner.currentAtkCount < owner.atkCount))
						{
							if(false == owner.IsPossibleAttack(owner.targetActor, owner.AtkRange))
							{
								ChangeState(STATE.RUN);
							}
							else
							{
								ChangeState(STATE.ATTACK);							
							}
						}
						else
						{
							owner.ChangeState("Idle");
						}			
					}				
				break;
			}
		}

		/// <summary>
		/// Switches sub-state and starts its clip, and ATTACK and DASH_ATTACK each count one
		/// attack. ATTACK dequeues without checking, so it needs a queued clip. PlayAttack enqueues
		/// one first, and RUN is entered only while the queue is non-empty and dequeues nothing.
		/// </summary>
		private void ChangeState(STATE state)
		{
			switch(state)
			{
				case STATE.ATTACK:
					owner.animPlayer.PlayAnimaion(owner.attackAnimQueue.Dequeue(), false, false, true, true, true, false, owner.atkSpeed);
					owner.currentAtkCount++;
				break;
				case STATE.RUN:
					owner.animPlayer.PlayAnimaion(ECharAnimation.Run, false, true, true, true);
					moveSpeedRate = 2.5f;
				break;
				case STATE.DASH_ATTACK:
					owner.animPlayer.PlayAnimaion(ECharAnimation.DashAtk, false, false, true, true, true, false, owner.atkSpeed);
					owner.currentAtkCount++;
				break;
			}

			// The parameter shadows the field, hence this.state; the field changes only after the
			// clip has started.
			this.state	= state;
		}

		/// <summary>
		/// Picks a single clip: combo gives Attack2, otherwise stun, then knockback, else Attack1,
		/// each tried only if the previous one failed. The clip then starts through the ATTACK
		/// sub-state, which also sets state for this entry.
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

			ChangeState(STATE.ATTACK);
		}
	}

	/// <summary>
	/// Faces the front, plays BlockBounce and ignores damage states until the clip ends and the
	/// actor returns to Idle.
	/// </summary>
	public class StateBlockBounce : StateBase	{
		public StateBlockBounce(BattleActor owner) : base(owner)	{}
		public override void Enter(string prevState)			{ 
			owner.RotateFrontDirection();
			owner.animPlayer.PlayAnimaion(ECharAnimation.BlockBounce, false, false, true, true);
			// Exit clears ignoreDamageState whichever state comes next, so the flag cannot outlive
			// an interrupted bounce.
			owner.ignoreDamageState = true;
		}
		public override void Exit(string nextState) 			{
			owner.ignoreDamageState = false;
		}
		public override void Update()							{
			if(false == owner.animPlayer.animation.isPlaying)
			{
				owner.ChangeState("Idle");
				return;
			}
		}
	}	
	
	
	
	/// <summary>
	/// Registers the same state names as the other actor, plus BlockBounce; "Attack" uses this
	/// class's StateAttack.
	/// </summary>
	public override void RegisterState()
	{
		//- Default States.
		stateManager.RegisterState("MoveToPoint",		new StateMoveToPoint(this)		);
		stateManager.RegisterState("Ready",				new StateReady(this)			);
		stateManager.RegisterState("Knockback",			new StateKnockback(this)		);
		stateManager.RegisterState("Dead",				new StateDead(this)				);
		stateManager.RegisterState("Revival",			new StateRevival(this)			);
		stateManager.RegisterState("Damage",			new StateDamage(this)			);
		stateManager.RegisterState("Block",				new StateBlock(this)			);
		stateManager.RegisterState("Dodge",				new StateDodge(this)			);
		stateManager.RegisterState("Stun",				new StateStun(this)				);
		stateManager.RegisterState("Freezing",			new StateFreezing(this)			);
		stateManager.RegisterState("Sleep",				new StateSleep(this)			);
		stateManager.RegisterState("Idle",				new StateIdle(this)				);
		stateManager.RegisterState("CastSkill",			new StateCastSkill(this)		);
		stateManager.RegisterState("InvokeSkill",		new StateInvokeSkill(this)		);
		stateManager.RegisterState("MoveToTarget",		new StateMoveToTarget(this)		);
		
		//- Special States
		stateManager.RegisterState("BlockBounce",		new StateBlockBounce(this)		);
		stateManager.RegisterState("Attack",			new StateAttack(this)			);
		
		stateManager.RegisterState("Win",				new StateWin(this)				);
	}
	
	/// <summary>
	/// Tokens are the hit event name, the bounce distance, and then either a number used as pause
	/// duration (default 0.2) or a delivery mode. "Stun,0,0.35" gives a direct Stun hit that pauses
	/// for 0.35 s, while "Stun,0,proj" fires projectiles. The handler returns with nothing queued
	/// when the target is in an all-dodge state.
	/// </summary>
	public override void CallbackHitEvent(AnimationPlayer player, string value)
	{
		char[]				splitter	= new char[]{','};
		string[]			skill_event_array = value.Split(splitter);
		
		string				projString;
		EHitEvent			hitEvent	= EHitEvent.None;
		float				bounceDist = 0;
		
		string				splitter_string	= string.Empty;
		bool				isSplitterExist	= false;
		
		float				naturalDuration				= 0.2f;
		
		projString			= skill_event_array[0];
		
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
			if(false == float.TryParse(skill_event_array[1], out bounceDist))
			{
				bounceDist = 0f;
			}
		}
		
		if(2 < skill_event_array.Length)
		{
			float				tryNaturalDuration;
			
			// A numeric third token is read as a duration, not a mode, so isSplitterExist stays
			// false and the direct path runs.
			if(true == float.TryParse(skill_event_array[2], out tryNaturalDuration))
			{
				naturalDuration	= tryNaturalDuration;
			}
			else
			{
				splitter_string					= skill_event_array[2];
				isSplitterExist					= true;
			}
		}
		
		// 블락 상태일 때  Event를 무시한다
		if( null != targetActor && true == targetActor.IsAllDodgeState() )
			return ;
		
		// 대상이 특수 상태 이상에 면역일 때 무시.
		if(null != targetActor)
		{
			// 넉백 면역
			if(true == targetActor.isKnockbackImmune && EHitEvent.Knockback == hitEvent)
			{
				// Knockback immunity clears only the Knockback hit event.
				hitEvent	= EHitEvent.None;
			}
			
			// 스턴 면역
			if(true == targetActor.isStunImmune && EHitEvent.Stun == hitEvent)
			{
				hitEvent	= EHitEvent.None;
			}
			
			// 공격 상태 이상을 사용하지 않는다.
			if(true == targetActor.isDamageStateImmune)
			{
				// Damage-state immunity clears the movement-type events listed below; Stun is
				// cleared only by isStunImmune.
				if( hitEvent == EHitEvent.Knockback ||
			   		hitEvent == EHitEvent.MidUp ||
			   		hitEvent == EHitEvent.Up ||
			   		hitEvent == EHitEvent.Pull ||
			   		hitEvent == EHitEvent.Pull
				)
				hitEvent = EHitEvent.None;
			}
		}
		
		// Only proj and blast act here, and both ignore naturalDuration. Any other non-numeric
		// third token queues no damage.
		if(true == isSplitterExist)
		{
			// proj: 투사체.
			if(0 == string.Compare(splitter_string.ToLower(), "proj"))
			{
				List<BattleActor> targets = new List<BattleActor>();
				
				if(true == animPlayer.IsSkillAnimation())
				{
					// Apply type 7 aims one projectile at the first skill target, or at
					// targetActor. Other types roll each skill target against the hit rate.
					if(7 != castedSkill.dataSkill.GetAPPLY_TYPE())
					{
						for(int i=0; i<skillTargets.Length; i++)
						{
							if(MathHelper.IsPercentChanceByFloat(castedData.GetHIT_RATE(), 100))
							{
								targets.Add(skillTargets[i]);
							}
						}
					}
					else
					{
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
						
						projectile.Fire();
					}
				}
			}
			// blast: 파편 폭팔
			else if(0 == string.Compare(splitter_string.ToLower(), "blast"))
			{
				int				splitCount = 0;
				
				// Splash applies only to normal attack events with a positive splash area;
				// otherwise splitCount stays 0.
				if(EAttackEventType.Normal == attackEventType && 0 < actorData.GetSPLASH_ATK_AREA())
				{
					List<BattleActor>			splashTarget	= BattleSystem.Instance.FindAllyByDistance(targetActor, 
																		actorSide == EActorSide.Ally ? EActorSide.Enemy : EActorSide.Ally,
																		actorData.GetSPLASH_ATK_AREA());
					
					foreach(BattleActor loop in splashTarget)
					{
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
					
					// Every event carries the full list size. A list of the target and two
					// neighbours gives three events with split 3.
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
			// Direct path: splash neighbours get damage events but, unlike blast, no effect is
			// spawned on them.
			int				splitCount = 0;
			
			if(EAttackEventType.Normal == attackEventType && 0f < actorData.GetSPLASH_ATK_AREA())
			{
				List<BattleActor>			splashTarget	= BattleSystem.Instance.FindAllyByDistance(targetActor, 
					actorSide == EActorSide.Ally ? EActorSide.Enemy : EActorSide.Ally,
					actorData.GetSPLASH_ATK_AREA());
				
				foreach(BattleActor loop in splashTarget)
				{
					// The main target is skipped here because its event below uses
					// targetRelativity and naturalDuration.
					if(loop == targetActor)
						continue;
					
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
				
				splitCount	= splashTarget.Count;
			}
			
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
					            naturalDuration));
			
			// Pauses the animation for the same naturalDuration given to the main AttackEvent.
			StartCoroutine(OnPauseAnimationBySec(naturalDuration));
		}
	}
}
