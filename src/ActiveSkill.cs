/*
 * Models one skill effect living on a battle actor. The constructor precomputes up to three apply
 * values from the skill data and a chosen actor's stats, and Update drives the effect's lifetime
 * each frame. Update advances elapsed time and calls Apply, either once for a non-ticking effect
 * or on every tick interval for a ticking one. It then removes the skill once elapsed time passes
 * a positive duration, and finally calls the OnUpdate hook. Apply spawns receiver effects and
 * registers the skill with the owner's slot list, and Release despawns those effects back to the
 * owner's pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class ActiveSkill
{
    [HideInInspector] public BattleActor owner;
    [HideInInspector] public BattleActor sender;
    [HideInInspector] public DataSkill data;
    [HideInInspector] public bool isFever;
    /// <summary>
    /// Lifetime in seconds. Zero marks an instant skill (see isInstance), and then Update never
    /// removes the skill by time.
    /// </summary>
    private float durationTime;
    /// <summary>
    /// Interval between repeated applications. A value above float.Epsilon makes the skill a
    /// ticking one (isDot).
    /// </summary>
    private float applyTick;
    /// <summary>
    /// Countdown to the next tick. Apply, Reset and Update reload it from applyTick.
    /// </summary>
    private float applyTime;
	/// <summary>
	/// Starts at the data's tick start value rather than zero, so a nonzero start shortens the
	/// remaining lifetime reported by timeRate.
	/// </summary>
	private float elapsedTime;
    /// <summary>
    /// Three computed magnitudes whose meaning depends on the subclass; SkillAreaDamage reads them
    /// as damage, radius and extra target count.
    /// </summary>
    [HideInInspector] public float[] applyValue = new float[3];
    /// <summary>
    /// Cleared after a non-ticking skill's first Update so Apply is not attempted again. Ticking
    /// skills keep it set.
    /// </summary>
    private bool needApply = true;
    public int skillLevel;
    protected Transform applyEffect = null;
    protected Transform keepEffect = null;
	public SkillController skillController;
	public bool isApplied;
	/// <summary>
	/// When false, Apply does not register this skill with the slot list.
	/// </summary>
	public bool isAddSkillSlot = true;

	public ActiveSkill(BattleActor owner, BattleActor sender, DataSkill data, int skillLevel)
	{
		keepEffect = null;
		applyEffect = null;
		this.owner = owner;
		this.sender = sender;
		this.data = data;
		this.skillLevel = skillLevel;

		durationTime = data.GetDURATION_TIME();

		if(sender != null && sender.GetCharInfo() != null)
		{
			// Duration grows with the sender's stored level for this skill id, not with the
			// skillLevel argument. For example, base 5, per-level 0.5 and level 3 give 5 + 0.5 * 2
			// = 6 seconds.
			durationTime	+= data.GetDURATION_TIME_LEVELVALUE() * (sender.GetCharInfo().GetSkillLevelByID(data.GetID()) - 1);
		}

		applyTick = data.GetAPPLY_TICK();
		elapsedTime = data.GetAPPLY_TICK_START();

		BattleActor actor = null;
		// Picks the actor whose stats scale the values. Any other subject leaves actor null, so
		// each value stays at its data default.
		ESkillApplySubject makeFrom = (ESkillApplySubject)data.GetAPPLY_VALUE_SUBJECT();
		switch(makeFrom)
		{
			case ESkillApplySubject.SAS_Sender: actor = sender; break;
			case ESkillApplySubject.SAS_Receiver: actor = owner; break;
		}

		for (int i = 0; i < 3; i++)
		{
			applyValue[i] = data.GetADD_VALUE_DEFAULT(i);

			if(actor != null)
			{
				// Healing and resurrection skip stat scaling and take the else branch, so they
				// only add the level growth term.
				bool isDamageSkill 		= true;

				ESkillApplyType applyType 		= (ESkillApplyType)data.GetAPPLY_TYPE();
				if(applyType == ESkillApplyType.SAT_Healing || applyType == ESkillApplyType.SAT_Reserrection)
				{
					isDamageSkill = false;
				}

				EReadDefaultStat read = (EReadDefaultStat)data.GetADD_VALUE_TYPE(i);
				if(read != EReadDefaultStat.RDS_None && isDamageSkill == true)
				{
					// The stat-scaled value is default + stat * factor + stat * levelFactor *
					// grow. With default 10, stat 100, factor 0.5, level factor 0.1 and grow 2,
					// this gives 10 + 50 + 20 = 80.
					applyValue[i] += (actor.ReadDefaultStat(read) * data.GetADD_VALUE_FACTOR(i));
					applyValue[i] += (actor.ReadDefaultStat(read) * data.GetADD_VALUE_FACTOR_LEVELVALUE(i)
									* GameHelper.GetSkillLevelGrowValue(skillLevel));

				}
				else
				{
					// Without a stat to read, the level factor is added as a flat amount scaled by
					// level growth.
					applyValue[i] += (data.GetADD_VALUE_FACTOR_LEVELVALUE(i) * GameHelper.GetSkillLevelGrowValue(skillLevel));
				}
			}
		}
	}

    public uint id
    {
        get { return this.data.GetID(); }
    }

	public float timeRate
	{
		get
		{
			// Remaining fraction of the lifetime, clamped to 0..1. For example, 3 of 4 seconds
			// elapsed gives 0.25. Instant skills report 0.
			if (durationTime > float.Epsilon)
				return Mathf.Clamp01(1.0f - elapsedTime / durationTime);

			return 0.0f;
		}
	}

    public bool isBuffExceptPassive
    {
        get
        {
            // A buff counts here unless it is a cooldown-free battle-start skill, which is the
            // condition EquipSkill.isPassiveSkill uses for passives.
            if (data.GetSKILL_TYPE() == (uint)ESkillType.ST_Buff &&
                (data.GetOCCUR_TRIGGER() != (uint)EBattleTrigger.BTR_BattleStart || data.GetOCCUR_COOLTIME() > 0.0f))
            {
                return true;
            }

            return false;
        }
    }

    public bool isBuff
    {
        get
        {
            if(data.GetSKILL_TYPE() == (uint)ESkillType.ST_Buff)
            {
                return true;
            }

            return false;
        }
    }

    public bool isDebuff
    {
        get
        {
            if(data.GetSKILL_TYPE() == (uint)ESkillType.ST_Debuff)
            {
                return true;
            }

            return false;
        }
    }

    public bool isDot
    {
        get { return this.applyTick > float.Epsilon; }
    }

    public bool isCC
    {
        get
        {
            // Crowd control is decided by the concrete subclass, not by the data's apply type.
            return (this is SkillFreezing || this is SkillSilence || this is SkillStun || this is SkillSleep);
        }
    }

    public bool isInstance
    {
        get { return Mathf.Abs(durationTime) < float.Epsilon; }
    }

    /// <summary>
    /// Moves both spawned effects, recursively, onto the owner's current layer so they render with
    /// the owner.
    /// </summary>
    public void RefreshEffectLayer()
    {
        if (applyEffect != null)
            GameObjectHelper.ChangeLayersRecursively(applyEffect.gameObject, LayerMask.LayerToName(owner.gameObject.layer));

        if (keepEffect != null)
            GameObjectHelper.ChangeLayersRecursively(keepEffect.gameObject, LayerMask.LayerToName(owner.gameObject.layer));
    }

    public virtual bool IsApplySkill()
    {
        return true;
    }

    public virtual bool Apply()
    {
		ApplySkillEffect();

		// Registers the skill with the slot list at most once, and only when a controller and list
		// exist and slot registration is enabled.
		if(this.skillController != null && this.skillController.skillSlotList != null && this.skillController.skillSlotList.IsExistSkill(this) == false && this.isAddSkillSlot == true)
		{
			this.skillController.skillSlotList.OnActiveSkill(this);
		}
				
		isApplied = true;

        // Restarts the tick countdown, so the next tick comes a full interval after this
        // application.
        if (isDot)
            this.applyTime = this.applyTick;

        return true;
	}

    public bool IsApplyHitSkill()
    {
        if (this.isCC || this.isDebuff)
        {
            // Only crowd-control and debuff skills roll to hit. The chance from owner level and
            // skill level is clamped to 0.5..1, so such a skill lands at least half the time.
            float skillHitChance = GameHelper.GetSkillHitChance(this.owner.level, this.skillLevel);
            skillHitChance = (skillHitChance < 0.5f ? 0.5f : skillHitChance);
            skillHitChance = (skillHitChance > 1.0f ? 1.0f : skillHitChance);

            if (MathHelper.IsPercentChanceByFloat(skillHitChance, 100) == false)
            {
                return false;
            }
        }

        return true;
    }

    public void ApplySkillEffect()
    {
        if (!string.IsNullOrEmpty(data.GetRECEIVER_EFFECT()))
        {
            bool isSpawn = true;
            // A looping particle effect that is already present is kept. A non-looping effect that
            // is still active is despawned so it can play again.
            if (applyEffect != null)
            {
                ParticleSystem ps = applyEffect.GetComponent<ParticleSystem>();
                if (ps != null && ps.loop == true)
                {
                    isSpawn = false;
                }
                else
                {
                    if (applyEffect.gameObject.activeSelf == true)
                    {
                        PoolManager.Pools[owner.effectPoolName].Despawn(applyEffect);
                        applyEffect = null;
                    }
                }
            }

            if (isSpawn && applyEffect == null)
            {
                applyEffect = owner.SpawnEffect(
                                data.GetRECEIVER_EFFECT(),
                                (ESocketId)data.GetRECEIVER_EFFECT_SOCKET(),
                                data.GetIS_EFFECT_FOLLOW_SOCKET(),
                                false, false, false);

                if (applyEffect == null)
                {
                    Debug.LogError("SpawnEffect null : " + data.GetRECEIVER_EFFECT() + ", " + data.GetIS_EFFECT_FOLLOW_SOCKET());
                }
				else
				{
					// Effects carrying AutoDespawnTime are not tracked; dropping the reference
					// makes the next Apply spawn a fresh one instead of despawning this one.
					if(applyEffect.GetComponent<AutoDespawnTime>() != null)
					{ 
						applyEffect = null;
					}
				}
            }
        }

        if (!string.IsNullOrEmpty(data.GetRECEIVER_KEEP_EFFECT()))
        {
            // The keep effect is spawned once and stays until Release.
            if (keepEffect == null)
            {
                keepEffect = owner.SpawnEffect(
                                    data.GetRECEIVER_KEEP_EFFECT(),
                                    (ESocketId)data.GetRECEIVER_EFFECT_SOCKET(),
                                    data.GetIS_EFFECT_FOLLOW_SOCKET(),
                                    false, false, false);

                if (keepEffect == null)
                {
                    Debug.LogError("Keep SpawnEffect null : " + data.GetRECEIVER_KEEP_EFFECT() + ", " + data.GetIS_EFFECT_FOLLOW_SOCKET());
                }
            }
        }

        if (sender != null)
        {
            // Each application pauses the owner's animation for the sender's hit stop time.
            owner.StartCoroutine(owner.OnPauseAnimationBySec(sender.skillHitStopTime));
        }
    }

    public virtual void Release()
    {
		// Effects that are already inactive are not despawned, and their references are kept.
		if (applyEffect != null)
        {
            if (applyEffect.gameObject.activeSelf == true)
            {
                PoolManager.Pools[owner.effectPoolName].Despawn(applyEffect);
                applyEffect = null;
            }
        }

        if (keepEffect != null)
        {
            if (keepEffect.gameObject.activeSelf == true)
            {
                PoolManager.Pools[owner.effectPoolName].Despawn(keepEffect);
                keepEffect = null;
            }
        }
		
		this.isApplied = false;
    }

    public virtual void OnUpdate(float deltaTime) { }

    /// <summary>
    /// Removal waits until the end of the frame instead of happening during the current Update
    /// call.
    /// </summary>
    IEnumerator OnRemoveActiveSkill()
    {
        yield return new WaitForEndOfFrame();
        owner.skillController.RemoveActiveSkill(this);
        yield break;
    }

    public void RemoveSelf()
    {
		// Without a BattleSystem to run the coroutine, removal happens immediately.
		if(BattleSystem.Instance != null)
		{
			BattleSystem.Instance.StartCoroutine(OnRemoveActiveSkill());
		}
		else
		{
			owner.skillController.RemoveActiveSkill(this);
		}
    }

	/// <summary>
	/// Restarts the lifetime. With existReset the tick countdown keeps its current value; otherwise
	/// it restarts at a full interval.
	/// </summary>
	public void Reset(bool existReset = false)
	{
        this.elapsedTime = 0.0f;

        if(!existReset)
		    this.applyTime = this.applyTick;
	}

    public void Update(float deltaTime)
    {
		this.elapsedTime += deltaTime;

        if (needApply)
        {
            if (isDot)
            {
                // For example, with a 1-second interval and 0.4-second frames, Apply runs on the
                // third frame (1 - 1.2 <= 0). The overshoot is discarded when the countdown
                // reloads.
                this.applyTime -= deltaTime;
                if (this.applyTime <= 0.0f)
                {
                    Apply();
                    // application interval
                    this.applyTime = this.applyTick;
                }
            }
            else
            {
                // A non-ticking skill applies once; isApplied prevents a repeat if Apply has
                // already run.
                if(isApplied == false)
                    Apply();

                needApply = false;
            }
        }

        // Only skills with a positive duration expire here, and OnUpdate still runs in the frame
        // that requests removal.
        if (durationTime >= float.Epsilon && elapsedTime > durationTime) RemoveSelf();

        OnUpdate(deltaTime);
    }

    public void OnBattleTrigger(EBattleTrigger trigger, BattleActor triggerTarget, BattleActor triggerSender)
    {
        EBattleTrigger releaseTrigger = (EBattleTrigger)data.GetRELEASE_TRIGGER();
        // Releases on the configured release trigger only when it targets this owner and comes
        // from an actor other than this skill's sender. A skill without a sender never releases
        // this way.
        if (triggerTarget == owner &&
            releaseTrigger != EBattleTrigger.BTR_None && releaseTrigger == trigger &&
            sender != null                            && triggerSender != sender)
        {
            if (triggerSender != null)
            {
                Debug.LogError(trigger + "OnBattleTrigger Release : " + triggerTarget.ToString() + ", sender" + triggerSender.name);
            }
            else
            {
                Debug.LogError(trigger + "2222 OnBattleTrigger Release : " + triggerTarget.ToString());
            }
            RemoveSelf();
        }
    }

    /// <summary>
    /// Hook for subclasses to adjust incoming damage. The base version returns the amount
    /// unchanged.
    /// </summary>
    public virtual int OnDamage(int amount)
    {
        return amount;
    }

    public virtual void OnAttack(int amount)
    {

    }
}
