/*
 * Runs one combatant in a side-scrolling battle. It holds the combatant's stats, hit points and
 * immunity flags, drives its behaviour through a state machine keyed by state names, and reacts to
 * named events raised by its AnimationPlayer. Awake finds sockets and child components, hooks the
 * animation callbacks, then calls the virtual RegisterState and PostAwake hooks. Init loads stats
 * from a DataActor or CharInfo through ResetData and equips skills on a new SkillController. Each
 * frame, Update ticks the state machine, forces Dead once hp is zero, counts down disable timers,
 * and applies bounce, gravity, bounds clamping and damage tint. Damage and ProcessHitEvent turn
 * hits into hp loss, floating numbers, effects and reaction states, and the SpawnEffect family
 * spawns pooled prefabs at the actor's sockets.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;
using RaltaRio;

/// <summary>
/// State names such as "Idle", "Attack" and "Dead" are plain strings, passed to stateManager and
/// compared with currentName across this class. They reach real states only through whatever
/// RegisterState adds to stateManager.
/// </summary>
public class BattleActor : MonoBehaviour
{
	[HideInInspector]
	public FSMManager stateManager = new FSMManager();

	/// <summary>
	/// SpawnEffect, SpawnScreenEffect and SpawnProjectile spawn from the pool with this name, and
	/// Awake copies it into the AnimationPlayer.
	/// </summary>
	public string effectPoolName = "Battle";

	[HideInInspector]
	public Transform cachedTransform;

	/// <summary>
	/// ApplySkill sets this flag. Both cast states clear it on Enter, so StateInvokeSkill can tell
	/// whether an animation skill event already applied the skill before the clip ended.
	/// </summary>
	public bool isApplySkill;

	/// <summary>
	/// skillHitEvent, skillBounceDist and skillHitStopTime are refilled from each skill animation
	/// event payload by CallbackSkillEvent, and default to None, 0 and 0.
	/// </summary>
	public EHitEvent skillHitEvent;

	public float skillBounceDist;

	public float skillHitStopTime;

	[HideInInspector]
	public Transform[] sockets = new Transform[19];

	private CharInfo charInfo;

	public int level;

	[HideInInspector]
	public DataActor actorData;

	[HideInInspector]
	public SkillController skillController;

	[HideInInspector]
	public UIPanelAlpha panelAlpha;

	[HideInInspector]
	public AnimationPlayer animPlayer;

	[HideInInspector]
	public UIFaceAnimation faceAnimation;

	[HideInInspector]
	public ShakeTransform shakeTransform;

	[HideInInspector]
	public Transform transCircleHealth;

	[HideInInspector]
	public Transform transUIHp;

	[HideInInspector]
	public Transform effectGhost;

	public GameObject talkBox;

	public UILabel labelTalkShout;

	public UISlicedSprite imgShoutBG;

	public UILabel labelTalk;

	public UISlicedSprite imgTalkBG;

	public bool isSummonAlly;

	/// <summary>
	/// StateDead sets this once the death clip has finished and the dead trigger has been
	/// broadcast, and StateRevival clears it. IsCompletedDead needs it together with isDie.
	/// </summary>
	public bool isCompletedDeadState;

	/// <summary>
	/// Destination used by StateMoveToPoint, stored in unscaled units. The state multiplies it by
	/// scaleFactor on Enter.
	/// </summary>
	public Vector3 movePoint = new Vector3(0f, 0f, 0f);

	public Vector3 startPoint = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// StateReady sets this, and StateIdle clears it the first time the attack timer is charged.
	/// While it is true, IsNeedApproach returns false, so a freshly started actor does not creep
	/// forward.
	/// </summary>
	public bool isReadyForBattle = true;

	/// <summary>
	/// Code that needs the opposing side treats any value other than Ally as the enemy side, so its
	/// opponent becomes Ally.
	/// </summary>
	public EActorSide actorSide = EActorSide.MaxSide;

	/// <summary>
	/// Fraction of maxHp restored by StateRevival. For example, 0.3 with maxHp 1000 revives at 300
	/// hp. StateRevival resets it to 0 after use.
	/// </summary>
	public float revivalHealth;

	[SerializeField]
	private BattleActor _targetActor;

	public bool autoReadySkill;

	/// <summary>
	/// Set by the cast, invoke, dodge and knockback states. While it is set, IsEnableDamageState is
	/// false, so ordinary hits do not switch to the Damage state.
	/// </summary>
	public bool ignoreDamageState;

	public bool ignoreBounceState;

	public bool ignoreAllState;

	/// <summary>
	/// Set during knockback, stun, sleep and freezing. It makes IsNoGuardState true and blocks the
	/// plain Damage reaction.
	/// </summary>
	public bool disableAttackState;

	/// <summary>
	/// When true, Update's gravity step measures real elapsed time instead of Time.deltaTime.
	/// Setting it through IgnoreTimeScale also restarts timeStartup.
	/// </summary>
	public bool ignoreTimeScale;

	/// <summary>
	/// Real-time stamp of the previous gravity step. It is used only while ignoreTimeScale is on.
	/// </summary>
	protected float timeStartup;

	/// <summary>
	/// Raw attack range. Movement and range checks mostly read AtkRange, which can cap it, while
	/// GetSuitableAttackPos and ProcessMoveToTarget use this raw value.
	/// </summary>
	public float atkRange;

	public int minDamage;

	public int maxDamage;

	public int atkCount;

	/// <summary>
	/// Incremented each time CallbackLinkAnimationEvent chains to a follow-up attack clip.
	/// </summary>
	public float currentAtkCount;

	public int addTargetCount = 0;

	/// <summary>
	/// Seconds that atkTimer must reach before StateIdle starts an attack.
	/// </summary>
	public float atkCoolTime;

	public float atkSpeed = 1f;

	public float hitChance;

	public float cHitChance;

	public float cHitDamage;

	public int defence;

	public int hitValue;

	public int dodgeValue;

	public float blockChance;

	public float blockDefenceRate;

	public float recoveryRate;

	public float moveSpeed;

	/// <summary>
	/// While true, UpdateAttackTimer adds nothing. Stun, sleep, freezing and OnHoldAttackTimer set
	/// it.
	/// </summary>
	public bool isHoldAtkTimer;

	/// <summary>
	/// Grows through UpdateAttackTimer and is compared with atkCoolTime. ResetAttackTimer zeroes
	/// it, ChargeAttackTimer adds a full cooldown, and OnRechargeAttackCoolTime sets it exactly to
	/// the cooldown.
	/// </summary>
	public float atkTimer;

	public BattleActor lastAttackedActor;

	public int lastAttackedDamage;

	public float knockbackAtkChance;

	public float stunAtkChance;

	public float comboAtkChance;

	public float damageReduceRate;

	public float plusHealRate;

	public float strongChance;

	/// <summary>
	/// Read and changed through DecreseSkillCooltime. ResetData writes the field directly, so
	/// loading stats does not shift running skill timers.
	/// </summary>
	protected float decreaseSkillCooltime;

	public float plusBlockDefenceRate;

	/// <summary>
	/// Seconds left for the current disable type. Update counts it down and resets the type to None
	/// at zero, and StateStun leaves once this is no longer positive.
	/// </summary>
	public float applyDisableAttackTime;

	protected DISABLE_ATTACKTYPE disableAttackType;

	public bool isInvincible;

	protected bool isSilence;

	/// <summary>
	/// The runtime immunity switches attackImmune, skillImmune, damageImmune, debuffImmune and
	/// damageStateImmune are each OR-ed with the matching IMM_TYPE character in the is...Immune
	/// properties. Either source is enough to grant immunity.
	/// </summary>
	public bool attackImmune;

	public bool skillImmune;

	public bool damageImmune;

	public bool debuffImmune;

	public bool damageStateImmune;

	public bool isExceptTargeting;

	/// <summary>
	/// Every UISprite under the animation player, inactive ones included, gathered once in Awake.
	/// SetColorize tints this fixed set.
	/// </summary>
	private UISprite[] sprites;

	/// <summary>
	/// Damage tint timer. PlayDamageColorize starts or extends it to 0.2 seconds, and Update
	/// restores white when it runs out.
	/// </summary>
	private bool isPlayColorize;

	private float colorizeTime;

	[HideInInspector]
	public EAttackEventType attackEventType;

	[HideInInspector]
	public int index;

	[HideInInspector]
	public int partyIndex;

	[HideInInspector]
	public DataSkill castedData;

	[HideInInspector]
	public EquipSkill castedSkill;

	/// <summary>
	/// Targets of the current cast. Skills whose APPLY_TYPE is 7 use areaSkillTargets instead for
	/// damage events and target highlighting.
	/// </summary>
	[HideInInspector]
	public BattleActor[] skillTargets;

	[HideInInspector]
	public BattleActor[] areaSkillTargets;

	/// <summary>
	/// Horizontal push applied by Update. bounceSpeed is the rate set by PlayBounce, and
	/// bounceDistance is the world distance still to travel.
	/// </summary>
	[HideInInspector]
	public float bounceSpeed;

	[HideInInspector]
	public float bounceDistance;

	[HideInInspector]
	public Vector3 bounceDirection;

	/// <summary>
	/// Damage sets both fields to the attacker. StateKnockback faces knockbackSender and then
	/// clears it, while attackSender stays for the Damage, Dodge, Block and Dead states.
	/// </summary>
	[HideInInspector]
	public BattleActor knockbackSender;

	[HideInInspector]
	public BattleActor attackSender;

	/// <summary>
	/// Hit type recorded by Damage. The Damage and Knockback states read it on Enter to choose
	/// their animations.
	/// </summary>
	[HideInInspector]
	public EHitEvent hitDamageEvent;

	/// <summary>
	/// ProcessHitEvent clears this flag. While it is set, StateDamage does not cut its reaction
	/// short to chase the target.
	/// </summary>
	[HideInInspector]
	public bool forceDamageEvent;

	[HideInInspector]
	public UIEmoticon emoticon;

	/// <summary>
	/// Vertical speed. Update adds gravity times scaleFactor to it once per frame, not per second,
	/// while no jump animation plays, and zeroes it on landing at y = 0.
	/// </summary>
	protected float velocityY;

	[SerializeField]
	protected EActorDirection currentDirection = EActorDirection.Left;

	protected float gravity = -0.55f;

	protected bool onGround = true;

	public int hitEventCount = 0;

	/// <summary>
	/// Pending attack animations. CallbackLinkAnimationEvent chains to the next clip only while the
	/// head of the queue is Attack1, and dequeues one entry per chain.
	/// </summary>
	public Queue<ECharAnimation> attackAnimQueue = new Queue<ECharAnimation>();

	/// <summary>
	/// Hooked to the animation player's hit event in Awake. It does nothing in this class.
	/// </summary>
	public virtual void CallbackHitEvent(AnimationPlayer player, string value)
	{
	}

	/// <summary>
	/// Payload format is "hitEvent[,bounceDist[,hitStopTime]]". For example, "knockback,1.5,x"
	/// yields Knockback, 1.5 and 0, because the unparsable stop time falls back to 0. The skill is
	/// then applied at once.
	/// </summary>
	public void CallbackSkillEvent(AnimationPlayer player, string value)
	{
		// With no cast skill there is nothing to apply, so the event is ignored and the previous
		// hit fields are kept.
		if (castedSkill == null)
		{
			return;
		}
		char[] separator = new char[]
		{
			','
		};
		string[] array = value.Split(separator);
		string text = array[0];
		skillHitEvent = EHitEvent.None;
		// Matches the first field against every EHitEvent name, ignoring case. An unknown name
		// leaves skillHitEvent at None.
		foreach (EHitEvent eHitEvent in (EHitEvent[])Enum.GetValues(typeof(EHitEvent)))
		{
			if (eHitEvent.ToString().ToLower().Equals(text.ToLower()))
			{
				skillHitEvent = eHitEvent;
				break;
			}
		}
		skillBounceDist = 0f;
		// Missing and unparsable numeric fields both end up as 0.
		if (array.Length > 1 && !float.TryParse(array[1], out skillBounceDist))
		{
			skillBounceDist = 0f;
		}
		skillHitStopTime = 0f;
		if (array.Length > 2 && !float.TryParse(array[2], out skillHitStopTime))
		{
			skillHitStopTime = 0f;
		}
		this.ApplySkill();
	}

	/// <summary>
	/// Applies the cast skill immediately to each skillTarget that passes the HIT_RATE roll. Only
	/// skills without a projectile are applied here; a skill with a projectile, or no cast data at
	/// all, is only logged.
	/// </summary>
	public void ApplySkill()
	{
		this.isApplySkill = true;
		if (this.castedData != null && this.castedData.GetPROJECTILE() == null)
		{
			for (int i = 0; i < this.skillTargets.Length; i++)
			{
				// Each target is rolled independently, so one cast can hit some targets and miss
				// others.
				if (MathHelper.IsPercentChanceByFloat(this.castedData.GetHIT_RATE(), 100))
				{
					this.CastSkill(this.skillTargets[i], this.castedSkill, this.castedData);
					// Dependent skills also register every target they hit with the EquipSkill
					// through AddSkillTarget.
					if (this.castedData.GetDEPENDENCE())
					{
						this.castedSkill.AddSkillTarget(this.skillTargets[i]);
					}
				}
			}
			// Runs once per application with the whole target list, including targets that missed
			// the roll.
			EquipSkill.OccurSubSkill(this, this.castedSkill, this.skillTargets);
		}
		else if (this.castedData != null)
		{
			Debug.LogError("ApplySkill Not Applyed why castedData.GetPROJECTILE() != null : " + this.castedData.GetNAME());
		}
		else
		{
			Debug.LogError("ApplySkill Not Applyed why castedData.GetPROJECTILE() != null : ");
		}
	}

	/// <summary>
	/// Chains a combo. It runs only when a target exists and the queue head is Attack1. It then
	/// plays the clip that follows the current one in ECharAnimation order, at atkSpeed, counts the
	/// extra attack and dequeues the entry.
	/// </summary>
	public void CallbackLinkAnimationEvent(AnimationPlayer player, string value)
	{
		if (null == targetActor || attackAnimQueue.Count <= 0 || attackAnimQueue.Peek() != ECharAnimation.Attack1)
		{
			return;
		}

		player.PlayAnimaion(player.GetCurrentAnimation() + 1, false, false, true, true, true, false, atkSpeed, false);

		++currentAtkCount;
		attackAnimQueue.Dequeue();
	}

	/// <summary>
	/// Spawns the named effect at the given transform. A looping root ParticleSystem is registered
	/// by name in animPlayer.loopEffectList. The ContainsKey check keeps a second spawn with the
	/// same name from being added to the dictionary again.
	/// </summary>
	public void CallbackSpawnElementEffectEvent(AnimationPlayer player, string name, UnityEngine.Transform t, bool followSocket, bool ignoreRotaion, bool ignoreScale)
	{
		string effect_name = name;

		Transform effect_trans = this.SpawnEffect(effect_name, t, followSocket, ignoreRotaion, ignoreScale, false);

		if (effect_trans != null)
		{
			if (animPlayer.loopEffectList.ContainsKey(effect_name) == false)
			{
				ParticleSystem ps = effect_trans.GetComponent<ParticleSystem>();
				if (ps != null)
				{
					if (ps.loop == true)
					{
						animPlayer.loopEffectList.Add(effect_name, effect_trans);
					}
				}
			}
		}
	}

	/// <summary>
	/// Payload format is "hitEvent[,sec[,stopTime[,anything]]]". Defaults are None, 0 and 0.2, and
	/// any fourth field, whatever its text, sets ignoreScale. For example, "Down,0.5,0" queues a
	/// Down hit with 0.5 and starts no hit stop, because 0 is not positive.
	/// </summary>
	public void CallbackTargetDamageEvent(AnimationPlayer player, string value)
	{
		if (this.targetActor != null)
		{
			char[] separator = new char[]
			{
				','
			};
			string[] array = value.Split(separator);
			string text = array[0];
			EHitEvent hitEvent = EHitEvent.None;
			float sec = 0f;
			float stopTime = 0.2f;
			bool ignoreScale = false;
			foreach (EHitEvent eHitEvent in (EHitEvent[])Enum.GetValues(typeof(EHitEvent)))
			{
				if (eHitEvent.ToString().ToLower().Equals(text.ToLower()))
				{
					hitEvent = eHitEvent;
					break;
				}
			}
			// A bad sec field falls back to 0, but a bad stopTime field falls back to 0.2 rather
			// than 0, so the hit stop still runs.
			if (array.Length > 1 && !float.TryParse(array[1], out sec))
			{
				sec = 0f;
			}
			if (array.Length > 2 && !float.TryParse(array[2], out stopTime))
			{
				stopTime = 0.2f;
			}
			if (array.Length > 3)
			{
				ignoreScale = true;
			}

			// With a cast skill, APPLY_TYPE 7 hits every areaSkillTarget when that list exists,
			// and otherwise every skillTarget. Without a cast skill, only targetActor is hit.
			if (this.castedData != null)
			{
				if (this.castedData.GetAPPLY_TYPE() == 7u && this.areaSkillTargets != null)
				{
					for (int i = 0; i < this.areaSkillTargets.Length; i++)
					{
						BattleSystem.Instance.QueueEvent(new ForceDamageEvent(this, this.areaSkillTargets[i], hitEvent, sec, stopTime, ignoreScale));
					}
				}
				else
				{
					if (this.castedData.GetAPPLY_TYPE() == 7u)
					{
						Debug.LogError("this Skill 's Animation Damage Event Setting is Error , after ApplySkill " + this.castedData.GetNAME());
					}
					for (int i = 0; i < this.skillTargets.Length; i++)
					{
						BattleSystem.Instance.QueueEvent(new ForceDamageEvent(this, this.skillTargets[i], hitEvent, sec, stopTime, ignoreScale));
					}
				}
			}
			else
			{
				BattleSystem.Instance.QueueEvent(new ForceDamageEvent(this, this.targetActor, hitEvent, sec, stopTime, ignoreScale));
			}

			// The hit stop runs as a coroutine on BattleSystem, not on this actor, so
			// StateInvokeSkill.Exit calling StopAllCoroutines on the actor does not cancel it.
			if (stopTime > 0f)
			{
				BattleSystem.Instance.StartCoroutine(BattleSystem.Instance.HitStopOnTimeScale(stopTime));
			}
		}
	}

	public void CallbackStopBulletTimeEvent(AnimationPlayer player, string value)
	{
		BattleSystem.Instance.StopBulletTime(this);
	}

	/// <summary>
	/// Teleports next to the aim point, using the first payload field as the x offset. Allies land
	/// that far to the left and face right; enemies land to the right and face left. For example,
	/// with an aim x of 5 and payload "1.5", an ally goes to x 3.5 and an enemy to x 6.5, with y 0
	/// and z unchanged.
	/// </summary>
	public void CallbackMoveTargetPositionEvent(AnimationPlayer player, string value)
	{
		if (this.targetActor != null)
		{
			char[] separator = new char[]
			{
				','
			};
			string[] array = value.Split(separator);

			Vector3 moveToPosition = targetActor.position;
			// A raid monster is aimed at through the raid attack position for this actor, and a
			// non-empty skillTargets list overrides both, using its first entry.
			if (this.targetActor is BattleActorRaidMonster)
			{
				moveToPosition = BattleSystemRaid.Instance.GetRaidAttackPosition(this);
			}

			if (this.skillTargets.Length > 0)
			{
				moveToPosition = this.skillTargets[0].position;
			}

			// The first field must be numeric, because float.Parse throws on anything else.
			Vector3 movePosition = new Vector3(moveToPosition.x - float.Parse(array[0]), 0f, this.position.z);
			if (this.actorSide == EActorSide.Enemy)
			{
				movePosition = new Vector3(moveToPosition.x + float.Parse(array[0]), 0f, this.position.z);
				this.RotateDirection(EActorDirection.Left);
			}
			else
			{
				this.RotateDirection(EActorDirection.Right);
			}
			this.position = movePosition;
		}
	}

	/// <summary>
	/// Payload format is "name,true|false", and it shows or hides an object that BattleSystem looks
	/// up by name. A name ending in '_' gets the actor side appended: "Bg_" from an ally becomes
	/// "Bg_Ally". Any second field other than a trimmed, case-insensitive "true" hides the object.
	/// </summary>
	public void CallbackAnimationActiveEvent(AnimationPlayer player, string value)
	{
		string[] array = value.Split(new char[]
		{
			','
		});
		if (array.Length != 2)
		{
			Debug.LogError("CallbackAnimationActiveEvent Error : " + value);
			return;
		}
		string text = array[0];
		if (text[text.Length - 1] == '_')
		{
			text += this.actorSide.ToString();
		}
		GameObject animationActiveTarget = BattleSystem.Instance.GetAnimationActiveTarget(text);
		if (animationActiveTarget != null)
		{
			if (array[1].Trim().ToLower().Equals("true"))
			{
				animationActiveTarget.SetActive(true);
			}
			else
			{
				animationActiveTarget.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Payload format is "who,r#g#b#a" with channels from 0 to 255. For example,
	/// "enemy,255#0#0#255" tints every enemy opaque red. who is all, me, target, ally or enemy, and
	/// any other value does nothing.
	/// </summary>
	public void CallbackChangeTargetColorEvent(AnimationPlayer player, string value)
	{
		string[] array = value.Split(new char[]
		{
			','
		});
		if (array.Length != 2)
		{
			Debug.LogError("CallbackChangeTargetColorEvent Error : " + value);
			return;
		}
		string[] array2 = array[1].Split(new char[]
		{
			'#'
		});
		if (array2.Length != 4)
		{
			Debug.LogError("CallbackChangeTargetColorEvent Error : " + value);
			return;
		}
		// Channels are divided by 255 to fit Unity's 0 to 1 Color range.
		float r = float.Parse(array2[0].Trim()) / 255f;
		float g = float.Parse(array2[1].Trim()) / 255f;
		float b = float.Parse(array2[2].Trim()) / 255f;
		float a = float.Parse(array2[3].Trim()) / 255f;
		Color color = new Color(r, g, b, a);
		string text = array[0].ToLower().Trim();

		// The tint is set with changeImmediately false, so a damage tint already running still
		// resets the sprites to white when its timer ends.
		switch (text)
		{
		case "all":
			foreach (BattleActor battleActor in BattleSystem.Instance.actorList)
			{
				battleActor.SetColorize(color, false);
			}
			break;
		case "me":
			this.SetColorize(color, false);
			break;
		case "target":
			if (this.targetActor != null)
			{
				this.targetActor.SetColorize(color, false);
			}
			break;
		case "ally":
			foreach (BattleActor battleActor2 in BattleSystem.Instance.allyList)
			{
				battleActor2.SetColorize(color, false);
			}
			break;
		case "enemy":
			foreach (BattleActor battleActor3 in BattleSystem.Instance.enemyList)
			{
				battleActor3.SetColorize(color, false);
			}
			break;
		}
	}

	/// <summary>
	/// Payload format is "effect,socket[,ignoreRotation[,ignoreScale[,isUI]]]", and each spawn is
	/// queued as a SpawnEffectEvent. The socket must match an ESocketId name exactly, including
	/// case; a missing or unknown socket leaves Low. Flags that fail to parse stay false.
	/// </summary>
	public void CallbackTargetEffectEvent(AnimationPlayer player, string value)
	{
		if (this.targetActor != null)
		{
			string eventName = string.Empty;
			ESocketId socketId = ESocketId.Low;
			bool ignoreRotation = false;
			bool ignoreScale = false;
			bool isUI = false;
			char[] separator = new char[]
			{
				','
			};
			string[] array = value.Split(separator);
			eventName = array[0];
			if (array.Length >= 2)
			{
				foreach (ESocketId eSocketId in (ESocketId[])Enum.GetValues(typeof(ESocketId)))
				{
					if (eSocketId.ToString().Equals(array[1]))
					{
						socketId = eSocketId;
						break;
					}
				}
			}
			else
			{
				Debug.LogError("CallbackTargetEffectEvent Not Setting Socket Name  :" + value);
			}
			if (array.Length >= 3)
			{
				bool.TryParse(array[2], out ignoreRotation);
			}
			if (array.Length >= 4)
			{
				bool.TryParse(array[3], out ignoreScale);
			}
			if (array.Length >= 5)
			{
				bool.TryParse(array[4], out isUI);
			}

			// APPLY_TYPE 7 spawns once, on the first skill target only. Other skills spawn on
			// every skill target, and with no cast skill the effect goes on targetActor.
			if (this.castedData != null)
			{
				if (this.castedData.GetAPPLY_TYPE() == 7u)
				{
					if (this.skillTargets.Length > 0)
					{
						BattleSystem.Instance.QueueEvent(new SpawnEffectEvent(this, this.skillTargets[0], eventName, socketId, ignoreRotation, ignoreScale, isUI));
					}
				}
				else
				{
					for (int i = 0; i < this.skillTargets.Length; i++)
					{
						BattleSystem.Instance.QueueEvent(new SpawnEffectEvent(this, this.skillTargets[i], eventName, socketId, ignoreRotation, ignoreScale, isUI));
					}
				}
			}
			else
			{
				BattleSystem.Instance.QueueEvent(new SpawnEffectEvent(this, this.targetActor, eventName, socketId, ignoreRotation, ignoreScale, isUI));
			}
		}
	}

	/// <summary>
	/// The payload must be a single field. A trimmed, case-insensitive "true" turns camera
	/// following on, and anything else turns it off.
	/// </summary>
	public void CallbackFollowCameraEnableEvent(AnimationPlayer player, string value)
	{
		string[] array = value.Split(new char[]
		{
			','
		});
		if (array.Length != 1)
		{
			Debug.LogError("CallbackFollowCameraEnableEvent Error : " + value);
			return;
		}
		if (array[0].Trim().ToLower().Equals("true"))
		{
			BattleSystem.Instance.GetCameraController().GetBattleCamera().OnEnableFollowTarget(true);
		}
		else
		{
			BattleSystem.Instance.GetCameraController().GetBattleCamera().OnEnableFollowTarget(false);
		}
	}

	/// <summary>
	/// Deactivates every child of the camera's shake state object. It then asks that XSUIState to
	/// activate the entry named after the actor side, and asks that entry's XSUIState to activate
	/// the entry named by the payload. A null result at either step is logged.
	/// </summary>
	public void CallbackShakeCameraEnableEvent(AnimationPlayer player, string value)
	{
		if (value.Length <= 0)
		{
			Debug.LogError("CallbackShakeCameraEnableEvent Error : " + value);
			return;
		}
		XSUIState component = BattleSystem.Instance.GetCameraController().GetBattleCamera().shakeCameraState;
		for (int i = 0; i < component.gameObject.transform.childCount; i++)
		{
			component.gameObject.transform.GetChild(i).gameObject.SetActive(false);
		}
		GameObject gameObject = component.SetActive(this.actorSide.ToString());
		if (gameObject != null)
		{
			if (gameObject.GetComponent<XSUIState>().SetActive(value) == null)
			{
				Debug.LogError("CallbackShakeCameraEnableEvent Error : " + value);
			}
		}
		else
		{
			Debug.LogError("CallbackShakeCameraEnableEvent Error : " + value);
		}
	}

	/// <summary>
	/// Plays nothing when the effects volume ratio is 0 or below. Known payloads map to sound types
	/// ignoring case; any other text plays as Custom, with the raw payload passed along.
	/// </summary>
	public void CallbackPlaySoundEvent(AnimationPlayer player, string value)
	{
		if (SettingPrefs.Instance != null && SettingPrefs.Instance.FXRatio <= 0f)
		{
			return;
		}
		ECharacterSoundType type;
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
		base.StartCoroutine(GameHelper.PlayCharacterSound(base.gameObject, type, this.actorData, value, 0f));
	}

	/// <summary>
	/// Applies root motion from the animation's move box as half the offset times scaleFactor. A
	/// zero rotation y component, which RotateDirection leaves when facing right, adds the offset
	/// as is; otherwise x and z are mirrored. For example, offset (2,0,0) at scale 1 moves +1
	/// facing right and −1 facing left, and AdjustPosition then clamps the result.
	/// </summary>
	public void CallbackUpdateMoveBox(MoveBox moveBox, Vector3 offset)
	{
		if (this.animPlayer.IsMoveBoxAnimation())
		{
			if (this.cachedTransform.rotation.y == 0f)
			{
				Vector3 a = new Vector3(offset.x, offset.y, offset.z) * (0.5f * this.scaleFactor);
				this.cachedTransform.position += a;
			}
			else
			{
				Vector3 a = new Vector3(-offset.x, offset.y, -offset.z) * (0.5f * this.scaleFactor);
				this.cachedTransform.position += a;
			}
			this.AdjustPosition();
		}
	}

	public virtual Vector3 position
	{
		get
		{
			return this.cachedTransform.position;
		}
		set
		{
			this.cachedTransform.position = value;
		}
	}

	[HideInInspector]
	public CharInfo GetCharInfo()
	{
		return this.charInfo;
	}

	public EAttackType atkType
	{
		get
		{
			return (EAttackType)this.actorData.GetATK_TYPE();
		}
	}

	public ERole roleType
	{
		get
		{
			return (ERole)this.actorData.GetROLE();
		}
	}

	public EClassType classType
	{
		get
		{
			return (EClassType)this.actorData.GetECLASSTYPE();
		}
	}

	public EElement element
	{
		get
		{
			return (EElement)this.actorData.GetELEMENT();
		}
	}

	/// <summary>
	/// Fixed at 0.5 world units regardless of the actor's data.
	/// </summary>
	public float collisionRadius
	{
		get
		{
			return 0.5f;
		}
	}

	/// <summary>
	/// Strike, Slash and Pierce count as melee. StateMoveToTarget runs melee actors at 2.5 times
	/// speed instead of walking.
	/// </summary>
	public bool isMeleeAttacker
	{
		get
		{
			return this.atkType == EAttackType.Strike || this.atkType == EAttackType.Slash || this.atkType == EAttackType.Pierce;
		}
	}

	public bool isRangeAttacker
	{
		get
		{
			return this.atkType == EAttackType.Range;
		}
	}

	public bool isMagicAttacker
	{
		get
		{
			return this.atkType == EAttackType.Magic;
		}
	}

	public bool isHealer
	{
		get
		{
			return this.roleType == ERole.Healer;
		}
	}

	/// <summary>
	/// Each data immunity is one character of actorData's IMM_TYPE string, with '1' meaning immune.
	/// The positions are: 0 melee, 1 range, 2 magic, 3 knockback, 4 stun, 5 attack, 6 skill, 7
	/// damage, 8 debuff, 9 damage state, 10 CC and 11 skill damage. The string needs at least
	/// twelve characters, because indexing past its end throws.
	/// </summary>
	public bool isMeleeImmune
	{
		get
		{
			return this.actorData.GetIMM_TYPE()[0] == '1';
		}
	}

	public bool isRangeImmune
	{
		get
		{
			return this.actorData.GetIMM_TYPE()[1] == '1';
		}
	}

	public bool isMagicImmune
	{
		get
		{
			return this.actorData.GetIMM_TYPE()[2] == '1';
		}
	}

	public bool isKnockbackImmune
	{
		get
		{
			return this.actorData.GetIMM_TYPE()[3] == '1';
		}
	}

	public bool isStunImmune
	{
		get
		{
			return this.actorData.GetIMM_TYPE()[4] == '1';
		}
	}

	/// <summary>
	/// Positions 5 to 9 can also be switched on at runtime by the matching public bool field.
	/// </summary>
	public bool isAttackImmune
	{
		get
		{
			bool expr_0F = true;
			return this.actorData.GetIMM_TYPE()[5] == '1' || this.attackImmune == expr_0F;
		}
	}

	public bool isSkillImmune
	{
		get
		{
			bool expr_0F = true;
			return this.actorData.GetIMM_TYPE()[6] == '1' || this.skillImmune == expr_0F;
		}
	}

	public bool isDamageImmune
	{
		get
		{
			bool expr_0F = true;
			return this.actorData.GetIMM_TYPE()[7] == '1' || this.damageImmune == expr_0F;
		}
	}

	public bool isDebuffImmune
	{
		get
		{
			bool expr_0F = true;
			return this.actorData.GetIMM_TYPE()[8] == '1' || this.debuffImmune == expr_0F;
		}
	}

	public bool isDamageStateImmune
	{
		get
		{
			bool expr_0F = true;
			return this.actorData.GetIMM_TYPE()[9] == '1' || this.damageStateImmune == expr_0F;
		}
	}

	public bool isCCImmune
	{
		get
		{
			return this.actorData.GetIMM_TYPE()[10] == '1';
		}
	}

	public bool isSkillDamageImmune
	{
		get
		{
			return this.actorData.GetIMM_TYPE()[11] == '1';
		}
	}

	/// <summary>
	/// True only in the pre-battle states Ready and MoveToPoint.
	/// </summary>
	public bool isReady
	{
		get
		{
			return this.stateManager.currentName == "Ready" || this.stateManager.currentName == "MoveToPoint";
		}
	}

	/// <summary>
	/// Skills are refused while silenced, before battle, or when dead. A non-main skill is also
	/// refused while a cast or invoke is running, but the main active skill is not. When nothing
	/// has been cast, IsMainActiveSkill is false, so every skill is then treated as non-main.
	/// </summary>
	public bool canUseSkillState(EquipSkill skill)
	{
		if (this.IsSilence || this.stateManager.currentName.Equals("Ready") || this.stateManager.currentName.Equals("MoveToPoint") || this.stateManager.currentName.Equals("Dead"))
		{
			return false;
		}
		if (!this.IsMainActiveSkill(skill))
		{
			if (this.stateManager.currentName.Equals("CastSkill") || this.stateManager.currentName.Equals("InvokeSkill"))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Cooldowns keep running except for the skill currently being cast or invoked. They also stop
	/// for every skill while in Ready, MoveToPoint or Dead.
	/// </summary>
	public bool isReduceSkillCooldownState(EquipSkill skill)
	{
		if (this.stateManager.currentName.Equals("CastSkill") || this.stateManager.currentName.Equals("InvokeSkill"))
		{
			if (this.castedSkill == skill)
			{
				return false;
			}
		}
		else if (this.stateManager.currentName.Equals("Ready") || this.stateManager.currentName.Equals("MoveToPoint") || this.stateManager.currentName.Equals("Dead"))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// StateMoveToTarget returns to Idle when the target's override answers false. This base
	/// version always accepts the attacker.
	/// </summary>
	public virtual bool enableAttack(BattleActor actor = null)
	{
		return true;
	}

	/// <summary>
	/// AdjustPosition clamps only when this is true. Skill dashes in InvokeSkill and the pre-battle
	/// walks in Ready and MoveToPoint are therefore not clamped.
	/// </summary>
	public bool isBoundCheckState
	{
		get
		{
			return !this.stateManager.currentName.Equals("InvokeSkill") && !this.stateManager.currentName.Equals("Ready") && !this.stateManager.currentName.Equals("MoveToPoint");
		}
	}

	public bool isAlive
	{
		get
		{
			return this.hp > 0;
		}
	}

	/// <summary>
	/// Needs both hp at 0 and the Dead state. Between hp reaching 0 and Update forcing Dead,
	/// isAlive and isDie are both false.
	/// </summary>
	public bool isDie
	{
		get
		{
			return this.hp <= 0 && this.stateManager.currentName.Equals("Dead");
		}
	}

	public bool isMaxHp
	{
		get
		{
			return this.hp >= this.maxHp;
		}
	}

	public bool IsCompletedDead()
	{
		bool expr_04 = true;
		return this.isDie && this.isCompletedDeadState == expr_04;
	}

	/// <summary>
	/// True at or beyond the battle bound x limits, compared as stored. Returns false when no
	/// BattleSystem exists.
	/// </summary>
	public bool IsLimitCornered()
	{
		if (BattleSystem.Instance == null)
		{
			return false;
		}
		if (this.position.x <= BattleSystem.Instance.battleBound.LIMIT_LEFT_X || this.position.x >= BattleSystem.Instance.battleBound.LIMIT_RIGHT_X)
		{
			return true;
		}
		return false;
	}

	public ERelativity targetRelativity
	{
		get;
		private set;
	}

	/// <summary>
	/// The setter recomputes element relativity on every non-null assignment. Assigning null keeps
	/// the previous relativity.
	/// </summary>
	public BattleActor targetActor
	{
		get
		{
			return this._targetActor;
		}
		set
		{
			this._targetActor = value;
			if (this._targetActor != null)
			{
				this.targetRelativity = GameFormularHelper.GetRelativity(this.element, this._targetActor.element);
			}
		}
	}

	/// <summary>
	/// Restarts timeStartup so that the first real-time gravity step after a change measures from
	/// now rather than from an old stamp.
	/// </summary>
	public bool IgnoreTimeScale
	{
		get
		{
			return this.ignoreTimeScale;
		}
		set
		{
			this.ignoreTimeScale = value;
			this.timeStartup = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// The actor that is currently the opposing side's common target has its range capped at 2. For
	/// example, atkRange 5 reads as 2 for that actor and 5 for every other actor.
	/// </summary>
	public float AtkRange
	{
		get
		{
			EActorSide side = (this.actorSide != EActorSide.Ally) ? EActorSide.Ally : EActorSide.Enemy;
			if (BattleSystem.Instance.GetCommonTargetBySide(side) == this)
			{
				if (this.atkRange > 2f)
				{
					return 2f;
				}
				return this.atkRange;
			}
			else
			{
				return this.atkRange;
			}
		}
		set
		{
			this.atkRange = value;
		}
	}

	/// <summary>
	/// Hit points live in CSecureVar wrappers and are reached only through the hp and maxHp
	/// properties.
	/// </summary>
	private RaltaRio.CSecureVar<int> _hp = new RaltaRio.CSecureVar<int>(0);

	private RaltaRio.CSecureVar<int> _max_hp = new RaltaRio.CSecureVar<int>(0);

	/// <summary>
	/// The setter clamps negative values to 0 but does not cap at maxHp. Heal, AddCurrentStat and
	/// StateRevival apply Mathf.Min themselves.
	/// </summary>
	public int hp
	{
		get
		{
			return this._hp.Get();
		}
		set
		{
			this._hp.Set(value <= 0 ? 0 : value);
		}
	}

	public int maxHp
	{
		get
		{
			return this._max_hp.Get();
		}
		set
		{
			this._max_hp.Set(value <= 0 ? 0 : value);
		}
	}

	public float DecreseSkillCooltime
	{
		get
		{
			return this.decreaseSkillCooltime;
		}
		// Each change adds only the difference from the previous value to the running cooldown of
		// every skill in slots 0–3 that is not ready. Skills whose timer is already at 0 are left alone.
		set
		{
			Debug.LogError(base.name + "## decreaseSkillCooltime value 1 : " + this.decreaseSkillCooltime);
			// For example, raising the value from 0.1 to 0.3 gives a delta of 0.2. Lowering it
			// gives a negative delta.
			float delta = value - this.decreaseSkillCooltime;
			this.decreaseSkillCooltime = value;
			Debug.LogError(base.name + "## decreaseSkillCooltime value 2 : " + value);

			for (int i = 0; i < 4; i++)
			{
				EquipSkill skillByIndex = this.skillController.GetSkillByIndex(i);
				if (!(skillByIndex == null))
				{
					if (!skillByIndex.isReady)
					{
						if (skillByIndex.CooldownTimer > 0f)
						{
							skillByIndex.CooldownTimer += delta;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Update counts applyTime down every frame and resets the type to None when it reaches 0.
	/// </summary>
	public void SetDisableAttackType(DISABLE_ATTACKTYPE type, float applyTime)
	{
		this.disableAttackType = type;
		this.applyDisableAttackTime = applyTime;
	}

	public DISABLE_ATTACKTYPE GetDisableAttackType()
	{
		return this.disableAttackType;
	}

	public bool IsSilence
	{
		get
		{
			return this.isSilence;
		}
		set
		{
			this.isSilence = value;
		}
	}

	public EActorDirection GetCurrentDirection()
	{
		return this.currentDirection;
	}

	/// <summary>
	/// Returns Euler angles: (0,180,0) when facing left and zero when facing right.
	/// </summary>
	public Vector3 GetCurrentDirVec()
	{
		if (this.currentDirection == EActorDirection.Left)
		{
			return new Vector3(0f, 180f, 0f);
		}
		return new Vector3(0f, 0f, 0f);
	}

	public EActorDirection GetBackDirection()
	{
		if (this.currentDirection == EActorDirection.Left)
		{
			return EActorDirection.Right;
		}
		return EActorDirection.Left;
	}

	/// <summary>
	/// World scale from BattleSystem. Speeds, distances and bounds given in data units are
	/// multiplied by it.
	/// </summary>
	protected float scaleFactor
	{
		get
		{
			return BattleSystem.Instance.scaleFactor;
		}
	}

	/// <summary>
	/// Only transUIHp is null-checked, so transCircleHealth must be set whenever transUIHp is.
	/// </summary>
	public virtual void OnEnable()
	{
		if (this.transUIHp != null)
		{
			this.transUIHp.gameObject.SetActive(true);
			this.transCircleHealth.gameObject.SetActive(true);
		}
	}

	public virtual void OnDisable()
	{
		if (this.transUIHp != null)
		{
			this.transUIHp.gameObject.SetActive(false);
			this.transCircleHealth.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the HP UI, removes every active skill on this actor, and hides the emoticon if one is
	/// found.
	/// </summary>
	public void Release()
	{
		if (this.transUIHp != null)
		{
			this.transUIHp.gameObject.SetActive(false);
			this.transCircleHealth.gameObject.SetActive(false);
		}
		this.skillController.RemoveActiveSkillAll();
		UIEmoticon componentInChildren = base.GetComponentInChildren<UIEmoticon>();
		if (componentInChildren != null)
		{
			componentInChildren.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Grounded means onGround is set and no jump animation is playing.
	/// </summary>
	public bool IsOnGround()
	{
		return this.onGround && !this.animPlayer.IsJumpAnimation();
	}

	public bool IsChargedAttackCoolTime()
	{
		if (this.atkTimer >= this.atkCoolTime)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Sets the timer exactly to the cooldown, unlike ChargeAttackTimer, which adds a full cooldown
	/// to whatever has built up.
	/// </summary>
	public void OnRechargeAttackCoolTime()
	{
		this.atkTimer = this.atkCoolTime;
	}

	public bool IsAttackState()
	{
		return this.stateManager.currentName == "MoveToHealTarget" || this.stateManager.currentName == "MoveToTarget" || this.stateManager.currentName == "Attack" ||
			this.stateManager.currentName == "DashAttack" || this.stateManager.currentName == "Heal";
	}

	public bool IsSkillState()
	{
		return this.stateManager.currentName == "CastSkill" || this.stateManager.currentName == "InvokeSkill";
	}

	/// <summary>
	/// The plain Damage reaction needs the actor to be alive, not in an attack state, not in
	/// Knockback, and free of both disableAttackState and ignoreDamageState. ProcessHitEvent checks
	/// this before switching to Damage.
	/// </summary>
	public bool IsEnableDamageState()
	{
		return !this.IsAttackState() && this.isAlive && this.stateManager.currentName != "Knockback" && !this.disableAttackState && !this.ignoreDamageState;
	}

	/// <summary>
	/// True while disabled or dead. ProcessHitEvent never rolls strongChance for an actor in this
	/// state.
	/// </summary>
	public bool IsNoGuardState()
	{
		return this.disableAttackState || !this.isAlive;
	}

	public bool IsAllDodgeState()
	{
		return this.stateManager.currentName == "Dodge";
	}

	/// <summary>
	/// Damage uses the weapon-specific hit effect only when the sender's current clip exists and
	/// its name lacks "None".
	/// </summary>
	public bool IsWeaponAttackState()
	{
		return !(this.animPlayer.GetCurrentAnimationCrip() == null) && !this.animPlayer.GetCurrentAnimationCrip().name.Contains("None");
	}

	/// <summary>
	/// Builds the actor from its prefab hierarchy. The animation player must be found before its
	/// events are hooked and before Init(true) runs. RegisterState and PostAwake come after every
	/// reference is set up.
	/// </summary>
	private void Awake()
	{
		this.cachedTransform = base.transform;

		this.sockets[0] = Extensions.Search(base.transform, "Socket Low");
		this.sockets[1] = Extensions.Search(base.transform, "Socket Mid");
		this.sockets[2] = Extensions.Search(base.transform, "Socket High");
		this.sockets[3] = Extensions.Search(base.transform, "Socket Attack");
		this.sockets[4] = Extensions.Search(base.transform, "Socket WeaponL");
		this.sockets[5] = Extensions.Search(base.transform, "Socket WeaponR");

		Transform transform = Extensions.Search(base.transform, "Scale Factor");
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, 0f);
		// Every Rigidbody in the hierarchy, inactive ones included, is destroyed. Movement is done
		// by writing positions directly in Update and the states.
		Rigidbody[] componentsInChildren = base.GetComponentsInChildren<Rigidbody>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Rigidbody component = componentsInChildren[i];
			UnityEngine.Object.Destroy(component);
		}
		this.emoticon = base.GetComponentInChildren<UIEmoticon>();
		// When the prefab has no emoticon, one is loaded from Prefab/UI/Emoticon and parented with
		// unit scale and zero offset under the High socket.
		if (this.emoticon == null)
		{
			GameObject emoticonObject = ResourceHelper.Load("Prefab/UI/Emoticon", true) as GameObject;
			emoticonObject.transform.parent = this.sockets[2];
			emoticonObject.transform.localScale = Vector3.one;
			emoticonObject.transform.localPosition = Vector3.zero;
			emoticonObject.name = "Emoticon";
			emoticonObject.SetActive(true);
			this.emoticon = emoticonObject.GetComponent<UIEmoticon>();
		}
		this.panelAlpha = base.GetComponentInChildren<UIPanelAlpha>();
		this.animPlayer = base.GetComponentInChildren<AnimationPlayer>();
		this.animPlayer.CallbackHitEvent += this.CallbackHitEvent;
		this.animPlayer.CallbackSkillEvent += this.CallbackSkillEvent;
		this.animPlayer.CallbackLinkAnimationEvent += this.CallbackLinkAnimationEvent;
		this.animPlayer.CallbackTargetDamageEvent += this.CallbackTargetDamageEvent;
		this.animPlayer.CallbackTargetEffectEvent += this.CallbackTargetEffectEvent;
		this.animPlayer.CallbackSpawnElementEffectEvent += this.CallbackSpawnElementEffectEvent;
		this.animPlayer.CallbackStopBulletTimeEvent += this.CallbackStopBulletTimeEvent;
		this.animPlayer.CallbackMoveTargetPositionEvent += this.CallbackMoveTargetPositionEvent;
		this.animPlayer.CallbackChangeTargetColorEvent += this.CallbackChangeTargetColorEvent;
		this.animPlayer.CallbackAnimationActiveEvent += this.CallbackAnimationActiveEvent;
		this.animPlayer.CallbackFollowCameraEnableEvent += this.CallbackFollowCameraEnableEvent;
		this.animPlayer.CallbackShakeCameraEnableEvent += this.CallbackShakeCameraEnableEvent;
		this.animPlayer.CallbackPlaySoundEvent += this.CallbackPlaySoundEvent;

		// Every actor prefab needs a move box, because the subscription below dereferences it
		// right after this log.
		if (this.animPlayer.moveBox == null)
		{
			Debug.LogError("MoveBox is NULL : " + base.name);
		}
		this.animPlayer.moveBox.CallbackUpdateMoveBox += this.CallbackUpdateMoveBox;

		animPlayer.Init(true);
		animPlayer.effectPoolName = this.effectPoolName;
		animPlayer.direction = this.currentDirection;
		animPlayer.isViewLinkAnimation = false;
		sprites = animPlayer.GetComponentsInChildren<UISprite>(true);

		// Several states call faceAnimation.Play directly, while PlayFaceAnimation checks for null
		// first.
		faceAnimation = GetComponentInChildren<UIFaceAnimation>();
		if (faceAnimation == null)
		{
			Debug.LogError("[ Face Animation Not Setting.. ] : " + base.gameObject.name);
		}
		shakeTransform = GetComponentInChildren<ShakeTransform>();
		Extensions.ChangeLayersRecursively(this.cachedTransform, "BattleActor");
		this.RegisterState();
		this.PostAwake();
	}

	/// <summary>
	/// Removes every registered state from the state machine.
	/// </summary>
	private void Destroy()
	{
		this.UnregisterStateAll();
	}

	/// <summary>
	/// Stats come from ResetData, then a new SkillController equips each skill ID from the data.
	/// The level comes from CharInfo when given, and otherwise from the data LEVEL with a minimum
	/// of 1.
	/// </summary>
	public virtual void Init(DataActor data, CharInfo info)
	{
		// Covers Init being called before Awake has cached the transform.
		if (this.cachedTransform == null)
		{
			this.cachedTransform = base.transform;
		}
		this.actorData = data;
		this.charInfo = info;
		if (info == null)
		{
			this.level = data.GetLEVEL();
			if (this.level <= 0)
			{
				this.level = 1;
			}
		}
		else
		{
			this.level = this.charInfo.Level;
		}
		this.ResetData();
		this.skillController = new SkillController(this);
		int sKILL_IDCount = data.GetSKILL_IDCount();
		for (int i = 0; i < sKILL_IDCount; i++)
		{
			DataSkill sKILL_ID = data.GetSKILL_ID(i);
			// A null skill entry is logged with the count, index and actor name, and skipped.
			if (sKILL_ID == null)
			{
				Debug.LogError(string.Concat(new object[]
				{
					"Not Matching SkillCount : ",
					sKILL_IDCount,
					" index : ",
					i,
					", name : ",
					this.actorData.GetNAME()
				}));
			}
			else
			{
				// Without CharInfo, skill level is the actor level times 1.286, truncated, with a
				// minimum of 1. Level 7 gives 9 (9.002) and level 1 gives 1.
				int num = 1;
				if (info != null)
				{
					num = info.GetSkillLevelByID(sKILL_ID.GetID());
				}
				else
				{
					num = Mathf.Max(1, (int)((float)this.level * 1.286f));
				}
				this.skillController.EquipSkill(sKILL_ID, num);
			}
		}
	}

	/// <summary>
	/// Re-equips every data skill at the same given level. It relies on Init having created
	/// skillController.
	/// </summary>
	public void RebuildSkillLevel(int level)
	{
		int sKILL_IDCount = this.actorData.GetSKILL_IDCount();
		for (int i = 0; i < sKILL_IDCount; i++)
		{
			DataSkill sKILL_ID = this.actorData.GetSKILL_ID(i);
			if (!(sKILL_ID == null))
			{
				this.skillController.EquipSkill(sKILL_ID, level);
			}
		}
	}

	public virtual void RegisterState()
	{
	}

	public void UnregisterStateAll()
	{
		this.stateManager.UnregisterStateAll();
	}

	public virtual void PostAwake()
	{
	}

	/// <summary>
	/// Loads base stats from CharInfo's Final values when one is attached, and otherwise straight
	/// from DataActor. In both branches, moveSpeed is multiplied by scaleFactor, and atkRange and
	/// addTargetCount always come from the data. hp is refilled to maxHp at the end.
	/// </summary>
	public void ResetData()
	{
		if (this.charInfo != null)
		{
			this.maxHp = this.charInfo.FinalMaxHP;

			this.defence = this.charInfo.FinalDefence;
			this.minDamage = this.charInfo.FinalMinDamage;
			this.maxDamage = this.charInfo.FinalMaxDamage;
			this.atkCoolTime = this.charInfo.FinalAttackCoolTime;
			this.cHitChance = this.charInfo.FinalCHitChance;
			this.cHitDamage = this.charInfo.FinalCHitDamage;
			this.dodgeValue = this.charInfo.FinalDodgeValue;
			this.blockChance = this.charInfo.FinalBlockChance;
			this.blockDefenceRate = this.charInfo.FinalBlockDefenceRate;
			this.addTargetCount = this.actorData.GetADD_TARGET_COUNT();
			this.hitValue = this.charInfo.FinalHitValue;
			this.knockbackAtkChance = this.charInfo.FinalKnockbackAtkChance;
			this.comboAtkChance = this.charInfo.FinalComboAtkChance;
			this.damageReduceRate = this.charInfo.FinalDamageReduceRate;
			this.strongChance = this.charInfo.FinalStrongChance;

			this.plusHealRate = this.charInfo.ItemPlusHealRate;
			// Writes the field rather than DecreseSkillCooltime, so no running skill timers are
			// shifted.
			this.decreaseSkillCooltime = this.charInfo.ItemSkillCooltime;

			this.moveSpeed = this.charInfo.FinalMoveSpeed * this.scaleFactor;
			this.atkSpeed = this.charInfo.FinalAttackSpeed;
		}
		else
		{
			this.maxHp = this.actorData.GetMAX_HP();

			this.defence = this.actorData.GetDEFENCE();
			this.minDamage = this.actorData.GetMIN_DAMAGE();
			this.maxDamage = this.actorData.GetMAX_DAMAGE();
			this.atkCoolTime = this.actorData.GetATK_COOLTIME();
			this.cHitChance = this.actorData.GetC_HIT_CHANCE();
			this.cHitDamage = this.actorData.GetC_HIT_DAMAGE();
			this.hitValue = this.actorData.GetHIT_VALUE();
			this.dodgeValue = this.actorData.GetDODGE_VALUE();
			this.blockChance = this.actorData.GetBLOCK_CHANCE();
			this.blockDefenceRate = this.actorData.GetBLOCK_DEFENCE_RATE();

			this.moveSpeed = this.actorData.GetMOVE_SPEED() * this.scaleFactor;
			this.atkSpeed = this.actorData.GetATK_SPEED();
			this.knockbackAtkChance = this.actorData.GetKNOCKBACKATTACK_CHANCE();
			this.comboAtkChance = this.actorData.GetCOMBOATTACK_CHANCE();
			this.damageReduceRate = this.actorData.GetDAMAGE_REDUCE_RATE();
			this.strongChance = this.actorData.GetSTRONG_CHANCE();

			this.plusHealRate = 0f;
			this.decreaseSkillCooltime = 0;
			Debug.LogError(base.gameObject.name + ", decreaseSkillCooltime : " + this.decreaseSkillCooltime.ToString());
		}
		this.atkRange = this.actorData.GetATK_RANGE();
		this.addTargetCount = this.actorData.GetADD_TARGET_COUNT();
		// Refills hp on every call, so calling ResetData mid-battle also heals to full.
		this.hp = this.maxHp;
	}

	public void SaveCharInfo()
	{
		if (this.charInfo != null)
		{
			this.charInfo.Hp = this.hp;
		}
	}

	/// <summary>
	/// Skills tick on the fixed timestep only while the actor is alive and has left Ready. An empty
	/// state name, before any state has been entered, also skips them.
	/// </summary>
	public virtual void FixedUpdate()
	{
		this.stateManager.FixedUpdate();
		if (this.isAlive && this.stateManager.currentName != "Ready" && !string.IsNullOrEmpty(this.stateManager.currentName))
		{
			this.skillController.Update(Time.fixedDeltaTime);
		}
	}

	/// <summary>
	/// The state machine updates first, then hp is checked. Dead is forced here as well as inside
	/// states, so hp lost by any path leads to Dead within a frame.
	/// </summary>
	public virtual void Update()
	{
		this.stateManager.Update();
		if (!this.isAlive && this.stateManager.currentName != "Dead")
		{
			this.ForceChangeState("Dead");
		}

		// For example, a stun set for 3 seconds is cleared after about 3 seconds of scaled time.
		// From then on StateStun sees no time left and returns to Idle.
		if (this.disableAttackType != DISABLE_ATTACKTYPE.None && this.applyDisableAttackTime > 0f)
		{
			this.applyDisableAttackTime -= Time.deltaTime;
			if (this.applyDisableAttackTime <= 0f)
			{
				this.applyDisableAttackTime = 0f;
				this.disableAttackType = DISABLE_ATTACKTYPE.None;
			}
		}
		if (this.bounceDistance > 0f)
		{
			// Skipped at time scales of 0.1 or below. PlayBounceCoroutine is the counterpart that
			// moves only at such low scales, using real time.
			if (Time.timeScale > 0.1f)
			{
				// The step is capped by the remaining distance so the push ends exactly. For
				// example, speed 2.5 with delta 0.1 moves 0.25 of a remaining 0.75.
				float num = Mathf.Min(this.bounceSpeed * Time.deltaTime, this.bounceDistance);
				this.position = new Vector3(this.position.x + this.bounceDirection.x * num, this.position.y, this.position.z + this.bounceDirection.z * num);
				this.bounceDistance -= num;
			}
		}
		// Gravity pulls toward y = 0 only while no jump animation plays.
		if (!this.animPlayer.IsJumpAnimation())
		{
			this.velocityY += this.gravity * this.scaleFactor;
			float num2 = Time.deltaTime;
			if (this.ignoreTimeScale)
			{
				float realtimeSinceStartup = Time.realtimeSinceStartup;
				num2 = (realtimeSinceStartup - this.timeStartup) * TimeHelper.timeScaleForIgnore;
				this.timeStartup = realtimeSinceStartup;
			}
			this.position += new Vector3(0f, this.velocityY * num2, 0f);
			Vector3 position = this.position;
			// Landing snaps y to 0, zeroes velocity and sets onGround again.
			if (position.y <= 0f)
			{
				this.velocityY = 0f;
				this.position = new Vector3(this.position.x, 0f, this.position.z);
				this.onGround = true;
			}
		}
		this.AdjustPosition();
		if (this.isPlayColorize)
		{
			this.colorizeTime -= Time.deltaTime;
			if (this.colorizeTime < 0f)
			{
				this.SetColorize(Color.white, false);
				this.isPlayColorize = false;
			}
		}
		if (this.transCircleHealth != null)
		{
			// The health circle shrinks by 0.3 per unit of height. At y = 1 its scale is 0.7 on
			// every axis.
			this.transCircleHealth.transform.localScale = new Vector3(1f - this.position.y * 0.3f, 1f - this.position.y * 0.3f, 1f - this.position.y * 0.3f);
		}
	}

	/// <summary>
	/// Only a positive velocity leaves the ground. Update sets onGround again on landing.
	/// </summary>
	public void SetBounceY(float velY)
	{
		this.velocityY = velY;

		if (this.velocityY > 0f)
		{
			onGround = false;
		}
	}

	/// <summary>
	/// The main active skill is the actor's first data skill, at index 0.
	/// </summary>
	public bool IsCastedMainActiveSkill()
	{
		if (this.castedSkill == null)
		{
			return false;
		}
		if (this.actorData.GetSKILL_IDCount() <= 0)
		{
			return false;
		}
		if (this.actorData.GetSKILL_ID(0).GetID() == this.castedSkill.id)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Compares equipSkill with the data skill at index 0. Returns false whenever no skill has been
	/// cast, whatever equipSkill is.
	/// </summary>
	public bool IsMainActiveSkill(EquipSkill equipSkill)
	{
		if (this.castedSkill == null)
		{
			return false;
		}
		if (this.actorData.GetSKILL_IDCount() <= 0)
		{
			return false;
		}
		if (this.actorData.GetSKILL_ID(0).GetID() == equipSkill.dataSkill.GetID())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the position of the ID in data order, or −1 when it is absent or the actor has no
	/// skills.
	/// </summary>
	public int GetEquipSkillIndex(uint id)
	{
		if (this.actorData.GetSKILL_IDCount() <= 0)
		{
			return -1;
		}
		for (int i = 0; i < this.actorData.GetSKILL_IDCount(); i++)
		{
			if (this.actorData.GetSKILL_ID(i).GetID() == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The floating number shows the requested amount even when the maxHp cap reduces the real
	/// gain. For example, at 90/100 a heal of 30 shows 30 and ends at 100.
	/// </summary>
	public void Heal(BattleActor sender, int amount, bool isCritical = false)
	{
		Transform transform = this.SpawnEffectFollowZ("Eff_HealingAmount", ESocketId.High, true, true, false);
		transform.GetComponent<PrintNumber>().Setup(amount);
		this.hp = Mathf.Min(this.hp + amount, this.maxHp);
	}

	/// <summary>
	/// Spawns the named effect at the High socket without rotation or scale. Any imgAttack child
	/// shows a sprite named after the actor's attack type.
	/// </summary>
	public void SpawnEffectSkill(string name)
	{
		Transform transform = this.SpawnEffect(name, ESocketId.High, false, true, true, false);
		if (transform == null)
		{
			Debug.LogError("Not Exist SpawnEffectSkillText :" + name);
			return;
		}
		transform.gameObject.SetActive(true);
		Transform transform2 = transform.Search("imgAttack");
		if (transform2 != null)
		{
			UIFilledSprite component = transform2.GetComponent<UIFilledSprite>();
			component.spriteName = ((EAttackType)this.actorData.GetATK_TYPE()).ToString();
		}
	}

	/// <summary>
	/// Waits one frame, pauses the animation, then resumes after sec seconds. When time scale is
	/// 0.1 or below, it waits in real time so the pause still ends during slow motion. Resume is
	/// skipped if the actor has meanwhile entered Freezing, which resumes on its own Exit.
	/// </summary>
	public virtual IEnumerator OnPauseAnimationBySec(float sec)
	{
		yield return null;
		this.animPlayer.PauseAnimation();
		base.StopCoroutine("OnPauseAnimationBySec");
		if (Time.timeScale > 0.1f)
		{
			yield return new WaitForSeconds(sec);
		}
		else
		{
			yield return base.StartCoroutine(TimeHelper.WaitForRealSeconds(sec));
		}
		if (this.stateManager.currentName != "Freezing")
		{
			this.animPlayer.ResumeAnimation();
		}
		yield break;
	}

	public void UpdateAttackTimer(float deltaTime)
	{
		if (this.isHoldAtkTimer || !this.isAlive)
		{
			return;
		}
		this.atkTimer += deltaTime;
	}

	/// <summary>
	/// Asks BattleSystem for this actor's common target; the setter then refreshes relativity.
	/// </summary>
	public void UpdateNextTarget()
	{
		BattleActor lastTarget = this.targetActor;

		this.targetActor = BattleSystem.Instance.GetCommonTarget(this);
	}

	public void ResetAttackTimer()
	{
		this.atkTimer = 0f;
	}

	/// <summary>
	/// For example, a timer of 0.4 with a cooldown of 1.5 becomes 1.9, which is already charged.
	/// </summary>
	public void ChargeAttackTimer()
	{
		this.atkTimer += this.atkCoolTime;
	}

	/// <summary>
	/// Holds the attack timer for sec seconds of scaled time, then releases the hold.
	/// </summary>
	public IEnumerator OnHoldAttackTimer(float sec)
	{
		this.isHoldAtkTimer = true;
		yield return new WaitForSeconds(sec);
		this.isHoldAtkTimer = false;
		yield break;
	}

	public void SetAttackState(bool isAttack)
	{
	}

	/// <summary>
	/// Returns true when this hit kills the actor, or when CharInfo reports a kill. The amount
	/// passes through reduction, damage immunity, the raid cap, a minimum of 1, and the actor's
	/// skills before hp is lowered. A floating number, a hit effect and an optional bounce follow,
	/// and the hit is recorded with BattleSystem.
	/// </summary>
	public bool Damage(BattleActor sender, int amount, ERelativity relativity, EHitEvent hitEvent = EHitEvent.None, float bounceDist = 0f, DataSkill dataSkill = null, bool isCritical = false)
	{
		// Reduction is taken from the amount and truncated. For example, 200 with damageReduceRate
		// 0.25 gives 200 − 50 = 150.
		int num = amount - (int)((float)amount * this.damageReduceRate);
		// Immunity zeroes the amount and shows the immune tag, but the later minimum of 1 still
		// applies.
		if (this.isDamageImmune)
		{
			num = 0;
			this.SpawnEffect("Eff_ImmuneTag", ESocketId.High, false, true, true, false);
		}

		// A raid monster never loses more than 30% of maxHp per call. For example, maxHp 1000 caps
		// each hit at 300.
		if (this is BattleActorRaidMonster && num > this.maxHp * 0.3f)
		{
			num = (int)((float)this.maxHp * 0.3f);
		}

		// An ally sender reports the amount for its party index here, before the minimum of 1 and
		// the skill adjustments, so a 0 can be recorded.
		if (sender != null && sender.actorSide == EActorSide.Ally)
		{
			GameDataManager.Instance.SetSibalsakiValue(sender.index, num);
		}
		if (num <= 0)
		{
			num = 1;
		}
		this.lastAttackedActor = sender;
		this.lastAttackedDamage = num;
		this.knockbackSender = sender;
		this.attackSender = sender;
		bool flag = false;
		// Skills with APPLY_TYPE 9 bypass this actor's skillController.OnDamage, which can
		// otherwise change the amount.
		if (dataSkill != null && dataSkill.GetAPPLY_TYPE() == 9u)
		{
			flag = true;
		}
		if (!flag)
		{
			num = this.skillController.OnDamage(num);
		}
		if (sender != null)
		{
			sender.skillController.OnAttack(num);
		}
		bool flag2 = false;
		if (this.charInfo != null)
		{
			// CharInfo is first synced to the hp before the hit, then told about the hit, and it
			// may report a kill through flag2.
			this.charInfo.Hp = this.hp;
			this.charInfo.OnDamage(num, true, out flag2);
		}
		// The hp before the hit is kept for PlayRecord_Damage.
		int hp = this.hp;
		this.hp = Mathf.Max(this.hp - num, 0);

		if (this is BattleActorRaidMonster)
		{
			// Raid monster damage goes to the file log. This reads sender.name, so raid damage
			// needs a non-null sender.
			Root.Instance.GetFileLog().WriteLineFile("Raid Monster HP : " + this.hp + ", " + sender.name + " Damage : " + num);
		}

		// On death the actor turns through RotateTarget(sender), is forced into Dead, and the kill
		// flag is set.
		if (this.hp <= 0)
		{
			this.RotateTarget(sender);
			this.ForceChangeState("Dead");
			flag2 = true;
		}

		this.hitDamageEvent = hitEvent;
		ESocketId socketId = ESocketId.Mid;
		if (this is BattleActorRaidMonster)
		{
			socketId = ESocketId.High;
		}
		// The prefab for the floating number depends on the hit: skill hits use the skill prefab,
		// and plain hits use the normal or critical prefab.
		GameObject original = null;
		if (dataSkill == null)
		{
			if (!isCritical)
			{
				original = (ResourceHelper.Load("Prefab/Effect/UI/Eff_DamageAmountUI") as GameObject);
			}
			else
			{
				original = (ResourceHelper.Load("Prefab/Effect/UI/Eff_DamageAmountCriticalUI") as GameObject);
			}
		}
		else
		{
			original = (ResourceHelper.Load("Prefab/Effect/UI/Eff_DamageAmountSkillUI") as GameObject);
		}
		if (original != null)
		{
			Transform transform = PoolManager.Pools["GUI"].Spawn(original.transform, Vector3.zero, Quaternion.identity);
			if (this is BattleActorRaidMonster)
			{
				socketId = BattleSystemRaid.Instance.GetTargetRaidSocket(sender, socketId);
			}
			transform.GetComponent<PrintNumber>().Setup(num);
			// When the UI camera does not render the PlayUI layer, the number is moved to
			// PlaySkillUI and projected from the skill camera instead of the ground camera.
			if (!CameraExtensions.LayerCullingIncludes(BattleSystem.Instance.GetUICamera().camera, "PlayUI"))
			{
				transform.gameObject.ChangeLayersRecursively("PlaySkillUI");
				transform.GetComponent<SetWorldToScreenPoint>().Set(BattleSystem.Instance.GetBattleCamera().skillOnCamera.camera, BattleSystem.Instance.GetUICamera().camera, this.sockets[(int)socketId].position, this.sockets[(int)socketId], true);
			}
			else
			{
				transform.GetComponent<SetWorldToScreenPoint>().Set(BattleSystem.Instance.GetBattleCamera().groundCamera.camera, BattleSystem.Instance.GetUICamera().camera, this.sockets[(int)socketId].position, this.sockets[(int)socketId], true);
			}
		}
		// Hit effects only appear for plain hits, and then sender must be non-null. Slash and
		// Pierce have their own effects, Range and Magic use the sender's projectile damage
		// effect, and everything else uses Eff_DamagedHigh.
		if (dataSkill == null)
		{
			if (sender.IsWeaponAttackState())
			{
				EAttackType eAttackType = (EAttackType)sender.actorData.GetATK_TYPE();
				switch (eAttackType)
				{
				case EAttackType.Slash:
					this.SpawnEffect("Eff_DamagedSlash", socketId, false, false, false, false);
					break;
				case EAttackType.Pierce:
					this.SpawnEffect("Eff_DamagedPierce", socketId, false, false, false, false);
					break;
				case EAttackType.Range:
				case EAttackType.Magic:
					this.SpawnEffect(sender.actorData.GetPROJECTILE_DAMAGE_EFFECT(), socketId, false, false, false, false);
					break;
				default:
					this.SpawnEffect("Eff_DamagedHigh", socketId, false, false, false, false);
					break;
				}
			}
			else
			{
				this.SpawnEffect("Eff_DamagedHigh", socketId, false, false, false, false);
			}
		}
		// The push lasts 0.3 seconds in the direction the attacker is facing.
		if (bounceDist > 0f)
		{
			this.PlayBounce(0.3f, bounceDist, this.attackSender.GetCurrentDirection());
		}
		if (!this.isDamageStateImmune)
		{
			this.ShakeCharacter();
		}
		if (BattleSystem.Instance != null)
		{
			BattleSystem.Instance.PlayRecord_Damage(this, sender, hp, num,  dataSkill != null, flag2);
		}
		return flag2;
	}

	/// <summary>
	/// Turns a hit type into a reaction state. With isApplyStrongState requested, a guarded actor
	/// whose hit is not None rolls strongChance; on success it shows the tough effect, cancels the
	/// pending bounce, and skips every reaction. Knockback-family hits become Normal on a
	/// knockback-immune actor, and Stun becomes Normal on a stun-immune actor.
	/// </summary>
	public void ProcessHitEvent(EHitEvent hitEvent, bool isApplyStrongState = false)
	{
		if (isApplyStrongState)
		{
			if (!this.IsNoGuardState() && hitEvent != EHitEvent.None && MathHelper.IsPercentChanceByFloat(this.strongChance, 1000))
			{
				this.OnShowToughEffect();
				isApplyStrongState = true;
				this.bounceDistance = 0f;
			}
			else
			{
				isApplyStrongState = false;
			}
		}

		EAttackEventType eAttackEventType = EAttackEventType.Normal;
		// Down, MidUp and Up count as knockback along with the three Knockback variants, so they
		// all go to the Knockback state.
		if (hitEvent == EHitEvent.KnockbackLeft || hitEvent == EHitEvent.KnockbackRight || hitEvent == EHitEvent.Knockback || hitEvent == EHitEvent.Down || hitEvent == EHitEvent.MidUp || hitEvent == EHitEvent.Up)
		{
			eAttackEventType = EAttackEventType.Knockback;
		}
		else if (hitEvent == EHitEvent.Stun)
		{
			eAttackEventType = EAttackEventType.Stun;
		}
		if (eAttackEventType == EAttackEventType.Knockback && this.isKnockbackImmune)
		{
			eAttackEventType = EAttackEventType.Normal;
		}
		else if (eAttackEventType == EAttackEventType.Stun && this.isStunImmune)
		{
			eAttackEventType = EAttackEventType.Normal;
		}
		this.forceDamageEvent = false;
		if (!this.isDamageStateImmune && !isApplyStrongState)
		{
			switch (eAttackEventType)
			{
			case EAttackEventType.Normal:
				if (this.IsEnableDamageState())
				{
					this.ChangeState("Damage");
				}
				break;
			case EAttackEventType.Stun:
				if (this.isAlive)
				{
					// The stun lasts 3 seconds. Update counts it down and StateStun returns to
					// Idle when it ends.
					this.SetDisableAttackType(DISABLE_ATTACKTYPE.DAT_STUN, 3f);
					this.ChangeState("Stun");
				}
				break;
			case EAttackEventType.Knockback:
				if (this.isAlive)
				{
					if (this.stateManager.currentName == "Knockback")
					{
						hitEvent = EHitEvent.MidUp;
					}
					this.ChangeState("Knockback");
				}
				break;

			}
		}
	}

	/// <summary>
	/// Clamps x between the left and right limits and z within plus or minus LIMIT_Z, each
	/// multiplied by scaleFactor; y is untouched. For example, LIMIT_RIGHT_X 10 at scale 0.5 caps x
	/// at 5. It only clamps during a playable battle and in bound-check states.
	/// </summary>
	public virtual void AdjustPosition()
	{
		if (!BattleSystem.Instance.IsPlayableBattle || !this.isBoundCheckState)
		{
			return;
		}
		this.cachedTransform.position = new Vector3(Mathf.Clamp(this.position.x, (float)BattleSystem.Instance.battleBound.LIMIT_LEFT_X * this.scaleFactor, (float)BattleSystem.Instance.battleBound.LIMIT_RIGHT_X * this.scaleFactor), this.position.y, Mathf.Clamp(this.position.z, (float)(-(float)BattleSystem.Instance.battleBound.LIMIT_Z) * this.scaleFactor, (float)BattleSystem.Instance.battleBound.LIMIT_Z * this.scaleFactor));
	}

	public void ChangeState(string nextState)
	{
		this.stateManager.ChangeState(nextState);
	}

	public void ForceChangeState(string state)
	{
		this.stateManager.ForceChangeState(state);
	}

	/// <summary>
	/// Records the facing in currentDirection and the animation player. SpawnEffect reads
	/// currentDirection for its mirror and State children.
	/// </summary>
	public void RotateDirection(EActorDirection dir)
	{
		if (dir == EActorDirection.Left)
		{
			this.cachedTransform.rotation = new Quaternion(0f, 180f, 0f, 1f);
		}
		else
		{
			this.cachedTransform.rotation = new Quaternion(0f, 0f, 0f, 1f);
		}
		this.currentDirection = dir;
		if (this.animPlayer != null)
		{
			this.animPlayer.direction = this.currentDirection;
		}
	}

	/// <summary>
	/// Only the sign of x matters, and zero counts as right.
	/// </summary>
	public void RotateDirection(Vector3 dir)
	{
		if (dir.x < 0f)
		{
			this.RotateDirection(EActorDirection.Left);
		}
		else
		{
			this.RotateDirection(EActorDirection.Right);
		}
	}

	/// <summary>
	/// Allies face right and enemies face left, except against a raid monster, where the actor
	/// turns toward the raid attack position.
	/// </summary>
	public void RotateFrontDirection()
	{
		if (this.targetActor is BattleActorRaidMonster)
		{
			this.RotateTarget(this.targetActor);
		}
		else if (this.actorSide == EActorSide.Ally)
		{
			this.RotateDirection(EActorDirection.Right);
		}
		else
		{
			this.RotateDirection(EActorDirection.Left);
		}
	}

	/// <summary>
	/// Only a raid target is actually looked at, through the raid attack position. For any other
	/// target the actor just faces its side's front. target must not be null, because its position
	/// is read first.
	/// </summary>
	public virtual void RotateTarget(BattleActor target)
	{
		if (target == this)
		{
			return;
		}
		Vector3 position = target.position;
		if (target is BattleActorRaidMonster)
		{
			position = BattleSystemRaid.Instance.GetRaidAttackPosition(this);
			if (position.x < this.position.x)
			{
				this.RotateDirection(EActorDirection.Left);
			}
			else
			{
				this.RotateDirection(EActorDirection.Right);
			}
		}
		else
		{
			this.RotateFrontDirection();
		}
	}

	/// <summary>
	/// Adds an active skill instance to the target's own SkillController, with this actor as caster
	/// and the EquipSkill's level and fever flag.
	/// </summary>
	public ActiveSkill CastSkill(BattleActor target, EquipSkill equipSkill, DataSkill skill)
	{
		ActiveSkill result = target.skillController.AddActiveSkill(this, skill, equipSkill.Lv, equipSkill.isFever, true);
		return result;
	}

	public bool IsAlly(BattleActor target)
	{
		return this.actorSide == target.actorSide;
	}

	/// <summary>
	/// Horizontal distance only. For a raid monster it is measured to the raid attack position for
	/// this actor. For example, x 2 and x 5.5 give 3.5.
	/// </summary>
	public float GetRelativeRange(BattleActor target)
	{
		Vector3 position = this.position;
		float x = position.x;
		Vector3 position2 = target.position;
		float x2 = position2.x;
		if (target is BattleActorRaidMonster)
		{
			x2 = BattleSystemRaid.Instance.GetRaidAttackPosition(this).x;
		}
		return Mathf.Abs(x2 - x);
	}

	/// <summary>
	/// Range is strict. At exactly the range distance the target is not attackable.
	/// </summary>
	public bool IsPossibleAttack(BattleActor target, float range)
	{
		return !(target == null) && this.GetRelativeRange(target) < range;
	}

	/// <summary>
	/// Returns a point atkRange away from the target on this actor's side, clamped to scaled
	/// bounds, at the target's y and z. For example, with target x 6, self x 2 and atkRange 1.5,
	/// the result is x 4.5.
	/// </summary>
	public Vector3 GetSuitableAttackPos(BattleActor target)
	{
		float num = this.atkRange;
		if (target.position.x > this.position.x)
		{
			num = -num;
		}
		float x = Mathf.Clamp(target.position.x + num, (float)BattleSystem.Instance.battleBound.LIMIT_LEFT_X * this.scaleFactor, (float)BattleSystem.Instance.battleBound.LIMIT_RIGHT_X * this.scaleFactor);
		return new Vector3(x, target.position.y, target.position.z);
	}

	/// <summary>
	/// A target up to 2.5 units behind still counts. Facing left accepts target x up to self x +
	/// 2.5; facing right accepts target x from self x − 2.5.
	/// </summary>
	public bool IsApplyDirection(BattleActor target)
	{
		if (this.currentDirection == EActorDirection.Left)
		{
			if (target.cachedTransform.position.x <= this.cachedTransform.position.x + 2.5f)
			{
				return true;
			}
		}
		else if (target.cachedTransform.position.x >= this.cachedTransform.position.x - 2.5f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes one step toward the point in the xz plane at moveSpeed times rate times Time.deltaTime
	/// and drops y to 0. Returns the squared x distance measured from the position before the step.
	/// </summary>
	public float ProcessMoveToPoint(Vector3 point, float deltaTime, float moveSpeedRate = 1f)
	{
		Vector3 vector = this.position;
		vector = new Vector3(vector.x, 0f, this.position.z);
		Vector3 vector2 = Vector3.Normalize(new Vector3(point.x, 0f, point.z) - new Vector3(vector.x, 0f, vector.z));
		this.position = vector + vector2 * this.moveSpeed * moveSpeedRate * Time.deltaTime;
		float result = (new Vector3(point.x, 0f, 0f) - new Vector3(vector.x, 0f, 0f)).sqrMagnitude;
		return result;
	}

	/// <summary>
	/// Steps horizontally toward the target and returns the squared x distance left. For example,
	/// an ally at 0 chasing a target at 3 with moveSpeed 2, rate 2.5 and delta 0.1 steps to 0.5 and
	/// returns 6.25. It returns 0 without moving within 0.01 of the target, or when the actor is
	/// already past the target on its own side.
	/// </summary>
	public float ProcessMoveToTarget(BattleActor target, float deltaTime, float moveSpeedRate = 1f)
	{
		if (target == null || this.GetRelativeRange(target) <= 0.01f)
		{
			return 0f;
		}
		Vector3 a = this.position;
		a = new Vector3(a.x, 0f, this.position.z);
		Vector3 vector = target.position;
		Vector3 b = new Vector3(vector.x, 0f, target.position.z);

		// Raid monsters skip the past-the-target check and use the raid attack position as the aim
		// below.
		if (target is BattleActorRaidMonster)
		{
		}
		else if (this.actorSide == EActorSide.Ally)
		{
			if (a.x > b.x)
			{
				return 0f;
			}
		}
		else if (a.x < b.x)
		{
			return 0f;
		}
		this.RotateTarget(target);
		if (target is BattleActorRaidMonster)
		{
			Vector3 vector2 = BattleSystemRaid.Instance.GetRaidAttackPosition(this);
			b = new Vector3(vector2.x, 0f, vector2.z);
		}
		Vector3 vector3 = Vector3.Normalize(new Vector3(b.x, 0f, 0f) - new Vector3(a.x, 0f, 0f));
		Vector3 vector4 = a + vector3 * this.moveSpeed * moveSpeedRate * Time.deltaTime;
		float x = vector4.x;
		if (this.actorSide == EActorSide.Ally)
		{
			if (vector4.x > b.x)
			{
				// An overshooting step snaps to atkRange short of the target. For example, an ally
				// at 2.9 stepping 0.5 toward a target at 3 lands at 3 − atkRange.
				x = b.x - this.atkRange;
			}
		}
		else if (vector4.x < b.x)
		{
			x = b.x + this.atkRange;
		}
		this.position = new Vector3(x, vector4.y, vector4.z);
		float sqrMagnitude = (new Vector3(b.x, 0f, 0f) - new Vector3(this.position.x, 0f, 0f)).sqrMagnitude;
		return sqrMagnitude;
	}

	public void OnShowToughEffect()
	{
		this.SpawnEffect("Eff_Tough", ESocketId.High, false, true, true, false);
		this.SpawnUIEffect("Eff_ToughUI", ESocketId.High, true);
		Debug.LogError("Apply Tough Strong!! DODGE CC " + base.name);
	}

	/// <summary>
	/// Only a living BattleActorMelee reacts, by forcing the BlockBounce state.
	/// </summary>
	public void OnBlockingBounce(BattleActor target)
	{
		if (this is BattleActorMelee && this.isAlive)
		{
			this.ForceChangeState("BlockBounce");
		}
	}

	public void PlayFaceAnimation(EFaceAnimation anim)
	{
		if (this.faceAnimation != null)
		{
			this.faceAnimation.Play(anim);
		}
	}

	public void ShakeCharacter()
	{
		if (this.shakeTransform != null)
		{
			this.shakeTransform.enabled = true;
			this.shakeTransform.Play(0.4f);
		}
	}

	public void StopShakeCharacter()
	{
		if (this.shakeTransform != null)
		{
			this.shakeTransform.enabled = false;
			this.shakeTransform.Play(0f);
		}
	}

	/// <summary>
	/// Repeated hits while the actor is already red only extend the timer back to 0.2 seconds.
	/// </summary>
	public void PlayDamageColorize()
	{
		if (!this.isPlayColorize)
		{
			this.isPlayColorize = true;
			this.SetColorize(new Color32(255, 0, 0, 255), false);
		}
		this.colorizeTime = 0.2f;
	}

	/// <summary>
	/// Pauses for sec seconds of scaled time, so during slow motion the pause lasts longer in real
	/// time.
	/// </summary>
	public IEnumerator OnPauseAnimation(float sec)
	{
		this.animPlayer.PauseAnimation();
		yield return new WaitForSeconds(sec);
		this.animPlayer.ResumeAnimation();
		yield break;
	}

	/// <summary>
	/// Speed comes from unscaled distance over time, but the distance travelled is scaled. For
	/// example, time 0.3, distance 0.75 and scale 2 give speed 2.5 per second over 1.5 units, which
	/// takes 0.6 seconds. The push is skipped while damageStateImmune is set.
	/// </summary>
	public void PlayBounce(float time, float distance, EActorDirection direction)
	{
		if (this.damageStateImmune)
		{
			return;
		}
		this.bounceSpeed = distance / time;
		this.bounceDistance = distance * this.scaleFactor;
		if (direction == EActorDirection.Left)
		{
			this.bounceDirection = new Vector3(-1f, 0f, 0f);
		}
		else
		{
			this.bounceDirection = new Vector3(1f, 0f, 0f);
		}
	}

	/// <summary>
	/// Real-time version for slow motion. It waits while damageStateImmune is set, then moves each
	/// frame by real elapsed time times timeScaleForIgnore. It stops as soon as time scale rises
	/// above 0.1, leaving the rest of the distance unmoved, and it shares the bounceDirection field
	/// with PlayBounce.
	/// </summary>
	public IEnumerator PlayBounceCoroutine(float time, float distance, EActorDirection direction)
	{
		while (this.damageStateImmune)
		{
			yield return null;
		}
		float currentBounceSpeed = distance / time;
		float currentDistance = distance * this.scaleFactor;
		if (direction == EActorDirection.Left)
		{
			this.bounceDirection = new Vector3(-1f, 0f, 0f);
		}
		else
		{
			this.bounceDirection = new Vector3(1f, 0f, 0f);
		}
		float timeAtLastFrame = 0f;
		float timeAtCurrentFrame = 0f;
		timeAtLastFrame = Time.realtimeSinceStartup;
		while (currentDistance > 0f)
		{
			timeAtCurrentFrame = Time.realtimeSinceStartup;
			float deltaTime = (timeAtCurrentFrame - timeAtLastFrame) * TimeHelper.timeScaleForIgnore;
			timeAtLastFrame = timeAtCurrentFrame;
			if (Time.timeScale > 0.1f)
			{
				break;
			}
			float num = Mathf.Min(currentBounceSpeed * deltaTime, currentDistance);
			this.position = new Vector3(this.position.x + this.bounceDirection.x * num, this.position.y, this.position.z + this.bounceDirection.z * num);
			currentDistance -= num;
			yield return new WaitForEndOfFrame();
		}
		yield return null;
		yield break;
	}

	/// <summary>
	/// Tints every cached sprite. changeImmediately also refreshes the panel and ends a running
	/// damage tint, so Update will not later reset the color to white.
	/// </summary>
	public void SetColorize(Color color, bool changeImmediately = false)
	{
		UISprite[] array = this.sprites;
		for (int i = 0; i < array.Length; i++)
		{
			UISprite uISprite = array[i];
			uISprite.color = color;
		}
		if (changeImmediately)
		{
			UIPanel component = this.panelAlpha.gameObject.GetComponent<UIPanel>();
			if (component != null)
			{
				component.Refresh();
			}
			this.isPlayColorize = false;
		}
	}

	/// <summary>
	/// Spawns a speech bubble from the GUI pool that follows the High socket, and records its label
	/// and background in the shout or normal fields. The background height grows 50 per extra line
	/// of label height: a relativeSize.y of 1 gives 142.77, and 3 gives 242.77.
	/// </summary>
	public void OnTalkActor(string msg, bool isShout = false)
	{
		string str = "TalkBox_NormalUI";

		if (isShout)
		{
			str = "TalkBox_ShoutUI";
		}
		UILabel uILabel = null;
		UISlicedSprite uISlicedSprite = null;
		GameObject talkObject = ResourceHelper.Load("Prefab/Effect/UI/" + str) as GameObject;
		Transform transform = PoolManager.Pools["GUI"].Spawn(talkObject.transform, Vector3.zero, Quaternion.identity);

		transform.GetComponent<SetWorldToScreenPoint>().Set(BattleSystem.Instance.GetBattleCamera().groundCamera.camera, BattleSystem.Instance.GetUICamera().camera, this.sockets[2].position, this.sockets[2], true);

		uILabel = transform.Search("labelScript").GetComponent<UILabel>();
		uISlicedSprite = transform.Search("imgBackground").GetComponent<UISlicedSprite>();
		if (isShout)
		{
			this.labelTalkShout = uILabel;
			this.imgShoutBG = uISlicedSprite;
		}
		else
		{
			this.labelTalk = uILabel;
			this.imgTalkBG = uISlicedSprite;
		}
		uILabel.text = msg;
		float y = 142.77f + (uILabel.relativeSize.y - 1f) * 50f;
		uISlicedSprite.transform.localScale = new Vector3(uISlicedSprite.transform.localScale.x, y, 1f);
		this.talkBox = transform.gameObject;
	}

	public void OnBattleTrigger(EBattleTrigger trigger, BattleActor triggerTarget, BattleActor triggerSender)
	{
		this.skillController.OnBattleTrigger(trigger, triggerTarget, triggerSender);
	}

	/// <summary>
	/// Mostly returns the current fields. AverDamage prefers CharInfo's Final values, then the data
	/// values, then the fields. Types not listed return 0.
	/// </summary>
	public float ReadDefaultStat(EReadDefaultStat type)
	{
		EReadDefaultStat eReadDefaultStat = type;
		switch (eReadDefaultStat)
		{
		case EReadDefaultStat.RDS_MinDamage:
			return (float)this.minDamage;
		case EReadDefaultStat.RDS_MaxDamage:
			return (float)this.maxDamage;
		case EReadDefaultStat.RDS_AverDamage:
			if (this.charInfo != null)
			{
				return (float)(this.charInfo.FinalMinDamage + this.charInfo.FinalMaxDamage) * 0.5f;
			}
			if (this.actorData != null)
			{
				return (float)(this.actorData.GetMIN_DAMAGE() + this.actorData.GetMAX_DAMAGE()) * 0.5f;
			}
			return (float)(this.minDamage + this.maxDamage) * 0.5f;
		case EReadDefaultStat.RDS_RandomDamage:
			// Int Random.Range excludes its upper bound, so the + 1 makes maxDamage reachable. For
			// example, 10 and 12 give 10, 11 or 12.
			return (float)UnityEngine.Random.Range(this.minDamage, this.maxDamage + 1);

		case EReadDefaultStat.RDS_MaxHp:
			return (float)this.maxHp;

		case EReadDefaultStat.RDS_CHitChance:
			return this.cHitChance;

		case EReadDefaultStat.RDS_CHitDamage:
			return this.cHitDamage;

		case EReadDefaultStat.RDS_Defence:
			return (float)this.defence;

		case EReadDefaultStat.RDS_DodgeValue:
			return (float)this.dodgeValue;

		case EReadDefaultStat.RDS_BlockChance:
			return this.blockChance;

		case EReadDefaultStat.RDS_HitValue:
			return (float)this.hitValue;

		case EReadDefaultStat.RDS_AtkCooltime:
			return (float)this.atkCoolTime;
		case EReadDefaultStat.RDS_AtkSpeed:
			return (float)this.atkSpeed;
		case EReadDefaultStat.RDS_MoveSpeed:
			return (float)this.moveSpeed;
		case EReadDefaultStat.RDS_LastDamage:
			return (float)this.lastAttackedDamage;
		case EReadDefaultStat.RDS_BlockDefenceRate:
			return (float)this.blockDefenceRate;
		}
		return 0f;
	}

	public float ReadCurrentStat(EReadCurrentStat type)
	{
		EReadCurrentStat eReadCurrentStat = type;
		switch (eReadCurrentStat)
		{
		case EReadCurrentStat.RCS_MinDamage:
			return (float)this.minDamage;
		case EReadCurrentStat.RCS_MaxDamage:
			return (float)this.maxDamage;
		case EReadCurrentStat.RCS_AverDamage:
			return (float)((double)(this.maxDamage + this.minDamage) * 0.5);
		case EReadCurrentStat.RCS_RandomDamage:
			return (float)UnityEngine.Random.Range(this.minDamage, this.maxDamage + 1);
		case EReadCurrentStat.RCS_MaxHp:
			return (float)this.maxHp;
		case EReadCurrentStat.RCS_CHitChance:
			return this.cHitChance;
		case EReadCurrentStat.RCS_CHitDamage:
			return this.cHitDamage;
		case EReadCurrentStat.RCS_Defence:
			return (float)this.defence;
		case EReadCurrentStat.RCS_DodgeValue:
			return (float)this.dodgeValue;
		case EReadCurrentStat.RCS_BlockChance:
			return this.blockChance;
		case EReadCurrentStat.RCS_HitValue:
			return (float)this.hitValue;
		case EReadCurrentStat.RCS_AtkCount:
			return (float)this.atkCount;
		case EReadCurrentStat.RCS_AtkCooltime:
			return (float)this.atkCoolTime;
		case EReadCurrentStat.RCS_AtkSpeed:
			return (float)this.atkSpeed;
		case EReadCurrentStat.RCS_MoveSpeed:
			return (float)this.moveSpeed;
		case EReadCurrentStat.RCS_Hp:
			return (float)this.hp;
		case EReadCurrentStat.RCS_HpRate:
			// With maxHp at 0, this float division yields NaN or infinity rather than throwing.
			return (float)this.hp / (float)this.maxHp;
		case EReadCurrentStat.RCS_SpendHp:
			return (float)(this.maxHp - this.hp);
		case EReadCurrentStat.RCS_LastDamage:
			return (float)this.lastAttackedDamage;
		case EReadCurrentStat.RCS_StrongChance:
			return this.strongChance;
		case EReadCurrentStat.RCS_BlockDefenceRate:
			return this.blockDefenceRate;
		case EReadCurrentStat.RCS_DamageReduceRate:
			return this.damageReduceRate;
		case EReadCurrentStat.RCS_ComboAtkChance:
			return this.comboAtkChance;

		case EReadCurrentStat.RCS_StunAtkChance:
			return this.stunAtkChance;

		case EReadCurrentStat.RCS_PlusHealRate:
			return this.plusHealRate;
		}
		return 0f;
	}

	/// <summary>
	/// Adds to current stats. Integer stats truncate the value toward zero, so 2.7 adds 2 and −2.7
	/// subtracts 2. Defence never drops below 0, and types not listed are ignored.
	/// </summary>
	public void AddCurrentStat(EAppliableStat type, float value)
	{
		EAppliableStat eAppliableStat = type;
		switch (eAppliableStat)
		{
		case EAppliableStat.AS_MinDamage:
			this.minDamage += (int)value;
			break;
		case EAppliableStat.AS_MaxDamage:
			this.maxDamage += (int)value;
			break;
		case EAppliableStat.AS_AverDamage:
			this.minDamage += (int)value;
			this.maxDamage += (int)value;
			break;
		case EAppliableStat.AS_MaxHp:
		{
			int num = (int)value;
			// Positive gains raise hp by the same amount, and hp is then capped at the new
			// maximum. For example, 800/1000 with +200 becomes 1000/1200, while 800/1000 with −300
			// becomes 800/700 capped to 700.
			this.maxHp += (int)value;
			if (value > 0f)
			{
				this.hp += (int)value;
			}
			this.hp = Mathf.Min(this.hp, this.maxHp);
			break;
		}
		case EAppliableStat.AS_HitValue:
			this.hitValue += (int)value;
			break;
		case EAppliableStat.AS_DodgeValue:
			this.dodgeValue += (int)value;
			break;
		case EAppliableStat.AS_BlockChance:
			this.blockChance += value;
			break;
		case EAppliableStat.AS_CHitChance:
			this.cHitChance += value;
			break;
		case EAppliableStat.AS_CHitDamage:
			this.cHitDamage += value;
			break;
		case EAppliableStat.AS_Defence:
			this.defence += (int)value;
			if (this.defence < 0)
			{
				this.defence = 0;
			}
			break;
		case EAppliableStat.AS_AtkCount:
			this.atkCount += (int)value;
			break;
		case EAppliableStat.AS_AtkCooltime:
			this.atkCoolTime += value;
			break;
		case EAppliableStat.AS_AtkSpeed:
			this.atkSpeed += value;
			break;
		case EAppliableStat.AS_MoveSpeed:
			this.moveSpeed += value;
			break;
		case EAppliableStat.AS_BlockDefenceRate:
			this.blockDefenceRate += value;
			break;
		case EAppliableStat.AS_BlockDefencePlusRate:
			this.plusBlockDefenceRate += value;
			break;
		case EAppliableStat.AS_SkillCooltime:
			// Goes through the property so running skill cooldowns shift by the same amount.
			this.DecreseSkillCooltime += value;
			break;
		case EAppliableStat.AS_KnockbackAtkChance:
			this.knockbackAtkChance += value;
			break;
		case EAppliableStat.AS_StunAtkChance:
			this.stunAtkChance += value;
			break;
		case EAppliableStat.AS_PlusHealRate:
			this.plusHealRate += value;
			break;
		case EAppliableStat.AS_StrongChance:
			this.strongChance += value;
			break;
		case EAppliableStat.AS_ComboAtkChance:
			this.comboAtkChance += value;
			break;
		case EAppliableStat.AS_DamageReduceRate:
			this.damageReduceRate += value;
			break;
		}
	}

	/// <summary>
	/// Spawns a UI effect from the GUI pool and plays its sound. A missing SetWorldToScreenPoint is
	/// added, and the effect is projected from the ground camera at the socket. Returns null when
	/// the prefab is missing.
	/// </summary>
	public Transform SpawnUIEffect(string name, ESocketId socket, bool followTarget = false)
	{
		GameObject effectObject = ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject;
		if (effectObject != null)
		{
			Transform transform = PoolManager.Pools["GUI"].Spawn(effectObject.transform, Vector3.zero, Quaternion.identity);
			SoundController.PlayObjectSound(transform);
			if (transform.GetComponent<SetWorldToScreenPoint>() == null)
			{
				transform.gameObject.AddComponent<SetWorldToScreenPoint>();
			}
			transform.GetComponent<SetWorldToScreenPoint>().Set(BattleSystem.Instance.GetBattleCamera().groundCamera.camera, BattleSystem.Instance.GetUICamera().camera, this.sockets[(int)socket].position, this.sockets[(int)socket], followTarget);
			return transform;
		}
		return null;
	}

	/// <summary>
	/// Spawns a Play effect. With followCamera it follows the battle camera in x only. A
	/// SpawnTargetTransform marker moves it to the first skill target. Its particle system is
	/// restarted, and its PrefabGenerator_OnActive children ignore time scale. Returns null after
	/// logging when the prefab is missing.
	/// </summary>
	public Transform SpawnScreenEffect(string name, bool followCamera)
	{
		GameObject gameObject = ResourceHelper.Load("Prefab/Effect/Play/" + name) as GameObject;
		if (gameObject != null)
		{
			Transform transform = PoolManager.Pools[this.effectPoolName].Spawn(gameObject.transform, Vector3.zero, Quaternion.identity);
			SoundController.PlayObjectSound(transform);
			if (followCamera)
			{
				FollowTransform followTransform = transform.GetComponent<FollowTransform>();
				if (followTransform == null)
				{
					followTransform = transform.gameObject.AddComponent<FollowTransform>();
				}
				followTransform.target = BattleSystem.Instance.GetBattleCamera().transform;
				followTransform.ignoreY = true;
				followTransform.ignoreZ = true;
			}
			SpawnTargetTransform component = transform.GetComponent<SpawnTargetTransform>();
			if (component != null && this.skillTargets.Length > 0)
			{
				transform.transform.position = this.skillTargets[0].position;
			}
			ParticleSystem particleSystem = transform.GetComponent<ParticleSystem>();
			if (particleSystem != null)
			{
				particleSystem.Stop();
				particleSystem.Play();
			}
			PrefabGenerator_OnActive[] componentsInChildren = transform.GetComponentsInChildren<PrefabGenerator_OnActive>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				PrefabGenerator_OnActive prefabGenerator_OnActive = componentsInChildren[i];
				prefabGenerator_OnActive.ignoreTimeScale = true;
			}
			// Below a time scale of 0.1, particles are switched to ignore time scale so the effect
			// still plays during slow motion.
			if (Time.timeScale < 0.1f)
			{
				transform.SetIgnoreTimeScaleParticle(true);
			}
			else
			{
				transform.SetIgnoreTimeScaleParticle(false);
			}
			transform.gameObject.ChangeLayersRecursively(LayerMask.LayerToName(base.gameObject.layer));
			return transform;
		}
		else
		{
			Debug.LogError("Not Exist Effect : Prefab/Effect/Play/" + name);
		}
		return null;
	}

	/// <summary>
	/// Returns null for an empty name, a missing prefab or a missing socket. ESocketId.Max means no
	/// socket, and the effect spawns at the origin. The effect takes this actor's layer and
	/// rotation unless ignoreRotaion, and mirrors itself through MirrorLeft, MirrorRight and State
	/// children.
	/// </summary>
	public virtual Transform SpawnEffect(string name, ESocketId id, bool followSocket = false, bool ignoreRotaion = false, bool ignoreScale = false, bool isUI = false)
	{
		if(String.IsNullOrEmpty(name)) return null;

		GameObject original = null;
		if (!isUI)
		{
			original = (ResourceHelper.Load("Prefab/Effect/Play/" + name) as GameObject);
		}
		else
		{
			original = (ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject);
		}
		if (original != null)
		{
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			Transform transform = null;
			if (id == ESocketId.Max)
			{
				transform = null;
			}
			else
			{
				transform = this.sockets[(int)id];
				if (transform == null)
				{
					Debug.LogError("Not Exist Socket ID " + id.ToString() + " , Actor Name : " + base.name + ", Animation Name : " + this.animPlayer.GetCurrentAnimation().ToString());
					return null;
				}
				position = transform.position;
				rotation = transform.rotation;
			}
			Transform transform2 = PoolManager.Pools[this.effectPoolName].Spawn(original.transform, position, rotation);
			SoundController.PlayObjectSound(transform2);
			SpawnSocketPosition component = transform2.GetComponent<SpawnSocketPosition>();
			if (component != null)
			{
				// A SpawnSocketPosition component on the effect replaces the requested socket, for
				// both position and follow target, when that socket exists.
				transform = this.sockets[(int)component.id];
				if (transform != null)
				{
					position = transform.position;
					rotation = transform.rotation;
				}
			}
			if (followSocket)
			{
				FollowTransform followTransform = transform2.GetComponent<FollowTransform>();
				if (followTransform == null)
				{
					followTransform = transform2.gameObject.AddComponent<FollowTransform>();
				}
				followTransform.ignoreX = false;
				followTransform.ignoreY = false;
				followTransform.ignoreZ = false;
				if (transform != null)
				{
					followTransform.target = transform;
				}
			}
			else
			{
				// Without following, any FollowTransform the instance carries, from its prefab or
				// an earlier followed spawn of the same pooled object, is destroyed so the effect
				// stays where it spawned.
				FollowTransform component2 = transform2.GetComponent<FollowTransform>();
				if (component2 != null)
				{
					UnityEngine.Object.Destroy(component2);
				}
			}
			ShakeBattleCameraOnActive component3 = transform2.GetComponent<ShakeBattleCameraOnActive>();
			if (component3 != null)
			{
				component3.owner = this;
			}
			// Local position is zeroed before the world position is set from the socket.
			transform2.localPosition = Vector3.zero;
			transform2.position = position;
			if (ignoreRotaion)
			{
				transform2.rotation = Quaternion.identity;
			}
			else
			{
				transform2.rotation = base.gameObject.transform.rotation;
			}

			if (ignoreScale)
			{
				transform2.localScale = Vector3.one;
			}
			if (Time.timeScale < 0.1f)
			{
				transform2.SetIgnoreTimeScaleParticle(true);
			}
			else
			{
				transform2.SetIgnoreTimeScaleParticle(false);
			}
			transform2.gameObject.ChangeLayersRecursively(LayerMask.LayerToName(base.gameObject.layer));
			// TargetColorOn and TargetColorOff tweens are pointed at this actor, and the Off child
			// starts inactive.
			Transform transform3 = transform2.Search("TargetColorOn");
			if (transform3 != null)
			{
				TweenColorChildren component4 = transform3.GetComponent<TweenColorChildren>();
				if (component4 != null)
				{
					component4.applyTarget = base.gameObject;
				}
			}
			Transform transform4 = transform2.Search("TargetColorOff");
			if (transform4 != null)
			{
				TweenColorChildren component5 = transform4.GetComponent<TweenColorChildren>();
				if (component5 != null)
				{
					component5.applyTarget = base.gameObject;
				}
				transform4.gameObject.SetActive(false);
			}

			Transform transform5 = transform2.Search("MirrorLeft");
			Transform transform6 = transform2.Search("MirrorRight");

			// Facing left copies MirrorLeft's local rotation and facing right copies
			// MirrorRight's, so MirrorRight must exist whenever MirrorLeft does.
			if (transform5 != null)
			{
				if (this.currentDirection == EActorDirection.Left)
				{
					transform2.localRotation = transform5.localRotation;
				}
				else
				{
					transform2.localRotation = transform6.localRotation;
				}
			}

			Transform transform7 = transform2.Search("State");
			if (transform7 != null)
			{
				XSUIState component6 = transform7.GetComponent<XSUIState>();
				if (component6 != null)
				{
					// The State entry is chosen opposite to the facing: "Right" when facing left,
					// and "Left" when facing right.
					if (this.currentDirection == EActorDirection.Left)
					{
						component6.SetActive("Right");
					}
					else
					{
						component6.SetActive("Left");
					}
				}
			}

			// Every AudioSource in the instance, inactive ones included, is re-enabled on each
			// spawn.
			AudioSource[] componentsInChildren = transform2.GetComponentsInChildren<AudioSource>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				AudioSource audioSource = componentsInChildren[i];
				audioSource.enabled = true;
			}
			return transform2;
		}
		Debug.LogError("Not Exist Effect : " + name);
		return null;
	}

	/// <summary>
	/// The socket is given directly, and a null socket spawns at the origin. Unlike the ESocketId
	/// overload, there is no SpawnSocketPosition lookup, and a missing prefab returns null without
	/// a log. Scale copies socket.localScale unless ignoreScale is set, so the socket must then be
	/// non-null.
	/// </summary>
	public Transform SpawnEffect(string name, Transform socket, bool followSocket, bool ignoreRotaion, bool ignoreScale, bool isUI = false)
	{
		GameObject original = null;
		if (!isUI)
		{
			original = (ResourceHelper.Load("Prefab/Effect/Play/" + name) as GameObject);
		}
		else
		{
			original = (ResourceHelper.Load("Prefab/Effect/UI/" + name) as GameObject);
		}
		if (original != null)
		{
			if (PoolManager.Pools[this.effectPoolName] == null)
			{
				Debug.LogError("Not Exist PoolName : " + this.effectPoolName);
				return null;
			}
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			if (socket != null)
			{
				position = socket.position;
				rotation = socket.rotation;
			}
			Transform transform = PoolManager.Pools[this.effectPoolName].Spawn(original.transform, position, rotation);
			SoundController.PlayObjectSound(transform);
			if (followSocket)
			{
				FollowTransform followTransform = transform.GetComponent<FollowTransform>();
				if (followTransform == null)
				{
					followTransform = transform.gameObject.AddComponent<FollowTransform>();
				}
				followTransform.ignoreX = false;
				followTransform.ignoreY = false;
				followTransform.ignoreZ = false;
				followTransform.target = socket;
			}
			else
			{
				FollowTransform component = transform.GetComponent<FollowTransform>();
				if (component != null)
				{
					UnityEngine.Object.Destroy(component);
				}
			}
			ShakeBattleCameraOnActive component2 = transform.GetComponent<ShakeBattleCameraOnActive>();
			if (component2 != null)
			{
				component2.owner = this;
			}
			transform.localPosition = Vector3.zero;
			transform.position = position;
			if (ignoreRotaion)
			{
				transform.rotation = Quaternion.identity;
			}
			else
			{
				transform.rotation = base.gameObject.transform.rotation;
			}
			if (ignoreScale)
			{
				transform.localScale = Vector3.one;
			}
			else
			{
				transform.localScale = socket.localScale;
			}
			if (Time.timeScale < 0.1f)
			{
				transform.SetIgnoreTimeScaleParticle(true);
			}
			else
			{
				transform.SetIgnoreTimeScaleParticle(false);
			}

			Transform transform6 = transform.Search("MirrorLeft");
			Transform transform7 = transform.Search("MirrorRight");

			if (transform6 != null)
			{
				if (this.currentDirection == EActorDirection.Left)
				{
					transform.localRotation = transform6.localRotation;
				}
				else
				{
					transform.localRotation = transform7.localRotation;
				}
			}

			Transform transform2 = transform.Search("TargetColorOn");
			if (transform2 != null)
			{
				TweenColorChildren component3 = transform2.GetComponent<TweenColorChildren>();
				if (component3 != null)
				{
					component3.applyTarget = base.gameObject;
				}
			}
			Transform transform3 = transform.Search("TargetColorOff");
			if (transform3 != null)
			{
				transform3.gameObject.SetActive(false);
			}

			Transform transform4 = transform.Search("State");
			if (transform4 != null)
			{
				XSUIState component4 = transform4.GetComponent<XSUIState>();
				if (component4 != null)
				{
					Debug.LogError(this.currentDirection);
					if (this.currentDirection == EActorDirection.Left)
					{
						component4.SetActive("Right");
					}
					else
					{
						component4.SetActive("Left");
					}
				}
			}

			AudioSource[] componentsInChildren = transform.GetComponentsInChildren<AudioSource>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				AudioSource audioSource = componentsInChildren[i];
				audioSource.enabled = true;
			}
			transform.gameObject.ChangeLayersRecursively(LayerMask.LayerToName(base.gameObject.layer));
			return transform;
		}
		return null;
	}

	/// <summary>
	/// Spawns a following effect and then ignores x and y, so it follows the socket only in z and
	/// keeps its spawn x and y. The effect must exist, because the result is dereferenced without a
	/// check.
	/// </summary>
	public Transform SpawnEffectFollowZ(string name, ESocketId id, bool ignoreRotaion, bool ignoreScale, bool isUI = false)
	{
		Transform transform = this.SpawnEffect(name, id, true, ignoreRotaion, ignoreScale, isUI);
		FollowTransform component = transform.GetComponent<FollowTransform>();
		if (component != null)
		{
			component.ignoreX = true;
			component.ignoreY = true;
		}
		return transform;
	}

	/// <summary>
	/// Spawns at the socket's world position with identity rotation and unit scale, and gives this
	/// actor as the owner of any camera shake. An empty name is logged and returns null; a missing
	/// socket is logged before its position is read.
	/// </summary>
	public Transform SpawnProjectile(string name, ESocketId id)
	{
		if (string.IsNullOrEmpty(name))
		{
			Debug.LogError("SpawnProjectile is Empty " + base.name + ", animationName : " + this.animPlayer.GetCurrentAnimation().ToString());
			return null;
		}
		GameObject projectileObject = ResourceHelper.Load("Prefab/Effect/Projectile/" + name) as GameObject;
		if (projectileObject != null)
		{
			Transform transform = this.sockets[(int)id];
			Transform transform2 = PoolManager.Pools[this.effectPoolName].Spawn(projectileObject.transform);
			SoundController.PlayObjectSound(transform2);
			transform2.localRotation = Quaternion.identity;
			transform2.localScale = Vector3.one;
			transform2.localPosition = Vector3.zero;
			if (transform == null)
			{
				Debug.LogError(base.name + " Not Exist Socket : " + id.ToString());
			}
			transform2.position = transform.position;
			AudioSource[] componentsInChildren = transform2.GetComponentsInChildren<AudioSource>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				AudioSource audioSource = componentsInChildren[i];
				audioSource.enabled = true;
			}
			ShakeBattleCameraOnActive component = transform2.GetComponent<ShakeBattleCameraOnActive>();
			if (component != null)
			{
				component.owner = this;
			}
			transform2.gameObject.ChangeLayersRecursively(LayerMask.LayerToName(base.gameObject.layer));
			return transform2;
		}
		return null;
	}


	/// <summary>
	/// Base for the nested states; each holds the actor it drives.
	/// </summary>
	public class StateBase : FSMState
	{
		public BattleActor owner;

		public StateBase(BattleActor battleActor)
		{
			this.owner = battleActor;
		}
	}

	/// <summary>
	/// Pre-battle pose: a looping Idle animation, idle face, and isReadyForBattle raised again.
	/// </summary>
	public class StateReady : BattleActor.StateBase
	{
		public StateReady(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			owner.animPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, true, true, true, false, 1f, false);
			this.owner.faceAnimation.Play(EFaceAnimation.Idle);
			this.owner.SetAttackState(false);
			this.owner.isReadyForBattle = true;
		}
	}

	/// <summary>
	/// Lerps from the entry position to movePoint times scaleFactor over 1.5 seconds of scaled
	/// time, facing the direction of travel. For example, from x 0 to x 6 it is at x 3 after 0.75
	/// seconds. It then goes to Idle in a playable battle and back to Ready otherwise.
	/// </summary>
	public class StateMoveToPoint : BattleActor.StateBase
	{
		protected Vector3 currentPos;

		protected Vector3 moveToPos;

		protected float currentTime;

		protected float moveTime = 1.5f;

		public StateMoveToPoint(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.owner.animPlayer.PlayAnimaion(ECharAnimation.Run, false, true, false, true, true, false, 1f, false);
			this.owner.faceAnimation.Play(EFaceAnimation.Idle);
			this.currentPos = this.owner.position;
			this.moveToPos = this.owner.movePoint * this.owner.scaleFactor;
			this.owner.RotateDirection((this.currentPos.x <= this.moveToPos.x) ? EActorDirection.Right : EActorDirection.Left);
			this.currentTime = 0f;
		}

		public override void Exit(string nextState)
		{
		}

		public override void Update()
		{
			this.currentTime += Time.deltaTime;
			Vector3 position = Vector3.zero;
			position.x = Mathf.Lerp(this.currentPos.x, this.moveToPos.x, this.currentTime / this.moveTime);
			position.y = Mathf.Lerp(this.currentPos.y, this.moveToPos.y, this.currentTime / this.moveTime);
			position.z = Mathf.Lerp(this.currentPos.z, this.moveToPos.z, this.currentTime / this.moveTime);
			this.owner.position = position;
			if (this.currentTime / this.moveTime >= 1f)
			{
				if (!BattleSystem.Instance.IsPlayableBattle)
				{
					this.owner.ChangeState("Ready");
				}
				else
				{
					this.owner.ChangeState("Idle");
				}
				return;
			}
		}
	}

	/// <summary>
	/// Idle loop with three sub-states. IDLE waits for the attack timer. WALK creeps toward the
	/// target while this actor is the opposing side's common target but out of reach. BACKSTEP
	/// retreats when it is too far past its ideal spot.
	/// </summary>
	public class StateIdle : BattleActor.StateBase
	{
		public enum STATE
		{
			IDLE,
			BACKSTEP,
			WALK
		}

		protected const float approachOffset = 0.49f;

		private BattleActor.StateIdle.STATE state;

		/// <summary>
		/// A backstep is allowed only while this is true. Update counts applyBackstepTime down and
		/// re-enables it once the time drops below zero.
		/// </summary>
		private bool isApplyBackstep;

		private float applyBackstepTime;

		private BattleActor target;

		private float moveSpeedRate = 1f;

		public StateIdle(BattleActor owner) : base(owner)
		{
		}

		/// <summary>
		/// With a living target it picks WALK, IDLE or BACKSTEP in that order of checks. Otherwise
		/// it asks BattleSystem to change the common target and idles. The skill lock is released
		/// on every entry.
		/// </summary>
		public override void Enter(string prevState)
		{
			this.target = this.owner.targetActor;
			this.owner.ignoreBounceState = false;
			this.owner.SetAttackState(false);
			if (this.target != null && this.target.isAlive)
			{
				if (this.IsNeedApproach())
				{
					this.ChangeState(BattleActor.StateIdle.STATE.WALK);
				}
				else if (!this.IsNeedBackStep())
				{
					this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
				}
				else
				{
					this.ChangeState(BattleActor.StateIdle.STATE.BACKSTEP);
				}
			}
			else
			{
				BattleSystem.Instance.OnChangeCommonTarget(this.owner);
				this.target = this.owner.targetActor;
				this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
			}
			this.isApplyBackstep = true;
			this.owner.faceAnimation.Play(EFaceAnimation.Idle);
			BattleSystem.Instance.OnPlaySkillLockOff(this.owner);
		}

		/// <summary>
		/// An ally needs to approach when x &lt; targetX − AtkRange − 0.49, and an enemy when x
		/// &gt; targetX + AtkRange + 0.49. For example, a target at 10 with range 2 makes an ally
		/// walk while below 7.51.
		/// </summary>
		protected bool IsNeedApproach()
		{
			if (this.target == null)
			{
				return false;
			}
			if (this.owner.isReadyForBattle)
			{
				return false;
			}
			BattleActor commonTargetBySide = BattleSystem.Instance.GetCommonTargetBySide(this.owner.actorSide != EActorSide.Ally ? EActorSide.Ally : EActorSide.Enemy);
			if (commonTargetBySide != this.owner)
			{
				return false;
			}
			float x;
			if (this.target is BattleActorRaidMonster)
			{
				Vector3 raidAttackPosition = BattleSystemRaid.Instance.GetRaidAttackPosition(this.owner);
				x = raidAttackPosition.x;
			}
			else
			{
				x = this.target.position.x;
			}
			bool flag = false;
			if (this.owner.actorSide == EActorSide.Ally)
			{
				if (this.owner.position.x < x - this.owner.AtkRange - 0.49f)
				{
					flag = true;
				}
			}
			else if (this.owner.actorSide == EActorSide.Enemy && this.owner.position.x > x + this.owner.AtkRange + 0.49f)
			{
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// There is no backstep within 1 unit of the actor's own edge, checked on localPosition
		/// against unscaled limits. A Tanker steps back once 0.3 past the target. Other roles step
		/// back once past targetX − AtkRange + 1 for allies, which is 8 with a target at 10 and
		/// range 3.
		/// </summary>
		protected bool IsNeedBackStep()
		{
			if (this.target == null)
			{
				return false;
			}
			if (!this.isApplyBackstep)
			{
				return false;
			}
			float num;
			if (this.target is BattleActorRaidMonster)
			{
				Vector3 raidAttackPosition = BattleSystemRaid.Instance.GetRaidAttackPosition(this.owner);
				num = raidAttackPosition.x;
			}
			else
			{
				num = this.target.position.x;
			}
			bool flag = false;
			if (this.owner.actorSide == EActorSide.Ally)
			{
				if (this.owner.transform.localPosition.x <= (float)BattleSystem.Instance.battleBound.LIMIT_LEFT_X + 1f)
				{
					return false;
				}
			}
			else if (this.owner.actorSide == EActorSide.Enemy)
			{
				if (this.owner.transform.localPosition.x >= (float)BattleSystem.Instance.battleBound.LIMIT_RIGHT_X - 1f)
				{
					return false;
				}
			}
			if (this.owner.roleType == ERole.Tanker)
			{
				float num2 = 0.3f;
				if (this.owner.actorSide == EActorSide.Ally)
				{
					if (this.owner.position.x > num + num2)
					{
						flag = true;
					}
				}
				else if (this.owner.actorSide == EActorSide.Enemy && this.owner.position.x < num - num2)
				{
					flag = true;
				}
			}
			else
			{
				float num3 = 1f;
				if (this.owner.actorSide == EActorSide.Ally)
				{
					if (this.owner.position.x > num - this.owner.AtkRange + num3)
					{
						flag = true;
					}
				}
				else if (this.owner.actorSide == EActorSide.Enemy && this.owner.position.x < num + this.owner.AtkRange - num3)
				{
					flag = true;
				}
			}
			return flag;
		}

		protected void ChangeState(BattleActor.StateIdle.STATE s)
		{
			switch (s)
			{
			case BattleActor.StateIdle.STATE.IDLE:
				if (BattleSystem.Instance.IsPlayableBattle)
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.AttackIdle, false, true, true, true, true, true, 1f, false);
				}
				else
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, true, true, true, true, 1f, false);
				}
				break;
			case BattleActor.StateIdle.STATE.WALK:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.Walk, false, true, true, true, true, true, 1f, false);
				break;
			case BattleActor.StateIdle.STATE.BACKSTEP:
				// Before a backstep the actor faces its front, so the clip moves it away from the
				// enemy side.
				if (this.owner.actorSide == EActorSide.Ally)
				{
					this.owner.RotateDirection(EActorDirection.Right);
				}
				else
				{
					this.owner.RotateDirection(EActorDirection.Left);
				}
				if (!this.owner.animPlayer.PlayAnimaion(ECharAnimation.BackStep, false, false, true, true, true, true, 1f, false))
				{
					this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
				}
				break;
			}
			this.state = s;
		}

		/// <summary>
		/// Checks run in order: dead goes to Dead, a non-playable battle does nothing, all enemies
		/// dead forces IDLE, then backstep recovery, the attack timer and retargeting. The
		/// sub-state logic runs last.
		/// </summary>
		public override void Update()
		{
			if (!this.owner.isAlive)
			{
				this.owner.ForceChangeState("Dead");
				return;
			}
			if (!BattleSystem.Instance.IsPlayableBattle)
			{
				return;
			}
			if (BattleSystem.Instance.IsDeadAllEnemy())
			{
				if (this.state != BattleActor.StateIdle.STATE.IDLE)
				{
					this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
				}
				return;
			}
			if (!this.isApplyBackstep)
			{
				this.applyBackstepTime -= Time.deltaTime;
				if (this.applyBackstepTime < 0f)
				{
					this.isApplyBackstep = true;
				}
			}
			this.owner.UpdateAttackTimer(Time.deltaTime);
			if (this.owner.targetActor == null || this.owner.targetActor.isDie)
			{
				this.owner.UpdateNextTarget();
				this.target = this.owner.targetActor;
				if (this.target == null)
				{
					if (this.state != BattleActor.StateIdle.STATE.IDLE)
					{
						this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
					}
					return;
				}
			}
			switch (this.state)
			{
			case BattleActor.StateIdle.STATE.IDLE:
				// A charged timer clears isReadyForBattle, then a backstep takes priority, then
				// Attack when in range, and otherwise MoveToTarget.
				if (this.owner.atkTimer >= this.owner.atkCoolTime)
				{
					this.owner.isReadyForBattle = false;
					if (this.IsNeedBackStep())
					{
						this.ChangeState(BattleActor.StateIdle.STATE.BACKSTEP);
					}
					else if (this.owner.IsPossibleAttack(this.owner.targetActor, this.owner.AtkRange))
					{
						this.owner.ChangeState("Attack");
					}
					else
					{
						this.owner.ChangeState("MoveToTarget");
					}
				}
				else if (this.IsNeedBackStep())
				{
					this.ChangeState(BattleActor.StateIdle.STATE.BACKSTEP);
				}
				else if (this.IsNeedApproach())
				{
					this.ChangeState(BattleActor.StateIdle.STATE.WALK);
				}
				break;
			case BattleActor.StateIdle.STATE.WALK:
				if (this.owner.atkTimer >= this.owner.atkCoolTime)
				{
					this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
				}
				else if (!this.IsNeedApproach())
				{
					this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
				}
				else
				{
					// WALK moves at base speed (rate 1) along x: positive for allies and negative
					// for enemies.
					float num = 1f;
					if (this.owner.actorSide == EActorSide.Enemy)
					{
						num = -1f;
					}
					float x = this.owner.position.x + num * this.owner.moveSpeed * this.moveSpeedRate * Time.deltaTime;
					this.owner.position = new Vector3(x, this.owner.position.y, this.owner.position.z);
				}
				break;
			case BattleActor.StateIdle.STATE.BACKSTEP:
				if (!this.owner.animPlayer.animation.isPlaying)
				{
					this.ChangeState(BattleActor.StateIdle.STATE.IDLE);
					return;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Runs at 2.5 times speed for melee actors and walks at 1 times otherwise. FixedUpdate steps
	/// toward the target and enters Attack once within AtkRange. A dead target, or one whose
	/// enableAttack refuses, sends the actor back to Idle.
	/// </summary>
	public class StateMoveToTarget : BattleActor.StateBase
	{
		private const float DASH_ATTACKABLE_RANGE = 8f;

		private const float DASH_ATTACK_RANGE = 3.8f;

		private const float RUNABLE_RANGE = 6f;

		private bool isDashAttack;

		private bool isRun;

		private BattleActor target;

		private bool isHeal;

		private float deltaTime;

		private float moveSpeedRate = 1f;

		public StateMoveToTarget(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.target = this.owner.targetActor;
			ERelativity targetRelativity = this.owner.targetRelativity;
			if (this.target != null)
			{
				this.isRun = false;
				if (this.owner.isMeleeAttacker)
				{
					this.isRun = true;
				}
				if (this.isRun)
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.Run, false, true, false, true, true, false, 1f, false);
					this.moveSpeedRate = 2.5f;
				}
				else
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.Walk, false, true, false, true, true, false, 1f, false);
					this.moveSpeedRate = 1f;
				}
			}
			this.owner.faceAnimation.Play(EFaceAnimation.Idle);
			this.deltaTime = 0f;
		}

		public override void FixedUpdate()
		{
			if (!this.owner.isAlive)
			{
				this.owner.ForceChangeState("Dead");
				return;
			}
			if (this.target == null || this.target.isDie)
			{
				this.owner.ChangeState("Idle");
				return;
			}
			if (!this.target.enableAttack(this.owner))
			{
				this.owner.ChangeState("Idle");
				return;
			}
			float range = this.owner.AtkRange;
			float num = this.owner.ProcessMoveToTarget(this.target, this.deltaTime, this.moveSpeedRate);
			// A return below 0.01 also covers being past the target, so an actor that overshoots
			// goes straight to Attack.
			if (Mathf.Abs(num) < 0.01f || this.owner.IsPossibleAttack(this.owner.targetActor, range))
			{
				this.owner.ChangeState("Attack");
				return;
			}
			this.deltaTime = Time.fixedDeltaTime;
		}

		public override void Update()
		{
		}
	}

	/// <summary>
	/// For the main active skill it highlights targets, dashes within APPLY_RANGE of the first
	/// target, plays the skill clip, applies the skill if no animation event did, and returns to
	/// Idle. Other skills show their name in a shout bubble and go straight to the clip.
	/// </summary>
	public class StateInvokeSkill : BattleActor.StateBase
	{
		public enum EState
		{
			NONE,
			VIEW_TARGETS,
			MOVE,
			INVORKE
		}

		private const float DEF_APPLY_SKILLTIME = 1f;

		private BattleActor.StateInvokeSkill.EState state;

		private BattleActor[] targets;

		private float lastRealTime;

		private bool isAnimationSkill;

		private DataSkill dataSkill;

		private bool isAreaSkill;

		private float skillMoveSpeed = 12f;

		public StateInvokeSkill(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.state = BattleActor.StateInvokeSkill.EState.NONE;
			// Without a cast skill there is nothing to invoke, so the actor returns to Idle.
			if (this.owner.castedSkill == null)
			{
				Debug.LogError("invoke skill enter :: owner.castedSkill is null!");
				this.owner.ChangeState("Idle");
				return;
			}
			this.dataSkill = DataSkill.GetByID(this.owner.castedSkill.id);
			this.owner.ignoreDamageState = true;
			if (this.owner.IsCastedMainActiveSkill())
			{
				this.targets = this.owner.skillTargets;
				this.owner.faceAnimation.Play(EFaceAnimation.Idle);
				BattleSystem.Instance.PlaySkillOn(this.owner, this.dataSkill, this.owner.animPlayer.isNeedFocusSkillAnimation);
				this.lastRealTime = Time.realtimeSinceStartup;
				this.owner.isApplySkill = false;
				this.isAnimationSkill = false;
				if (this.dataSkill.GetADD_TARGET_NUM() <= 0)
				{
					this.isAreaSkill = false;
				}
				else
				{
					this.isAreaSkill = true;
				}
				this.ChangeState(BattleActor.StateInvokeSkill.EState.VIEW_TARGETS);
				this.owner.hitEventCount = 0;
			}
			else
			{
				this.owner.OnTalkActor(this.dataSkill.GetNAME(), true);
				this.ChangeState(BattleActor.StateInvokeSkill.EState.INVORKE);
			}
		}

		/// <summary>
		/// StopAllCoroutines ends every coroutine running on this actor, including pause and
		/// attack-hold coroutines. Damage protection and the battle-wide skill presentation are
		/// switched off.
		/// </summary>
		public override void Exit(string nextState)
		{
			this.owner.StopAllCoroutines();
			this.owner.ignoreDamageState = false;
			BattleSystem.Instance.PlaySkillOff(this.owner);
		}

		/// <summary>
		/// Picks the skill clip by the skill's slot index. Raid battles always use it; elsewhere
		/// fever uses Skill01_A when a fever clip exists. With a negative index no clip is played.
		/// </summary>
		protected void OnPlayInvorkeAnimation()
		{
			int indexBySkill = this.owner.skillController.GetIndexBySkill(this.dataSkill.GetID());
			EquipSkill skillByIndex = this.owner.skillController.GetSkillByIndex(indexBySkill);
			if (indexBySkill >= 0)
			{
				if (BattleSystem.Instance is BattleSystemRaid)
				{
					this.isAnimationSkill = this.owner.animPlayer.PlayAnimaion(this.owner.animPlayer.GetSkillAnimNameByIndex(indexBySkill), false, false, true, true, true, false, 1f, true);
				}
				else if (skillByIndex.isFever && this.owner.animPlayer.IsExistFeverAnimation())
				{
					this.isAnimationSkill = this.owner.animPlayer.PlayAnimaion(ECharAnimation.Skill01_A, false, false, true, true, true, false, 1f, true);
				}
				else
				{
					this.isAnimationSkill = this.owner.animPlayer.PlayAnimaion(this.owner.animPlayer.GetSkillAnimNameByIndex(indexBySkill), false, false, true, true, true, false, 1f, true);
				}
			}
		}

		/// <summary>
		/// Moves every target, and its HP bar when it has one, onto the caster's layer. APPLY_TYPE
		/// 7 uses areaSkillTargets when present.
		/// </summary>
		protected void OnViewingTargets()
		{
			if (this.dataSkill.GetAPPLY_TYPE() == 7u)
			{
				if (this.owner.areaSkillTargets == null)
				{
					Debug.LogError("[ERROR] NOT EXIST owner.areaSkillTargets == null" + this.dataSkill.GetNAME() + " owner :" + this.owner.name);
				}
				else
				{
					this.targets = this.owner.areaSkillTargets;
				}
			}
			if (this.targets != null)
			{
				for (int i = 0; i < this.targets.Length; i++)
				{
					this.targets[i].gameObject.ChangeLayersRecursively(LayerMask.LayerToName(this.owner.gameObject.layer));
					if (this.targets[i].transUIHp != null)
					{
						this.targets[i].transUIHp.gameObject.ChangeLayersRecursively(LayerMask.LayerToName(this.owner.gameObject.layer));
					}
				}
			}
		}

		/// <summary>
		/// Re-entering the current sub-state does nothing. Every real switch restamps lastRealTime,
		/// so MOVE's first step measures from the switch.
		/// </summary>
		protected void ChangeState(BattleActor.StateInvokeSkill.EState s)
		{
			if (s == this.state)
			{
				return;
			}
			this.lastRealTime = Time.realtimeSinceStartup;
			switch (s)
			{
			case BattleActor.StateInvokeSkill.EState.VIEW_TARGETS:
				this.OnViewingTargets();
				break;
			case BattleActor.StateInvokeSkill.EState.MOVE:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.Run, false, true, true, true, true, false, 1f, true);
				break;
			case BattleActor.StateInvokeSkill.EState.INVORKE:
				this.OnPlayInvorkeAnimation();
				break;
			}
			this.state = s;
		}

		/// <summary>
		/// Leaves for Idle when every skill target is null, or when the battle is neither playable
		/// nor paused.
		/// </summary>
		public override void Update()
		{
			bool flag = false;
			for (int i = 0; i < this.owner.skillTargets.Length; i++)
			{
				if (!(this.owner.skillTargets[i] == null))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				this.owner.ChangeState("Idle");
				return;
			}
			if (!BattleSystem.Instance.IsPlayableBattle && !BattleSystem.Instance.IsPauseBattle)
			{
				this.owner.ChangeState("Idle");
				return;
			}
			switch (this.state)
			{
			case BattleActor.StateInvokeSkill.EState.VIEW_TARGETS:
				// An empty target list, or a self-targeted skill whose first target is the caster,
				// skips the dash.
				if (this.targets.Length > 0 && this.targets[0] != this.owner)
				{
					this.ChangeState(BattleActor.StateInvokeSkill.EState.MOVE);
				}
				else
				{
					this.ChangeState(BattleActor.StateInvokeSkill.EState.INVORKE);
				}
				break;
			// The dash runs at 12 units per real second times timeScaleForIgnore, so it proceeds
			// during slow motion. It stops APPLY_RANGE short of the target, or AtkRange when
			// APPLY_RANGE is 0 or less, on the caster's side. That point is clamped to bounds
			// widened by 0.5, with no clamp for a raid target. For example, a caster at 0 with a
			// target at 10 and range 2 stops at 8.
			case BattleActor.StateInvokeSkill.EState.MOVE:
			{
				Vector3 position = this.owner.position;
				Vector3 a = new Vector3(position.x, 0f, this.owner.position.z);
				Vector3 position2 = this.targets[0].position;
				Vector3 a2 = new Vector3(position2.x, 0f, this.targets[0].position.z);
				bool flag2 = false;
				if (this.targets[0] is BattleActorRaidMonster)
				{
					Vector3 raidAttackPosition = BattleSystemRaid.Instance.GetRaidAttackPosition(this.owner);
					a2 = new Vector3(raidAttackPosition.x, 0f, this.owner.position.z);
					flag2 = true;
				}
				float num = this.dataSkill.GetAPPLY_RANGE();
				if (num <= 0f)
				{
					num = this.owner.AtkRange;
				}
				bool isArrived = false;
				if (Mathf.Abs(a2.x - a.x) <= num)
				{
					isArrived = true;
				}
				else
				{
					float num2 = num;
					float num3 = Mathf.Abs(a2.x - a.x);
					if (num3 < num2)
					{
						num2 = num3;
					}
					bool flag3 = false;
					Vector3 b = a2 - a;
					if (b.x > 0f)
					{
						num2 = -num2;
						flag3 = true;
					}
					float x = Mathf.Clamp(a2.x + num2, (float)BattleSystem.Instance.battleBound.LIMIT_LEFT_X * this.owner.scaleFactor - 0.5f, (float)BattleSystem.Instance.battleBound.LIMIT_RIGHT_X * this.owner.scaleFactor + 0.5f);
					if (flag2)
					{
						x = a2.x + num2;
					}
					Vector3 b2 = new Vector3(x, 0f, this.owner.position.z);
					Vector3 normalized = Vector3.Normalize(b2 - a);
					Vector3 vector = a + normalized * this.skillMoveSpeed * (Time.realtimeSinceStartup - this.lastRealTime) * TimeHelper.timeScaleForIgnore;
					bool flag4 = false;
					if (this.targets[0] is BattleActorRaidMonster)
					{
						flag4 = false;
					}
					else if (flag3 && vector.x >= b2.x)
					{
						flag4 = true;
					}
					else if (!flag3 && vector.x <= b2.x)
					{
						flag4 = true;
					}
					float sqrMagnitude = (b2 - vector).sqrMagnitude;
					// Arrival is within 0.1 of the stop point (squared 0.01) or past it;
					// overshooting is not detected for raid targets.
					if (sqrMagnitude <= 0.01f || flag4)
					{
						isArrived = true;
					}
					else
					{
						this.owner.position = vector;
					}
					this.lastRealTime = Time.realtimeSinceStartup;
				}
				if (isArrived)
				{
					this.ChangeState(BattleActor.StateInvokeSkill.EState.INVORKE);
					return;
				}
				break;
			}
			// When the clip ends and no skill event applied the skill, the skill is applied here
			// before returning to Idle.
			case BattleActor.StateInvokeSkill.EState.INVORKE:
				if (this.isAnimationSkill)
				{
					if (!this.owner.animPlayer.animation.isPlaying)
					{
						if (!this.owner.isApplySkill)
						{
							this.owner.ApplySkill();
						}
						this.owner.ChangeState("Idle");
					}
				}
				else
				{
					this.owner.ChangeState("Idle");
				}
				break;
			}
		}
	}

	/// <summary>
	/// Channelled cast: CastStart, then CastLoop for CAST_TIME with the cast screen effect spawned
	/// once, then CastEnd, then Idle. Leaving CastStart and CastEnd waits for their clip to stop.
	/// </summary>
	public class StateCastSkill : BattleActor.StateBase
	{
		public enum EState
		{
			NONE,
			VIEW_TARGETS,
			CastStart,
			CastLoop,
			CastEnd
		}

		protected BattleActor.StateCastSkill.EState state;

		protected float currentCastTime;

		private BattleActor[] targets;

		private Transform screenEffect;

		private float lastRealTime;

		private bool isSpawnEffect;

		private DataSkill dataSkill;

		public StateCastSkill(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.targets = this.owner.skillTargets;
			this.owner.isApplySkill = false;
			this.isSpawnEffect = false;
			this.owner.ignoreDamageState = true;
			this.screenEffect = null;
			// castedSkill must be set before entering, because its id is read without a check.
			this.dataSkill = DataSkill.GetByID(this.owner.castedSkill.id);
			BattleSystem.Instance.PlaySkillOn(this.owner, this.dataSkill, false);
			this.owner.faceAnimation.Play(EFaceAnimation.Sleep);
			this.ChangeState(BattleActor.StateCastSkill.EState.VIEW_TARGETS);
		}

		protected void OnViewingTargets()
		{
			BattleActor[] array = this.owner.skillTargets;
			if (this.dataSkill.GetAPPLY_TYPE() == 7u)
			{
				array = this.owner.areaSkillTargets;
			}
			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					if (!(array[i] == null))
					{
						array[i].gameObject.ChangeLayersRecursively(LayerMask.LayerToName(this.owner.gameObject.layer));
						if (array[i].transUIHp != null)
						{
							array[i].transUIHp.gameObject.ChangeLayersRecursively(LayerMask.LayerToName(this.owner.gameObject.layer));
						}
					}
				}
			}
		}

		protected void ChangeState(BattleActor.StateCastSkill.EState s)
		{
			if (s == this.state)
			{
				return;
			}
			this.lastRealTime = Time.realtimeSinceStartup;
			switch (s)
			{
			case BattleActor.StateCastSkill.EState.VIEW_TARGETS:
				this.OnViewingTargets();
				break;
			case BattleActor.StateCastSkill.EState.CastStart:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.CastStart, false, false, true, true, true, false, 1f, true);
				this.currentCastTime = 0f;
				break;
			case BattleActor.StateCastSkill.EState.CastLoop:
				if (!string.IsNullOrEmpty(this.dataSkill.GetCAST_EFFECT()) && !this.isSpawnEffect)
				{
					this.screenEffect = this.owner.SpawnScreenEffect(this.dataSkill.GetCAST_EFFECT(), true);
					this.isSpawnEffect = true;
				}
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.CastLoop, false, true, true, true, true, false, 1f, false);
				this.currentCastTime = 0f;
				break;
			case BattleActor.StateCastSkill.EState.CastEnd:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.CastEnd, false, false, true, true, true, false, 1f, true);
				break;
			}
			this.state = s;
		}

		/// <summary>
		/// Despawns the cast effect into the pool named "Battle", only while it is still active,
		/// then ends the skill presentation.
		/// </summary>
		public override void Exit(string nextState)
		{
			this.owner.ignoreDamageState = false;
			if (this.screenEffect != null && this.screenEffect.gameObject.activeSelf)
			{
				PoolManager.Pools["Battle"].Despawn(this.screenEffect);
				this.screenEffect = null;
			}
			BattleSystem.Instance.PlaySkillOff(this.owner);
		}

		public override void Update()
		{
			switch (this.state)
			{
			case BattleActor.StateCastSkill.EState.VIEW_TARGETS:
				this.ChangeState(BattleActor.StateCastSkill.EState.CastStart);
				break;
			// Both elapsed time and the threshold are multiplied by the battle time scale. For
			// example, with CAST_TIME 1.5 and scale 2 the threshold is 3, but time grows 2 per
			// second, so the loop still lasts 1.5 seconds.
			case BattleActor.StateCastSkill.EState.CastLoop:
			{
				float num = 1f;
				if (BattleSystem.Instance != null)
				{
					num = BattleSystem.Instance.GetBattleTimeScale();
				}
				this.currentCastTime += Time.deltaTime * num;
				if (this.currentCastTime >= this.dataSkill.GetCAST_TIME() * num)
				{
					this.ChangeState(BattleActor.StateCastSkill.EState.CastEnd);
				}
				break;
			}
			}
			if (!this.owner.animPlayer.animation.isPlaying)
			{
				if (this.state == BattleActor.StateCastSkill.EState.CastStart)
				{
					this.ChangeState(BattleActor.StateCastSkill.EState.CastLoop);
				}
				else if (this.state == BattleActor.StateCastSkill.EState.CastEnd)
				{
					this.owner.ChangeState("Idle");
				}
			}
		}
	}

	/// <summary>
	/// Plays a hit reaction, with Down falling first and then standing up. It turns to face an
	/// opposing attacker, using the reverse of the attacker's facing. It leaves early for
	/// MoveToTarget once the attack timer is charged, unless forceDamageEvent is set.
	/// </summary>
	public class StateDamage : BattleActor.StateBase
	{
		private enum EState
		{
			Down,
			Standing
		}

		private string prevState = string.Empty;

		private BattleActor.StateDamage.EState state = BattleActor.StateDamage.EState.Standing;

		public StateDamage(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.prevState = prevState;
			this.state = BattleActor.StateDamage.EState.Standing;
			if (this.owner.attackSender != null &&
				this.owner.attackSender.actorSide != this.owner.actorSide)
			{
				this.owner.RotateDirection(this.owner.attackSender.GetBackDirection());
			}
			switch (this.owner.hitDamageEvent)
			{
			case EHitEvent.Pull:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageNormal, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
				break;
			case EHitEvent.Push:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageNormal, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
				break;
			case EHitEvent.Down:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageDown, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
				this.state = BattleActor.StateDamage.EState.Down;
				break;
			default:
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageNormal, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
				break;
			}
			this.owner.SetAttackState(false);
			this.owner.PlayFaceAnimation(EFaceAnimation.Damage);
		}

		/// <summary>
		/// Clears the field directly, so timeStartup is not restarted.
		/// </summary>
		public override void Exit(string nextState)
		{
			this.owner.ignoreTimeScale = false;
		}

		public override void Update()
		{
			if (!this.owner.isAlive)
			{
				this.owner.ForceChangeState("Dead");
				return;
			}
			this.owner.UpdateAttackTimer(Time.deltaTime);
			if (this.owner.IsChargedAttackCoolTime() && !this.owner.forceDamageEvent)
			{
				this.owner.ChangeState("MoveToTarget");
			}
			else
			{
				// With ignoreTimeScale, playback is checked through the real-time query so clips
				// that run on real time are judged correctly.
				bool flag = this.owner.animPlayer.isPlaying;
				if (this.owner.ignoreTimeScale)
				{
					flag = this.owner.animPlayer.IsPlayingIgnoreTimeScale();
				}
				BattleActor.StateDamage.EState eState = this.state;
				if (eState != BattleActor.StateDamage.EState.Down)
				{
					if (eState == BattleActor.StateDamage.EState.Standing)
					{
						if (!flag && this.owner.IsOnGround())
						{
							this.owner.ChangeState("Idle");
						}
					}
				}
				else if (!flag)
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.Standup, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
					this.state = BattleActor.StateDamage.EState.Standing;
				}
			}
		}
	}

	/// <summary>
	/// Blocks damage and attacks until the actor stands up. Down starts grounded, playing Knockback
	/// on the ground or DamageDown in the air. Up and MidUp launch into Fall. The other types play
	/// Knockback, with KnockbackLeft facing right and KnockbackRight facing left.
	/// </summary>
	public class StateKnockback : BattleActor.StateBase
	{
		private enum EState
		{
			Fall,
			Down,
			Bounce,
			Standing
		}

		private const float DEF_KNOCKBACK_TIME = 0.2f;

		private float moveSpeed;

		private float moveDistance;

		private BattleActor.StateKnockback.EState state;

		private Transform effect;

		private float knockbackTime;

		private int bounceCount;

		public StateKnockback(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.owner.ignoreDamageState = true;
			this.owner.disableAttackState = true;
			switch (this.owner.hitDamageEvent)
			{
			case EHitEvent.Down:
				this.owner.RotateTarget(this.owner.knockbackSender);
				if (this.owner.IsOnGround())
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.Knockback, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
					this.bounceCount = 2;
				}
				else
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageDown, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
					this.bounceCount = 3;
				}
				this.state = BattleActor.StateKnockback.EState.Down;
				break;
			case EHitEvent.Up:
				this.owner.RotateTarget(this.owner.knockbackSender);
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageUp, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
				this.state = BattleActor.StateKnockback.EState.Fall;
				this.bounceCount = 3;
				break;
			case EHitEvent.MidUp:
				this.owner.RotateTarget(this.owner.knockbackSender);
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageMidUp, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
				this.state = BattleActor.StateKnockback.EState.Fall;
				this.bounceCount = 2;
				break;
			default:
				if (this.owner.hitDamageEvent == EHitEvent.KnockbackLeft)
				{
					this.owner.RotateDirection(EActorDirection.Right);
				}
				else if (this.owner.hitDamageEvent == EHitEvent.KnockbackRight)
				{
					this.owner.RotateDirection(EActorDirection.Left);
				}
				else
				{
					this.owner.RotateTarget(this.owner.knockbackSender);
				}
				this.owner.animPlayer.PlayAnimaion(ECharAnimation.Knockback, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
				this.state = BattleActor.StateKnockback.EState.Down;
				this.bounceCount = 1;
				break;
			}
			this.owner.SetAttackState(false);
			this.owner.PlayFaceAnimation(EFaceAnimation.Damage);
			BattleSystem.Instance.PlaySkillOff(this.owner);
			// The sender is used only for facing on entry and then cleared.
			this.owner.knockbackSender = null;
			this.knockbackTime = 0.2f;
		}

		public override void Exit(string nextState)
		{
			this.owner.ignoreDamageState = false;
			this.owner.ignoreBounceState = false;
			this.owner.ignoreTimeScale = false;
			this.owner.disableAttackState = false;
		}

		public override void Update()
		{
			this.owner.UpdateAttackTimer(Time.deltaTime);
			bool flag = this.owner.animPlayer.isPlaying;
			if (this.owner.ignoreTimeScale)
			{
				flag = this.owner.animPlayer.IsPlayingIgnoreTimeScale();
			}
			switch (this.state)
			{
			// After the launch clip, DamageDown plays. Every entry path sets bounceCount above 0,
			// so Fall always moves on to Bounce.
			case BattleActor.StateKnockback.EState.Fall:
				if (!flag)
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.DamageDown, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
					this.state = BattleActor.StateKnockback.EState.Down;
					if (this.bounceCount > 0)
					{
						this.state = BattleActor.StateKnockback.EState.Bounce;
					}
				}
				break;
			case BattleActor.StateKnockback.EState.Bounce:
				if (this.owner.IsOnGround() && !flag)
				{
					this.owner.animPlayer.PlayAnimaion(ECharAnimation.DownBounce, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
					this.state = BattleActor.StateKnockback.EState.Down;
				}
				break;
			// Once the clip ends on the ground, the actor waits 0.2 seconds before playing
			// Standup.
			case BattleActor.StateKnockback.EState.Down:
				this.owner.ignoreBounceState = true;
				if (!flag)
				{
					if (this.owner.IsOnGround())
					{
						this.knockbackTime -= Time.deltaTime;
						if (this.knockbackTime <= 0f)
						{
							this.owner.animPlayer.PlayAnimaion(ECharAnimation.Standup, false, false, true, true, true, false, 1f, this.owner.ignoreTimeScale);
							this.state = BattleActor.StateKnockback.EState.Standing;
						}
					}
				}
				break;
			// After standing up, a pending stun or freezing is resumed. Sleep and None both go to
			// Idle.
			case BattleActor.StateKnockback.EState.Standing:
				if (!flag)
				{
					BattleActor.DISABLE_ATTACKTYPE disableAttackType = this.owner.GetDisableAttackType();
					if (disableAttackType == BattleActor.DISABLE_ATTACKTYPE.None)
					{
						this.owner.ChangeState("Idle");
					}
					else if (disableAttackType == BattleActor.DISABLE_ATTACKTYPE.DAT_STUN)
					{
						this.owner.ChangeState("Stun");
					}
					else if (disableAttackType == BattleActor.DISABLE_ATTACKTYPE.DAT_FREEZING)
					{
						this.owner.ChangeState("Freezing");
					}
					else
					{
						this.owner.ChangeState("Idle");
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Turns through RotateTarget, plays Block, and returns to Idle when the clip stops.
	/// </summary>
	public class StateBlock : BattleActor.StateBase
	{
		private const float DEF_BOUNCE_TIME = 0.2f;

		private const float DEF_BOUNCE_DIST = 0.75f;

		public StateBlock(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.owner.RotateTarget(this.owner.attackSender);
			this.owner.PlayFaceAnimation(EFaceAnimation.Damage);
			this.owner.animPlayer.PlayAnimaion(ECharAnimation.Block, false, false, true, true, true, false, 1f, false);
			this.owner.SetAttackState(false);
		}

		public override void Exit(string nextState)
		{
		}

		public override void Update()
		{
			this.owner.UpdateAttackTimer(Time.deltaTime);
			if (!this.owner.animPlayer.animation.isPlaying)
			{
				this.owner.ChangeState("Idle");
				return;
			}
		}
	}

	/// <summary>
	/// Faces the reverse of the attacker's facing and ignores damage while dodging. After the clip
	/// it goes to MoveToTarget when the attack timer is charged, and to Idle otherwise.
	/// </summary>
	public class StateDodge : BattleActor.StateBase
	{
		public StateDodge(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			if (this.owner.attackSender != null)
			{
				this.owner.RotateDirection(this.owner.attackSender.GetBackDirection());
			}
			this.owner.animPlayer.PlayAnimaion(ECharAnimation.Dodge, false, false, true, true, true, false, 1f, false);
			this.owner.ignoreDamageState = true;
			this.owner.faceAnimation.Play(EFaceAnimation.Idle);
			this.owner.SetAttackState(false);
		}

		public override void Exit(string nextState)
		{
			this.owner.ignoreDamageState = false;
		}

		public override void Update()
		{
			this.owner.UpdateAttackTimer(Time.deltaTime);
			if (!this.owner.animPlayer.animation.isPlaying)
			{
				if (this.owner.atkTimer < this.owner.atkCoolTime)
				{
					this.owner.ChangeState("Idle");
				}
				else
				{
					this.owner.ChangeState("MoveToTarget");
				}
			}
		}
	}

	/// <summary>
	/// Resets and holds the attack timer and silences the actor. Update leaves once
	/// applyDisableAttackTime, counted down by BattleActor.Update, is no longer positive.
	/// </summary>
	public class StateStun : BattleActor.StateBase
	{
		public StateStun(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.owner.animPlayer.PlayAnimaion(ECharAnimation.Stun, false, true, true, true, true, false, 1f, false);
			this.owner.PlayFaceAnimation(EFaceAnimation.Stun);
			this.owner.SetAttackState(false);
			this.owner.disableAttackState = true;
			this.owner.ResetAttackTimer();
			this.owner.isHoldAtkTimer = true;
			this.owner.IsSilence = true;
			BattleSystem.Instance.OnPlaySkillLockOff(this.owner);
		}

		public override void Exit(string nextState)
		{
			this.owner.disableAttackState = false;
			// Silence is lifted only if no silence skill still applies, so a skill-based silence
			// outlasts the stun.
			if (!this.owner.skillController.IsAppliedSilenceSkill(null))
			{
				this.owner.IsSilence = false;
			}
			this.owner.isHoldAtkTimer = false;
		}

		public override void Update()
		{
			if (this.owner.applyDisableAttackTime <= 0f)
			{
				this.owner.ChangeState("Idle");
			}
		}
	}

	/// <summary>
	/// Has no exit condition of its own and stays until another ChangeState moves the actor out.
	/// </summary>
	public class StateSleep : BattleActor.StateBase
	{
		public StateSleep(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.owner.animPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, true, true, true, false, 1f, false);
			this.owner.PlayFaceAnimation(EFaceAnimation.Sleep);
			this.owner.disableAttackState = true;
			this.owner.IsSilence = true;
			this.owner.isHoldAtkTimer = true;
			BattleSystem.Instance.OnPlaySkillLockOff(this.owner);
		}

		public override void Exit(string nextState)
		{
			this.owner.animPlayer.ResumeAnimation();
			this.owner.disableAttackState = false;
			if (!this.owner.skillController.IsAppliedSilenceSkill(null))
			{
				this.owner.IsSilence = false;
			}
			this.owner.isHoldAtkTimer = false;
		}

		public override void Update()
		{
		}
	}

	/// <summary>
	/// Pauses the animation, holds the attack timer, and silences the actor until left.
	/// OnPauseAnimationBySec skips its resume while this state is active.
	/// </summary>
	public class StateFreezing : BattleActor.StateBase
	{
		public StateFreezing(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.owner.animPlayer.PauseAnimation();
			this.owner.isHoldAtkTimer = true;
			this.owner.disableAttackState = true;
			this.owner.IsSilence = true;
			BattleSystem.Instance.OnPlaySkillLockOff(this.owner);
		}

		public override void Exit(string nextState)
		{
			this.owner.animPlayer.ResumeAnimation();
			this.owner.disableAttackState = false;
			if (!this.owner.skillController.IsAppliedSilenceSkill(null))
			{
				this.owner.IsSilence = false;
			}
			this.owner.isHoldAtkTimer = false;
		}

		public override void Update()
		{
		}
	}

	/// <summary>
	/// Plays Dead, removes every active skill and releases the skill lock. Once the clip stops, it
	/// sends the dead trigger exactly once, guarded by isSendTriggerMessage.
	/// </summary>
	public class StateDead : BattleActor.StateBase
	{
		protected bool isSendTriggerMessage;

		public StateDead(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			if (this.owner.attackSender != null &&
				this.owner.attackSender.actorSide != this.owner.actorSide)
			{
				this.owner.RotateDirection(this.owner.attackSender.GetBackDirection());
			}
			bool flag = this.owner.animPlayer.PlayAnimaion(ECharAnimation.Dead, false, false, true, true, true, false, 1f, true);
			this.owner.skillController.RemoveActiveSkillAll();
			this.owner.ignoreBounceState = true;
			this.owner.PlayFaceAnimation(EFaceAnimation.Dead);
			this.owner.ignoreBounceState = true;
			this.isSendTriggerMessage = false;
			BattleSystem.Instance.OnPlaySkillLockOff(this.owner);
		}

		public override void Exit(string nextState)
		{
		}

		/// <summary>
		/// Marks death as complete, broadcasts BTR_Dead, removes the health effect, and tells
		/// listeners the CharInfo changed.
		/// </summary>
		protected void SendTriggerMessage()
		{
			this.owner.isCompletedDeadState = true;
			this.isSendTriggerMessage = true;
			BattleSystem.Instance.BroadcastBattleTrigger(EBattleTrigger.BTR_Dead, this.owner, null);
			BattleSystem.Instance.DespawnHealthEffect(this.owner);
			if (this.owner.charInfo != null)
			{
				Messenger<CharInfo>.Broadcast("OnRefreshActorState", this.owner.charInfo, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}

		public override void Update()
		{
			if (!this.owner.animPlayer.isPlaying && !this.isSendTriggerMessage)
			{
				this.SendTriggerMessage();
			}
		}
	}

	/// <summary>
	/// Restores hp, re-broadcasts revival, respawns the health effect and refreshes targeting.
	/// BTR_BattleStart is sent to this actor exactly once, either when the Standup clip ends or on
	/// Exit if the state is left earlier.
	/// </summary>
	public class StateRevival : BattleActor.StateBase
	{
		private bool isAppliedPassive;

		public StateRevival(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			// For example, revivalHealth 0.3 with maxHp 1000 gives 300 hp. Values above 1 are
			// capped at maxHp.
			this.owner.hp = Mathf.Min((int)((float)this.owner.maxHp * this.owner.revivalHealth), this.owner.maxHp);
			this.owner.animPlayer.PlayAnimaion(ECharAnimation.Standup, false, false, true, true, true, false, 1f, false);
			this.owner.PlayFaceAnimation(EFaceAnimation.Idle);
			this.owner.revivalHealth = 0f;
			this.owner.isCompletedDeadState = false;
			if (this.owner.GetCharInfo() != null)
			{
				this.owner.GetCharInfo().OnRevival(this.owner.hp);
			}
			BattleSystem.Instance.BroadcastBattleTrigger(EBattleTrigger.BTR_Revival, this.owner, null);
			BattleSystem.Instance.SpawnHealthEffect(this.owner);
			BattleActor commonTarget = BattleSystem.Instance.GetCommonTarget(this.owner);
			if (commonTarget != null)
			{
				BattleSystem.Instance.OnChangeCommonTarget(commonTarget);
			}
			this.isAppliedPassive = false;
			Messenger<CharInfo>.Broadcast("OnRefreshActorState", this.owner.charInfo, MessengerMode.DONT_REQUIRE_LISTENER);
		}

		public override void Update()
		{
			if (!this.owner.animPlayer.isPlaying)
			{
				this.isAppliedPassive = true;
				this.owner.OnBattleTrigger(EBattleTrigger.BTR_BattleStart, null, null);
				this.owner.ChangeState("Idle");
				Debug.Log("revival update!!!");
				return;
			}
		}

		public override void Exit(string nextState)
		{
			if (!this.isAppliedPassive)
			{
				this.isAppliedPassive = true;
				this.owner.OnBattleTrigger(EBattleTrigger.BTR_BattleStart, null, null);
				Debug.Log("revival exit!!!");
			}
		}
	}

	/// <summary>
	/// Plays the looping Win animation with a laughing face. Exit clears ignoreDamageState.
	/// </summary>
	public class StateWin : BattleActor.StateBase
	{
		public StateWin(BattleActor owner) : base(owner)
		{
		}

		public override void Enter(string prevState)
		{
			this.owner.SetAttackState(false);
			this.owner.animPlayer.PlayAnimaion(ECharAnimation.Win, false, true, true, true, true, false, 1f, false);
			this.owner.faceAnimation.Play(EFaceAnimation.Laugh);
		}

		public override void Exit(string nextState)
		{
			this.owner.ignoreDamageState = false;
		}

		public override void Update()
		{
		}
	}

	/// <summary>
	/// Update counts down any type other than None. After a knockback, STUN and FREEZING return to
	/// their states, and SLEEP goes to Idle.
	/// </summary>
	public enum DISABLE_ATTACKTYPE
	{
		None,
		DAT_STUN,
		DAT_FREEZING,
		DAT_SLEEP
	}
}
