/*
 * Defines event objects that either carry data or resolve combat when Process runs. The plain
 * BaseEvent subclasses only hold fields for dungeon blocks, props and status effects. AttackEvent,
 * ForceDamageEvent and HealEvent extend BattleEvent with a sender and receiver and apply their
 * effect in Process. AttackEvent rolls damage, then checks immunity, dodge, block and critical in
 * that order before calling receiver.Damage and broadcasting battle triggers. ForceDamageEvent
 * skips those rolls and drives the receiver's damage state, bounce and hit-stop directly.
 */
using UnityEngine;

public class DispelEvent : BaseEvent
{
	public uint id;
	public bool isBuff;
	public DispelEvent(uint id, bool isBuff)
	{
		this.id = id;
		this.isBuff = isBuff;
	}
}
public class SilenceEvent : BaseEvent
{
	public uint id;
	public SilenceEvent(uint id)
	{
		this.id = id;
	}
}
public class ResurrectionEvent : BaseEvent
{
	public uint id;
	public bool isAbs;
	public float value;
	
	/// <summary>
	/// Only id is set here; isAbs and value keep false and 0 unless assigned afterward.
	/// </summary>
	public ResurrectionEvent(uint id)
	{
		this.id = id;
	}
}

public class AttackEvent : BattleEvent
{
	/// <summary>
	/// Every one of these initializers is overwritten by the constructor's arguments.
	/// </summary>
	private EAttackEventType eventType = EAttackEventType.Knockback;
	private ERelativity relativity = ERelativity.Bad;
	private bool ignoreDefence = false;
	private EHitEvent hitEvent = EHitEvent.Knockback;
	private float bounceDist = 0.0f;
	private int splashCount = 0;
	private float hitStopTime = CommonDefine.DEF_HITSTOP_TIME;
	
	public AttackEvent(BattleActor sender, BattleActor receiver, ERelativity relativity, EAttackEventType eventType, EHitEvent hitEvent,
						bool ignoreDefence, int splashCount, float bounceDist = 0.0f, float hitStopTime = CommonDefine.DEF_HITSTOP_TIME) : base(sender, receiver)
	{
		this.eventType = eventType;
		this.relativity = relativity;
		this.ignoreDefence = ignoreDefence;
		this.hitEvent = hitEvent;
		this.bounceDist = bounceDist;
		// The attacker link is written at construction, before Process runs, so it exists even
		// when Process later returns early.
		this.receiver = receiver;
		if (this.receiver != null)
			this.receiver.attackSender = sender;
		this.splashCount = splashCount;
		this.hitStopTime = hitStopTime;
	}
	
	public override void Process()
	{		
		// These early exits spawn no effect and fire no trigger: missing receiver, inactive
		// object, an actor flagged to ignore all state, or one already completely dead.
		if (receiver == null)
			return;
		
		if (!receiver.gameObject.activeInHierarchy)
			return;
		
		if (receiver.ignoreAllState)
			return;

		if (receiver.IsCompletedDead())
			return;
		
		// Attack immunity and invincibility block every hit; the melee, range and magic immunities
		// apply only when the sender has the matching attacker flag. The immune tag is shown and
		// no damage is dealt.
		if (receiver.isAttackImmune ||
			receiver.isInvincible ||
			(sender.isMeleeAttacker && receiver.isMeleeImmune) ||
			(sender.isRangeAttacker && receiver.isRangeImmune) ||
			(sender.isMagicAttacker && receiver.isMagicImmune))
		{
			receiver.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true, false);
			Debug.LogError("attack Immune" + receiver.name);
			return;
		}
		
		bool isRaidBoss = false;
		if (receiver is BattleActorRaidMonster)
			isRaidBoss = true;
				
		float hitValue = sender.hitValue;
		
