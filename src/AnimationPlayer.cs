/*
 * Plays character animations on Unity's legacy Animation component and fires timed frame events
 * read from XSAnimationEvent components on the same GameObject. Init, which Start calls and which
 * runs only once, caches clip names, socket transforms and event components, then plays Idle.
 * PlayAnimaion resolves an ECharAnimation to a clip name by substring match, toggles configured
 * objects, arms that animation's events, starts a matching move-box clip if one exists and
 * despawns looping effects. Each Update, when events are enabled and a BattleSystem exists, every
 * armed event whose time has passed fires once: Effect events spawn pooled prefabs at named
 * sockets, and most other kinds are forwarded to the public C# events. The OnRegXSAnimationEvent
 * methods handle single events only when no BattleSystem exists, and frame-stepping helpers plus a
 * real-time sampling coroutine cover stepping and near-zero time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

[AddComponentMenu("Renvanix/Character/AnimationPlayer")]
public class AnimationPlayer : MonoBehaviour
{
    /// <summary>
    /// Head bone found by the name "Bone_Head" below this transform in Init and handed out by
    /// GetHeadTransform.
    /// </summary>
    protected Transform transHead;

    public delegate void VoidDelegate();
    /// <summary>
    /// Callbacks keyed by name alone for RegisterEvent and OnAnimationEvent; a name can hold one
    /// callback, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<string, AnimationPlayer.VoidDelegate> events = new Dictionary<string, AnimationPlayer.VoidDelegate>();
    protected int animIndex = 0;
    /// <summary>
    /// Clip count read from the Animation component in Init; OnNextAnimation compares the enum's
    /// integer value against it to wrap back to Idle.
    /// </summary>
    protected int animCount;
    /// <summary>
    /// Last requested animation; most methods re-resolve its clip name through GetAnimationName on
    /// each call instead of caching the name.
    /// </summary>
    protected ECharAnimation currAnimation;
    /// <summary>
    /// State of the current clip, fetched after each PlayAnimaion; Update reads its time both to
    /// fire events and to restart looping clips.
    /// </summary>
    protected AnimationState currAnimationState = null;
    /// <summary>
    /// When true, Update rewinds the state to time 0 and re-arms the events once time reaches the
    /// clip length, so the events fire again on every cycle.
    /// </summary>
    protected bool isLoopAnimation = false;
    /// <summary>
    /// PlayAnimaion compares these clips by reference to set isSkillAnimation, and
    /// GetSkillAnimNameByIndex maps an index to a skill enum by the clip's name.
    /// </summary>
    public AnimationClip[] activeSkillAnimations = null;
    /// <summary>
    /// PlayAnimaion sets isJumpAnimation when the resolved clip is one of these, compared by
    /// reference.
    /// </summary>
    public AnimationClip[] jumpAnimations = null;
    protected bool isJumpAnimation = false;
    protected bool isSkillAnimation = false;
    /// <summary>
    /// When true, a Link event also plays the enum value right after currAnimation, forced and
    /// non-looping.
    /// </summary>
    public bool isViewLinkAnimation = false;
    /// <summary>
    /// Guard that makes every call to Init after the first return at once.
    /// </summary>
    protected bool initialized = false;
    /// <summary>
    /// Gate for Update's event processing; only the first Init call sets it, so its value is fixed
    /// from then on.
    /// </summary>
    protected bool enableEvent = false;
    /// <summary>
    /// Names of every state on the Animation component in enumeration order; GetAnimationName
    /// searches this list, so the order decides which of several matching names a non-random lookup
    /// returns.
    /// </summary>
    private List<string> animationNames = new List<string>();
    /// <summary>
    /// Speed given to the last PlayAnimaion, reapplied by ResumeAnimation so a resume keeps the
    /// requested speed.
    /// </summary>
    protected float currAnimationSpeed = 1.0f;
    /// <summary>
    /// Gathered in Init including inactive children; PlaySpriteAnimation disables all of them and
    /// re-enables only those whose stateName contains the animation's name.
    /// </summary>
    protected XSUISpriteFrameAnimation[] spriteAnimations = null;
    /// <summary>
    /// Set active on each PlayAnimaion and on disable; null entries are skipped.
    /// </summary>
    public GameObject[] enableGameObjectOnPlay = null;
    /// <summary>
    /// Set inactive on each PlayAnimaion and on disable; null entries are skipped.
    /// </summary>
    public GameObject[] disableGameObjectOnPlay = null;
    /// <summary>
    /// Object with its own clip, named after the character clip plus "_Movebox", that plays
    /// alongside it; its offsets move the character through CallbackUpdateMoveBox.
    /// </summary>
    public MoveBox moveBox = null;
    /// <summary>
    /// True only while a move-box clip was found and started for the current animation; gates
    /// CallbackUpdateMoveBox.
    /// </summary>
    protected bool isMoveBoxAnimation = false;
	
	/// <summary>
	/// Extra socket transforms, matched by GameObject name against an Effect value's socket field
	/// after no ESocketId name matched.
	/// </summary>
	public Transform[] customSockets;
	
	/// <summary>
	/// Rebuilt in Init from the EDefaultEnableGameObject names found under the parent; each one is
	/// forced active on every play and on disable.
	/// </summary>
	public List<GameObject> listDefaultEnableGameObjectOnPlay = new List<GameObject>();

    /// <summary>
    /// Init searches the parent for an object named after each value below Max, and Max bounds that
    /// loop, so a new entry must sit before Max.
    /// </summary>
    public enum EDefaultEnableGameObject
    {
        WeaponLink_L = 0,
        WeaponLink_R,
        Max,
    }


    [SerializeField]
    public EActorDirection direction = EActorDirection.Right;

    [HideInInspector]
    public List<XSAnimationEvent> animEventList = new List<XSAnimationEvent>();

    /// <summary>
    /// Events of the current animation only; each stays armed while its init flag is true and is
    /// disarmed once it fires.
    /// </summary>
    public List<XSAnimationEvent> currentEventList = new List<XSAnimationEvent>();
    /// <summary>
    /// Keys are the animation name, event type and value joined with no separator, so Skill01, Hit
    /// and "2" give "Skill01Hit2"; cleared whenever an animation's events are re-armed.
    /// </summary>
    public List<string> occuredEventList = new List<string>(); //? 현재 애니메이션에서 구분되는 이벤트들중 이미 처리되었는지 정보를 가지고 있는 리스트
	
	
	
	[HideInInspector]
    public Transform[] sockets = new Transform[19];

    /// <summary>
    /// Looping particle effects spawned during the current animation, keyed by effect name; a
    /// present name blocks a second spawn of that name, and all entries are despawned at the next
    /// PlayAnimaion.
    /// </summary>
    public Dictionary<string, Transform> loopEffectList = new Dictionary<string, Transform>();

    /// <summary>
    /// True while the PlayIgnoreTimeScale coroutine drives the clip; its completion callback clears
    /// it, and PlayAnimaion stops the coroutine when a new clip starts.
    /// </summary>
    public bool isPlayingIgnoreTimeScale = false;

    /// <summary>
    /// Name of the PoolManager pool used for spawning and despawning effects; SpawnEffect logs and
    /// returns null when no pool has this name.
    /// </summary>
    public string effectPoolName = "Battle";

    //? 이펙트 타입 추가시 이곳에 이벤트 함수를 만들면 된다.
    #region Callback Function
		#region CallbackHitEvent
		public delegate void CallbackHitEventFunc(AnimationPlayer player, string value);
		/// <summary>
		/// Each event below stores its handlers in a private delegate field, so the class can test
		/// the field for null and invoke it directly; ProcessXSAnimationEvent and the
		/// OnRegXSAnimationEvent methods raise them with the event's value string.
		/// </summary>
		private CallbackHitEventFunc para_CallbackHitEvent;
		public event CallbackHitEventFunc CallbackHitEvent
		{
			add
			{
				para_CallbackHitEvent += value;
			}
			remove
			{
				para_CallbackHitEvent -= value;
			}
		}
		#endregion
		
		#region CallbackSkillEvent
		public delegate void CallbackSkillEventFunc(AnimationPlayer player, string value);
		private CallbackSkillEventFunc para_CallbackSkillEvent;
		public event CallbackSkillEventFunc CallbackSkillEvent
		{
			add
			{
				para_CallbackSkillEvent += value;
			}
			remove
			{
				para_CallbackSkillEvent -= value;
			}
		}
		#endregion
		
		#region CallbackStopBulletTimeEvent
		public delegate void CallbackStopBulletTimeEventFunc(AnimationPlayer player, string value);
		private CallbackStopBulletTimeEventFunc para_CallbackStopBulletTimeEvent;
		public event CallbackStopBulletTimeEventFunc CallbackStopBulletTimeEvent
		{
			add
			{
				para_CallbackStopBulletTimeEvent += value;
			}
			remove
			{
				para_CallbackStopBulletTimeEvent -= value;
			}
		}
		#endregion
		
		#region CallbackLinkAnimationEvent
		public delegate void CallbackLinkAnimationEventFunc(AnimationPlayer player, string value);
		private CallbackLinkAnimationEventFunc para_CallbackLinkAnimationEvent;
		public event CallbackLinkAnimationEventFunc CallbackLinkAnimationEvent
		{
			add
			{
				para_CallbackLinkAnimationEvent += value;
			}
			remove
			{
				para_CallbackLinkAnimationEvent -= value;
			}
		}
		#endregion
		
		#region CallbackTargetDamageEvent
		public delegate void CallbackTargetDamageEventFunc(AnimationPlayer player, string value);
		private CallbackTargetDamageEventFunc para_CallbackTargetDamageEvent;
		public event CallbackTargetDamageEventFunc CallbackTargetDamageEvent
		{
			add
			{
				para_CallbackTargetDamageEvent += value;
			}
			remove
			{
				para_CallbackTargetDamageEvent -= value;
			}
		}
		#endregion
		
		#region CallbackTargetEffectEvent
		public delegate void CallbackTargetEffectEventFunc(AnimationPlayer player, string value);
		private CallbackTargetEffectEventFunc para_CallbackTargetEffectEvent;
		public event CallbackTargetEffectEventFunc CallbackTargetEffectEvent
		{
			add
			{
				para_CallbackTargetEffectEvent += value;
			}
			remove
			{
				para_CallbackTargetEffectEvent -= value;
			}
		}
		#endregion
		
		#region CallbackSpawnElementEffectEvent
		/// <summary>
		/// Raised by SpawnEffect instead of loading a prefab when the effect name ends in an
		/// underscore, passing the socket and the three placement flags through unchanged.
		/// </summary>
		public delegate void CallbackSpawnElementEffectFunc(AnimationPlayer player, string name, Transform t, bool followSocket, bool ignoreRotaion, bool ignoreScale);
		private CallbackSpawnElementEffectFunc para_CallbackSpawnElementEffectEvent;
		public event CallbackSpawnElementEffectFunc CallbackSpawnElementEffectEvent
		{
			add
			{
				para_CallbackSpawnElementEffectEvent += value;
			}
			remove
			{
				para_CallbackSpawnElementEffectEvent -= value;
			}
		}
		#endregion
		
		#region CallbackMoveTargetPositionEvent
		public delegate void CallbackMoveTargetPositionEventFunc(AnimationPlayer player, string value);
		private CallbackMoveTargetPositionEventFunc para_CallbackMoveTargetPositionEvent;
		public event CallbackMoveTargetPositionEventFunc CallbackMoveTargetPositionEvent
		{
			add
			{
				para_CallbackMoveTargetPositionEvent += value;
			}
			remove
			{
				para_CallbackMoveTargetPositionEvent -= value;
			}
		}
		#endregion
		
		#region CallbackChangeTargetColorEvent
		public delegate void CallbackChangeTargetColorEventFunc(AnimationPlayer player, string value);
		private CallbackChangeTargetColorEventFunc para_CallbackChangeTargetColorEvent;
		public event CallbackChangeTargetColorEventFunc CallbackChangeTargetColorEvent
		{
			add
			{
				para_CallbackChangeTargetColorEvent += value;
			}
			remove
			{
				para_CallbackChangeTargetColorEvent -= value;
			}
		}
		#endregion
		
		#region CallbackAnimationActiveEvent
		public delegate void CallbackAnimationActiveEventFunc(AnimationPlayer player, string value);
		private CallbackAnimationActiveEventFunc para_CallbackAnimationActiveEvent;
		public event CallbackAnimationActiveEventFunc CallbackAnimationActiveEvent
		{
			add
			{
				para_CallbackAnimationActiveEvent += value;
			}
			remove
			{
				para_CallbackAnimationActiveEvent -= value;
			}
		}
		#endregion

		#region CallbackFollowCameraEnableEvent
		public delegate void CallbackFollowCameraEnableEventFunc(AnimationPlayer player, string value);
		private CallbackFollowCameraEnableEventFunc para_CallbackFollowCameraEnableEvent;
		public event CallbackFollowCameraEnableEventFunc CallbackFollowCameraEnableEvent
		{
			add
			{
				para_CallbackFollowCameraEnableEvent += value;
			}
			remove
			{
				para_CallbackFollowCameraEnableEvent -= value;
			}
		}
		#endregion
		
		#region CallbackShakeCameraEnableEvent
		public delegate void CallbackShakeCameraEnableEventFunc(AnimationPlayer player, string value);
		private CallbackShakeCameraEnableEventFunc para_CallbackShakeCameraEnableEvent;
		public event CallbackShakeCameraEnableEventFunc CallbackShakeCameraEnableEvent
		{
			add
			{
				para_CallbackShakeCameraEnableEvent += value;
			}
			remove
			{
				para_CallbackShakeCameraEnableEvent -= value;
			}
		}
		#endregion
		
		#region  CallbackPlaySoundEvent
		public delegate void CallbackPlaySoundEventFunc(AnimationPlayer player, string value);
		private CallbackPlaySoundEventFunc para_CallbackPlaySoundEvent;
		public event CallbackPlaySoundEventFunc CallbackPlaySoundEvent
		{
			add
			{
				para_CallbackPlaySoundEvent += value;
			}
			remove
			{
				para_CallbackPlaySoundEvent -= value;
			}
		}
		#endregion
		
		
	#endregion
	
	#region External Funcs
	#region IsJumpAnimation
	public bool IsJumpAnimation()
	{
		return isJumpAnimation;
	}
	#endregion
	
	#region IsSkillAnimation
	public bool IsSkillAnimation()
	{
		return isSkillAnimation;
	}
	#endregion
	
	#region GetCurrentAnimation
	public ECharAnimation GetCurrentAnimation()
	{
		return currAnimation;
	}
	#endregion
	
	#region IsMoveBoxAnimation
	public bool IsMoveBoxAnimation()
	{
		return isMoveBoxAnimation;
	}
	#endregion
	
	#region IsPlayingIgnoreTimeScale
	public bool IsPlayingIgnoreTimeScale()
	{
		return isPlayingIgnoreTimeScale;
	}
	#endregion
	#endregion
	
	
	#region  Declare Functions
	#region isPlaying
	/// <summary>
	/// Reports false instead of throwing when the GameObject has no Animation component.
	/// </summary>
	public bool isPlaying
	{
		get
		{
			return animation != null && animation.isPlaying;
		}
	}
	#endregion
	
	#region Unity3D Callback Funcs
	#region Awake
	void Awake()
    {
    }
	#endregion
	
	#region Start
	void Start()
    {
		// Calls Init with events disabled; because Init runs only once, code that wants Update to
		// process events has to call Init(true) before this Start runs.
		Init();
    }
	#endregion
	
	#region OnDisable
	void OnDisable()
	{
        // Leaves the configured objects in the same on/off state that PlayAnimaion sets, so a
        // later enable starts from that layout.
        foreach (var gameObj in listDefaultEnableGameObjectOnPlay)
        {
            gameObj.SetActive(true);
        }
		
		foreach(GameObject go in enableGameObjectOnPlay)
		{
			if(go == null)
				continue;
			go.SetActive(true);
		}
		
		foreach(GameObject go in disableGameObjectOnPlay)
		{
			if(go == null)
				continue;
			go.SetActive(false);
		}
	}
	#endregion
	
	#region OnEnable
	void OnEnable()
	{
		// animationNames stays empty until Init, so an enable before Start plays nothing; a later
		// enable restarts currAnimation as a forced loop when no clip is playing.
		if (false == isPlaying && animationNames.Count > 0)
		{
			PlayAnimaion(currAnimation, false, true, true, true, true);
		}
	}
	#endregion
	#endregion
	
	#region RebuildAnimationName
	/// <summary>
	/// Rebuilds the name of the animation.
	/// </summary>
	public void RebuildAnimationName()
	{
		// Clears before refilling, unlike Init, which appends once; call it after clips are added
		// to or removed from the Animation component so that name lookups see them.
		animationNames.Clear();
		foreach (AnimationState state in animation)
		{
			animationNames.Add(state.name);
		}
	}
	#endregion
	
	#region Init
	public void Init(bool enableEvent=false)
	{
		// Init runs once per component; later calls, including ones with a different enableEvent,
		// return here without changing anything.
		if (initialized == true)
		{
			return;
		}
	
		// Effects spawned before a re-initialization would otherwise still block spawns of the
		// same names.
		loopEffectList.Clear();
		
		// A fresh array, so sockets from an earlier layout do not survive; each entry is looked up
		// by name under the parent.
		sockets = new Transform[19];
		sockets[(int)ESocketId.Low] = transform.parent.Search("Socket Low");
		sockets[(int)ESocketId.Mid] = transform.parent.Search("Socket Mid");
		sockets[(int)ESocketId.High] = transform.parent.Search("Socket High");
		sockets[(int)ESocketId.Attack] = transform.parent.Search("Socket Attack");
		sockets[(int)ESocketId.WeaponL] = transform.parent.Search("Socket WeaponL");
		sockets[(int)ESocketId.WeaponR] = transform.parent.Search("Socket WeaponR");
		
		sockets[(int)ESocketId.Assault1] = transform.parent.Search("Socket Assault1");
		sockets[(int)ESocketId.Assault2] = transform.parent.Search("Socket Assault2");
		sockets[(int)ESocketId.Assault3] = transform.parent.Search("Socket Assault3");
		sockets[(int)ESocketId.Assault4] = transform.parent.Search("Socket Assault4");

		
		transHead = GameObjectHelper.Search(transform, "Bone_Head");
		
		// Passing true also collects sprite animations on inactive children, so they can be
		// switched on later by PlaySpriteAnimation.
		spriteAnimations = GetComponentsInChildren<XSUISpriteFrameAnimation>(true);
		
		// Appends without clearing; this runs once because of the initialized guard.
		foreach (AnimationState state in animation)
		{
			animationNames.Add(state.name);
		}
		
		// Must run before the PlayAnimaion call at the end of Init, so that Idle's events are
		// found and armed when Idle starts.
		InitXSAnimationEvent();
		
		AnimationPlayer[] temp = this.gameObject.GetComponents<AnimationPlayer>();
		// A second AnimationPlayer on the same object is reported with the grandparent's name;
		// Init still continues.
		if(temp.Length > 1)
			Debug.LogError("AnimationPlayer Count is Error!!" + this.gameObject.transform.parent.parent.gameObject.name);
        animCount = animation.GetClipCount();
		// The move-box offset handler is attached only when no hit handler has been registered by
		// this point.
		if (moveBox != null && para_CallbackHitEvent == null)
		{
			moveBox.CallbackUpdateMoveBox += CallbackUpdateMoveBox;
		}
		
		// Set before the remaining steps, so a re-entrant call made by them returns at once.
		initialized = true;
		
		this.enableEvent = enableEvent;
		
		listDefaultEnableGameObjectOnPlay.Clear();
        // Iterates values 0 to Max minus 1, so with WeaponLink_L and WeaponLink_R it searches for
        // two objects; a missing one is logged and skipped.
        for (int i = 0; i < (int)EDefaultEnableGameObject.Max; i++)
        {
            Transform tr = transform.parent.Search(((EDefaultEnableGameObject)i).ToString());
            if (null == tr)
            {
                Debug.LogWarning("Not Exist EDefaultEnableGameObject : " + ((EDefaultEnableGameObject)i).ToString());
                continue;
            }
            listDefaultEnableGameObjectOnPlay.Add(tr.gameObject);
        }
		
		// Idle is set first so currAnimation is valid even if the Idle clip lookup in PlayAnimaion
		// fails and returns false.
		currAnimation = ECharAnimation.Idle;
		PlayAnimaion(ECharAnimation.Idle, false, true, true, true, true);
	}
	#endregion
	
	#region Update
	public void Update()
	{
        // Events fire from here only when Init enabled them and a BattleSystem exists; without a
        // BattleSystem the OnRegXSAnimationEvent methods handle events instead.
        if (enableEvent == true && BattleSystem.Instance != null &&
			   currAnimationState != null)
        {
            ProcessXSAnimationEvent(currAnimation, currAnimationState.time);
        }

        // For a looping clip, reaching the length rewinds to 0 and re-arms the events; a
        // non-looping clip is left alone, so its events fire only once.
        if ((currAnimationState != null) &&
            isLoopAnimation == true &&
            currAnimationState.time >= currAnimationState.length
            )
        {
            OnFinishedAnimation();
        }
	}
	#endregion
	
	#region CallbackUpdateMoveBox
	public void CallbackUpdateMoveBox(MoveBox moveBox, Vector3 offset)
	{
		// Applies the move-box offset to the grandparent's local position, and only while the
		// current animation has a move-box clip.
		if (isMoveBoxAnimation)
			gameObject.transform.parent.parent.gameObject.transform.localPosition += offset;
	}
	#endregion
	
	#region RegisterEvent
	public void RegisterEvent(ECharAnimation anim, string eventName, AnimationPlayer.VoidDelegate callBack)
	{
		// The anim argument plays no part in the key, so one name maps to one callback across all
		// animations.
		events.Add(eventName, callBack);
	}
	#endregion
	
	#region UnregisterEvent
	public void UnregisterEvent(string eventName, AnimationPlayer.VoidDelegate callBack)
	{
		// Removes by name whatever callback is stored, whether or not it matches the one passed.
		events.Remove(eventName);
	}
	#endregion
	
	#region OnNextAnimation
	public void OnNextAnimation()
	{
        // Steps to the next enum value and wraps at animCount minus 1; with 10 clips, reaching
        // value 9 or higher sends it back to Idle, which then plays once, not looped.
        currAnimation = currAnimation + 1;
		if ((int)currAnimation >= animCount - 1)
		{
            currAnimation = ECharAnimation.Idle;
		}

		PlayAnimaion(currAnimation, false, true, true, true);
	}
    #endregion

    #region PauseAnimation
    public void PauseAnimation()
    {
        // Pauses the current clip through AnimationController and, when the move box has a
        // matching clip, pauses that too so both stay in step.
        string aniName = GetAnimationName(currAnimation, false);
        AnimationController.Pause(gameObject, aniName);

        string moveBoxAniName = GetMoveBoxAnimatioName(aniName);
        if (moveBoxAniName != null)
        {
            AnimationController.Pause(moveBox.gameObject, moveBoxAniName);
        }
    }
    #endregion

    #region ResumeAnimation
    public void ResumeAnimation()
    {
        string aniName = GetAnimationName(currAnimation, false);
        // The character clip resumes at the speed requested by the last PlayAnimaion, while the
        // move-box clip always resumes at 1.
        AnimationController.Resume(gameObject, aniName, currAnimationSpeed);

        string moveBoxAniName = GetMoveBoxAnimatioName(aniName);
        if (moveBoxAniName != null)
        {
            AnimationController.Resume(moveBox.gameObject, moveBoxAniName, 1.0f);
        }
    }
    #endregion

    #region IsPauseAnimation
    public bool IsPauseAnimation()
    {
        // Checks only the character clip, not the move-box clip.
        string aniName = GetAnimationName(currAnimation, false);
        return AnimationController.IsPause(gameObject, aniName);
    }
    #endregion

    #region GetMoveBoxAnimatioName
    /// <summary>
    /// Gets the animatio name.
    /// </summary>
    /// <returns>The animatio name.</returns>
    /// <param name="animName">Animation name.</param>
    protected string GetMoveBoxAnimatioName(string animName)
    {
        // Returns null when there is no move box or no name to derive from; callers read null as
        // no move-box clip.
        if (moveBox == null)
            return null;

        if (animName == null || animName.Length < 1)
            return null;
            
        // For "Hero_Knockback" this first tries "Hero_Knockback_Movebox" on the move box.
        string moveBoxAnimName = animName + "_Movebox";
        
        AnimationState ret = AnimationController.GetAnimationState(moveBox.gameObject, moveBoxAnimName);
        
        if (ret == null)
        {
            char delimiter = '_';
            
            // Falls back by the second underscore-separated part: "Hero_Knockback" splits into
            // "Hero" and "Knockback", which picks "None_Knockback_Movebox"; a name with no
            // underscore returns null.
            string[] splitString = animName.Split( delimiter );

            if (splitString.Length < 2)
                return null;

            // Only these five hit-reaction parts have a shared "None_" clip; any other part means
            // there is no move-box clip.
            if ( splitString[1] == "Knockback" ||
                splitString[1] == "DamageUp" ||
                		splitString[1] == "DamageMidUp" ||
                		splitString[1] == "DamagePush" ||
                		splitString[1] == "DamagePull" )
            {
                ret = AnimationController.GetAnimationState(moveBox.gameObject, "None_" + splitString[1] + "_Movebox");
                moveBoxAnimName  = "None_" + splitString[1] + "_Movebox";
            }
            else
            {
                return null;
            }
        }
        
        return moveBoxAnimName;
    }
    #endregion

	#region GetSkillAnimNameByIndex
	/// <summary>
	/// Gets the skill name by index.
	/// </summary>
	/// <returns>The skill name by index.</returns>
	/// <param name="index">Index.</param>
	public ECharAnimation GetSkillAnimNameByIndex(int index)
	{
		// An index past the end gives Max as a no-skill answer.
		if (activeSkillAnimations.Length <= index)
			return ECharAnimation.Max;
		
		// Skill02 is tested before Skill03, and any name containing neither maps to Skill01.
		if (activeSkillAnimations[index].name.Contains(ECharAnimation.Skill02.ToString()))
			return ECharAnimation.Skill02;
		else if (activeSkillAnimations[index].name.Contains(ECharAnimation.Skill03.ToString()))
			return ECharAnimation.Skill03;
		else
			return ECharAnimation.Skill01;
	}
	#endregion
    #region IsExistFeverAnimation
    /// <summary>
    /// Determines whether this instance is exist fever animation.
    /// </summary>
    /// <returns><c>true</c> if this instance is exist fever animation; otherwise, <c>false</c>.</returns>
    public bool IsExistFeverAnimation()
    {
        // True when any clip name contains the text of Skill01_A.
        foreach (var animName in animationNames)
        {
            if (animName.Contains(ECharAnimation.Skill01_A.ToString()))
                return true;
        }
        return false;
    }
    #endregion
    #region CheckDuplicateAnimation
    /// <summary>
    /// Checks the duplicate animation
    /// </summary>
    public void CheckDuplicateAnimation()
    {
        int animCount = 0;
        // For each enum value, counts the clip names that contain its text and logs from the
        // second match on; since matching is by substring, Skill01 also counts a "Skill01_A" clip,
        // so a pair named "Skill01" and "Skill01_A" is logged under Skill01.
        foreach( ECharAnimation anim in System.Enum.GetValues( typeof(ECharAnimation) ) )
        {
            animCount = 0;
            foreach (var animName in animationNames)
            {
                if (animName.Contains(anim.ToString()))
                {
                    animCount++;

                    if (animCount > 1)
                    {
                        Debug.LogError("[ERROR] " + this.transform.parent.parent.name + " Is Exist DuplicateAnimation " + animName + ", TYPE : " + anim.ToString());
                    }
                }
            }
        }
    }
    #endregion

	#region OnFinishedAnimation
	private void OnFinishedAnimation()
	{
		// Re-arms the current animation's events before rewinding, so that every event fires again
		// on the new cycle.
		InitCurrentAnimationEvent(currAnimation);
		currAnimationState.time = 0.0f;
	}
	#endregion
	
	#region PlayAnimaion
    public bool PlayAnimaion(ECharAnimation anim, bool isRandomAnim, bool isLoop,
                             bool isPlayImmediate, bool isPlayNow,
                             bool bForce = false,
                             bool bBlend = false,
                             float speed = 1.0f,
                             bool ignoreTimeScale = false
                             )
	{
        
        // currAnimation and currAnimationSpeed are set before the name lookup, so a failed lookup
        // leaves them on the new values while the previous clip keeps playing.
        currAnimation = anim;
        
        currAnimationSpeed = speed;

        string aniName = GetAnimationName(currAnimation, isRandomAnim);
        if (aniName == null)
        {
            Debug.LogError(gameObject.transform.parent.parent.gameObject.name + " Not Exist Animation : " + anim.ToString() + ", isRandom : " + isRandomAnim.ToString() + ", animationNames Count : " + animationNames.Count);
            return false ;
        }
        
        // Read by Update to decide whether to rewind and re-arm events at the clip's end.
        isLoopAnimation = isLoop;
        
        // Arming the events before the clip starts means that an event at time 0 fires on the
        // first Update in which the state's time is above 0.
        InitCurrentAnimationEvent(currAnimation);
		
		// Default objects, such as weapon links, hidden by an earlier Disable event come back at
		// each new animation.
		foreach(GameObject gameObj in listDefaultEnableGameObjectOnPlay)
        {
            gameObj.SetActive(true);
        }
		
	    foreach(GameObject go in enableGameObjectOnPlay)
	    {
		    if(go != null)
                go.SetActive(true);
	    }
	    
	    
	    foreach(GameObject go in disableGameObjectOnPlay)
	    {
		    if(go != null)
                go.SetActive(false);
	    }
	    
	    
        // The resolved clip is compared by reference against the configured lists to classify the
        // animation as jump or skill.
        AnimationClip clip = GetAnimationClip(currAnimation);
        isJumpAnimation = false;
        foreach (AnimationClip jumpAnim in jumpAnimations)
        {
            if (jumpAnim == clip)
            {
                isJumpAnimation = true;
                break;
            }
        }

        isSkillAnimation = false;
        foreach (AnimationClip jumpAnim in activeSkillAnimations)
        {
            if (jumpAnim == clip)
            {
                isSkillAnimation = true;
                break;
            }
        }

        // Skill01_A counts as a skill even when its clip is not listed in activeSkillAnimations.
        if (currAnimation == ECharAnimation.Skill01_A)
        {
            isSkillAnimation = true;
        }
		
		// A coroutine left from an earlier ignore-time-scale play must stop before a new clip
		// starts; StopAllCoroutines also cancels any pending DisableAfterFrame calls.
		if(isPlayingIgnoreTimeScale == true)
		{
			StopAllCoroutines();
			isPlayingIgnoreTimeScale = false;
		}
		
		// With ignoreTimeScale the coroutine plays and samples the clip itself; isLoop is passed
		// through, but isPlayImmediate, isPlayNow, bForce, bBlend and speed go only to the
		// AnimationController branch.
		if(ignoreTimeScale)
		{
			isPlayingIgnoreTimeScale = true;
			StartCoroutine(PlayIgnoreTimeScale(aniName, isLoop, delegate()
			 {
				isPlayingIgnoreTimeScale = false;
			 }));
		}
		else
		{
        	AnimationController.Play(gameObject, aniName,
                                     isLoop, isPlayImmediate, isPlayNow,
                                     bForce, bBlend, speed, false);
		}

        // Fetched after the play call so that Update reads the state of the clip that has just
        // started.
        currAnimationState = GetCurrentAnimationState();

        // When no sprite animation matches this animation, the Idle sprite animations are enabled
        // instead.
        if (PlaySpriteAnimation(currAnimation) == false)
        {
            PlaySpriteAnimation(ECharAnimation.Idle);
        }

        isMoveBoxAnimation = false;
        // The move box is reset to its local origin with no rotation, activated and tied to the
        // character state, so its offsets start from zero for each clip; with no matching move-box
        // clip, its animations are stopped.
        if (null != moveBox)
        {
            string ret = GetMoveBoxAnimatioName(aniName);
            if (ret != null)
            {
                moveBox.gameObject.transform.localRotation = Quaternion.identity;
                moveBox.gameObject.transform.localPosition = Vector3.zero;
                moveBox.gameObject.SetActive(true);
                moveBox.parent = currAnimationState;
                moveBox.PlayMoveBox(ret, false, isLoop, true, true, true, false, speed, ignoreTimeScale);
                isMoveBoxAnimation = true;
            }
            else
            {
                moveBox.StopMoveBoxAnimations();
            }
        }
        else
        {
            Debug.Log("Movebox is NULL!!!!" + this.gameObject.transform.parent.parent.gameObject.name);
        }

        // Runs last, after the new clip has started, so looping effects from the previous
        // animation end when the new one begins.
        DespawnLoopEffectAll();

        return true;
	}
	#endregion
	
	#region ClearXSAnimationEvents
	public void ClearXSAnimationEvents()
	{
        // Logs at error level to flag the call; every XSAnimationEvent component on the object is
        // then destroyed at once, and animEventList keeps the destroyed references, which the null
        // checks in InitCurrentAnimationEvent then skip through Unity's overloaded equality.
        Debug.LogError("ClearXSAnimationEvents()");
        XSAnimationEvent[] events = gameObject.GetComponents<XSAnimationEvent>();

        foreach (XSAnimationEvent eventObject in events)
        {
			GameObject.DestroyImmediate(eventObject);
		}
	}
	#endregion
	
	#region InitXSAnimationEvent
	protected void InitXSAnimationEvent()
	{
		// The list mirrors the components present when this runs; events added later with
		// AddXSAnimationEvent stay out of it until this runs again.
		animEventList.Clear();
		XSAnimationEvent[] eventList = gameObject.GetComponents<XSAnimationEvent>();

		foreach(XSAnimationEvent ev in eventList)
		{
			if(null != ev)
			{
				animEventList.Add(ev);
			}
		}
	}
	#endregion
	
	#region isNeedFocusSkillAnimation
	/// <summary>
	/// Set during InitCurrentAnimationEvent when any stored event, for any animation, is an Effect
	/// whose value contains "Seq_".
	/// </summary>
	public bool isNeedFocusSkillAnimation
    {
        get;
        set;
    }
    #endregion
	
	#region InitCurrentAnimationEvent
    protected void InitCurrentAnimationEvent(ECharAnimation eventName)
    {
        // Reset first so that the flag reflects only the scan below.
        isNeedFocusSkillAnimation = false;
        currentEventList.Clear();
		// The Seq_ test runs over the events of every animation, while only those whose eventName
		// matches are copied to currentEventList.
		foreach (XSAnimationEvent ev in animEventList)
        {
            if (null != ev)
            {
                if ((ev.type == EventFrameType.Effect) && ev.value.Contains("Seq_"))
                {
                    isNeedFocusSkillAnimation = true;
                }

                if (null != ev && ev.eventName == eventName)
                {
                    currentEventList.Add(ev);
                }
            }
		}
        // Arms every event of this animation; ProcessXSAnimationEvent fires each armed event once
        // and clears its flag.
        for (int i = 0; i < currentEventList.Count; i++)
        {
            currentEventList[i].init = true;
        }

        // Cleared together with the re-arming, so the occurred keys describe only the current run
        // of the current clip.
        occuredEventList.Clear();
    }
    #endregion
	
	#region IsOccuredAnimationEvent
	protected bool IsOccuredAnimationEvent(ECharAnimation eventName, EventFrameType type, string value)
	{
		// Builds the same concatenated key that ProcessXSAnimationEvent appends to
		// occuredEventList, e.g. "Skill01Hit2".
		string hasKey = eventName.ToString() + type.ToString() + value;
        if (occuredEventList.Find(s => s.Equals(hasKey)) != null)
        {
            return true;
        }

        return false;
	}
	#endregion
	
	#region AddOccuredAnimationEvent
	protected void AddOccuredAnimationEvent(ECharAnimation eventName, EventFrameType type, string value)
	{
		// Appends without checking for an existing entry, so one key can appear several times.
		string addKey = eventName.ToString() + type.ToString() + value;
        occuredEventList.Add(addKey);
	}
	#endregion
	
	#region ProcessXSAnimationEvent
    protected void ProcessXSAnimationEvent(ECharAnimation eventName, float animTime)
    {
        // The Count is read on each pass, because a Link event can call PlayAnimaion, which
        // rebuilds currentEventList in the middle of this loop; the loop then carries on at the
        // same index in the new animation's list.
        for (int i = 0; i < currentEventList.Count; ++i)
        {
            XSAnimationEvent eventData = currentEventList[i];

            // Strictly less than: an event at 0.5 is still waiting at time 0.48 and fires at 0.52;
            // an event at exactly the clip's length never sees a larger time in a non-looping
            // clip.
            if (eventData.init && eventData.time < animTime )
            {
                // Built from the eventName argument before the switch, so a Link event that
                // replays records the key of the animation it fired in.
                string hasKey = eventName.ToString() + eventData.type.ToString() + eventData.value;
				
                // Disarmed before dispatch, so an event fires once per arming even if its handler
                // throws or the method returns early below.
                eventData.init = false;


                switch (eventData.type)
                {
                    case EventFrameType.Hit:
                        if (para_CallbackHitEvent != null)
                        {
                            para_CallbackHitEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.Link:
                        if (para_CallbackLinkAnimationEvent != null)
                        {
                            para_CallbackLinkAnimationEvent(this, eventData.value);
                        }

                        if (isViewLinkAnimation == true)
                        {
							// Plays the enum value after currAnimation, non-looping and forced;
							// this re-arms the new animation's events and clears occuredEventList
							// before the key is added below.
							PlayAnimaion(currAnimation + 1, false, false, true, true, true);							
                        }
                        break;

                    case EventFrameType.Enable:
                        char delimiterEnableChar = ',';
                        // A comma-separated list of object names searched under the parent; names
                        // that are not found are skipped.
                        string[] enableValueArr = eventData.value.Split(delimiterEnableChar);

                        foreach( string value in enableValueArr )
                        {
                            Transform tr = transform.parent.Search(value);

                            if (null != tr)
                            {
                                tr.gameObject.SetActive(true);
                            }
                        }
                        break;

                    case EventFrameType.Disable:
                        char delimiterDisableChar = ',';
                        // Each named object is switched off one frame later through a coroutine
                        // instead of at once.
                        string[] disableValueArr = eventData.value.Split(delimiterDisableChar);

                        foreach (string value in disableValueArr)
                        {
                            Transform tr = transform.parent.Search(value);

                            if (null != tr)
                            {
                                //? 이팩트 표시될 때까지 기다리기위해 지연시킨다.
                                StartCoroutine(DisableAfterFrame(tr.gameObject));
                            }
                        }
                        break;

                    case EventFrameType.Effect:
                        char delimiterEffectChar = ',';
                        // The value is
                        // "name,socket[,followSocket[,ignoreRotation[,ignoreScale]]]"; for example
                        // "FxSlash,Attack,true" spawns FxSlash at sockets[Attack] and makes it
                        // follow the socket.
                        string[] valueArr = eventData.value.Split(delimiterEffectChar);

                        bool isApplied = false;
                        //? 특수 이펙트 이벤트 발생
                        if (!string.IsNullOrEmpty(eventData.value))
                        {
                            string spawnEffectName = valueArr[0];

                            // The special name "#cast", in any letter case, is replaced by the
                            // name BattleSystem supplies for this player.
                            if (spawnEffectName.ToLower().Equals("#cast") &&
                               BattleSystem.Instance != null)
                            {
                                spawnEffectName = BattleSystem.Instance.GetCastEffectNameByAnimationPlayer(this);
                            }

                            //? 소켓명 맞는지 체크
                            Transform targetSocket = null;

                            // The socket field is matched first against ESocketId names; a match
                            // whose entry in sockets is null leaves targetSocket null, so the next
                            // lookup still runs.
                            foreach (ESocketId socket in System.Enum.GetValues(typeof(ESocketId)))
                            {
                                if (valueArr.Length > 1)
                                {
                                    if (socket.ToString().Equals(valueArr[1]))
                                    {
                                        targetSocket = sockets[(int)socket];
                                        break;
                                    }
                                }
                            }


                            // Next, the custom sockets are matched by their GameObject name,
                            // skipping null entries.
                            if (targetSocket == null)
                            {
                                foreach (var socket in customSockets)
                                {
                                    if (socket == null)
                                        continue;

                                    if (valueArr.Length > 1)
                                    {
                                        if (socket.gameObject.name.Equals(valueArr[1]))
                                        {
                                            targetSocket = socket;
                                            break;
                                        }
                                    }
                                }
                            }

                            // Last, "Socket " plus an ESocketId name is accepted, the same form
                            // Init uses to search for the sockets.
                            if (targetSocket == null)
                            {
                                //오류 방지용
                                foreach (ESocketId socket in System.Enum.GetValues(typeof(ESocketId)))
                                {
                                    if (valueArr.Length > 1)
                                    {
                                        if (("Socket " + socket.ToString()).Equals(valueArr[1]))
                                        {
                                            targetSocket = sockets[(int)socket];
                                            break;
                                        }
                                    }
                                }
                            }

                            if (null != targetSocket)
                            {
                                // The field count chooses the flags: two fields use all-false
                                // flags, and three to five parse followSocket, ignoreRotation and
                                // ignoreScale in that order with bool.TryParse, so "true" and
                                // "False" both parse but "1" fails and logs.
                                if (valueArr.Length == 2)
                                {
                                    SpawnEffect(spawnEffectName, targetSocket, false, false, false);
                                    isApplied = true;
                                }
                                else if (valueArr.Length == 3)
                                {
                                    bool followSocket = false;
                                    if (bool.TryParse(valueArr[2], out followSocket))
                                    {
                                        SpawnEffect(spawnEffectName, targetSocket, followSocket, false, false);
                                        isApplied = true;
                                    }
                                    else
                                    {
                                        Debug.LogError(currAnimation + " Animation Setting Error : " + eventData.value + ", name  : " + transform.parent.parent.gameObject.name);
                                    }
                                }
                                else if (valueArr.Length == 4)
                                {
                                    bool followSocket = false;
                                    bool ignoreRotaion = false;
                                    if (bool.TryParse(valueArr[2], out followSocket) &&
                                        bool.TryParse(valueArr[3], out ignoreRotaion))
                                    {
                                        SpawnEffect(spawnEffectName, targetSocket, followSocket, ignoreRotaion, false);
                                        isApplied = true;
                                    }
                                    else
                                    {
                                        Debug.LogError(currAnimation + " Animation Setting Error : " + eventData.value);
                                    }
                                }
                                else if (valueArr.Length == 5)
                                {
                                    bool followSocket = false;
                                    bool ignoreRotaion = false;
                                    bool ignoreScale = false;
                                    if (bool.TryParse(valueArr[2], out followSocket) &&
                                        bool.TryParse(valueArr[3], out ignoreRotaion) &&
                                        bool.TryParse(valueArr[4], out ignoreScale))
                                    {
                                        SpawnEffect(spawnEffectName, targetSocket, followSocket, ignoreRotaion, ignoreScale);
                                        isApplied = true;
                                    }
                                    else
                                    {
                                        Debug.LogError(currAnimation + " Animation Setting Error : " + eventData.value);
                                    }
                                }
                                else
                                {
                                    Debug.LogError("OnRegXSAnimationEventEffect Error()" + eventData.value);
                                }
                            }
                            else
                            {
                                // With a one-field value or a socket name that matches nothing,
                                // the effect spawns at position zero with identity rotation, and
                                // any flag fields are ignored.
                                SpawnEffect(spawnEffectName, null, false, false, false);
                                isApplied = true;
                            }

                        }
                        else if (!string.IsNullOrEmpty(eventData.value))
                        {
                            Debug.LogError("OnRegXSAnimationEventEffect' String Is NULL " + currAnimation);
                        }

                        if (isApplied == false && !string.IsNullOrEmpty(eventData.value))
                        {
                            Debug.LogError("Not Applied OnRegXSAnimationEventEffect()" + eventData.value + ", name : " + gameObject.transform.parent.parent.parent.parent.gameObject.name + ", animName : " + currAnimation);
                        }
                        break;

                    case EventFrameType.Skill:
                        if (para_CallbackSkillEvent != null)
                        {
                            para_CallbackSkillEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.TargetEffect:
                        if (para_CallbackTargetEffectEvent != null)
                        {
                            para_CallbackTargetEffectEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.TargetDamage:
                        if (para_CallbackTargetDamageEvent != null)
                        {
                            para_CallbackTargetDamageEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.StopBulletTime:
                        if (para_CallbackStopBulletTimeEvent != null)
                        {
                            para_CallbackStopBulletTimeEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.ShakeCamera:
                        Debug.Log("OnRegXSAnimationEventShakeCamera()" + eventData.value);
                        if (BattleSystem.Instance != null)
                        {
                            char delimiterShakeChar = ',';
                            string[] valueShakeArr = eventData.value.Split(delimiterShakeChar);

                            // Strength defaults to 0.2 and time to 2.0 when the value has no
                            // fields for them.
                            float strength = 0.2f;
                            float time = 2.0f;

                            if (valueShakeArr.Length > 0)
                            {
                                // A field that does not parse returns from the whole method: this
                                // event is already disarmed, its key is not recorded, and the
                                // events after it in the list wait for the next Update.
                                if (!float.TryParse(valueShakeArr[0], out strength))
                                {
                                    return;
                                }

                                if (valueShakeArr.Length > 1)
                                {
                                    if (!float.TryParse(valueShakeArr[1], out time))
                                    {
                                        return;
                                    }
                                }
                            }

                            // With "0.5,1" the camera shakes at strength 0.5 for time 1.
                            BattleSystem.Instance.GetCameraController().GetBattleCamera().PlayShake(strength, time);
                        }

                        break;

                    case EventFrameType.MoveTargetPosition:
                        if (para_CallbackMoveTargetPositionEvent != null)
                        {
                            para_CallbackMoveTargetPositionEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.ChangeTargetColor:
                        if (para_CallbackChangeTargetColorEvent != null)
                        {
                            para_CallbackChangeTargetColorEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.AnimationActive:
                        if (para_CallbackAnimationActiveEvent != null)
                        {
                            para_CallbackAnimationActiveEvent(this, eventData.value);
                        }
                        break;
                    case EventFrameType.FollowCameraEnable:
                        if (para_CallbackFollowCameraEnableEvent != null)
                        {
                            para_CallbackFollowCameraEnableEvent(this, eventData.value);
                        }
                        break;
                    case EventFrameType.ShakeCameraEnable:
                        if (para_CallbackShakeCameraEnableEvent != null)
                        {
                            para_CallbackShakeCameraEnableEvent(this, eventData.value);
                        }
                        break;

                    case EventFrameType.PlaySound:
                        if (para_CallbackPlaySoundEvent != null)
                        {
                            para_CallbackPlaySoundEvent(this, eventData.value);
                        }
                        break;
                }
				// The key is added for every dispatched event, whatever its type and whether or
				// not a handler was attached.
				occuredEventList.Add(hasKey);
            }
        }
    }
    #endregion
	
	#region AddXSAnimationEvent
	public void AddXSAnimationEvent(ECharAnimation eventName, EventFrameType type, float time, string value)
	{
        // Only Effect events are validated here: a value whose first comma field is empty, such as
        // ",Attack", is logged and no component is added.
        if (type == EventFrameType.Effect)
        {
            string[] valueArr = value.Split(new char[]{','});

            if (valueArr.Length <= 0 || string.IsNullOrEmpty(valueArr[0]))
            {
                Debug.LogError("[ERROR] Setting Animation : " + eventName + ", TYPE : " + type + ", Time : " + time + " value : " + value);
                return;
            }
        }


		// Each event is stored as its own component on this GameObject; InitXSAnimationEvent later
		// collects them into animEventList.
		XSAnimationEvent eventObject = gameObject.AddComponent<XSAnimationEvent>();
		eventObject.eventName = eventName;
		eventObject.type = type;
		eventObject.time = time;
		eventObject.value = value;
	}
	#endregion
	
	#region DisableAfterFrame
	public IEnumerator DisableAfterFrame(GameObject go)
	{
		// Waiting for the end of the frame lets objects being switched off still be shown for that
		// frame, as the Disable case's comment asks.
		yield return new WaitForEndOfFrame();
		go.SetActive(false);
	}
	#endregion
	
	#region OnRegXSAnimationEvent
	#region OnRegXSAnimationEventHit
	public void OnRegXSAnimationEventHit(string value)
	{
		// Each OnRegXSAnimationEvent method acts only when no BattleSystem exists, the opposite of
		// Update's gate, so an event is handled by one path or the other.
		if(BattleSystem.Instance != null)
			return;
			
		if (para_CallbackHitEvent != null)
		{
			para_CallbackHitEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventTargetDamage
	public void OnRegXSAnimationEventTargetDamage(string value)
	{
		if(BattleSystem.Instance != null)
			return;

		if (para_CallbackTargetDamageEvent != null)
		{
			para_CallbackTargetDamageEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventSkill
	public void OnRegXSAnimationEventSkill(string value)
	{
		if(BattleSystem.Instance != null)
			return;
	
		if (para_CallbackSkillEvent != null)
		{
			para_CallbackSkillEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventTargetEffect
	public void OnRegXSAnimationEventTargetEffect(string value)
	{
		if(BattleSystem.Instance != null)
			return;
			
		if (para_CallbackTargetEffectEvent != null)
		{
			para_CallbackTargetEffectEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventEnable
	public void OnRegXSAnimationEventEnable(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        char delimiterEnableChar = ',';
        // Same comma-separated object list as the Enable case in ProcessXSAnimationEvent; names
        // not found are skipped.
        string[] enableValueArr = value.Split(delimiterEnableChar);

        foreach (string valueStr in enableValueArr)
        {
			Transform tr = transform.parent.Search(valueStr);

			if (null != tr)
			{
				tr.gameObject.SetActive(true);
			}
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventDisable
	public void OnRegXSAnimationEventDisable(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        char delimiterDisableChar = ',';
        // Same as the Disable case in ProcessXSAnimationEvent: each found object is switched off
        // after a frame.
        string[] disableValueArr = value.Split(delimiterDisableChar);

        foreach (string valueStr in disableValueArr)
        {
			Transform tr = transform.parent.Search(valueStr);

			if (null != tr)
			{
				StartCoroutine(DisableAfterFrame(tr.gameObject));
			}
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventLinkAnimation
	public void OnRegXSAnimationEventLinkAnimation(string value)
	{
		if(BattleSystem.Instance != null)
			return;
			
		if (para_CallbackLinkAnimationEvent != null)
		{
			para_CallbackLinkAnimationEvent(this, value);
		}

		if (isViewLinkAnimation == true)
		{
			// Plays the next enum value, non-looping and forced, as in the Link case of
			// ProcessXSAnimationEvent.
			PlayAnimaion(currAnimation + 1, false, false, true, true, true);							
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventStopBulletTime
	public void OnRegXSAnimationEventStopBulletTime(string value)
	{
		if(BattleSystem.Instance != null)
			return;
			
        Debug.Log("OnRegXSAnimationEventStopBulletTime()" + value);
		if (para_CallbackStopBulletTimeEvent != null)
		{
			para_CallbackStopBulletTimeEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventMoveTargetPosition
	public void OnRegXSAnimationEventMoveTargetPosition(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        Debug.Log("OnRegXSAnimationEventMoveTargetPosition()" + value);
		if (para_CallbackMoveTargetPositionEvent != null)
		{
			para_CallbackMoveTargetPositionEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventChangeTargetColor
	public void OnRegXSAnimationEventChangeTargetColor(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        Debug.Log("OnRegXSAnimationEventChangeTargetColor()" + value);
		if (para_CallbackChangeTargetColorEvent != null)
		{
			para_CallbackChangeTargetColorEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventAnimationActive
	public void OnRegXSAnimationEventAnimationActive(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        Debug.Log("OnRegXSAnimationEventAnimationActive()" + value);
		if (para_CallbackAnimationActiveEvent != null)
		{
			para_CallbackAnimationActiveEvent(this, value);
		}
	}
	#endregion
	
	#region OnRegXSAnimationEventShakeCamera
	public void OnRegXSAnimationEventShakeCamera(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        Debug.Log("OnRegXSAnimationEventShakeCamera()" + value);
		if (BattleSystem.Instance != null)
		{
            char delimiterShakeChar = ',';
            string[] valueShakeArr = value.Split(delimiterShakeChar);

            float strength = 0.2f;
            float time = 2.0f;

            if (valueShakeArr.Length > 0)
            {
                if (!float.TryParse(valueShakeArr[0], out strength))
                {
                    return;
                }

                if (valueShakeArr.Length > 1)
                {
                    if (!float.TryParse(valueShakeArr[1], out time))
                    {
                        return;
                    }
                }
            }

            BattleSystem.Instance.GetCameraController().GetBattleCamera().PlayShake(strength, time);
		}
	}
	#endregion

	#region OnRegXSAnimationEventFollowCameraEnable
	public void OnRegXSAnimationEventFollowCameraEnable(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        Debug.Log("OnRegXSAnimationEventFollowCameraEnable()" + value);
		if (para_CallbackFollowCameraEnableEvent != null)
		{
			para_CallbackFollowCameraEnableEvent(this, value);
		}
	}
	#endregion
	#region OnRegXSAnimationEventShakeCameraEnable
	public void OnRegXSAnimationEventShakeCameraEnable(string value)
	{
		if(BattleSystem.Instance != null)
			return;

        Debug.Log("OnRegXSAnimationEventShakeCameraEnable()" + value);
		if (para_CallbackShakeCameraEnableEvent != null)
		{
			para_CallbackShakeCameraEnableEvent(this, value);
		}
	}
	#endregion

    #region OnRegXSAnimationEventPlaySound

    public void OnRegXSAnimationEventPlaySound(string value)
    {
        if (BattleSystem.Instance != null)
            return;

        Debug.Log("OnRegXSAnimationEventPlaySound()" + value);
        if (para_CallbackPlaySoundEvent != null)
        {
            para_CallbackPlaySoundEvent(this, value);
        }
    }
    #endregion
	
	#region OnRegXSAnimationEventEffect
	public void OnRegXSAnimationEventEffect(string value)
	{
        // Parses the same value format as the Effect case of ProcessXSAnimationEvent.
        if (BattleSystem.Instance != null)
            return;

        char delimiterEffectChar = ',';
        string[] valueArr = value.Split(delimiterEffectChar);

        bool isApplied = false;
        //? 특수 이펙트 이벤트 발생
        if (!string.IsNullOrEmpty(value))
        {

            string spawnEffectName = valueArr[0];

            if (spawnEffectName.ToLower().Equals("#cast") &&
               BattleSystem.Instance != null)
            {
                spawnEffectName = BattleSystem.Instance.GetCastEffectNameByAnimationPlayer(this);
            }

            // Socket lookup order is ESocketId name, then custom socket GameObject name, then
            // "Socket " plus an ESocketId name.
            Transform targetSocket = null;

            foreach (ESocketId socket in System.Enum.GetValues(typeof(ESocketId)))
            {
                if (valueArr.Length > 1)
                {
                    if (socket.ToString().Equals(valueArr[1]))
                    {
                        targetSocket = sockets[(int)socket];
                        break;
                    }
                }
            }


            if (targetSocket == null)
            {
                foreach (var socket in customSockets)
                {
                    if (socket == null)
                        continue;

                    if (valueArr.Length > 1)
                    {
                        if (socket.gameObject.name.Equals(valueArr[1]))
                        {
                            targetSocket = socket;
                            break;
                        }
                    }
                }
            }

            if (targetSocket == null)
            {
                //오류 방지용
                foreach (ESocketId socket in System.Enum.GetValues(typeof(ESocketId)))
                {
                    if (valueArr.Length > 1)
                    {
                        if (("Socket " + socket.ToString()).Equals(valueArr[1]))
                        {
                            targetSocket = sockets[(int)socket];
                            break;
                        }
                    }
                }
            }

            // Unlike the Update path, a value whose socket is not found spawns nothing here and
            // ends in the "Not Applied" log below.
            if (null != targetSocket)
            {
                if (valueArr.Length == 2)
                {
                    SpawnEffect(spawnEffectName, targetSocket, false, false, false);
                    isApplied = true;
                }
                else if (valueArr.Length == 3)
                {
                    bool followSocket = false;
                    if (bool.TryParse(valueArr[2], out followSocket))
                    {
                        SpawnEffect(spawnEffectName, targetSocket, followSocket, false, false);
                        isApplied = true;
                    }
                    else
                    {
                        Debug.LogError(currAnimation + " Animation Setting Error : " + value + ", name  : " + transform.parent.parent.gameObject.name);
                    }
                }
                else if (valueArr.Length == 4)
                {
                    bool followSocket = false;
                    bool ignoreRotaion = false;
                    if (bool.TryParse(valueArr[2], out followSocket) &&
                        bool.TryParse(valueArr[3], out ignoreRotaion))
                    {
                        SpawnEffect(spawnEffectName, targetSocket, followSocket, ignoreRotaion, false);
                        isApplied = true;
                    }
                    else
                    {
                        Debug.LogError(currAnimation + " Animation Setting Error : " + value);
                    }
                }
                else if (valueArr.Length == 5)
                {
                    bool followSocket = false;
                    bool ignoreRotaion = false;
                    bool ignoreScale = false;
                    if (bool.TryParse(valueArr[2], out followSocket) &&
                        bool.TryParse(valueArr[3], out ignoreRotaion) &&
                        bool.TryParse(valueArr[4], out ignoreScale))
                    {
                        SpawnEffect(spawnEffectName, targetSocket, followSocket, ignoreRotaion, ignoreScale);
                        isApplied = true;
                    }
                    else
                    {
                        Debug.LogError(currAnimation + " Animation Setting Error : " + value);
                    }
                }
                else
                {
                    Debug.LogError("OnRegXSAnimationEventEffect Error()" + value);
                }
            }
        }
        else if (!string.IsNullOrEmpty(value))
        {
            Debug.LogError("OnRegXSAnimationEventEffect' String Is NULL " + currAnimation);
        }

        if (isApplied == false && !string.IsNullOrEmpty(value))
        {
            Debug.LogError("Not Applied OnRegXSAnimationEventEffect()" + value + ", name : " + gameObject.transform.parent.parent.parent.parent.gameObject.name + ", animName : " + currAnimation);
        }
	}
	#endregion
	#endregion

	#region Dispawn
	/// <summary>
	/// Dispawns the loop effect.
	/// </summary>
	protected void DespawnLoopEffectAll()
	{
		// All entries are despawned first and the dictionary cleared afterwards, because removing
		// entries while enumerating Values would throw.
		foreach(Transform i in loopEffectList.Values)
		{
            DespawnEffect(i);
		}
		loopEffectList.Clear();
	}
	#endregion
	
	#region DespawnEffect
	/// <summary>
	/// Despawns the effect.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	protected void DespawnEffect(Transform prefab)
	{
        // Returns the instance to the pool named by effectPoolName.
        PathologicalGames.PoolManager.Pools[effectPoolName].Despawn(prefab);
	}
	#endregion
	
	#region Spawn
	/// <summary>
	/// Spawns the effect.
	/// </summary>
	/// <returns>The effect.</returns>
	/// <param name="name">Name.</param>
	/// <param name="t">T.</param>
	/// <param name="followSocket">If set to <c>true</c> follow socket.</param>
	/// <param name="ignoreRotaion">If set to <c>true</c> ignore rotaion.</param>
	protected Transform SpawnEffect(string name, Transform t, bool followSocket, bool ignoreRotaion, bool ignoreScale)
	{
		// Returns null, spawning nothing, when the name is empty, when a looping effect of that
		// name is already alive, when the pool is missing, when the name is handed to the
		// element-effect handler, or when no prefab loads.
		if (string.IsNullOrEmpty(name))
			return null;
			
        Transform create = null;

		// A looping effect of this name is still running from the current animation, so a second
		// copy is not spawned.
		if (loopEffectList.ContainsKey(name) == true)
		{
			return null;
		}
		
		if( false == PoolManager.Pools.ContainsKey(effectPoolName))
		{
			Debug.Log("Not Exist PoolManager.Pools[ " + effectPoolName + "] Effect Name : " + name + ", current Animation : " + currAnimation);
			return null;
		}

        // A name ending in an underscore, such as "Fire_", goes to the element-effect handler when
        // one is attached; with no handler it falls through and loads "Prefab/Effect/Play/Fire_"
        // like any other name.
        if (name[name.Length - 1] == '_' && para_CallbackSpawnElementEffectEvent != null)
        {
            para_CallbackSpawnElementEffectEvent(this, name, t, followSocket, ignoreRotaion, ignoreScale);
            return null;
        }

        // Prefabs are loaded by path from the effect name, then instanced through the pool.
        GameObject prefab = ResourceHelper.Load("Prefab/Effect/Play/" + name) as GameObject;

        if (null != prefab)
        {
            Vector3 pos = Vector3.zero;
         
            Quaternion rot = Quaternion.identity;

            // With no socket the effect spawns at position zero with identity rotation; otherwise
            // it takes the socket's world position and rotation.
            if (t != null)
            {
                pos = t.position;
                rot = t.rotation;
            }
            
            create = PathologicalGames.PoolManager.Pools[effectPoolName].Spawn(prefab.transform, pos, rot);

            if(create == null)
            {
                Debug.LogError("Not Spawn Pools Effect :Prefab/Effect/Play/" + name);
                return null;
            }

			
			SoundController.PlayObjectSound(create);
            
            FollowTransform follow = create.GetComponent<FollowTransform>();

            // followSocket adds a FollowTransform when the prefab has none and points it at the
            // socket; when it is false, an existing FollowTransform is disabled, so a pooled
            // instance does not keep following an old target.
            if (followSocket == true)
            {
                if (follow == null)
                {
                    follow = create.gameObject.AddComponent<FollowTransform>();
				}
				
				if (t != null)
				{
					follow.enabled = true;
					follow.target = t;
				}
            }
            else
            {
                if( follow != null )
					follow.enabled = false;
            }

            // ignoreRotation resets the world rotation to identity, but a mirror child found below
            // can still overwrite the local rotation afterwards.
            if (ignoreRotaion == true)
            {
                create.rotation = Quaternion.identity;
            }

			// The socket's local scale is copied first, and ignoreScale then overrides it with a
			// scale of one.
			if(t != null)
				create.localScale = t.localScale;


            if (ignoreScale == true)
            {
                create.localScale = Vector3.one;
            }


            //미러일 경우 로테이션 값을 맞춘다.
            Transform tr = GameObjectHelper.Search(create, "MirrorLeft");
            Transform mirrorRight = GameObjectHelper.Search(create, "MirrorRight");

            // When a "MirrorLeft" child exists, a left-facing actor takes that child's local
            // rotation and a right-facing one takes the "MirrorRight" child's.
            if (tr != null)
            {
                if (direction == EActorDirection.Left)
                {
                    create.localRotation = tr.localRotation;
                }
                else
                {
                    create.localRotation = mirrorRight.localRotation;
                }
            }



            //미러일 경우 프레임 좌우 Sprite 플립 관리
            Transform trstt = GameObjectHelper.Search(create, "State");
            // A "State" child holding an XSUIState is set to the side opposite the facing: "Right"
            // for a left-facing actor and "Left" for a right-facing one.
            if (null != trstt)
            {
                XSUIState state = trstt.GetComponent<XSUIState>();
                if (null != state)
                {
                    if (direction == EActorDirection.Left)
                    {
                        state.SetActive("Right");
                    }
                    else
                    {
                        state.SetActive("Left");
                    }
                }
            }


			//비활성화된 사운드도 재생되도록 활성화한다.
			AudioSource[] audio = create.GetComponentsInChildren<AudioSource>(true);
			// Audio sources that were disabled in the prefab are enabled so that they play with
			// the effect.
			foreach(AudioSource source in audio)
				source.enabled= true;
				 

            // Below a time scale of 0.1, particles are set to run independently of the time scale,
            // so effects keep playing while the game is near a stop.
            if (Time.timeScale < 0.1f)
            {
                GameObjectHelper.SetIgnoreTimeScaleParticle(create, true);
            }
            else
            {
                GameObjectHelper.SetIgnoreTimeScaleParticle(create, false);
            }



			
			ParticleSystem par = create.GetComponent<ParticleSystem>();

			if(null != par)
			{
				// Looping particle systems on the root are recorded by name so they block
				// duplicates and end at the next PlayAnimaion; non-looping ones are left to run
				// out.
				if(true == par.loop)
				{
					loopEffectList.Add(name, create);
				}
			}	
            
            
            // Puts the whole effect hierarchy on this GameObject's layer, so it is drawn by the
            // same cameras as the character.
            GameObjectHelper.ChangeLayersRecursively(create.gameObject, LayerMask.LayerToName(gameObject.layer));
            return create;
        }
        else
        {
            return null;
        }

        
	}
	#endregion
	#endregion

	#region SetFrame
	public void SetFrame(int frame)
	{
		string aniName = GetAnimationName(currAnimation, false);
		// Freezes the clip at speed 0 and jumps to frame times the fixed step, so frame 3 lands at
		// time 0.1.
		gameObject.animation[aniName].speed = 0.0f;
		gameObject.animation[aniName].time = frame * 0.033333335f;
	}
	#endregion
	
	#region OnPrevFrame
	public void OnPrevFrame()
	{
		string aniName = GetAnimationName(currAnimation, false);
		// Time and length are rounded to whole steps; a clip of length 1.0 gives a total of 30.
		int curFrame = Mathf.RoundToInt(gameObject.animation[aniName].time / 0.033333335f);
		int totalFrame = Mathf.RoundToInt(gameObject.animation[aniName].length / 0.033333335f);

		curFrame = curFrame - 1;
		
		// Stepping back from frame 0 wraps to the last frame, the total, so positions run from 0
		// to total inclusive.
		if (0 > curFrame)
		{
			curFrame = totalFrame;
		}

		SetFrame(curFrame);
	}
	#endregion
	
	#region GetCurrentFrame
	public int GetCurrentFrame()
	{
		string aniName = GetAnimationName(currAnimation, false);
		// Rounds the current time to the nearest whole step, so a time of 0.05 reads as frame 2.
		int curFrame = Mathf.RoundToInt(gameObject.animation[aniName].time / 0.033333335f);

		return curFrame;
	}
	#endregion
	
	#region GetTotalFrame
	public int GetTotalFrame()
	{
		string aniName = GetAnimationName(currAnimation, false);
		// A clip of length 1.0 gives 30; because frames run from 0 to this total, there are 31
		// positions.
		int totalFrame = Mathf.RoundToInt(gameObject.animation[aniName].length / 0.033333335f);

		return totalFrame;
	}
	#endregion
	
	#region OnNextFrame
	public void OnNextFrame()
	{
		string aniName = GetAnimationName(currAnimation, false);
		int curFrame = Mathf.RoundToInt(gameObject.animation[aniName].time / 0.033333335f);
		int totalFrame = Mathf.RoundToInt(gameObject.animation[aniName].length / 0.033333335f);

		curFrame = curFrame + 1;
		
		// Stepping past the total wraps to frame 0; with a total of 30, frame 30 goes to 0.
		if (totalFrame < curFrame)
		{
			curFrame = 0;
		}

		SetFrame(curFrame);
	}
	#endregion
	
	#region GetAnimationName
    public string GetAnimationName(ECharAnimation anim, bool isRandomAnim)
	{
        // Matches by case-insensitive substring, so Skill01 finds "skill01", "Skill01_A" and
        // "Skill01_Movebox" alike.
        List<string> ret = animationNames.FindAll(name => name.ToUpper().Contains(anim.ToString().ToUpper()) );

        if (ret.Count > 0)
		{
			if (isRandomAnim == true)
			{
                // A random pick may return any match, including a Movebox clip name.
                int rand = UnityEngine.Random.Range( 0, ret.Count);
                return ret[rand];
			}
			else
			{
                // The case-sensitive "Movebox" filter removes move-box clip names, and the first
                // remaining match in list order wins; with "Skill01", "Skill01_A" and
                // "Skill01_Movebox", Skill01 resolves to "Skill01".
                ret.RemoveAll(name => name.Contains("Movebox"));
                return ret[0];
			}
		}
		
		return null;
	}
	#endregion
	
	#region PlaySpriteAnimation
	/// <summary>
	/// Plays the sprite animation.
	/// </summary>
	/// <returns><c>true</c>, if sprite animation was played, <c>false</c> otherwise.</returns>
	/// <param name="anim">Animation.</param>
	protected bool PlaySpriteAnimation(ECharAnimation anim)
	{
		bool isPlayedSpriteAnim = false;
		// Every sprite animation is first disabled, so only those whose stateName contains this
		// animation's name end up enabled and reset from their start.
		foreach (XSUISpriteFrameAnimation spriteAnim in spriteAnimations)
		{
			spriteAnim.enabled = false;
			if (spriteAnim.stateName.Contains(anim.ToString()))
			{
				spriteAnim.enabled = true;
				isPlayedSpriteAnim = true;
				spriteAnim.Reset();
			}
		}
		
		if (isPlayedSpriteAnim == false)
		{
			return false;
		}
		
		return true;
	}
	#endregion
	
	#region GetAnimationClip
	public AnimationClip GetAnimationClip(ECharAnimation anim)
	{
		string aniName = GetAnimationName(anim, false);
		return AnimationController.GetAnimClip(gameObject, aniName);
	}
    #endregion
	#region GetCurrentAnimationCrip
	public AnimationClip GetCurrentAnimationCrip()
	{
        string aniName = GetAnimationName(currAnimation, false);
        return AnimationController.GetAnimClip(gameObject, aniName);
	}
	#endregion

    #region GetCurrentAnimationState
    public AnimationState GetCurrentAnimationState()
    {
        string aniName = GetAnimationName(currAnimation, false);
        return gameObject.animation[aniName];
    }
    #endregion
	
	#region GetCurrentAnimLength
	public float GetCurrentAnimLength()
	{
		// Passes the enum's text as it is, not the clip name resolved by GetAnimationName as the
		// other lookups do.
		return AnimationController.GetAnimLength(gameObject, currAnimation.ToString());
	}
	#endregion
	
	#region PlayIgnoreTimeScale
	IEnumerator PlayIgnoreTimeScale(string animName, bool loop, System.Action onComplete = null)
	{
		AnimationState animState = gameObject.animation[animName];
		bool isPlaying = true;
	    
		float startTime = 0f;
		float progressTime = 0f;
	    
		float timeAtLastFrame = 0f;
		float timeAtCurrentFrame = 0f;
		float deltaTime = 0f;
	 
		// Looping clips wrap, and non-looping clips hold their last pose instead of ending.
		if( loop )
		    animState.wrapMode = WrapMode.Loop;
		else
		    animState.wrapMode = WrapMode.ClampForever;
	 
		animation.Play( animName );
		
		// Goes through AnimationController's resume for this clip and any move-box clip before the
		// manual sampling starts.
		ResumeAnimation();
		timeAtLastFrame = Time.realtimeSinceStartup;
		
		while( isPlaying ) 
		{
		    timeAtCurrentFrame = Time.realtimeSinceStartup;
		    // Measured with real time, so the clip advances even when Time.timeScale is zero.
		    deltaTime = timeAtCurrentFrame - timeAtLastFrame;
		    timeAtLastFrame = timeAtCurrentFrame;
		    
			// While the animation is paused, the real time that passes is dropped, so progress
			// stands still.
			if (IsPauseAnimation())
			{
				deltaTime = 0.0f;
			}
			
			// Once the time scale rises above 0.1, manual sampling ends and onComplete clears
			// isPlayingIgnoreTimeScale.
			if(Time.timeScale > 0.1f)
				break;
			
		    // operation that takes into account Time.timeScale = 0
		    progressTime += deltaTime * TimeHelper.timeScaleForIgnore;
		    
		    // Progress is scaled by TimeHelper.timeScaleForIgnore and turned into a fraction: 1
		    // second into a 2-second clip gives a normalized time of 0.5.
		    animState.normalizedTime = progressTime / animState.length;
		    animation.Sample();
		    
		    if( progressTime >= animState.length )
		    {
		        // A non-looping clip stops at its end along with the move-box clip, while a
		        // looping clip starts again from 0.
		        if( !loop )
		        {
		            isPlaying = false;
					
					if( null != moveBox )
					{
						moveBox.StopMoveBoxAnimations();
					}
		        }
		        else
		        {
		            progressTime  = 0f;
		        }
		    }
		    yield return new WaitForEndOfFrame();
		}
		
		yield return null;
		
		if (onComplete != null)
			onComplete();
	}
	#endregion

	#region SetAnimationTime
	public void SetAnimationTime(ECharAnimation anim, float time)
	{
		string aniName = GetAnimationName(anim, false);
		// Sets the time of the clip that GetAnimationName resolves for anim, not necessarily the
		// clip now playing.
		AnimationController.SetAnimTime(gameObject, aniName, time);			
	}
	#endregion
	
	#region GetAnimationLength
	public float GetAnimationLength(ECharAnimation anim)
	{
		string aniName = GetAnimationName(anim, false);
		
		// Returns 0 when no clip with the resolved name exists.
		AnimationClip clip = animation.GetClip(aniName);
		
		if (clip != null)
		{
			return clip.length;
		}
		
		return 0.0f;
	}
	#endregion
	
	#region GetHeadTransform
	/// <summary>
	/// Gets the head transform.
	/// </summary>
	/// <returns>The head transform.</returns>
	public Transform GetHeadTransform()
	{
		return transHead;
	}
	#endregion
	
	#region OnAnimationEvent
	public void OnAnimationEvent(string eventName)
	{
		// Invokes the callback registered under this name; names with nothing registered are
		// ignored.
		if (events.ContainsKey(eventName))
		{
			events[eventName]();
		}
	}
	#endregion
}
