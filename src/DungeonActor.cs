/*
 * Drives a dungeon character that walks along a list of blocks under a three-state machine of
 * Idle, MovePathNode and Damage. Init must run first: it wires the animation player, shadow,
 * sockets, emoticon and the cached state objects, then enters Idle. A caller hands over a route
 * with SetPathNodeList and then switches to MovePathNode. That state's Update advances
 * currentPathIndex through pathNodeList, snaps CurrentBlock at each node and notifies blocks on
 * enter and leave. The path list, currentPathIndex and CurrentBlock are shared between the actor
 * and its nested states, which reach them through their owner field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonActor : BaseActor
{
	public enum EDungeonActorState
	{
		Idle = 0,
		MovePathNode,
		Damage,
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
	
	/// <summary>
	/// One route node: the block, plus the position taken from its GetMovablePos when the route was
	/// set.
	/// </summary>
	public class BLOCK_PATH
	{
		public Vector3 pos;
		public DungeonBlock block;
	}

	/// <summary>
	/// Indexed by EDungeonActorState; each state object is created once in Init and reused by every
	/// later ChangeState.
	/// </summary>
	protected State<DungeonActor>[] States;

	public string effectPoolName = "Dungeon";

	//상태 머신
	public StateMachine<DungeonActor> StateMachine
	{ get; set; }

	[HideInInspector]
	public UIFaceAnimation faceAnimation;

	public UIEmoticon emoticon;

	public CharInfo charInfo;

	//현재 경로 인덱스
	protected int currentPathIndex = -1;

	//이전 블럭
	protected DungeonBlock prevBlock = null;

	public DungeonBlock PrevBlock
	{
		get { return prevBlock; }
		set { prevBlock = value; }
	}

	//현재 블럭
	protected DungeonBlock currentBlock = null;
	
	public DungeonBlock CurrentBlock
	{
		get { return currentBlock; }
		// Assigning a block also moves the actor onto that block's movable position, so the setter
		// dereferences the value before storing it.
		set 
		{ 	
			myTrans.position = value.GetMovablePos();
			currentBlock = value; 
		}
	}

	//목적지 블럭
	public DungeonBlock DestBlock
	{
		// Null when there is no route or before any block has been assigned; otherwise the block
		// of the last route node, which stays the same while the route is walked.
		get 
		{
			if (pathNodeList.Count <= 0)
				return null;

			//블록이 초기화 되지 않았을때.
			if (currentBlock == null)
				return null;

			return pathNodeList[pathNodeList.Count-1].block;
		}
	}

	//경로 노드 리스트
	protected List<BLOCK_PATH> pathNodeList;

	//마지막 목적지만 뺀 경로노드
	public List<BLOCK_PATH> pathNodesForActor
	{
		// Every node but the last. The list must hold at least one node, because on an empty list
		// the count of -1 makes GetRange throw.
		get { return pathNodeList.GetRange(0, pathNodeList.Count-1); }
	}

	protected EDirection moveDir = EDirection.MaxDirection;

	//패스 노드가 있는지 유무
	public bool IsExistPathList()
	{
		return pathNodeList.Count > 0;
	}

	public int fadeFromActor
	{ get; set; }

	public float fadeTime
	{ get; set; }

	private UIWidget[] widgets;

	public float alpha
	{
		get
		{
			// Reads the first widget only; the setter gives every widget the same alpha, so that
			// one value stands for all of them. With no widgets it reports 0.
			if (widgets != null && widgets.Length > 0)
			{
				return widgets[0].color.a;
			}
			else
			{
				return 0.0f;
			}
		}
		set
		{
			foreach (UIWidget widget in widgets)
			{
				Color color = widget.color;
				color.a = value;
				widget.color = color;
			}

			// The shadow is hidden whenever alpha drops to zero or below and shown for any
			// positive value, such as 0.01.
			if (value <= 0.0f)
			{
				shadowObject.SetActive(false);
			}
			else
			{
				shadowObject.SetActive(true);
			}
		}
	}

	public EDungeonActorState CurrState
	{ get; set; }

	public EDungeonActorState PrevState
	{ get; set; }

	protected GameObject shadowObject;

	public GameObject ShadowObject
	{
		get
		{
			return shadowObject;
		}
	}
	[HideInInspector]
	public Transform[] sockets = new Transform[(int)SocketId.Max];
	
	public AnimationPlayer AnimationPlayer
	{ get; set; }

	protected bool isLeftDir = false;
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void Update()
	{
		if (StateMachine != null)
			StateMachine.Update();
	}
	
	public bool HandleMessage(DungeonActor sender, BaseEvent evt)
	{
		if (StateMachine == null)
			return false;
		
		return StateMachine.HandleMessage(sender, evt);
	}

	/// <summary>
	/// Order matters here. The sockets must be found before the emoticon prefab is parented to the
	/// High socket. Entering Idle runs IdleState.Enter, which needs AnimationPlayer and
	/// shadowObject already set. pathNodeList is created only after that first Enter, which is why
	/// ClearPathNodeList checks it for null.
	/// </summary>
	public override void Init()
	{
		AnimationPlayer = GetComponentInChildren<AnimationPlayer>();
		// When no AnimationPlayer exists below the actor, one is added to the child named Root.
		if (AnimationPlayer == null)
		{
			Transform rootTarget = GameObjectHelper.Search(transform, "Root");
			AnimationPlayer = rootTarget.gameObject.AddComponent<AnimationPlayer>();
		}

		AnimationPlayer.Init(false);
		AnimationPlayer.effectPoolName = effectPoolName;

		shadowObject = GameObjectHelper.Search(transform.root, "Eff_Shadow").gameObject;

		sockets[(int)SocketId.Attack] = transform.Search("Socket Attack");
		sockets[(int)SocketId.Low] = transform.Search("Socket Low");
		sockets[(int)SocketId.Mid] = transform.Search("Socket Mid");
		sockets[(int)SocketId.High] = transform.Search("Socket High");

		StateMachine = new StateMachine<DungeonActor>();
		
		States = new State<DungeonActor>[(int)EDungeonActorState.MaxState];
		States[(int)EDungeonActorState.Idle] = new IdleState(this);
		States[(int)EDungeonActorState.MovePathNode] = new MovePathNodeState(this);
		States[(int)EDungeonActorState.Damage] = new DamageState(this);

		// This goes straight to the state machine rather than through ChangeState, so CurrState
		// and PrevState stay at their default value, Idle.
		StateMachine.ChangeState(GetNewState(EDungeonActorState.Idle));

		//경로 리스트
		pathNodeList = new List<BLOCK_PATH>();

		faceAnimation = GetComponentInChildren<UIFaceAnimation>();

		emoticon = GetComponentInChildren<UIEmoticon>();

		if (emoticon == null)
		{
			// Fallback when the actor has no emoticon: loads the prefab, attaches it at the High
			// socket with unit scale and zero offset, and takes its UIEmoticon.
			GameObject obj = ResourceHelper.Load("Prefab/UI/Emoticon", true) as GameObject;

			obj.transform.parent = sockets[(int)SocketId.High];
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.name = "Emoticon";
			obj.SetActive(true);
			emoticon = obj.GetComponent<UIEmoticon>();
		}
		
		//스텐실 쉐이더가 적용되지 않아 레이어 변경
		transform.ChangeLayersRecursively("DungeonActor");

		//rotationDir
		OnRotationDir(false);

		// Collected last, after an emoticon may have been added, so the alpha property also covers
		// any widgets under it.
		widgets = gameObject.GetComponentsInChildren<UIWidget>();
	}

	//////////////////////////////////////////////////
	/// 상태 기계에서 사용되는 메서드들
	//////////////////////////////////////////////////
	protected State<DungeonActor> GetNewState(EDungeonActorState wantedState, bool needReset = false)
	{
		// Returns the cached instance rather than a new one; needReset only calls Reset on it
		// first. An empty slot logs and returns null.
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

	public void ChangeState(EDungeonActorState state, bool needReset = false)
	{
		// PrevState is recorded before the switch, so it holds the state being left.
		PrevState = CurrState;
		
		StateMachine.ChangeState(GetNewState(state, needReset));
		CurrState = state;
	}

	/// <summary>
	/// Enumerating a Stack yields items from top to bottom, so the top block becomes the first node
	/// walked. The caller's stack is emptied and the index restarts at 0. This must run before
	/// switching to MovePathNode, whose Enter reads the node at currentPathIndex.
	/// </summary>
	public void SetPathNodeList(Stack<DungeonBlock> stackPathBlock)
	{
		pathNodeList.Clear();

		foreach (DungeonBlock block in stackPathBlock)
		{
			BLOCK_PATH path = new BLOCK_PATH();
			path.pos = block.GetMovablePos();
			path.block = block;
			pathNodeList.Add(path);
		}

		stackPathBlock.Clear();
		currentPathIndex = 0;
	}

	/// <summary>
	/// Resets the index to 0 rather than the initial -1, so MovePathNodeState's negative-index
	/// guard only applies before any route has been set or cleared.
	/// </summary>
	public void ClearPathNodeList()
	{
		if (pathNodeList != null)
		{
			pathNodeList.Clear();
			currentPathIndex = 0;
		}
	}

	//대기 상태
	public class IdleState : State<DungeonActor>
	{
		public DungeonActor owner;
		
		public IdleState(DungeonActor owner)
		{
			this.owner = owner;
		}
		
		/// <summary>
		/// Entering Idle drops any remaining route. The fourth animation argument is true only when
		/// nothing is playing at that moment.
		/// </summary>
		public override void Enter()
		{
			owner.ClearPathNodeList();

			owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, !(owner.AnimationPlayer.isPlaying), true, false, false);

			owner.PlayShadowState(EShadowState.Stand);
		}
		
		public override void Update()
		{
			// Restarts the idle animation whenever the player has stopped, so Idle keeps looping.
			if (owner.AnimationPlayer.isPlaying == false)
			{
				owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, false, true, false, false);
			}
		}
	}
	
	//이동 상태
	public class MovePathNodeState : State<DungeonActor>
	{
		/// <summary>
		/// Units per second along a segment: elapsedTime grows by deltaTime times this value and is
		/// compared with the segment length. A 1.5-unit segment therefore takes 1.5 / 4.5 = 0.33
		/// seconds. A zero-length segment counts as arrived on the first frame.
		/// </summary>
		protected const float MOVE_SPEED = 4.5f;

		public DungeonActor owner;
		
		//이동하기까지 걸린 시간
		protected float elapsedTime = 0;

		//시작 위치
		protected Vector3 startPos = Vector3.zero;
		
		//도착 위치
		protected Vector3 destPos = Vector3.zero;

		//이동거리
		protected float distance = 1.0f;
		
		public MovePathNodeState(DungeonActor owner)
		{
			this.owner = owner;
		}
		
		public override void Enter()
		{	
			// Set for the whole move and cleared only in Exit.
			owner.IgnoreChangeState = true;

			owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Run, false, true, true, true, true, true);

			owner.PlayShadowState(EShadowState.Walk);

			elapsedTime = 0f;

			startPos = owner.myTrans.position;
			// Reads the node at currentPathIndex, so a route must already be set. startPos is the
			// actor's actual position, not the previous node's position.
			destPos = owner.pathNodeList[owner.currentPathIndex].pos;

			distance = Vector3.Distance(startPos, destPos);

			if (owner.PrevBlock != null)
			{
				owner.PrevBlock.OnLeaveDungeonActor(owner);
			}

			owner.OnRotationToBlock(owner.pathNodeList[owner.currentPathIndex].block);
		}

		public override void Reset()
		{
		}

		public override void Update()
		{
			// A negative index means no route was ever set, so the state falls back to Idle.
			if (owner.currentPathIndex < 0)
			{
				owner.ChangeState(EDungeonActorState.Idle);
				return;
			}

			elapsedTime += Time.deltaTime * MOVE_SPEED;

			float newX = Mathf.Lerp(startPos.x, destPos.x, elapsedTime / distance);
			float newY = Mathf.Lerp(startPos.y, destPos.y, elapsedTime / distance);
			float newZ = Mathf.Lerp(startPos.z, destPos.z, elapsedTime / distance);
			owner.myTrans.position = Vector3.Lerp(startPos, destPos, elapsedTime / distance);

			// Arrival is tested against distance, so the actor reaches the block position exactly
			// when the lerp fraction reaches 1.
			if (elapsedTime >= distance)
			{
				// PrevBlock keeps the old block first. Assigning CurrentBlock then snaps the actor
				// exactly onto the node's movable position before the block is told the actor
				// entered.
				owner.PrevBlock = owner.CurrentBlock;
				owner.CurrentBlock = owner.pathNodeList[owner.currentPathIndex].block;

				if (owner.CurrentBlock != null)
				{
					owner.CurrentBlock.OnEnterDungeonActor(owner);
				}

				// Past the last node the actor goes Idle, whose Enter clears the route. Otherwise
				// the next segment starts from the snapped position, and the block just entered is
				// immediately told the actor is leaving it.
				owner.currentPathIndex++;

				if (owner.currentPathIndex >= owner.pathNodeList.Count)
				{
					owner.ChangeState(EDungeonActorState.Idle);
				}
				else
				{
					startPos = owner.myTrans.position;
					elapsedTime = 0f;
					destPos = owner.pathNodeList[owner.currentPathIndex].pos;
					distance = Vector3.Distance(startPos, destPos);

					if (owner.CurrentBlock != null)
					{
						owner.CurrentBlock.OnLeaveDungeonActor(owner);
					}

					owner.OnRotationToBlock(owner.pathNodeList[owner.currentPathIndex].block);
				}
			}
		}

		public override void Exit()
		{
			// Pairs with Enter, so IgnoreChangeState is cleared whichever state follows.
			owner.IgnoreChangeState = false;
		}
	}

	//데미지 상태
	public class DamageState : State<DungeonActor>
	{
		public DungeonActor owner;
		
		public EActorState prevState;

		public DamageState(DungeonActor owner)
		{
			this.owner = owner;
		}

		public override void Reset()
		{
			prevState = EActorState.None;
		}
		
		/// <summary>
		/// Cancels any route and plays the damage animation. It also shows the damage face for 1.5
		/// seconds with a crying emoticon and spawns an effect that follows the Mid socket,
		/// ignoring its rotation and scale.
		/// </summary>
		public override void Enter()
		{
			base.Enter();

			owner.ClearPathNodeList();

			owner.AnimationPlayer.PlayAnimaion(ECharAnimation.DamageNormal, false, false, true, true, true);

			owner.PlayShadowState(EShadowState.Stand);

			owner.StartCoroutine(owner.PlayFaceAnimation(EFaceAnimation.Damage, 1.5f));
			owner.emoticon.SetEmotion(EEmoticon.CRYING);

			owner.SpawnEffect("Eff_DamagedHigh", SocketId.Mid, true, true, true);
		}
		
		public override void Update()
		{
			// Once the damage animation ends the idle animation takes over, but the state stays
			// Damage until something calls ChangeState.
			if (owner.AnimationPlayer.isPlaying == false)
			{
				owner.AnimationPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, false, true, false, false);
			}
		}
		
		public override void Exit()
		{
		}
	}

	public void OnPlayLaugh()
	{
		StartCoroutine(PlayFaceAnimation(EFaceAnimation.Laugh, 1.5f));
		emoticon.SetEmotion(EEmoticon.SMILE);
	}

	public void PlayFaceAnimation(EFaceAnimation anim)
	{
		if (faceAnimation != null)
		{
			faceAnimation.Play(anim);
		}
	}

	/// <summary>
	/// Shows anim, waits sec seconds, then returns to the Idle face. With no face animation
	/// component it ends at once. It has effect only when run through StartCoroutine.
	/// </summary>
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
	/// Cancels the route, places the actor on block and enters Idle.
	/// </summary>
	public void StopCurrentBlock(DungeonBlock block)
	{
		ClearPathNodeList();
		CurrentBlock = block;
		ChangeState(EDungeonActorState.Idle);
	}

	/// <summary>
	/// Finds which of the current block's four links points at block; the loop index is that
	/// direction. If no link matches, the loop leaves dir at 4 and that value is cast. North and
	/// East face right at -45 degrees yaw; every other value faces left at 135 degrees.
	/// </summary>
	public void OnRotationToBlock(DungeonBlock block)
	{
		if (block == null)
		{
			return;
		}

		int dir = 0;
		for (dir = 0; dir < 4; ++dir)
		{
			if (currentBlock.linkedBlock[dir] == block)
			{
				break;
			}
		}

		moveDir = (EDirection)dir;

		if (dir == (int)EDirection.North || dir == (int)EDirection.East)
		{
			OnRotationDir(false);
		}
		else
		{
			OnRotationDir(true);
		}
	}

	/// <summary>
	/// The two yaw values are 180 degrees apart, so left and right are mirror facings.
	/// </summary>
	public void OnRotationDir(bool isLeftDir)
	{
		this.isLeftDir = isLeftDir;
		if (isLeftDir)
		{
			gameObject.transform.eulerAngles = new Vector3(0f, 135f, 0f);
		}
		else
		{
			gameObject.transform.eulerAngles = new Vector3(0f, -45f, 0f);
		}
	}

	public void PlayShadowState(EShadowState state)
	{
		if (shadowObject == null)
			return;
	}

	/// <summary>
	/// Loads the prefab from the Play or UI effect folder, spawns it from the matching pool at the
	/// socket's position and rotation, then adjusts it. Logs an error and returns null when the
	/// prefab can't be loaded.
	/// </summary>
	public Transform SpawnEffect(string name, SocketId id, bool followSocket, bool ignoreRotaion, bool ignoreScale, bool isUI = false)
	{
		GameObject effectPrefab = null;

		if (isUI == false)
		{
			effectPrefab = ResourceHelper.Load("Prefab/Effect/Play/" + name) as GameObject;
		}
		else
		{
			effectPrefab = ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject;
		}
		if (effectPrefab != null)
		{
			Transform socket = sockets[(int)id];

			Transform effectObj = null;

			if (isUI == false)
			{
				effectObj = PathologicalGames.PoolManager.Pools[effectPoolName].Spawn(effectPrefab.transform, socket.position, socket.rotation);
			}
			else
			{
				effectObj = PathologicalGames.PoolManager.Pools["GUI"].Spawn(effectPrefab.transform, socket.position, socket.rotation);
			}

			// A pooled instance can come back with a FollowTransform from an earlier spawn, so it
			// is reused when following and removed otherwise.
			if (followSocket == true)
			{
				FollowTransform follow = effectObj.GetComponent<FollowTransform>();
				if (follow == null)
				{
					follow = effectObj.gameObject.AddComponent<FollowTransform>();
				}

				follow.target = socket;
			}
			else
			{
				FollowTransform follow = effectObj.GetComponent<FollowTransform>();
				if (follow != null)
				{
					Destroy(follow);
				}
			}

			if (ignoreRotaion == true)
			{
				effectObj.rotation = Quaternion.identity;
			}

			if (ignoreScale == true)
			{				
				effectObj.localScale = Vector3.one;
			}

			// UI effects are then placed at their local origin, replacing the socket position they
			// were spawned at.
			if (isUI == true)
			{
				effectObj.localPosition = Vector3.zero;
			}

			return effectObj;
		}
		else
		{
			Debug.LogError("Not Exist SpawnEffect : Prefab/Effect/" + effectPoolName + " / " + name);
		}

		return null;
	}
}
