/*
 * Tracks one skill equipped on an actor: its cooldown, its readiness and how it fires. Update
 * counts the cooldown down while the owner allows it, then fires the skill through Ready when
 * auto-ready is on. OnBattleTrigger fires a ready skill when a matching trigger and target arrive.
 * Both paths reach UseEquipSkill, which finds targets and rolls the occurrence chance. It then
 * either starts the owner's skill animation through OccurEquipSkill or casts on the targets
 * directly, followed by sub-skills, and finally resets the cooldown. The cooldown is stored in the
 * owner's character info when that exists, and in a local field otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipSkill
{
    private BattleActor owner;
    private DataSkill data;
	private float waitingTimer;
    private float cooldownTimer;
    protected int lv;
	[HideInInspector]
	public bool isReady;
	public bool isFever;
	/// <summary>
	/// Actors this skill was cast on when the data marks it as dependent. RemoveChildSkill removes
	/// the skill from them.
	/// </summary>
	List<BattleActor>	targetList = new List<BattleActor>();
	
    public EquipSkill(BattleActor owner, DataSkill data, int lv)
    {
        this.owner = owner;
        this.data = data;
        this.lv = lv;
        ResetCooldown();

		// The occur delay shortens the first cooldown. For example, cooldown 10 with delay 12
		// gives -2, so a triggered skill starts ready.
		CooldownTimer -= data.GetOCCUR_DELAY();
		if(CooldownTimer <= 0.0f && this.occurTrigger != EBattleTrigger.BTR_None)
		{
			isReady = true;
		}

		// Passive skills start ready regardless of cooldown.
		if(isPassiveSkill == true)
		{
			this.isReady = true;
		}
    }

    [HideInInspector]
    public float CooldownTimer
    {
        // Reads the cooldown from character info, indexed by this skill's slot, when available;
        // otherwise it reads the local field.
        get 
		{ 
			if(owner.GetCharInfo() == null)
			{
				return this.cooldownTimer; 
			}

			return owner.GetCharInfo().CooldownTimer( owner.GetCharInfo().GetSkillIndex(this.data.GetID()) ); 
        }

		set
		{
			if(owner.GetCharInfo() == null)
			{
				this.cooldownTimer = value; 
			}
			else
			{
				owner.GetCharInfo().SetCooldownTimer( owner.GetCharInfo().GetSkillIndex(this.data.GetID()), value); 

				// Only the character-info path marks the skill ready here. The local-field path
				// relies on ResetCooldown and the constructor.
				if(CooldownTimer <= 0.0f && this.occurTrigger != EBattleTrigger.BTR_None)
				{
					isReady = true;
				}
			}
		}
    }

    public uint id
    {
        get { return data.GetID(); }
    }

    public string icon
    {
        get { return data.GetICON(); }
    }

    public string name
    {
        get { return data.GetNAME(); }
    }

    public int Lv
    {
        get { return this.lv; }
        set { this.lv = value; }
    }

    public DataSkill dataSkill
    {
        get { return data; }
    }

    public EBattleTrigger occurTrigger
    {
        get { return (EBattleTrigger)data.GetOCCUR_TRIGGER(); }
    }

    public bool isPassiveSkill
    {
        get
        {
            // Passive means triggered at battle start with no cooldown.
            return (data.GetOCCUR_TRIGGER() == (uint)EBattleTrigger.BTR_BattleStart && data.GetOCCUR_COOLTIME() <= 0.0f);
        }
    }

    public bool isSelfReserrection
    {
        get
        {
            
            ESkillApplyType applyType = (ESkillApplyType)data.GetAPPLY_TYPE();
            if (applyType == ESkillApplyType.SAT_Reserrection && data.GetOCCUR_TRIGGER_TARGET() ==  (uint)EBattleTriggerTarget.BTRT_Me)
            {
                return true;
            }

            return false;
        }
    }

    public bool isCC 
    {
        get
        {
            ESkillApplyType applyType = (ESkillApplyType)data.GetAPPLY_TYPE();
            if (applyType == ESkillApplyType.SAT_Freezing || applyType == ESkillApplyType.SAT_Silence || applyType == ESkillApplyType.SAT_Stun || applyType == ESkillApplyType.SAT_Sleep)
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

    public void Update(float deltaTime)
    {
        if (isPassiveSkill)
        {
            return;
        }

		if(BattleSystem.Instance == null)
		{
			return;
		}
		
		if(!BattleSystem.Instance.IsPlayableBattle)
		{
			return;
		}

		// The cooldown only counts down while the owner's state allows it.
		if (CooldownTimer > 0.0f)
        {
            if(owner.isReduceSkillCooldownState(this))
            {
                CooldownTimer -= deltaTime;
            }
        }
        else
        {
			// Once cooled, a skill that is not ready fires only with auto-ready on and the owner
			// able to use it. A ready skill is fired from here only if its trigger is battle
			// start.
			if(!isReady)
			{
				{
					if(owner.autoReadySkill == true && owner.canUseSkillState(this))
					{
						Ready();
					}
				}
			}
			else
			{
				if(this.occurTrigger == EBattleTrigger.BTR_BattleStart)
				{
					Ready();
				}
			}
        }
    }

	public void AddSkillTarget	(BattleActor actor)
	{
		targetList.Add(actor);
	}

	public void RemoveChildSkill()
	{
		// 등록된 자신의 타겟리스트들에서 나에게 의존하는 스킬을 제거하도록 한다.
		foreach(BattleActor actor in this.targetList)
		{
			actor.skillController.RemoveActiveSkillById(this.id);
		}

		this.targetList.Clear();
	}

    public void ResetCooldown()
    {
		// The base cooldown, or character info's value for this skill, plus
		// owner.DecreseSkillCooltime.
		float fTime = data.GetOCCUR_COOLTIME() + owner.DecreseSkillCooltime;
		
		if(owner.GetCharInfo() != null)
		{
			fTime = owner.GetCharInfo().GetSkillCoolTimeByID(data.GetID()) + owner.DecreseSkillCooltime;
		}

		// The setter may set isReady, so isReady is cleared afterwards and set again only when the
		// new cooldown is zero or below.
		CooldownTimer = fTime;
        waitingTimer = data.GetOCCUR_WAITING_TIME();
		isReady = false;
		
		if(CooldownTimer <= 0.0f)
		{
			isReady = true;
		}
    }

    public void OnBattleTrigger(EBattleTrigger trigger, BattleActor triggerTarget, BattleActor triggerSender)
    {
        // Checks run in order: ready, has a trigger, trigger matches, then the target side.
        // Battle-start triggers skip the target-side check.
        if (!isReady) return;

        if (occurTrigger == EBattleTrigger.BTR_None) return;

        if (occurTrigger != trigger) return;

        if (occurTrigger != EBattleTrigger.BTR_BattleStart)
        {
            switch ((EBattleTriggerTarget)data.GetOCCUR_TRIGGER_TARGET())
            {
                case EBattleTriggerTarget.BTRT_Me:
                    if (triggerTarget != owner) return;
                    break;
                case EBattleTriggerTarget.BTRT_Ally:
                    if (!owner.IsAlly(triggerTarget)) return;
                    break;
                case EBattleTriggerTarget.BTRT_Enemy:
                    if (owner.IsAlly(triggerTarget)) return;
                    break;
                default:
                    break;
            }
        }

        UseEquipSkill();
    }

    public static void OccurSubSkill(BattleActor owner, EquipSkill skill, BattleActor[] targets)
    {
        // Each sub-skill with an id rolls its own occur rate, except in raid battles, where every
        // sub-skill occurs. An occurring sub-skill is cast on every target.
        for (int k = 0; k < skill.dataSkill.GetSUBSKILL_IDCount(); k++)
        {
            if (skill.dataSkill.GetSUBSKILL_ID(k) != null)
            {
                bool isOccurSubSkill = MathHelper.IsPercentChanceByFloat(skill.dataSkill.GetSUBSKILL_OCCUR_RATE(k), 100);
                if (BattleSystem.Instance is BattleSystemRaid)
                {
                    isOccurSubSkill = true;
                }

                if (isOccurSubSkill == true)
                {
                    for (int i = 0; i < targets.Length; i++)
                    {
                        owner.CastSkill(targets[i], skill, skill.dataSkill.GetSUBSKILL_ID(k));
                    }

                    // Siege skills also cast the sub-skill on actors of the first target's side
                    // within the distance stored in default value 1.
                    if(skill.dataSkill.GetAPPLY_TYPE() == (uint)ESkillApplyType.SAT_Siege)
                    {
						float fDistance = skill.dataSkill.GetADD_VALUE_DEFAULT(1);
						List<BattleActor> targetList = BattleSystem.Instance.FindAllyByDistance(targets[0], targets[0].actorSide, fDistance);
						
                        for (int i = 0; i < targetList.Count; i++)
						{
							owner.CastSkill(targetList[i], skill, skill.dataSkill.GetSUBSKILL_ID(k));
						}
                    }
                }
            }
        }
    }

    public bool Ready()
    {
        // Refuses a dead or attack-disabled owner, a running cooldown or silence, and logs which
        // check failed.
        if (!owner.isAlive || owner.disableAttackState)
		{
			Debug.Log("Ready() is DEAD or disableAttackState false ");
            return false;
		}

        if (CooldownTimer > 0.0f)
        {
			Debug.Log("Ready() CooldownTimer > 0.0f : " + CooldownTimer);
            return false;
		}

        if (owner.IsSilence)
        {
			Debug.Log("IsSilence TRUE ");
            return false;
		}

        return UseEquipSkill();
    }

    public bool UseEquipSkill()
    {
		// Only non-passive skills require a playable battle.
		if (!isPassiveSkill)
		{
			if(!BattleSystem.Instance.IsPlayableBattle)
			{
            	return false;
			}
		}

        // Another skill state blocks this skill unless it is the owner's main active skill, and
        // any running skill lock-on blocks it entirely.
        if (!owner.IsMainActiveSkill(this) && owner.IsSkillState())
        {
            return false;
        }

        if (BattleSystem.Instance.IsPlaySkillLockOn())
            return false;

        BattleActor[] targets = BattleSystem.Instance.FindSkillTarget(owner, data);
        // With no targets while enemies remain, the ally side's first equipped skill broadcasts
        // OnEmptySkillTarget. The method returns before ResetCooldown, so the skill stays ready.
        if (targets == null || targets.Length <= 0)
        {
            if(BattleSystem.Instance.IsDeadAllEnemy())
            {
                return false;
            }

            int index = owner.GetEquipSkillIndex(this.data.GetID());
            if(index == 0 && owner.actorSide == EActorSide.Ally)
            {
                Messenger<EquipSkill>.Broadcast("OnEmptySkillTarget", this, MessengerMode.DONT_REQUIRE_LISTENER);
            }

            return false;
        }

        // A failed occur roll still resets the cooldown below, and the method returns true either
        // way.
        if (MathHelper.IsPercentChanceByFloat(data.GetOCCUR_RATE(), 100))
        {
            int index = owner.GetEquipSkillIndex(data.GetID());
			// A skill with an animation for its slot, other than self resurrection, goes through
			// OccurEquipSkill and the animation states. Other skills are cast directly here.
			if(index >= 0 && owner.animPlayer.GetSkillAnimNameByIndex(index) != ECharAnimation.Max && this.isSelfReserrection == false)
			{
				Debug.LogError("OccurEquipSkill BattleSystem.Instance.IsPlaySkillLockOn() " + BattleSystem.Instance.IsPlaySkillLockOn());
				OccurEquipSkill(owner);
			}
            else
            {
                bool hit = false;
				
                // Each target rolls the hit rate separately, and sub-skills follow only if at
                // least one target was hit.
                for (int i = 0; i < targets.Length; i++)
                {
					if(MathHelper.IsPercentChanceByFloat(data.GetHIT_RATE(), 100))
					{
						hit = true;
                    	owner.CastSkill(targets[i], this, data);
	
		                if(this.dataSkill.GetDEPENDENCE() == true)
						{
							targetList.Add(targets[i]);
						}
					}
					else
					{
						Debug.LogError("UseEquipSkill GetHIT_RATE Miss " + data.GetNAME());
					}
                }

                if (hit == true)
                {
                    OccurSubSkill(owner, this, targets);
                }
            }

            Messenger<BattleActor, EquipSkill>.Broadcast("OnUsedEqupSkill", owner, this, MessengerMode.DONT_REQUIRE_LISTENER);
        }
		else
		{
			Debug.LogError("UseEquipSkill Miss " + data.GetNAME());
		}

        ResetCooldown();

        return true;
    }

    /// <summary>
    /// Stores the data, skill and targets on the actor for the cast. Active skills then switch the
    /// actor to the CastSkill or InvokeSkill state.
    /// </summary>
    public void OccurEquipSkill(BattleActor actor)
    {
        BattleActor[] targets = BattleSystem.Instance.FindSkillTarget(actor, this.data);
        if (targets == null || targets.Length <= 0)
        {
            Debug.Log("UseEquipSkill() FindSkillTarget NULL " + this.data.GetNAME() + " , id : " + this.data.GetID());
            return;
        }

        actor.castedData = this.data;
        actor.castedSkill = this;
        actor.skillTargets = targets;

        if (!isPassiveSkill)
        {
			bool bMainSkillChecked = true;

            // 캐스팅 시간이 있다면, 드래곤 레이저 같이
            if (this.data.GetCAST_TIME() > 0.0f)
            {
				// A cast time needs a CastStart animation. Without one, the error is logged and
				// the state is left unchanged, but lock-on still starts below.
				float i = actor.animPlayer.GetAnimationLength(ECharAnimation.CastStart);
                if (i <= 0.0f)
                {
                    Debug.LogError("## Casting Skill [ name : " + data.GetNAME() + ", id : " + data.GetID() + " + time : "
                                   + data.GetCAST_TIME() + "] is Need CastStart Animation");
                }
                else
                {
                    actor.ForceChangeState("CastSkill");
                }
            }
            else
            {
				actor.ForceChangeState("InvokeSkill");
                // Instant skills start lock-on only when the actor's cast is its main active
                // skill.
                if (!actor.IsCastedMainActiveSkill())
                    bMainSkillChecked = false;
            }

            if (bMainSkillChecked == true)
            {
                BattleSystem.Instance.OnPlaySkillLockOn(actor);
            }
        }
        // 패시브 스킬을 적용시키는 이펙트 
        else
        {
            // Passive skills skip animation and add the active skill to each target directly;
            // castedSkill is this skill, set just above. The cast fields are then cleared.
            foreach (BattleActor target in targets)
            {
                ActiveSkill skill = target.skillController.AddActiveSkill(actor, this.data, actor.castedSkill.lv, this.isFever, true);
            }

            actor.castedData = null;
            actor.castedSkill = null;
        }
    }
}