		// Damage is rolled between minDamage and maxDamage, zeroed if the sender is dead, then
		// reduced by defence unless the attack ignores it. Example: a roll of 50 against defence
		// 20 leaves 30.
		float defaultDamage = Random.Range(sender.minDamage, sender.maxDamage);
		if (!sender.isAlive)
			defaultDamage = 0;
		if (!ignoreDefence)
		{
			defaultDamage -= receiver.defence;
		}
		bool isCritical = false;
		
		// The critical roll comes before the dodge and block checks because a critical hit skips
		// the block check below.
		if (MathHelper.IsPercentChanceByFloat(sender.cHitChance, 1000))
		{
			isCritical = true;
		}
		
		bool isDamageEvent = false;
		bool isAlreadyProcessedHPGauge = false;

		// Dodge and block only apply outside the no-guard state; in that state the hit always
		// lands.
		if (!receiver.IsNoGuardState())
		{
			// Hit chance comes from the sender's hit value against the receiver's dodge value;
			// raid bosses overwrite it with 1, and the result is stored on the sender.
			float chance = GameHelper.GetHitChance(hitValue, receiver.dodgeValue);
			
			if (isRaidBoss) chance = 1;
			
			sender.hitChance = chance;
			
			// A failed hit roll shows the dodge UI, enters Dodge unless the receiver is attacking
			// or ignores damage states, fires BTR_Dodged and deals no damage.
			if (!MathHelper.IsPercentChanceByFloat(chance, 1000))
			{	
				receiver.SpawnUIEffect("Eff_DodgeUI", ESocketId.Mid, true);
				if (!receiver.IsAttackState() && !receiver.ignoreDamageState)
					receiver.ChangeState("Dodge");
				BattleSystem.Instance.BroadcastBattleTrigger(EBattleTrigger.BTR_Dodged, receiver, sender);
				return;
			}
		
			// This writes blockChance on the raid boss itself, so the zero stays after this event.
			if (isRaidBoss) receiver.blockChance = 0;
			
			// Block is only possible on a non-critical hit. Defence times blockDefenceRate is
			// subtracted again and at least 1 damage is dealt with no critical flag. Example: 30
			// damage, defence 20, rate 0.5 gives 20.
			if (!isCritical && MathHelper.IsPercentChanceByFloat(receiver.blockChance, 1000))
			{
				receiver.SpawnEffect("Eff_Block", ESocketId.Mid, false, true, true, false);
				receiver.SpawnUIEffect("Eff_BlockUI", ESocketId.Mid, true);
				if (!receiver.IsAttackState() && !receiver.ignoreDamageState)
					receiver.ChangeState("Block");
				defaultDamage -= receiver.defence * receiver.blockDefenceRate;
				receiver.Damage(sender, (int)Mathf.Max(defaultDamage, 1.0f), relativity, hitEvent, bounceDist, null, false);
				sender.OnBlockingBounce(receiver);
				BattleSystem.Instance.BroadcastBattleTrigger(EBattleTrigger.BTR_Blocked, receiver, sender);
				return;
			}
			
			if (isRaidBoss) receiver.strongChance = 0;
		}

		if (isCritical)
		{
			ESocketId ui_socket = ESocketId.High;
			
			if (receiver is BattleActorRaidMonster)
				ui_socket = BattleSystemRaid.Instance.GetTargetRaidSocket(sender, ui_socket);
			
			receiver.SpawnUIEffect("Eff_CriticalUI", ui_socket, true);
			// A critical multiplies by 1 + cHitDamage after defence was subtracted: 40 damage with
			// cHitDamage 0.5 becomes 60.
			defaultDamage += defaultDamage * sender.cHitDamage;
		}
		
		// Receivers that ignore bounce or damage states get no knockback; this overwrites the
		// field, so a repeated Process call keeps 0.
		if (receiver.ignoreBounceState || receiver.isDamageStateImmune || receiver.ignoreDamageState)
		{
			bounceDist = 0;
		}
		
