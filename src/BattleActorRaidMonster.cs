/*
 * Runs a raid boss whose visuals come from a Spine skeleton and whose behaviour is a string-keyed
 * state machine. Init binds the high, mid and low sockets, picks a skin from a difficulty keyword
 * in the actor's enum ID, and equips its skills. While in Idle the monster takes timed
 * ActionPattern entries from queuePattern, writes maxAttackCount and patternAnims, and switches to
 * the named state. The one-shot action states go back to Idle when Spine track 0 has no current
 * entry, and Idle refills the queue once it is empty. Animation hit events queue an AttackEvent
 * against every ally and briefly freeze the skeleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using PathologicalGames;
using System;

public class BattleActorRaidMonster : BattleActor 
{
	/// <summary>
	/// Found in Init with GetComponentInChildren. The methods and states below use it without a
	/// null check, so they depend on Init having found one.
	/// </summary>
	protected SkeletonAnimation skeletonAnimation = null;
	
	/// <summary>
	/// Becomes true only through SetPlayAlphaAnimation(true). Init and every successful
	/// PlayAnimaionRaidMonster set it back to false.
	/// </summary>
	public bool isApplyAlphaAnimation = false;

	protected bool isFirstRegistedState = false;

	/// <summary>
	/// One scheduled step of the boss pattern. delta is how long Idle waits before the step fires.
	/// value is the hit count for "Attack" and the skill index for "InvokeSkill" or "CastSkill".
	/// anims optionally overrides the animations played.
	/// </summary>
	public class ActionPattern
	{
		public int          seq;
		public string 		state;
		public float 		delta;
		public int 			value;
		public ECharAnimation[] anims;

		public ActionPattern( int seq , string state , float delta , int value = 0 , ECharAnimation[] anims = null)
		{
			this.seq	= seq;
			this.state 	= state;
			this.delta 	= delta;
			this.value 	= value;
			this.anims	= anims;
		}
	}

	// 패턴관리
	protected int						actionPatternSeq 	= 0;
	/// <summary>
	/// Read only from the front, by StateIdle. SettingActionPattern refills it.
	/// </summary>
	public Queue< ActionPattern > 		queuePattern 		= new Queue< ActionPattern >();
	/// <summary>
	/// Copied into atkCount when StateAttack starts.
	/// </summary>
	public int							maxAttackCount		= 1;
	/// <summary>
	/// Per-hit animation overrides. StateAttack falls back to Attack1 for any missing entry, and
	/// the skill states play element 0.
	/// </summary>
	public ECharAnimation[]				patternAnims		= new ECharAnimation[0];

	[HideInInspector]
	public override Vector3 position
	{
		get
		{
			// The getter returns the RaidLow1 socket while the setter moves the whole transform,
			// so reading the value back after a set does not return the value that was set.
			return sockets[ ( int ) ESocketId.RaidLow1 ].position;
		}

		set
		{
			cachedTransform.position = value;
		}
	}

	// 스파인 히트이벤트, InvokeSkill등에서 타격을 해야하는 시간에 호출된다. idle상태도마찬가지
	public override void CallbackHitEvent(AnimationPlayer player , string value )
	{
		// value has the form "name[,delay]". For "abc,0.5", he becomes the EHitEvent whose name
		// equals "abc" ignoring case, or None if no name matches, and hitDelayTime becomes 0.5.
		char[] sep	= { ',' };
		var s 		= value.Split( sep ) ;
		var ss 		= s[ 0 ];
		EHitEvent he 	= EHitEvent.None ;

		if ( Enum.GetValues(typeof(EHitEvent)) != null)
		{
			foreach( EHitEvent _he in Enum.GetValues(typeof(EHitEvent)) )
			{
				if ( _he.ToString().ToLower().Equals( ss.ToLower() ) )
				{
					he = _he;
					break;
				}
			}
		}
			
		float hitDelayTime		= 0f;
		// A missing or unparsable delay leaves the hit undelayed at 0.
		if( s.Length > 1)
		{
			if ( float.TryParse( s[ 1 ] , out hitDelayTime ) == false )
				hitDelayTime=0;
		}

		// Every ally gets its own event, and each one also starts a 0.2-second pause coroutine, so
		// several allies cause overlapping pauses.
		foreach( var ally in BattleSystem.Instance.allyList )
		{
			BattleSystem.Instance.QueueEvent(new AttackEvent( this, ally, ERelativity.Good, attackEventType, he, false, 0, (float)hitDelayTime, 0.2f));
			StartCoroutine( this.OnPauseAnimationBySec( 0.2f ) );
		}
	}

	/// <summary>
	/// Waits one frame, then freezes both the AnimationPlayer and the Spine skeleton. When
	/// Time.timeScale is 0.1 or lower it waits in real seconds, because a scaled wait would stretch
	/// or never finish. If time is stopped after the resume, it waits one more frame before copying
	/// timeScale back.
	/// </summary>
	public override IEnumerator OnPauseAnimationBySec( float sec )
	{
		yield return null;

		animPlayer.PauseAnimation();
		skeletonAnimation.timeScale = 0;
		if( Time.timeScale > 0.1f )
		{
			yield return new WaitForSeconds( sec );
		}
		else
		{
			yield return StartCoroutine( TimeHelper.WaitForRealSeconds( sec ) );
		}

		animPlayer.ResumeAnimation();
		if(Time.timeScale <= 0){
			yield return null;
		}
		skeletonAnimation.timeScale = Time.timeScale;
	}

	/// <summary>
	/// The subscription lives only while the object is enabled, so a disabled monster ignores
	/// time-scale refreshes.
	/// </summary>
	public override void OnEnable()
	{
		Messenger.AddListener( "OnRefreshTimeScale" , OnRefreshTimeScale );
	}
	public override void OnDisable()
	{
		Messenger.RemoveListener( "OnRefreshTimeScale" , OnRefreshTimeScale );
	}

	/// <summary>
	/// Keeps the skeleton's playback speed equal to the global Time.timeScale whenever
	/// "OnRefreshTimeScale" is broadcast.
	/// </summary>
	private void OnRefreshTimeScale()
	{
		skeletonAnimation.timeScale = Time.timeScale;
	}

	/// <summary>
	/// The actor's raid party index picks a consecutive low socket, so index 2 selects RaidLow1 +
	/// 2, which Init bound to "Socket Low3". The actor can be attacked only while that socket
	/// object is active.
	/// </summary>
	public override bool enableAttack( BattleActor actor)
	{
		int nIndex = BattleSystemRaid.Instance.GetRaidPartyIndex( actor );
		return sockets[ ( int ) ESocketId.RaidLow1 + nIndex ].gameObject.activeSelf;
	}

	/// <summary>
	/// Left empty, so this actor does no position adjustment.
	/// </summary>
	public override void AdjustPosition()
	{

	}

	/// <summary>
	/// Skills tick on the fixed step only while the monster is alive and in a named state other
	/// than Ready or Show.
	/// </summary>
	public override void FixedUpdate()
	{
		stateManager.FixedUpdate();
		if( isAlive == true )
		{
			if( stateManager.currentName != "Ready" &&
			   	stateManager.currentName != "Show" &&
			    string.IsNullOrEmpty( stateManager.currentName ) == false )
			{
				skillController.Update(Time.fixedDeltaTime);
			}

		}

	}

	//직접 구현해야할 Update함수
	public override void Update()
	{
		stateManager.Update();
	}

	// Setup Asset
	public override void Init(DataActor data, CharInfo info)
	{
		base.Init(data, info);

		// Each pass binds three sockets. For i = 1, RaidHigh1 + 1 gets "Socket High2", RaidHigh1 +
		// 4 gets "Socket Mid2" and RaidLow1 + 1 gets "Socket Low2".
		for( int i = 0; i < 3; ++i )
		{
			sockets[( int ) ESocketId.RaidHigh1 + i] = transform.Search( "Socket High" + ( i + 1 ) );
			sockets[( int ) ESocketId.RaidHigh1 + 3 + i]	= transform.Search( "Socket Mid" + ( i + 1 ) );
			sockets[( int ) ESocketId.RaidLow1 + i]		= transform.Search( "Socket Low" + ( i + 1 ) );
		}

		// 광폭화 적용을 받지 않음
		damageStateImmune 	= true;

		// 빈사상태 연출 무시
		ignoreBounceState 	= true;

		// 레이드몬스터는 Emoticon이 없다( 사유 : rs_battle.swf asset 참조하면 ddd_speech부분이 버려지는 코드가 있음. )
		if (emoticon != null)
		{
			Destroy( emoticon.gameObject );
		}

		skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

		// Returning here skips the skin choice and skill setup, so skillController is not created.
		if (skeletonAnimation == null)
		{
			Debug.LogError( "This Raid Monster is Not Setting SkeletonAnimation!! "+  data.GetPREFAB_NAME() );
			return;
		}

		if ( skeletonAnimation.skeleton != null )
		{
			if ( skeletonAnimation.skeleton.Data != null )
			{
				if ( skeletonAnimation.skeleton.Data.Skins != null )
				{
					var skins = skeletonAnimation.skeleton.Data.Skins;

					var enumID		= DataActor.GetEnumIDByID( data.GetID() );
					// Order matters: the first keyword found in enumID wins, and its index is the
					// digit sought in skin names. An enumID containing "HARD" gives depth 3, so
					// the first skin whose name contains "3" is chosen. If no skin matches,
					// initialSkinName stays as it was.
					var difficulties	= new string[] {
														"NONE" , 
														"EASY" , 
														"NORMAL", 
														"HARD", 
														"HELL"
					};

					for( int depth = 0, len = difficulties.Length ; depth < len ; ++depth )
					{

						if( enumID.Contains( difficulties[ depth] ) )
						{
							for( int i = 0; i < skins.Count; ++i )
							{
								if( skins[i].Name.Contains( depth.ToString() ) )
								{
									skeletonAnimation.initialSkinName	= skins[i].Name;
									break;
								}
							}
							break;
						}

					}
				}
			}
		}

		// SettingSkin을 마치고 SetSlotsToSetupPose()를 호출해줌.
		skeletonAnimation.Reset();

		isApplyAlphaAnimation = false;

		// SkillController 생성 및 스킬 장착
		this.skillController		= new SkillController(this);
		var skillCount				= data.GetSKILL_IDCount();
		// A missing skill entry is logged and skipped, so the remaining skills still get equipped.
		for( int i = 0; i < skillCount; ++i)
		{
			DataSkill skillData = data.GetSKILL_ID( i);

			if (skillData == null)
			{
				Debug.LogError( "Not Matching SkillCount : " + skillCount.ToString() + " index : " + i + ", name : " + actorData.GetNAME() );
				continue;
			}
			skillController.EquipSkill( skillData, 80);
		}

		isFirstRegistedState	= true;
	}

	/// <summary>
	/// The animation goes through animPlayer first. Only when that call reports success does Spine
	/// get the loop flag and the enum's name as its animation name, so Spine animation names must
	/// match ECharAnimation names.
	/// </summary>
	public void PlayAnimaionRaidMonster( ECharAnimation anim , bool loop , bool ignoreTimeScale )
	{
		bool isSuccessPlay = animPlayer.PlayAnimaion(anim, false, loop, true, true, true, false, 1f, ignoreTimeScale);
		if( isSuccessPlay == true )
		{
			skeletonAnimation.loop = loop;
			skeletonAnimation.AnimationName		= anim.ToString();
			
			isApplyAlphaAnimation = false;
		}
	}

	// Alpha Anim으로 변경하거나 원상복구시키는 메서드
	public void SetPlayAlphaAnimation( bool isAlpha )
	{
		// Both guards return early, leaving the animation name and the flag unchanged.
		if ( skeletonAnimation.state == null )
		{
			Debug.LogError( " SetPlayAlphaAnimation : Error 0" );
			return;
		}
		if ( skeletonAnimation.state.GetCurrent( 0 ) == null )
		{
			Debug.LogError( " SetPlayAlphaAnimation : Error 1" );
			return;
		}

		float savedTime 		= skeletonAnimation.state.GetCurrent( 0 ).time;
		bool  loop			 	= skeletonAnimation.state.GetCurrent( 0 ).loop;

		string animationName 	= skeletonAnimation.AnimationName.Replace( "Alpha" , string.Empty );
		skeletonAnimation.AnimationName 	= animationName + ( isAlpha == false ? string.Empty : "Alpha" );

		//NOTE : 현재 Animation이 변경될 시에 loop 설정과 time을 잃어버림. 어차피 Reset하면 Old로 돌아가니깐 Time = 0으로 변경시켜주고 Reset을 해줌
		skeletonAnimation.state.GetCurrent( 0 ).time	= 0;
		skeletonAnimation.Reset();

		skeletonAnimation.state.GetCurrent( 0 ).time	= savedTime;
		skeletonAnimation.loop = loop;

		isApplyAlphaAnimation = isAlpha;
	}

	public override Transform SpawnEffect(string name, ESocketId id, bool followSocket, bool ignoreRotaion, bool ignoreScale, bool isUI = false)
	{
		// Without an attackSender there is no socket to map, so nothing is spawned and null is
		// returned.
		if( attackSender == null )
		{
			Debug.LogError( "RaidMonster SpawnEffect'S Target NULL " );
			return null;
		}

		// 공격자 소켓 정보를 대상자의 소켓 정보로 변환..
		ESocketId targetId	= BattleSystemRaid.Instance.GetTargetRaidSocket( attackSender , id );
		return base.SpawnEffect(name, targetId, followSocket, ignoreRotaion, ignoreScale, isUI);
	}

	/// <summary>
	/// Because of the post-increment, this is the seq the next enqueued step will get, not the seq
	/// of the step now running. It reads 13 after the first fill of the base pattern.
	/// </summary>
	public int GetCurrentActionSeq()
	{
		return actionPatternSeq;
	}

	/// <summary>
	/// These names are the strings used by ChangeState and by ActionPattern.state.
	/// </summary>
	public override void RegisterState()
	{
		//Create AnimationState
		stateManager.RegisterState("Ready", new StateReady(this));
		stateManager.RegisterState("Show", new StateShow(this));
		stateManager.RegisterState("Idle", new StateIdle(this));
		stateManager.RegisterState("Attack", new StateAttack(this));
		stateManager.RegisterState("KnockbackAtk", new StateKnockbackAttack(this));
		stateManager.RegisterState("StunAtk", new StateStunAttack(this));
		stateManager.RegisterState("InvokeSkill", new StateInvokeSkill(this));
		stateManager.RegisterState("CastSkill", new StateCastSkill(this));
		stateManager.RegisterState("Dead", new StateDead(this));
	
	}

	/// <summary>
	/// Fills one cycle of 13 steps whose Idle waits add up to 36.0 seconds. actionPatternSeq is
	/// never reset, so the first fill numbers steps 0–12 and the second fill 13–25.
	/// </summary>
	protected virtual void SettingActionPattern()
	{
		queuePattern.Clear();

		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Idle" , 1.1f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.8f ,  1 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.5f ,  2 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "StunAtk" , 3.0f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 0.2f ,  3 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.5f ,  1 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "KnockbackAtk" , 3.0f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 2.5f ,  2 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 4.1f ,  2 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "StunAtk" , 3.8f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 0.2f ,  4 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "KnockbackAtk" , 3.8f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.5f ,  2 ) );
	}

	/// <summary>
	/// Left empty, so the monster never turns toward a target.
	/// </summary>
	public override void RotateTarget( BattleActor target )
	{
	}

	/// <summary>
	/// Loops Ready and has no exit of its own, so something outside this state must move it on.
	/// </summary>
	public class StateReady : StateBase
	{
		protected BattleActorRaidMonster	ownerRaidMonster	= null;

		public StateReady(BattleActorRaidMonster owner)
			: base(owner)
		{
			ownerRaidMonster		= owner;
		}

		public override void Enter(string prevState)
		{
			ownerRaidMonster.PlayAnimaionRaidMonster( ECharAnimation.Ready , true , false );
		}

		public override void Exit(string nextState)
		{
		}

		public override void Update()
		{
		}
	}

	public class StateShow : StateBase
	{
		protected             BattleActorRaidMonster ownerRaidMonster = null;

		public StateShow(BattleActorRaidMonster owner)
			: base(owner)
		{
			ownerRaidMonster    = owner;
		}

		public override void Enter(string prevState)
		{
			ownerRaidMonster.PlayAnimaionRaidMonster( ECharAnimation.Show , false , false );
		}

		public override void Exit(string nextState)
		{
		}

		public override void Update()
		{
			// An empty track 0 is taken as the end of the one-shot Show animation.
			if( ownerRaidMonster.skeletonAnimation.state.GetCurrent( 0 ) == null )
			{
				owner.ChangeState("Idle");
			}
		}
	}

	/// <summary>
	/// patternDeltaTime counts only time spent in Idle, because Enter resets it.
	/// </summary>
	public class StateIdle : StateBase
	{
		private float 			  patternDeltaTime 	  = 0f;

		protected BattleActorRaidMonster ownerRaidMonster = null;
		public StateIdle(BattleActorRaidMonster owner)
			: base(owner)
		{
			ownerRaidMonster						     = owner;
		}

		public override void Enter(string prevState)
		{
			ownerRaidMonster.PlayAnimaionRaidMonster( ECharAnimation.Idle , true , false );

			patternDeltaTime							 = 0f;
			// Idle동안 공격이 끝나면 다시 패턴을 Queue에 채워넣어줍니다.
			if( ownerRaidMonster.queuePattern.Count <= 0)
			{
				ownerRaidMonster.SettingActionPattern();
			}
		}

		public override void Update()
		{
			if( BattleSystem.Instance.IsPlayableBattle == false ){
				return;
			}
			
			if( ownerRaidMonster.queuePattern.Count > 0 )
			{
				// Scaled by the skeleton's timeScale, so the zero timeScale set during a hit pause
				// also stalls the pattern clock.
				patternDeltaTime 							+= Time.deltaTime * ownerRaidMonster.skeletonAnimation.timeScale;
				// Only the front step is checked. A front delta of 3.8 fires after 3.8 seconds of
				// Idle at timeScale 1.
				if(ownerRaidMonster.queuePattern.Peek().delta <= patternDeltaTime )
				{
					var act									= ownerRaidMonster.queuePattern.Dequeue();
					EquipSkill equipSkill					= null;
					switch( act.state )
					{
					case "Attack":
						ownerRaidMonster.maxAttackCount		= act.value;
						ownerRaidMonster.patternAnims		= act.anims;
						break;
					case "InvokeSkill":
					case "CastSkill":
						ownerRaidMonster.patternAnims		= act.anims;
						BattleSystem.Instance.OnChangeCommonTarget(owner);
						equipSkill							= ownerRaidMonster.skillController.GetSkillByIndex(act.value) as EquipSkill;
						// If the skill cannot be used, the next queued step replaces it at once.
						// That step's delay is skipped and it gets none of the switch handling
						// above.
						if( equipSkill != null && equipSkill.UseEquipSkill() == false )
						{
							act								= ownerRaidMonster.queuePattern.Dequeue();
						}
						break;
					default:
						break;
					}
					// The clock is reset before the state change, so the next Enter in Idle starts
					// from zero either way.
					patternDeltaTime							= 0f;
					owner.ChangeState( act.state );

					// 공격이 끝나면 다시 패턴을 Queue에 채워넣어줍니다.
					if( ownerRaidMonster.queuePattern.Count <= 0)
					{
						ownerRaidMonster.SettingActionPattern();
					}
				}
			}
		}
	}

	// 공격
	public class StateAttack : StateBase
	{
		/// <summary>
		/// Always Normal here. It ends up in attackEventType, which CallbackHitEvent passes into
		/// each AttackEvent.
		/// </summary>
		private EAttackEventType 				   eventType 		  = EAttackEventType.Normal;
		protected BattleActorRaidMonster ownerRaidMonster = null;

		public StateAttack(BattleActorRaidMonster owner)
			: base(owner)
		{
			ownerRaidMonster = owner;
		}

		public override void Enter(string prevState)
		{
			PlayAttack();
		}

		public override void Exit(string nextState)
		{
		}

		public override void Update()
		{
			if( ownerRaidMonster.skeletonAnimation.state.GetCurrent( 0 ) == null )
			{
				// Plays the queued animations one after another and returns to Idle once the queue
				// runs out or currentAtkCount reaches atkCount.
				if ( owner.currentAtkCount < owner.atkCount && owner.attackAnimQueue.Count > 0)
				{
					ownerRaidMonster.PlayAnimaionRaidMonster( owner.attackAnimQueue.Dequeue() , false, false);
				}
				else
				{
					owner.ChangeState("Idle");
				}
			}
		}

		/// <summary>
		/// Builds atkCount animations, taking patternAnims[cnt] where it exists and Attack1
		/// otherwise. A value of 3 with no anims queues Attack1 three times. The first animation
		/// plays at once and the rest are left for Update.
		/// </summary>
		private void PlayAttack()
		{
			owner.currentAtkCount = 0;
			owner.attackAnimQueue.Clear();

			owner.atkCount = ownerRaidMonster.maxAttackCount;

			for (int cnt = 0; cnt < owner.atkCount; cnt++)
			{
				eventType = EAttackEventType.Normal;
				if( ownerRaidMonster.patternAnims != null && cnt < ownerRaidMonster.patternAnims.Length 	)
				{
					owner.attackAnimQueue.Enqueue( ownerRaidMonster.patternAnims[ cnt ] );
				}
				else
				{
					owner.attackAnimQueue.Enqueue(ECharAnimation.Attack1);
				}
			}

			ECharAnimation anim = owner.attackAnimQueue.Dequeue();

			ownerRaidMonster.PlayAnimaionRaidMonster( anim , false, false);
			owner.attackEventType = eventType;

			owner.currentAtkCount += 1;
		}
	}

	// 넉백 공격
	public class StateKnockbackAttack : StateBase
	{
		protected BattleActorRaidMonster ownerRaidMonster 	= null;

		public StateKnockbackAttack(BattleActorRaidMonster owner)
			: base(owner)
		{
			ownerRaidMonster						 		= owner;
		}

		public override void Enter(string prevState)
		{
			// Plays once, and Update returns to Idle when track 0 is empty.
			ownerRaidMonster.PlayAnimaionRaidMonster( ECharAnimation.KnockbackAtk , false , false );
		}

		public override void Exit(string nextState)
		{
		}

		public override void Update()
		{
			if( ownerRaidMonster.skeletonAnimation.state.GetCurrent( 0 ) == null )
			{
				owner.ChangeState("Idle");
			}
		}
	}

	//스턴공격
	public class StateStunAttack : StateBase
	{
		protected BattleActorRaidMonster ownerRaidMonster = null;

		public StateStunAttack(BattleActorRaidMonster owner)
			: base(owner)
		{
			ownerRaidMonster						  = owner;
		}

		public override void Enter(string prevState)
		{
			// Plays once, and Update returns to Idle when track 0 is empty.
			ownerRaidMonster.PlayAnimaionRaidMonster( ECharAnimation.StunAtk , false , false );
		}

		public override void Update()
		{
			if( ownerRaidMonster.skeletonAnimation.state.GetCurrent( 0 ) == null )
			{
				owner.ChangeState("Idle");
			}
		}

		public override void Exit(string nextState)
		{
		}
	}

	/// <summary>
	/// 스킬시전상태
	/// </summary>
	public class StateInvokeSkill : StateBase
	{
		/// <summary>
		/// Real seconds after Enter before PlaySkillOff, measured with realtimeSinceStartup so
		/// Time.timeScale does not stretch it.
		/// </summary>
		private const float	  DEF_APPLY_SKILLTIME = 0.2f;
		protected BattleActorRaidMonster ownerRaidMonster = null;
		
		private BattleActor[] targets;
		private Transform particle = null;
		
		private float realtimeSinceStartup = 0;
		private DataSkill dataSkill;
		private bool applySkill = false;

		public StateInvokeSkill(BattleActorRaidMonster owner)
			: base(owner)
		{
			this.ownerRaidMonster		  = owner;
		}

		/// <summary>
		/// Uses the skill targets and castedSkill set before the switch to this state. The skill-on
		/// presentation starts only when there is an animation to play.
		/// </summary>
		public override void Enter(string prevState)
		{
			targets = owner.skillTargets;
			ownerRaidMonster.isApplySkill = false;
			
			dataSkill = DataSkill.GetByID(ownerRaidMonster.castedSkill.id);
			OnPlayInvorkeAnimation();
			
			foreach (var target in ownerRaidMonster.skillTargets)
			{
				Debug.Log("## Skill Target raid " + target.GetCharInfo().Name);
			}

			realtimeSinceStartup = Time.realtimeSinceStartup;

			if (ownerRaidMonster.patternAnims.Length > 0)
			{
				BattleSystem.Instance.PlaySkillOn(ownerRaidMonster, dataSkill, false);
			}
			applySkill = false;
		}

		public override void Exit(string nextState)
		{
			// Clears ignoreAllState whichever way the state ends.
			owner.ignoreAllState = false;
		}

		public override void Update()
		{
			if( !applySkill && ( Time.realtimeSinceStartup - realtimeSinceStartup ) >= DEF_APPLY_SKILLTIME )
			{
				BattleSystem.Instance.PlaySkillOff(ownerRaidMonster);
				applySkill = true;
			}
			// Idle is allowed only after PlaySkillOff has run, so the skill-on presentation is
			// always turned off first.
			if (applySkill &&  ownerRaidMonster.skeletonAnimation.state.GetCurrent(0) == null)
			{
				ownerRaidMonster.ChangeState("Idle");
			}
		}
		
		protected void OnPlayInvorkeAnimation()
		{
			// The first override animation plays ignoring time scale. With no overrides the state
			// goes straight back to Idle.
			if (ownerRaidMonster.patternAnims.Length > 0)
			{
				ownerRaidMonster.PlayAnimaionRaidMonster( ownerRaidMonster.patternAnims[ 0], false , true);
			}
			else
			{
				ownerRaidMonster.ChangeState("Idle");
			}
		}
	}
	
	public class StateCastSkill : StateBase
	{
		/// <summary>
		/// Sub-steps of a cast. ViewTargets and CastStart each last one Update, and CastLoop runs
		/// until the cast time has passed.
		/// </summary>
		public enum EState
		{
			ViewTargets		= 0,
			CastStart			,
			CastLoop			,
			CastEnd			    ,
			Max				    ,
		}

		protected BattleActorRaidMonster ownerRaidMonster = null;
		protected EState state = EState.Max;
		
		protected float currentCastTime = 0;
		
		private Transform screenEffect = null;
		private float realtimeSinceStartup = 0;
		private bool isSpawnEffect = false;
		private DataSkill dataSkill;



		public StateCastSkill(BattleActorRaidMonster owner)
			: base(owner)
		{
			this.ownerRaidMonster = owner;
		}
		
		public override void Enter(string prevState)
		{
			owner.isApplySkill		= false;
			
			//시전중 캐릭터 일그러짐 방지
			owner.ignoreDamageState = true;
			
			owner.faceAnimation.Play(EFaceAnimation.Sleep);
			
			isSpawnEffect			= false;
			screenEffect			= null;

			
			dataSkill				= DataSkill.GetByID(owner.castedSkill.id);
			BattleSystem.Instance.PlaySkillOn(owner, dataSkill, false);
			
			realtimeSinceStartup	= Time.realtimeSinceStartup;
			
			ChangeState (EState.ViewTargets);
		}
		
		/// <summary>
		/// A request for the current sub-state is ignored. state is assigned only after the switch,
		/// so CastEnd is recorded after the owner has already changed to Idle.
		/// </summary>
		protected void ChangeState( EState s)
		{
			if (s == state)
				return;
			
			switch( s )
			{
			case EState.ViewTargets:
				var targets = owner.skillTargets;
				
				// Area skills use areaSkillTargets instead. Each non-null target, and its HP UI,
				// is moved onto the caster's layer.
				if ( dataSkill.GetAPPLY_TYPE() == EAPPLY_TYPE.TARGET_AREA )
				{
					targets			= owner.areaSkillTargets;
				}
				
				if ( targets != null )
				{
					for (var i = 0; i < targets.Length; ++i)
					{
						if ( targets[i] == null )
							continue;
						GameObjectHelper.ChangeLayersRecursively (targets[i].gameObject, LayerMask.LayerToName (owner.gameObject.layer));
						if (targets[i].transUIHp != null)
							GameObjectHelper.ChangeLayersRecursively (targets[i].transUIHp.gameObject, LayerMask.LayerToName (owner.gameObject.layer));
					}
				}
				break;
				
			case EState.CastStart:
				break;
				
			case EState.CastLoop:
				// The screen effect spawns at most once per Enter, and Exit despawns it back to
				// the "Battle" pool.
				if (!string.IsNullOrEmpty( dataSkill.GetCAST_EFFECT()) && !isSpawnEffect)
				{						
					screenEffect					= owner.SpawnScreenEffect ( dataSkill.GetCAST_EFFECT (), true);
					
					isSpawnEffect					= true;
				}
				break;
				
			case EState.CastEnd:
				//캐스팅시간 끝
				owner.ChangeState ("Idle");
				break;
			}
			
			state                 		= s;
		}
		
		public override void Exit(string nextState)
		{
			if (screenEffect != null && screenEffect.gameObject.activeSelf)
			{
				PoolManager.Pools ["Battle"].Despawn (screenEffect);
				screenEffect      	= null;
			}
		}
		
		
		public override void Update( )
		{
			switch ( state )
			{
			case EState.ViewTargets:
				ChangeState( EState.CastStart);
				break;
				
			// Ends the skill-on presentation started in Enter, lets damage states show again, and
			// plays the first override animation.
			case EState.CastStart:
				
				BattleSystem.Instance.PlaySkillOff(ownerRaidMonster);
				
				owner.ignoreDamageState 			= false;
				
				if (ownerRaidMonster.patternAnims.Length > 0)
				{
					ownerRaidMonster.PlayAnimaionRaidMonster( ownerRaidMonster.patternAnims [0], false , true);
				}
				else
				{
					ownerRaidMonster.ChangeState("Idle");
				}
				
				currentCastTime         			= 0;
				
				
				ChangeState( EState.CastLoop);
				break;
				
			case EState.CastLoop:
				
				// When the cast animation ends, Idle loops for the rest of the cast.
				if (ownerRaidMonster.skeletonAnimation.state.GetCurrent(0) == null)
				{
					ownerRaidMonster.PlayAnimaionRaidMonster( ECharAnimation.Idle , true , false);
				}
				
				// 딜레이 전용
				float ratio = 1.0f;
				
				if (BattleSystem.Instance != null )
				{
					ratio 			= BattleSystem.Instance.GetBattleTimeScale();
				}
				
				currentCastTime      	+= Time.deltaTime * ratio; 
				
				// 시전이 끝나고 타격동작일 때 종료
				if(currentCastTime >= dataSkill.GetCAST_TIME() * ratio && ownerRaidMonster.skeletonAnimation.AnimationName == ECharAnimation.Idle.ToString())
				{
					ChangeState( EState.CastEnd);
				}
				break;
			}
		}
	}

	/// <summary>
	/// 비전투원 사망
	/// </summary>
	public class StateDead : StateBase
	{
		protected BattleActorRaidMonster ownerRaidMonster = null;
		public StateDead(BattleActorRaidMonster owner)
			: base(owner)
		{
			ownerRaidMonster   		 = owner;
		}

		public override void Enter(string prevState)
		{
			// The dead flag is set on entry, before the Dead animation plays. Update is empty, so
			// the monster stays in this state.
			owner.isCompletedDeadState = true;

			ownerRaidMonster.PlayAnimaionRaidMonster( ECharAnimation.Dead , false , false );

			BattleSystem.Instance.BroadcastBattleTrigger( EBattleTrigger.BTR_Dead, owner );
			BattleSystem.Instance.DespawnHealthEffect( owner );
		}
		
		public override void Update()
		{
		}
	}
}
