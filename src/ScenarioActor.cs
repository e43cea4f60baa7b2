/*
 * Runs a scenario character as a string-keyed state machine (Idle, Move, Damage, Attack, Skill,
 * Dead) and reacts to events raised by its AnimationPlayer. Awake finds the sockets, subscribes to
 * the animation callbacks and builds the states. Update then forwards each frame to whichever
 * state ChangeState last made current. Attack and Skill store targets, the target damage animation
 * and skill data on the actor. The hit, skill and target-effect callbacks read those shared fields
 * to push targets into Damage and to spawn effects on them through SpawnEffect, which draws
 * instances from a named pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PathologicalGames;

/// <summary>
/// No state is current until outside code calls ChangeState, so Update does nothing before the
/// first transition.
/// </summary>
public class ScenarioActor : MonoBehaviour
{
    /// <summary>
    /// Enter receives the optional value passed to ChangeState, Exit can veto a transition by
    /// returning false, and Update runs once per frame while the state is current; by default any
    /// transition is allowed.
    /// </summary>
    public class StateBase
    {
        /// <summary>
        /// The actor whose transform, animation player and shared fields this state reads and
        /// writes.
        /// </summary>
        protected ScenarioActor owner = null;
        /// <summary>
        /// Same string as the dictionary key the state is stored under; currentStateName reports
        /// it.
        /// </summary>
        public string name = null;

        public StateBase(string key, ScenarioActor actor)
        {
            name = key;
            owner = actor;
        }

        public virtual void Enter(object value) { }
        public virtual bool Exit(string next) { return true; }
        public virtual void Update() { }
    }

    /// <summary>
    /// Plays the looping AttackIdle clip and keeps the default Exit, so every other state may
    /// follow it.
    /// </summary>
    private class StateIdle : StateBase
    {
        public StateIdle(string key, ScenarioActor actor) : base(key, actor) { }

        public override void Enter(object value)
        {
            owner.anim.PlayAnimaion(ECharAnimation.AttackIdle, isRandomAnim: false, isLoop: true, isPlayImmediate: true, isPlayNow: false);
        }
    }

    /// <summary>
    /// Moves the actor in local space to a Vector3 passed as the Enter value, over one real-time
    /// second.
    /// </summary>
    private class StateMove : StateBase
    {
        private Vector3 current = Vector3.zero;
        private Vector3 dest = Vector3.zero;

        private float realTimeStartup = 0f;

        public StateMove(string key, ScenarioActor actor) : base(key, actor) { }

        public override void Enter(object value)
        {
            current = owner.cachedTransform.localPosition;
            dest = current;
            // A non-null value is unboxed as Vector3, so any other type throws
            // InvalidCastException; null keeps dest at the current position.
            if(value != null)
            {
                dest = (Vector3)value;
            }

            // Short moves skip running: from x=0 to x=0.5 the distance is 0.5, so the actor
            // changes to Idle at once, and since Move is already current, Move.Exit runs first and
            // resets the facing.
            if(Vector3.Distance(current, dest) > 1f)
            {
                // Timing uses real time, so the move is not slowed or sped up by Time.timeScale.
                realTimeStartup = Time.realtimeSinceStartup;
                owner.anim.PlayAnimaion(ECharAnimation.Run, isRandomAnim: false, isLoop: true, isPlayImmediate: true, isPlayNow: false);
            }
            else
            {
                owner.ChangeState("Idle");
            }
        }

        public override void Update()
        {
            // Facing follows the sign of the remaining x offset; an offset of exactly zero keeps
            // the last rotation.
            float xAxisOffset = dest.x - owner.cachedTransform.localPosition.x;

            if (xAxisOffset > 0f)
            {
                owner.cachedTransform.localRotation = Quaternion.LookRotation(Vector3.forward);
            }
            else if (xAxisOffset < 0f)
            {
                owner.cachedTransform.localRotation = Quaternion.LookRotation(-Vector3.forward);
            }
            
            // This local shadows the field current: it is elapsed seconds, while this.current is
            // the start position.
            float current = Time.realtimeSinceStartup - realTimeStartup;
            // The move always takes one second whatever the distance: from x=0 to x=8, after 0.25
            // s the actor is at x=2. Once past one second it changes to Idle without a final snap,
            // so the position stays at the last interpolated point.
            if (current <= 1f)
            {
                owner.cachedTransform.localPosition = Vector3.Lerp(this.current, dest, current);
            }
            else
            {
                owner.ChangeState("Idle");
            }
        }
        
        public override bool Exit(string next)
        {
            // Facing is set from side: the enum's zero value faces +forward, any other value faces
            // -forward.
            owner.cachedTransform.localRotation = (owner.side != default(EActorSide)) ? Quaternion.LookRotation(-Vector3.forward) : Quaternion.LookRotation(Vector3.forward);
            return true;
        }
    }

    /// <summary>
    /// Plays a hit reaction whose animation name may be passed as a string; null means
    /// DamageNormal.
    /// </summary>
    private class StateDamage : StateBase
    {
        ECharAnimation anim = ECharAnimation.DamageNormal;

        private Vector3 current = Vector3.zero;
        private Vector3 dest = Vector3.zero;

        private float realTimeStartup = 0f;

        public StateDamage(string key, ScenarioActor actor) : base(key, actor) { }

        public override void Enter(object value)
        {
            current = owner.cachedTransform.localPosition;
            dest = current;

            // A non-null value is cast to string, so passing any other type throws
            // InvalidCastException.
            anim = (value == null) ? ECharAnimation.DamageNormal : (ECharAnimation)EnumHelper.EnumValue(typeof(ECharAnimation), (string)value, ECharAnimation.DamageNormal.ToString());

            owner.anim.PlayAnimaion(anim, isRandomAnim: false, isLoop: false, isPlayImmediate: true, isPlayNow: true);
        }

        public override void Update()
        {
            // DamageNormal and Standup go back to Idle once their clip stops; any other damage
            // clip is followed by Standup first, and on a later frame Standup's end leads to Idle.
            switch(anim)
            {
                case ECharAnimation.DamageNormal:
                case ECharAnimation.Standup:
                    {
                        if (owner.anim.animation.isPlaying == false) owner.ChangeState("Idle");
                    }
                    break;
                default:
                    {
                        if (owner.anim.animation.isPlaying == false)
                        {
                            owner.anim.PlayAnimaion(ECharAnimation.Standup, isRandomAnim: false, isLoop: false, isPlayImmediate: true, isPlayNow: true);
                            anim = ECharAnimation.Standup;
                        }
                    }
                    break;
            }
        }

        public override bool Exit(string next)
        {
            // A new Damage is refused while anything but DamageNormal plays, including the Standup
            // that follows it, so repeated hits during that sequence are dropped. During
            // DamageNormal a new Damage passes, and Enter runs again and restarts the reaction.
            if (next == "Damage" && anim != ECharAnimation.DamageNormal)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Runs toward the first target if needed, plays one attack clip, then waits for it to end;
    /// hits reach the targets through CallbackHitEvent.
    /// </summary>
    public class StateAttack : StateBase
    {
        /// <summary>
        /// Passed as the Enter value; targetDamageAnim is handed on to targets when the attack clip
        /// fires its hit event.
        /// </summary>
        public class Data
        {
            public ScenarioActor[] targets = null;
            public string ownerAttackAnim = string.Empty;
            public string targetDamageAnim = string.Empty;
        }

        /// <summary>
        /// Internal phases advanced by Update; Max is the value before the first Enter.
        /// </summary>
        private enum State
        {
            Approach,
            Attack,
            Idle,
            Max
        }
        private State state = State.Max;

        private Vector3 current = Vector3.zero;
        private Vector3 dest = Vector3.zero;

        private float realTimeStartup = 0f;

        ECharAnimation anim = ECharAnimation.Attack1;
        
        public StateAttack(string key, ScenarioActor actor) : base(key, actor) { }

        public override void Enter(object value)
        {
            current = owner.cachedTransform.localPosition;
            dest = current;

            // Cast to Data, so another type throws; with null the actor attacks in place and anim
            // keeps its previous value.
            Data nAttData = (Data)value;
            if (nAttData != null)
            {
                owner.targets = nAttData.targets;
                if(owner.targets != null)
                {
                    if(owner.targets.Length > 0)
                    {
                        // The stop point is the first target's position moved ATK_RANGE back
                        // toward the attacker on x only: attacker at x=0, target at x=10 and range
                        // 2 give dest.x=8; an attacker at x=12 gives dest.x=12.
                        dest = owner.targets[0].cachedTransform.localPosition;
                        if(current.x < dest.x)
                        {
                            dest.x -= owner.dataActor.GetATK_RANGE();
                        }
                        else
                        {
                            dest.x += owner.dataActor.GetATK_RANGE();
                        }
                    }
                }

                anim = (ECharAnimation)EnumHelper.EnumValue(typeof(ECharAnimation), nAttData.ownerAttackAnim, ECharAnimation.Attack1.ToString());
                owner.targetDamageAnim = nAttData.targetDamageAnim;
            }
            
            // The check is against the already offset dest: with dest.x=8 and range 2 an attacker
            // at x=0 is 8 away, so it approaches; one at x=7 attacks at once.
            if(Vector3.Distance(current, dest) > owner.dataActor.GetATK_RANGE())
            {
                state = State.Approach;
                realTimeStartup = Time.realtimeSinceStartup;
                owner.anim.PlayAnimaion(ECharAnimation.Run, isRandomAnim: false, isLoop: true, isPlayImmediate: true, isPlayNow: false);
            }
            else
            {
                state = State.Attack;
            }
        }

        /// <summary>
        /// Phases advance Approach, then Attack, then Idle, and the last one leaves the state.
        /// </summary>
        public override void Update()
        {
            switch(state)
            {
                case State.Approach:
                    {
                        float xAxisOffset = dest.x - owner.cachedTransform.localPosition.x;

                        if(xAxisOffset > 0f)
                        {
                            owner.cachedTransform.localRotation = Quaternion.LookRotation(Vector3.forward);
                        }
                        else if(xAxisOffset < 0f)
                        {
                            owner.cachedTransform.localRotation = Quaternion.LookRotation(-Vector3.forward);
                        }

                        float current = Time.realtimeSinceStartup - realTimeStartup;
                        // The approach always takes half a real second; InverseLerp maps 0 to 0.5
                        // s onto 0 to 1, so at 0.25 s an attacker going from x=0 to x=8 is at x=4.
                        if (current <= 0.5f)
                        {
                            owner.cachedTransform.localPosition = Vector3.Lerp(this.current, dest, Mathf.InverseLerp(0f, 0.5f, current));
                        }
                        else
                        {
                            state = State.Attack;
                        }
                    }
                    break;
                case State.Attack:
                    {
                        // The attack clip is started exactly once; the internal Idle phase then
                        // waits for it to stop before changing to the Idle state.
                        owner.anim.PlayAnimaion(anim, isRandomAnim: false, isLoop: false, isPlayImmediate: true, isPlayNow: false);
                        state = State.Idle;
                    }
                    break;
                case State.Idle:
                    {
                        if (owner.anim.animation.isPlaying == false)
                        {
                            owner.ChangeState("Idle");
                        }
                    }
                    break;
            }
        }
    
        public override bool Exit(string next)
        {
            // Clears the shared fields so later hit events from this actor's animations do
            // nothing; Exit always agrees, so a Damage can cut an attack short.
            owner.targets = null;
            owner.targetDamageAnim = string.Empty;
            return true;
        }
    }

    /// <summary>
    /// Casts the actor's first skill; the Enter value is the target array, and a positive CAST_TIME
    /// adds a start, loop and end animation sequence.
    /// </summary>
    private class StateSkill : StateBase
    {
        private enum State
        {
            CastStart,
            CastLoop,
            CastEnd,
            Max
        }
        private State state = State.Max;
        private bool isCastSkill = false;
        private float currentCastTime = 0f;

        public StateSkill(string key, ScenarioActor actor) : base(key, actor) { }

        public override void Enter(object value)
        {
            // With no skills the actor changes to Idle at once; Skill.Exit runs for that change
            // and clears targets and dataSkill.
            if (owner.dataActor.GetSKILL_IDCount() > 0)
            {
                // Cast to ScenarioActor[], so a value of another type throws InvalidCastException.
                owner.targets = (ScenarioActor[])value;
                owner.dataSkill = owner.dataActor.GetSKILL_ID(0);

                // Without a cast time Skill01 plays directly and state is not reset, so Update's
                // branch depends on the value left from before; from Max or CastEnd it waits for
                // the clip to end.
                isCastSkill = owner.dataSkill.GetCAST_TIME() > 0;
                if (isCastSkill)
                {
                    state = State.CastStart;
                    owner.anim.PlayAnimaion(ECharAnimation.CastStart, isRandomAnim: false, isLoop: false, isPlayImmediate: true, isPlayNow: true, bBlend: true);
                }
                else
                {
                    owner.anim.PlayAnimaion(ECharAnimation.Skill01, isRandomAnim: false, isLoop: false, isPlayImmediate: true, isPlayNow: false);
                }
            }
            else
            {
                owner.ChangeState("Idle");
            }
        }

        public override void Update()
        {
            switch (state)
            {
                case State.CastStart:
                    {
                        if(owner.anim.animation.isPlaying == false)
                        {
                            owner.anim.PlayAnimaion(ECharAnimation.CastLoop, isRandomAnim: false, isLoop: true, isPlayImmediate: true, isPlayNow: true);
                            state = State.CastLoop;
                            // The cast timer starts when the loop starts, so CAST_TIME counts from
                            // the loop, not from CastStart.
                            currentCastTime = 0;
                        }
                    }
                    break;
                case State.CastLoop:
                    {
                        // Scaled deltaTime is used, unlike the real-time Move and Attack timers:
                        // CAST_TIME 2 at timeScale 0.5 lasts 4 real seconds.
                        currentCastTime += Time.deltaTime;
                        if(currentCastTime >= owner.dataSkill.GetCAST_TIME())
                        {
                            owner.anim.PlayAnimaion(ECharAnimation.CastEnd, isRandomAnim: false, isLoop: false, isPlayImmediate: true, isPlayNow: true, bBlend: true);
                            state = State.CastEnd;
                        }
                    }
                    break;
                case State.CastEnd:
                default:
                    {
                        if (owner.anim.animation.isPlaying == false)
                        {
                            owner.ChangeState("Idle");
                        }
                    }
                    break;
            }
        }

        public override bool Exit(string next)
        {
            // Damage and a new Skill are refused, so hits from callbacks do not interrupt a cast;
            // any other state passes and clears the shared fields.
            if(next == "Damage" || next == "Skill")
            {
                return false;
            }
            owner.targets = null;
            owner.dataSkill = null;
            return true;
        }
    }

    /// <summary>
    /// Terminal state: Exit always refuses, so once Dead every later ChangeState returns false.
    /// </summary>
    private class StateDead : StateBase
    {
        public StateDead(string key, ScenarioActor actor) : base(key, actor) { }

        public override void Enter(object value)
        {
            owner.anim.PlayAnimaion(ECharAnimation.Dead, isRandomAnim: false, isLoop: false, isPlayImmediate: true, isPlayNow: false);
        }

        public override bool Exit(string next)
        {
            return false;
        }
    }

    /// <summary>
    /// Filled on first read; the comparison uses Unity's null check, so a destroyed transform is
    /// fetched again.
    /// </summary>
    private Transform _cachedTransform = null;
    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = this.transform;
            }
            return _cachedTransform;
        }
    }

    public DataActor dataActor;
    public DataSkill dataSkill;

    /// <summary>
    /// Effect name to spawned instance, read by isPlayingEffect to avoid spawning the same named
    /// effect twice; entries are overwritten, never removed.
    /// </summary>
    private Dictionary<string, Transform> effects = new Dictionary<string, Transform>();
    public string effectPoolName = "Scenario";

    /// <summary>
    /// Indexed by ESocketId; Awake fills the six named sockets, and other slots stay null.
    /// </summary>
    public Transform[] sockets = new Transform[(int)ESocketId.Max];
    /// <summary>
    /// Read by Move.Exit to choose the facing and by the camera shake callback to pick a child by
    /// name.
    /// </summary>
    public EActorSide side = EActorSide.MaxSide;
    public int idx;
    public AnimationPlayer anim = null;
    public ScenarioActor[] targets = null;

    /// <summary>
    /// True only for a registered, non-null and active instance, so an effect whose object has been
    /// deactivated or destroyed can be spawned again under the same name.
    /// </summary>
    public bool isPlayingEffect(string name)
    {
        return (effects.ContainsKey(name) && effects[name] != null && effects[name].gameObject.activeSelf);
    }

    /// <summary>
    /// Overwrites any earlier entry; callers may store null when SpawnEffect returned null, which
    /// isPlayingEffect treats as not playing.
    /// </summary>
    public void AddPlayingEffect(string name, Transform trans)
    {
        effects[name] = trans;
    }

    private Dictionary<string, StateBase> states = new Dictionary<string, StateBase>();
    StateBase currentState = null;
    public string targetDamageAnim = string.Empty;

    /// <summary>
    /// Empty string before the first successful ChangeState.
    /// </summary>
    public string currentStateName
    {
        get { return (currentState == null) ? string.Empty : currentState.name; }
    }

    /// <summary>
    /// anim must be found before the subscriptions, and GetComponentInChildren also checks this
    /// object itself; the states are built last, with none made current here.
    /// </summary>
    private void Awake()
    {
        sockets[(int)ESocketId.Low] = transform.Search("Socket Low");
        sockets[(int)ESocketId.Mid] = transform.Search("Socket Mid");
        sockets[(int)ESocketId.High] = transform.Search("Socket High");
        sockets[(int)ESocketId.Attack] = transform.Search("Socket Attack");
        sockets[(int)ESocketId.WeaponL] = transform.Search("Socket WeaponL");
        sockets[(int)ESocketId.WeaponR] = transform.Search("Socket WeaponR");

        anim = this.gameObject.GetComponentInChildren<AnimationPlayer>();

        anim.CallbackHitEvent += CallbackHitEvent;
        anim.CallbackSkillEvent += CallbackSkillEvent;
        anim.CallbackLinkAnimationEvent += CallbackLinkAnimationEvent;
        anim.CallbackTargetEffectEvent += CallbackTargetEffectEvent;
        anim.CallbackSpawnElementEffectEvent += CallbackSpawnElementEffectEvent;
        anim.CallbackStopBulletTimeEvent += CallbackStopBulletTimeEvent;
        anim.CallbackMoveTargetPositionEvent += CallbackMoveTargetPositionEvent;
        anim.CallbackAnimationActiveEvent += CallbackAnimationActiveEvent;
        anim.CallbackShakeCameraEnableEvent += CallbackShakeCameraEnableEvent;
        anim.CallbackPlaySoundEvent += CallbackPlaySoundEvent;
        anim.moveBox.CallbackUpdateMoveBox += CallbackUpdateMoveBox;
        // Init runs after all handlers are attached.
        anim.Init(false);
        anim.effectPoolName = effectPoolName;

        // Puts the whole actor hierarchy on the BattleActor layer; SpawnEffect later copies this
        // actor's layer onto each effect.
        this.transform.ChangeLayersRecursively("BattleActor");

        states["Idle"] = new StateIdle("Idle", this);
        states["Move"] = new StateMove("Move", this);
        states["Damage"] = new StateDamage("Damage", this);
        states["Attack"] = new StateAttack("Attack", this);
        states["Skill"] = new StateSkill("Skill", this);
        states["Dead"] = new StateDead("Dead", this);
    }

    void Start()
    {

    }

    private void Update()
    {
        if(currentState != null)
        {
            currentState.Update();
        }
    }

    /// <summary>
    /// A transition happens only if the current state's Exit agrees; a false Exit leaves the
    /// current state untouched and returns false. currentState is assigned before Enter runs, so a
    /// state that calls ChangeState from its own Enter (Move and Skill falling back to Idle) leaves
    /// the state it changed to current.
    /// </summary>
    public bool ChangeState(string next, object value = null)
    {
        if(states.ContainsKey(next))
        {
            if(currentState != null)
            {
                if(currentState.Exit(next) == false)
                {
                    return false;
                }
            }
            // Order matters here: a ChangeState from within Enter must find the new state current.
            currentState = states[next];
            states[next].Enter(value);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the prefab from the Play or UI effect folder, spawns it from the pool named by
    /// effectPoolName at the chosen socket and sets it up for this actor; returns null when the
    /// prefab does not load or the pool lookup gives null.
    /// </summary>
    public Transform SpawnEffect(string name, ESocketId id, bool followSocket, bool ignoreRotaion, bool ignoreScale, bool isUI = false)
    {
        GameObject nLoadObject = null;
        if (isUI == false)
        {
            nLoadObject = ResourceHelper.Load("Prefab/Effect/Play/" + name) as GameObject;
        }
        else
        {
            nLoadObject = ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject;
        }
        if (nLoadObject != null)
        {
            if (PoolManager.Pools[effectPoolName] == null)
            {
                Debug.LogError("Not Exist PoolName : " + effectPoolName);
                return null;
            }

            Vector3 nPosition = Vector3.zero;
            Quaternion nRotation = Quaternion.identity;
            Transform nSocket = null;
            // ESocketId.Max means no socket: the effect is placed at the world origin with
            // identity rotation, as it also is when the socket slot is null.
            if (id != ESocketId.Max)
            {
                nSocket = sockets[(int)id];
                if (nSocket != null)
                {
                    nPosition = nSocket.position;
                    nRotation = nSocket.rotation;
                }
            }
            Transform particle = PoolManager.Pools[effectPoolName].Spawn(nLoadObject.transform, nPosition, nRotation) as Transform;
            SoundController.PlayObjectSound(particle);

            // Pooled instances can still carry a FollowTransform from an earlier spawn, so it is
            // reused when following and destroyed when not; with no socket its target is left as
            // it was.
            if (followSocket)
            {
                FollowTransform f = particle.GetComponent<FollowTransform>();
                if (f == null)
                {
                    f = particle.gameObject.AddComponent<FollowTransform>();
                }
                f.ignoreX = false;
                f.ignoreY = false;
                f.ignoreZ = false;
                if (nSocket != null)
                {
                    f.target = nSocket;
                }
            }
            else
            {
                FollowTransform nDestroy = particle.GetComponent<FollowTransform>();
                if (nDestroy != null)
                {
                    GameObject.Destroy(nDestroy);
                }
            }

            // Position is set after the spawn so the instance sits exactly at the socket's world
            // position.
            particle.localPosition = Vector3.zero;
            particle.position = nPosition;
            // Without ignoreRotaion the effect copies this actor's world rotation, so it turns
            // with the actor's facing.
            if (ignoreRotaion == true)
            {
                particle.rotation = Quaternion.identity;
            }
            else
            {
                particle.rotation = this.gameObject.transform.rotation;
            }
            if (ignoreScale == true)
            {
                particle.localScale = Vector3.one;
            }

            // The flag is set on every spawn, true below a time scale of 0.1 and false otherwise,
            // so a pooled instance does not keep the value from an earlier spawn.
            if (Time.timeScale < .1f)
            {
                GameObjectHelper.SetIgnoreTimeScaleParticle(particle, true);
            }
            else
            {
                GameObjectHelper.SetIgnoreTimeScaleParticle(particle, false);
            }

            Transform mirrorLeft = GameObjectHelper.Search(particle, "MirrorLeft");
            Transform mirrorRight = GameObjectHelper.Search(particle, "MirrorRight");

            // Facing is read from the sign of the z component of the actor's local rotation
            // quaternion; MirrorRight is only read when a MirrorLeft child exists.
            if (mirrorLeft != null)
            {
                if (cachedTransform.localRotation.z < 0)
                {
                    particle.localRotation = mirrorLeft.localRotation;
                }
                else
                {
                    particle.localRotation = mirrorRight.localRotation;
                }
            }

            // Marker children: TargetColorOn is pointed at this actor's GameObject, TargetColorOff
            // is hidden.
            Transform t = GameObjectHelper.Search(particle, "TargetColorOn");
            if (t != null)
            {
                TweenColorChildren v = t.GetComponent<TweenColorChildren>();
                if (v != null)
                {
                    v.applyTarget = gameObject;
                }
            }
            t = GameObjectHelper.Search(particle, "TargetColorOff");
            if (t != null)
            {
                t.gameObject.SetActive(false);
            }
            // Uses the same z sign as the mirror step: negative selects Right, otherwise Left.
            Transform stateTransform = GameObjectHelper.Search(particle, "State");
            if (stateTransform != null)
            {
                XSUIState state = stateTransform.GetComponent<XSUIState>();
                if (state != null)
                {
                    if (cachedTransform.localRotation.z < 0)
                    {
                        state.SetActive("Right");
                    }
                    else
                    {
                        state.SetActive("Left");
                    }
                }
            }

            // Passing true includes inactive children, so every audio source under the effect is
            // enabled.
            var audioSources = particle.GetComponentsInChildren<AudioSource>(true);
            foreach (var a in audioSources)
            {
                a.enabled = true;
            }

            GameObjectHelper.ChangeLayersRecursively(particle.gameObject, LayerMask.LayerToName(gameObject.layer));
            return particle;
        }

        return null;
    }

    public Transform SpawnScreenEffect(string name, bool followCamera)
    {
        return null;
    }

    #region Animation Callback
    /// <summary>
    /// Called from the attack animation; value is ignored, and each target gets the damage
    /// animation stored by StateAttack.Enter. A target whose current state refuses Damage, such as
    /// Dead or a casting Skill, is left unchanged.
    /// </summary>
    public void CallbackHitEvent(AnimationPlayer player, string value)
    {
        if (targets != null)
        {
            for (int i = 0, max = targets.Length; i < max; i++)
            {
                targets[i].ChangeState("Damage", targetDamageAnim);
            }
        }
    }

    /// <summary>
    /// For each target and each non-empty receiver effect name, the target is sent to Damage with
    /// no value (DamageNormal) and the effect is spawned once. When both names are set, the second
    /// Damage re-enters, because DamageNormal allows it. Both effects use the same socket and
    /// follow setting.
    /// </summary>
    public void CallbackSkillEvent(AnimationPlayer player, string value)
    {
        if(dataSkill != null && targets != null)
        {
            for(int i = 0, max = targets.Length; i < max; i++)
            {
                if (string.IsNullOrEmpty(dataSkill.GetRECEIVER_EFFECT()) == false)
                {
                    targets[i].ChangeState("Damage");

                    if (targets[i].isPlayingEffect(dataSkill.GetRECEIVER_EFFECT()) == false)
                    {
                        Transform t = targets[i].SpawnEffect(dataSkill.GetRECEIVER_EFFECT(), (ESocketId)dataSkill.GetRECEIVER_EFFECT_SOCKET(), dataSkill.GetIS_EFFECT_FOLLOW_SOCKET(), false, false, false);
                        targets[i].AddPlayingEffect(dataSkill.GetRECEIVER_EFFECT(), t);
                    }
                }
                if (string.IsNullOrEmpty(dataSkill.GetRECEIVER_KEEP_EFFECT()) == false)
                {
                    targets[i].ChangeState("Damage");

                    if (targets[i].isPlayingEffect(dataSkill.GetRECEIVER_KEEP_EFFECT()) == false)
                    {
                        Transform t = targets[i].SpawnEffect(dataSkill.GetRECEIVER_KEEP_EFFECT(), (ESocketId)dataSkill.GetRECEIVER_EFFECT_SOCKET(), dataSkill.GetIS_EFFECT_FOLLOW_SOCKET(), false, false, false);
                        targets[i].AddPlayingEffect(dataSkill.GetRECEIVER_KEEP_EFFECT(), t);
                    }
                }
            }
        }
    }

    public void CallbackLinkAnimationEvent(AnimationPlayer player, string value)
    {

    }

    /// <summary>
    /// value is comma-separated: name, socket name, followSocket, ignoreRotaion, ignoreScale. Empty
    /// entries are removed, so "fx,,true" makes "true" the socket field.
    /// </summary>
    public void CallbackTargetEffectEvent(AnimationPlayer player, string value)
    {
        if (targets != null)
        {
            string name = string.Empty;
            ESocketId socket = ESocketId.Low;
            bool followSocket = false;
            bool ignoreRotaion = false;
            bool ignoreScale = false;

            string[] parseString = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            name = parseString[0];
            if (parseString.Length >= 2)
            {
                // The socket name must match an ESocketId name exactly; no match keeps Low, and a
                // missing socket field is logged but still falls back to Low.
                ESocketId[] valueArray = (ESocketId[])Enum.GetValues(typeof(ESocketId));
                foreach (ESocketId e in valueArray)
                {
                    if (e.ToString().Equals(parseString[1]))
                    {
                        socket = e;
                        break;
                    }
                }
            }
            else
            {
                Debug.LogError("CallbackTargetEffectEvent Not Setting Socket Name  :" + value);
            }
            if (parseString.Length >= 3)
            {
                // bool.TryParse leaves false on text it cannot parse, so any flag that is absent
                // or misspelled is false.
                bool.TryParse(parseString[2], out followSocket);
            }
            if (parseString.Length >= 4)
            {
                bool.TryParse(parseString[3], out ignoreRotaion);
            }
            if (parseString.Length >= 5)
            {
                bool.TryParse(parseString[4], out ignoreScale);
            }

            // Effects spawn only while dataSkill is set, which StateSkill.Enter does and
            // StateSkill.Exit undoes.
            if(dataSkill != null)
            {
                // An APPLY_TYPE of 7 limits the effect to the first target; any other value
                // applies it to every target.
                if (dataSkill.GetAPPLY_TYPE() == 7)
                {
                    if (targets.Length > 0)
                    {
                        // A name ending in '_' goes through the target's own
                        // CallbackSpawnElementEffectEvent with the target's socket transform,
                        // which also registers a looping particle on the target's AnimationPlayer;
                        // other names are spawned directly.
                        if (name[name.Length - 1] == '_')
                        {
                            targets[0].ChangeState("Damage");
                            targets[0].CallbackSpawnElementEffectEvent(targets[0].anim, name, targets[0].sockets[(int)socket], followSocket, ignoreRotaion, ignoreScale);
                        }
                        else
                        {
                            targets[0].ChangeState("Damage");

                            if (targets[0].isPlayingEffect(name) == false)
                            {
                                Transform t = targets[0].SpawnEffect(name, socket, followSocket, ignoreRotaion, ignoreScale);
                                targets[0].AddPlayingEffect(name, t);
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < targets.Length; i++)
                    {
                        if (name[name.Length - 1] == '_')
                        {
                            targets[i].ChangeState("Damage");
                            targets[i].CallbackSpawnElementEffectEvent(targets[i].anim, name, targets[i].sockets[(int)socket], followSocket, ignoreRotaion, ignoreScale);
                        }
                        else
                        {
                            targets[i].ChangeState("Damage");
                            if (targets[i].isPlayingEffect(name) == false)
                            {
                                Transform t = targets[i].SpawnEffect(name, socket, followSocket, ignoreRotaion, ignoreScale);
                                targets[i].AddPlayingEffect(name, t);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns a named effect on this actor at the socket whose transform is t and, if its particle
    /// system loops, records it in the player's loopEffectList.
    /// </summary>
    public void CallbackSpawnElementEffectEvent(AnimationPlayer player, string name, Transform t, bool followSocket, bool ignoreRotaion, bool ignoreScale)
    {
        string effectName = name;
        ESocketId socket = ESocketId.Low;
        // Sockets are compared by reference and the first matching slot wins; with no match the
        // socket stays Low.
        for (int i = 0, max = sockets.Length; i < max; i++)
        {
            if (t == sockets[i])
            {
                socket = (ESocketId)i;
                break;
            }
        }

        if (isPlayingEffect(effectName) == false)
        {
            Transform trans = SpawnEffect(effectName, socket, followSocket, ignoreRotaion, ignoreScale, false);

            AddPlayingEffect(name, trans);

            if (trans != null)
            {
                if (player.loopEffectList.ContainsKey(effectName) == false)
                {
                    ParticleSystem particle = trans.GetComponent<ParticleSystem>();

                    // Only looping particle systems are listed, at most once per name, since
                    // ContainsKey is checked first.
                    if (particle != null && particle.loop)
                    {
                        player.loopEffectList.Add(effectName, trans);
                    }
                }
            }
        }
    }

    public void CallbackStopBulletTimeEvent(AnimationPlayer player, string value)
    {

    }

    public void CallbackMoveTargetPositionEvent(AnimationPlayer player, string value)
    {

    }

    public void CallbackAnimationActiveEvent(AnimationPlayer player, string value)
    {

    }

    /// <summary>
    /// Empty values are ignored; otherwise every child of the shake camera state is turned off, the
    /// child named after side is activated, and inside it the state named by value.
    /// </summary>
    public void CallbackShakeCameraEnableEvent(AnimationPlayer player, string value)
    {
        if (value.Length <= 0) return;
        for (int i = 0; i <  ScenarioRoot.Instance.battleCamera.shakeCameraState.gameObject.transform.childCount; i++)
        {
            ScenarioRoot.Instance.battleCamera.shakeCameraState.gameObject.transform.GetChild(i).gameObject.SetActive(false);
        }
        GameObject shakeCameraGo = ScenarioRoot.Instance.battleCamera.shakeCameraState.SetActive(side.ToString());
        if(shakeCameraGo != null)
        {
            shakeCameraGo.GetComponent<XSUIState>().SetActive(value);
        }
    }

	public void CallbackPlaySoundEvent(AnimationPlayer player, string value)
    {
        // Sound is skipped when the effects volume ratio is zero or less; when
        // SettingPrefs.Instance is null the sound still plays.
        if (SettingPrefs.Instance != null && SettingPrefs.Instance.FXRatio <= 0.0f) return;

        ECharacterSoundType type = ECharacterSoundType.Attack;

        // Matching ignores case; any other text maps to Custom, and the raw value is passed along
        // in every case.
        switch (value.ToLower())
        {
            case "attack":
                type = ECharacterSoundType.Attack;
                break;
            case "dead":
                type = ECharacterSoundType.Dead;
                break;
            case "damaged":
                type = ECharacterSoundType.Damaged;
                break;
            case "skill":
                type = ECharacterSoundType.Skill;
                break;
            default:
                type = ECharacterSoundType.Custom;
                break;
        }

        StartCoroutine(GameHelper.PlayCharacterSound(this.gameObject, type, dataActor, value, 0));
    }

    /// <summary>
    /// Only while a move-box animation plays, a quarter of each offset is added to the world
    /// position. Facing +forward gives identity rotation, y=0, and the offset is used as is. Facing
    /// -forward has y=1, so x and z are mirrored: an offset of (4,0,0) moves +1 or -1 on x.
    /// </summary>
    public void CallbackUpdateMoveBox(MoveBox moveBox, Vector3 offset)
    {
        if (anim.IsMoveBoxAnimation() == true)
        {
            if (cachedTransform.rotation.y == 0.0f)
            {
                Vector3 nCurrentMoveBoxPosition = new Vector3(offset.x, offset.y, offset.z);
                nCurrentMoveBoxPosition *= 0.25f;
                cachedTransform.position += nCurrentMoveBoxPosition;
            }
            else
            {
                Vector3 nCurrentMoveBoxPosition = new Vector3(-offset.x, offset.y, -offset.z);
                nCurrentMoveBoxPosition *= 0.25f;
                cachedTransform.position += nCurrentMoveBoxPosition;
            }
        }
    }
    #endregion
}