		sender.SetAttackState(true);
		// Damage is floored at 1 before the int cast. A true result forces the Dead state; false
		// fires the Attacked and Damaged triggers and the hit reaction.
		isDamageEvent = receiver.Damage(sender, (int)Mathf.Max(defaultDamage, 1.0f), relativity, hitEvent, bounceDist, null, isCritical);
		
		// Hit And Hit-Stop
		if(!isRaidBoss && !receiver.IsSkillState())
		{
			// Hit-stop pauses only the receiver's animation, and not for raid bosses or receivers
			// in a skill state.
			receiver.StartCoroutine(receiver.OnPauseAnimationBySec(hitStopTime));
		}
		receiver.PlayDamageColorize();
		
		if (!isDamageEvent)
		{
			BattleSystem.Instance.BroadcastBattleTrigger(EBattleTrigger.BTR_Attacked, sender, null);
			BattleSystem.Instance.BroadcastBattleTrigger(EBattleTrigger.BTR_Damaged, receiver, sender);
			receiver.ProcessHitEvent(hitEvent, true);
		}
		else
		{
			receiver.ForceChangeState("Dead");
		}
	}
}

/// <summary>
/// Process does nothing unless overridden, so subclasses that don't override it only carry data.
/// </summary>
public class BaseEvent
{
	public BaseEvent()
	{
	}
	
	public virtual void Process()
	{
	}
}

public class ShowBlockEvent : BaseEvent
{
	public bool isLinked;
	public DungeonBlock root;
	
	public ShowBlockEvent(DungeonBlock root, bool isLinked = false)
	{
		this.isLinked = isLinked;
		this.root = root;
	}
}

public class HideBlockEvent : BaseEvent
{
	public bool isLinked;
	public DungeonBlock root;
	
	public HideBlockEvent(DungeonBlock root, bool isLinked = false)
	{
		this.isLinked = isLinked;
		this.root = root;
	}
}

public class EnterBlockEvent : BaseEvent
{
	public DungeonActor enterUnit;
	public bool isDestBlock;
	
	public EnterBlockEvent(DungeonActor enterUnit, bool isDestBlock = false)
	{
		this.enterUnit = enterUnit;
		this.isDestBlock = isDestBlock;
	}
}

public class LeaveBlockEvent : BaseEvent
{
	public DungeonActor leaveUnit;
	
	public LeaveBlockEvent(DungeonActor leaveUnit)
	{
		this.leaveUnit = leaveUnit;
	}
}

public class ClickBlockEvent : BaseEvent
{
	public ClickBlockEvent()
	{
	}
}

public class ClearBlockEvent : BaseEvent
{
	public ClearBlockEvent()
	{
	}
}

public class OpenGateBlockEvent : BaseEvent
{
	public bool isOpen;
	
	public OpenGateBlockEvent(bool isOpen)
	{
		this.isOpen = isOpen;
	}
}

public class EnterNearBlockEvent : BaseEvent
{
	public EnterNearBlockEvent()
	{
	}
}

public class LeaveNearBlockEvent : BaseEvent
{
	public LeaveNearBlockEvent()
	{
	}
}

public class ClickPropEvent : BaseEvent
{
	public object arg;
	
	public ClickPropEvent(object arg = null)
	{
		this.arg = arg;
	}
}

public class SelectCrossEvent : BaseEvent
{
	public int selectedID;
	
	public SelectCrossEvent(int selectedID)
	{
		this.selectedID = selectedID;
	}
}
public class ForceDamageEvent : BattleEvent
{
	private EHitEvent	hitEvent	= EHitEvent.Knockback;
	private float		bounceDist	= 0.0f;
	private float        hitStopTime = CommonDefine.DEF_HITSTOP_TIME;
    private bool       ignoreState = false;
	
	public ForceDamageEvent(BattleActor sender, BattleActor receiver, EHitEvent hitEvent,
							float bounceDist = 0.0f, float hitStopTime = CommonDefine.DEF_HITSTOP_TIME, bool ignoreState = false) : base(sender, receiver)
	{
		this.hitEvent = hitEvent;
		this.bounceDist = bounceDist;
		this.hitStopTime = hitStopTime;
        this.ignoreState = ignoreState;
	}
	
