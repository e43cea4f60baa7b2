/*
 * Animates a monster placed on a dungeon block with a three-state machine. Stand waits a random 2
 * to 7, Walk moves it for one second to a random nearby local point, and Die plays a knockback,
 * spawns a hit effect and fades the monster out. Init(block) must run first; it wires the
 * animation player, the block's shadow, sockets, the fade tween and the cached states, then enters
 * Stand. Stand and Walk hand control back and forth on their own. Die has no exit; when its fade
 * finishes, the tween calls OnFinishedDisableTween, which deactivates the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonMonster : BaseActor
{
	public enum EDungeonMonsterState
	{
		Stand = 0,
		Walk,
		Die,			
		MaxState,
	}
	
	public enum SocketId
	{
		Attack = 0,
		Low,
		Mid,
		High,
		Max,
	}
	
	protected State<DungeonMonster>[] States;
	
	public string effectPoolName = "Dungeon";

	//상태 머신
	public StateMachine<DungeonMonster> StateMachine
	{ get; set; }

	[HideInInspector]
	public UIFaceAnimation faceAnimation;

	public EDungeonMonsterState CurrState
	{ get; set; }

	public EDungeonMonsterState PrevState
	{ get; set; }

	protected GameObject shadowObject;
	
	[HideInInspector]
	public Transform[] sockets = new Transform[(int)SocketId.Max];
	
	protected TweenColorChildren disableTweenColor;

	protected DungeonBlock parentBlock;

	public TweenColorChildren GetDisableTweenColor()
	{
		return disableTweenColor;
	}

	public AnimationPlayer AnimationPlayer
	{ get; set; }
	
	protected bool isLeftDir = false;
	
	/// <summary>
	/// After the state update, the shadow's local position is set to the monster's every frame, so
	/// it follows the walk.
	/// </summary>
	void Update()
	{
		if (StateMachine != null)
			StateMachine.Update();

		if (shadowObject != null)
		{
			shadowObject.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		}
	}
	
	public void Init(DungeonBlock block)
	{
		// Includes inactive children and takes the first match. At least one AnimationPlayer must
		// exist, or the index throws.
		AnimationPlayer[] animPlayer = transform.GetComponentsInChildren<AnimationPlayer>(true);

		AnimationPlayer = animPlayer[0];

		AnimationPlayer.Init(false);
		AnimationPlayer.effectPoolName = effectPoolName;

		// The shadow is looked up under the given block, not under the monster.
		shadowObject = GameObjectHelper.Search(block.transform, "Eff_Shadow").gameObject;

		sockets[(int)SocketId.Attack] = transform.Search("Socket Attack");
		sockets[(int)SocketId.Low] = transform.Search("Socket Mid");
		sockets[(int)SocketId.Mid] = transform.Search("Socket Mid");
		sockets[(int)SocketId.High] = transform.Search("Socket High");

		StateMachine = new StateMachine<DungeonMonster>();
		
		States = new State<DungeonMonster>[(int)EDungeonMonsterState.MaxState];
		States[(int)EDungeonMonsterState.Stand] = new StandState(this);
		States[(int)EDungeonMonsterState.Walk] = new WalkState(this);
		States[(int)EDungeonMonsterState.Die] = new DieState(this);
		
		faceAnimation = GetComponentInChildren<UIFaceAnimation>();
		
		// The layer name comes from effectPoolName, so changing that field changes the layer too.
		transform.ChangeLayersRecursively(effectPoolName);

		OnRotationDir(false);

		// The fade is added disabled and runs only when DieState plays it. Children go from white
		// to transparent white, and when it finishes the tween calls OnFinishedDisableTween on
		// this object.
		disableTweenColor = gameObject.AddComponent<TweenColorChildren>();
		disableTweenColor.eventReceiver = gameObject;
		disableTweenColor.applyTarget = gameObject;
		disableTweenColor.enabled = false;
		disableTweenColor.callWhenFinished = "OnFinishedDisableTween";
		disableTweenColor.from = Color.white;
		disableTweenColor.to = new Color(1f,1f,1f,0f);

		this.parentBlock = block;


		// Entered last, after every field the states use has been set. CurrState keeps its default
		// value, Stand.
		StateMachine.ChangeState(GetNewState(EDungeonMonsterState.Stand));


	}
	
	public void ChangeState(EDungeonMonsterState state, bool needReset = false)
	{
		PrevState = CurrState;
		
		StateMachine.ChangeState(GetNewState(state, needReset));
		CurrState = state;
	}
	
	public bool HandleMessage(DungeonMonster sender, BaseEvent evt)
	{
		if (StateMachine == null)
			return false;
		
		return StateMachine.HandleMessage(sender, evt);
	}
	
	//////////////////////////////////////////////////
	/// 상태 기계에서 사용되는 메서드들
	//////////////////////////////////////////////////
	protected State<DungeonMonster> GetNewState(EDungeonMonsterState wantedState, bool needReset = false)
	{
		// Hands back the cached instance; needReset calls Reset on it first, and an empty slot
		// logs and returns null.
		if (States[(int)wantedState] != null)
		{
			if (needReset)
			{
				States[(int)wantedState].Reset();
			}
			return States[(int)wantedState];
		}
		
		Debug.Log("I could't find State!");
		return null;
	}

	public void PlayFaceAnimation(EFaceAnimation anim)
	{
		if (faceAnimation != null)
		{
			faceAnimation.Play(anim);
		}
	}
	
	public void OnRotationDir(bool isLeftDir)
	{
		this.isLeftDir = isLeftDir;
		if(isLeftDir)
		{
			gameObject.transform.eulerAngles = new Vector3(0f,135f,0f);
		}
		else
		{
			gameObject.transform.eulerAngles = new Vector3(0f,-45f,0f);
		}
	}
	
	public void OnRotationToDestPos(Vector3 destPos)
	{
		// A destination at or left of the current x faces left; for example, dest x 0.1 with the
		// monster at 0.2 gives 135 degrees.
		if(destPos.x <= gameObject.transform.localPosition.x)
		{
			OnRotationDir(true);
		}
		else
		{
			OnRotationDir(false);
		}
	}

	public IEnumerator PlayFaceAnimation(EFaceAnimation anim, float sec)
	{
		if (faceAnimation != null)
		{
			faceAnimation.Play(anim);
			yield return new WaitForSeconds(sec);
			faceAnimation.Play(EFaceAnimation.Idle);
		}
	}

	/// <summary>
	/// Always uses the Play folder and the effectPoolName pool, and moves the spawned effect to the
	/// DungeonActor layer. A missing prefab logs and returns null.
	/// </summary>
	public Transform SpawnEffect(string name, SocketId id, bool ignoreRotaion, bool ignoreScale)
	{
		GameObject effectPrefab = (ResourceHelper.Load("Prefab/Effect/Play/"+name)) as GameObject;
		if (effectPrefab != null)
		{
			Transform socket = sockets[(int)id];
			
			Transform effectObj = PathologicalGames.PoolManager.Pools[effectPoolName].Spawn(effectPrefab.transform, socket.position, socket.rotation);
			if (ignoreRotaion == true)
			{
				effectObj.rotation = Quaternion.identity;
			}
			
			if (ignoreScale == true)
			{
				effectObj.localScale = Vector3.one;
			}
			
			effectObj.gameObject.ChangeLayersRecursively("DungeonActor");
			
			return effectObj;
		}
		else
		{
			Debug.LogError("Not Exist SpawnEffect : Prefab/Effect/Play/" + name);
		}
		
		return null;
	}

	public void OnFinishedDisableTween()
	{
		Debug.LogError("OnFinishedDisableTween");
			gameObject.SetActive(false);
	}

	//대기 상태
	public class StandState : State<DungeonMonster>
	{
		public DungeonMonster owner;
		
		protected float idleTime;
		
		public StandState(DungeonMonster owner)
		{
			this.owner = owner;
		}
		
		public override void Enter()
		{
			if(owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, !(owner.AnimationPlayer.isPlaying), true, false, false) == false)
			{
				Debug.LogError("&^&&^%&%^&^");
			}

			// A fresh wait between 2 and 7 is drawn every time Stand is entered.
			idleTime = Random.Range(2.0f, 7.0f);
		}
		
		public override void Update()
		{
			if (owner.AnimationPlayer.isPlaying == false)
			{
				owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, false, true, false, false);
			}
			
			// Subtracts the fixed timestep once per rendered frame, so the wait is counted in
			// frames. With fixedDeltaTime 0.02, an idleTime of 4 ends after 200 frames.
			idleTime -= Time.fixedDeltaTime;

			if (idleTime <= 0.0f)
			{
				owner.ChangeState(EDungeonMonsterState.Walk);
			}
		}
	}

	//이동 상태
	public class WalkState : State<DungeonMonster>
	{
		public DungeonMonster owner;

		protected Vector3 startPos;
		
		protected Vector3 destPos;
		
		protected float startTime;
		
		protected float duration = 1.0f;
		
		public WalkState(DungeonMonster owner)
		{
			this.owner = owner;
		}
		
		public override void Enter()
		{
			owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Walk, false, true, true, true, true, true);

			//Dest 설정
			destPos.x = Random.Range(-0.35f, 0.35f);
			destPos.z = Random.Range(-0.35f, 0.35f);
			destPos.y = owner.transform.localPosition.y;

			// The target is a random local x and z within ±0.35 of the local origin, at the
			// current height. Facing is chosen from it before the walk starts.
			owner.OnRotationToDestPos(destPos);
			
			// startPos and startTime are captured here, so Update's lerp fraction is seconds since
			// Enter divided by duration; 0.5 seconds in puts the monster halfway.
			startPos = owner.transform.localPosition;
			
			startTime = Time.time;
		}
		
		public override void Update()
		{
			// Lerp clamps at 1; once duration seconds have passed the walk ends even if rounding
			// leaves a tiny distance.
			owner.transform.localPosition = Vector3.Lerp(startPos, destPos, (Time.time - startTime) / duration);

			float dist = Vector3.Distance(owner.transform.localPosition, destPos);

			if (dist <= 0.0f || (Time.time - startTime) >= duration)
			{
				owner.ChangeState(EDungeonMonsterState.Stand);
			}
		}

		public override void Exit()
		{
		}
	}
	
	//Die 상태
	public class DieState : State<DungeonMonster>
	{
		public DungeonMonster owner;
		
		public EActorState prevState;

		public DieState(DungeonMonster owner)
		{
			this.owner = owner;
		}
		
		public override void Enter()
		{
			base.Enter();

			// Die starts the knockback, the hit effect at the Mid socket and the fade together.
			// Update is empty, so the monster stays in Die until the fade deactivates it.
			owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Knockback, false, false, true, true, true);

			owner.SpawnEffect("Eff_DamagedHigh", SocketId.Mid, true, true);
			owner.GetDisableTweenColor().Play(true);
		}
		
		public override void Update()
		{
		}

		public override void Exit()
		{
		}
	}
}