	public override void Process()
	{
		// IgnoreTimeScale is set only when Time.timeScale is below 0.1 and cleared otherwise.
		receiver.forceDamageEvent = true;
		receiver.IgnoreTimeScale = Time.timeScale < 0.1f ? true : false;
		// No state change for EHitEvent.None, dead receivers or receivers immune to damage states;
		// the bounce and hit-stop below still run.
		if (hitEvent != EHitEvent.None && receiver.isAlive && !receiver.isDamageStateImmune)
		{
			switch (hitEvent)
			{
				// Up, MidUp and Knockback turn the receiver to the sender, record the sender and
				// hit type, and enter Knockback; ignoreState skips the IsEnableDamageState check.
				case EHitEvent.Up:
				case EHitEvent.MidUp:
				case EHitEvent.Knockback:
					receiver.RotateTarget(sender);
					receiver.knockbackSender = sender;
					receiver.hitDamageEvent = hitEvent;
                    if (ignoreState)
                        receiver.ChangeState("Knockback");
                    else if(receiver.IsEnableDamageState())
					    receiver.ChangeState("Knockback");
					break;

				// Every other hit event clears hitDamageEvent and enters the plain Damage state.
				default:
					this.receiver.hitDamageEvent = EHitEvent.None;
					if (ignoreState)
					    receiver.ChangeState("Damage");
                    else if (receiver.IsEnableDamageState())
                        receiver.ChangeState("Damage");
					break;
			}
		}
		
		if (bounceDist > 0.0f)
		{
			// At near-zero time scale the bounce runs as a coroutine with its distance cut to 5%:
			// a bounce of 2 becomes 0.1.
			if (Time.timeScale < 0.1f)
			{
				bounceDist *= 0.05f;
				receiver.StartCoroutine(receiver.PlayBounceCoroutine(CommonDefine.DAMAGED_BOUNCE_TIME, bounceDist, sender.GetCurrentDirection()));
			}
			else
				receiver.PlayBounce(CommonDefine.DAMAGED_BOUNCE_TIME, bounceDist, sender.GetCurrentDirection());
		}
		
		// Unlike AttackEvent, hit-stop pauses both sender and receiver.
		sender.StartCoroutine(sender.OnPauseAnimationBySec(hitStopTime));
		receiver.StartCoroutine(receiver.OnPauseAnimationBySec(hitStopTime));
		receiver.PlayDamageColorize();
	}
}
public class HealEvent : BattleEvent
{
	private ERelativity relativity = ERelativity.Bad;
	
	public HealEvent(BattleActor sender, BattleActor receiver, ERelativity relativity) : base(sender, receiver)
	{
		this.relativity = relativity;
	}

	public override void Process()
	{
		// Magic immunity also blocks heals, showing the immune tag; dead receivers are skipped
		// too.
		if (receiver.isMagicImmune)
		{
			receiver.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true, false);
			return;
		}
		if (receiver.isDie)
			return;

		// The heal uses the sender's damage range. A critical multiplies by cHitDamage directly,
		// unlike AttackEvent's 1 + cHitDamage, then plusHealRate adds a proportional bonus.
		// Example: 100, critical with 1.5 gives 150, plusHealRate 0.2 gives 180, floored at 1.
		float	totalHeal = Random.Range(sender.minDamage, sender.maxDamage);
		
		sender.SetAttackState(true);
		
		bool isCritical = false;
		if (MathHelper.IsPercentChanceByFloat(sender.cHitChance, 1000))
		{
			isCritical = true;
		}
		if (isCritical)
		{
			totalHeal *= sender.cHitDamage;
		}
		totalHeal += totalHeal * receiver.plusHealRate;
		receiver.Heal(sender, (int)Mathf.Max(totalHeal, 1.0f), isCritical);
	}
}
