/*
 * Keeps one battle actor's skills in two lists: equipped skills by id and level, and active skills
 * that senders place on the actor. AddActiveSkill handles incoming skills. It refreshes an entry
 * with the same id or builds one from the data's apply type, rolls CC resistance, runs instant
 * skills at once and stores lasting ones. Updates and battle triggers reach active skills first,
 * then equipped ones, while incoming damage passes only through the active chain. Removal paths
 * report to the optional slot list and release skills. The IsExist and IsApplied queries let a
 * releasing skill see whether another skill still holds a shared owner flag.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

// 스킬 상태 정보
public class SkillController
{
	/// <summary>
	/// Actor that every created skill is bound to; it also makes the CC resistance roll and shows
	/// the dispel effect.
	/// </summary>
	private BattleActor owner;

	/// <summary>
	/// Equipped skills, one entry per id, because EquipSkill looks the id up before adding;
	/// GetSkillByIndex and GetIndexBySkill read this order.
	/// </summary>
	private List<EquipSkill> equipList = new List<EquipSkill>();

	/// <summary>
	/// Lasting skills on the owner, one entry per id: AddActiveSkill refreshes an existing entry
	/// instead of adding a second one.
	/// </summary>
	private List<ActiveSkill> activeList = new List<ActiveSkill>();

	/// <summary>
	/// Optional UI list; the removal paths that report to it null-check it first.
	/// </summary>
	public UISkillSlotList skillSlotList;

	public delegate void OnActiveSkill( ActiveSkill skill );

	public SkillController( BattleActor actor )
	{
		owner = actor;
	}

	/// <summary>
	/// Adds, relevels or removes by id, and does nothing for a null skill. Example: an id that is
	/// not equipped, with lv 2, is added, and with lv 0 it is only logged. For an id already
	/// equipped, lv 0 removes it, and lv 3 logs an error after the stored level is already set to
	/// 3.
	/// </summary>
	public void EquipSkill( DataSkill skill, int lv )
	{
		if( skill != null )
		{
			EquipSkill equipSkill = equipList.Find
			(
				delegate ( EquipSkill s )
				{
					return s.id == skill.GetID();
				}
			);

			if( equipSkill == null )
			{
				if( lv > 0 )
				{
					equipList.Add( new EquipSkill( owner, skill, lv ) );
				}
				else
					Debug.Log( "Skill Level is 0 " + skill.GetID() );
			}
			else
			{
				equipSkill.Lv = lv;

				if( lv > 0 )
				{
					Debug.LogError( "Not Allow EquipSkill Error!! :" + skill.GetID() + ", LV :" + lv ); 
				}
				else
				{
					Debug.Log( "Skill Level is 0!! Delete " + skill.GetID() );
					equipList.Remove( equipSkill );
				}
			}
		}
	}

	/// <summary>
	/// Drops both lists without calling Release or telling the slot list, so owner flags set by
	/// active skills stay as they are.
	/// </summary>
	public void RemoveAll()
	{
		equipList.Clear();
		activeList.Clear();
	}

	/// <summary>
	/// Active skills tick before equipped ones.
	/// </summary>
	public void Update( float deltaTime )
	{
		for( int i = 0; i < activeList.Count; ++i )
		{
			activeList[i].Update( deltaTime );
		}

		for( int i = 0; i < equipList.Count; ++i )
		{
			equipList[i].Update( deltaTime );
		}
	}

	public void OnBattleTrigger( EBattleTrigger trigger, BattleActor triggerTarget, BattleActor triggerSender )
	{
		for( int i=0; i<activeList.Count; ++i )
		{
			activeList[i].OnBattleTrigger( trigger, triggerTarget, triggerSender );
		}

		for( int i = 0; i < equipList.Count; ++i )
		{
			equipList[i].OnBattleTrigger( trigger, triggerTarget, triggerSender );
		}
	}

	/// <summary>
	/// Damage is threaded through the active skills in list order, and each one gets what the
	/// previous one returned. Example: a shield holding 30 that takes 50 returns 20, so later
	/// skills and the caller see 20; a shield holding 100 returns 0.
	/// </summary>
	public int OnDamage( int amount )
	{
		for( int i=0; i<activeList.Count; ++i )
		{
			amount = activeList[i].OnDamage( amount );
		}

		return amount;
	}

	/// <summary>
	/// Only reports the outgoing amount to active skills; unlike OnDamage, nothing is returned or
	/// changed.
	/// </summary>
	public void OnAttack( int amount )
	{
		for( int i=0; i<activeList.Count; ++i )
		{
			activeList[i].OnAttack( amount );
		}
	}

	/// <summary>
	/// Returns the refreshed or new skill, or null when a CC is resisted or the apply type has no
	/// matching class.
	/// </summary>
	public ActiveSkill AddActiveSkill( BattleActor sender, DataSkill data, int skillLevel, bool isFever = false, bool isAddSkillSlot = true )
	{
		// 중복되는거가 있으면 갱신해줌
		ActiveSkill findSkill = activeList.Find
		(
			delegate ( ActiveSkill s )
			{
				return s.id == data.GetID();
			}
		);

		// 있으면 기존에 적용된거 초기화
		if( findSkill != null )
		{
			// 이미적용되있는 스킬이면 초기화
			if( findSkill.isApplied )
			{
				// An entry already in effect is reset with no resistance roll.
				findSkill.Reset( true );
			}
			else
			{
				// A stored but unapplied CC entry faces the resistance roll before it is
				// reapplied.
				if( findSkill.isCC )
				{
					bool isCheckNotMyByInmortal = true;

					// 몬스터가 시전한 스킬일때는 방어확률 미적용 
					if (sender is BattleActorRaidMonster) 
					{
						// Raid-monster senders skip the roll, so their CC can't be resisted.
						isCheckNotMyByInmortal = false;
					}
					
					if (isCheckNotMyByInmortal) 
					{
						// 저항 성공
						if (MathHelper.IsPercentChanceByFloat(owner.strongChance, 1000))
						{
							owner.OnShowToughEffect();
							// A resisted CC returns before the ReceiveSkill broadcast below, so no
							// trigger fires.
							return null;
						}
					}
				}

				// Reapplies only if the skill's own checks pass; otherwise the entry stays in the
				// list unapplied.
				if (findSkill.IsApplySkill())
				{
					findSkill.Apply();
				}
			}
		}
		else // 없으면 새로 만들어줌
		{
			// A type with no case leaves findSkill null, so nothing is created, but the broadcast
			// below still runs.
			ESkillApplyType applyType = (ESkillApplyType)data.GetAPPLY_TYPE();
			switch( applyType )
			{
				case ESkillApplyType.SAT_Status:
					findSkill = new SkillStatus( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Silence:
					findSkill = new SkillSilence( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Freezing:
					findSkill = new SkillFreezing( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Stun:
					findSkill = new SkillStun( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Sleep:
					findSkill = new SkillSleep( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Invincible:
					findSkill = new SkillInvincible( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_ExceptTargeting:
					findSkill = new SkillExceptTargeting( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Healing:
					findSkill = new SkillHealing( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Damage:
					findSkill = new SkillDamage( owner, sender, data, skillLevel );
					break;
                case ESkillApplyType.SAT_AreaDamage:
                    findSkill = new SkillAreaDamage(owner, sender, data, skillLevel);
                    break;
				case ESkillApplyType.SAT_Shield:
					findSkill = new SkillShield( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Thorns:
					findSkill = new SkillThorns( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_DispelBuff:
					findSkill = new SkillDispelBuff( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_DispelDebuff:
					findSkill = new SkillDispelDebuff( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Reserrection:
					findSkill = new SkillReserrection( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_DispelBuffAndDebuff:
					findSkill = new SkillDispelBuffAndDebuff( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_AttackImmune:
					findSkill = new SkillAttackImmune( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_SkillImmune:
					findSkill = new SkillSkillImmune( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_DebuffImmune:
					findSkill = new SkillDebuffImmune( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Provoke:
					findSkill = new SkillProvoke( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_DamageImmune:
					findSkill = new SkillDamageImmune( owner, sender, data, skillLevel );
					break;
				case ESkillApplyType.SAT_Vampire:
					findSkill = new SkillVampire( owner, sender, data, skillLevel );
					break;
			}

			if( findSkill != null )
			{
				// Set before Apply so that a fever damage hit is scaled; SkillDamage multiplies it
				// by 1.5.
				findSkill.isFever = isFever;

				bool isCheckNotMyByInmortal = true;

				// 몬스터가 시전한 스킬일때는 방어확률 미적용 
				if (sender is BattleActorRaidMonster) 
				{
					isCheckNotMyByInmortal = false;
				}
				
				if (findSkill.isCC)
				{
					if (isCheckNotMyByInmortal) 
					{
						// 저항 성공
						if (MathHelper.IsPercentChanceByFloat(owner.strongChance, 1000))
						{
							owner.OnShowToughEffect();
							return null;
						}
					}
				}

				// Instant skills run Apply and then Release at once and are never stored, yet the
				// instance is still returned.
				if( findSkill.isInstance )
				{
					findSkill.Apply();
					findSkill.Release();
				}
				else
				{
					// Lasting skills are stored without Apply being called here; they get a
					// back-reference to this controller and the slot-list flag.
					findSkill.isAddSkillSlot = isAddSkillSlot;
					findSkill.skillController = this;
					activeList.Add( findSkill );
				}
			}
		}

		//리퍼스스킬은 모두 완료후 트리거 처리
		//약한 몬스터의 스킬이 다른 몬스터의 리퍼스스킬로 처리될 경우를 방어
		if (data.GetOCCUR_TRIGGER() != 6u)
		{
			// Skipped when the data's occur trigger is 6.
			BattleSystem.Instance.BroadcastBattleTrigger( EBattleTrigger.BTR_ReceiveSkill, owner, sender );	
		}

		return findSkill;
	}

	public void RemoveActiveSkillById( uint id )
	{
		ActiveSkill findSkill = activeList.Find(
			delegate ( ActiveSkill s )
			{
				return s.id == id;
			}
		);
		if( findSkill != null ) 
		{
			RemoveActiveSkill( findSkill );
		}
	}

	/// <summary>
	/// The entry is found by id, but it is the passed instance that is released and removed.
	/// </summary>
	public void RemoveActiveSkill( ActiveSkill skill )
	{
		if( skillSlotList != null )
		{
			// The slot list is told even when no active entry has this id.
			skillSlotList.OnRemoveSkill( skill );
		}

		ActiveSkill findSkill = activeList.Find(
			delegate ( ActiveSkill s )
			{
				return s.id == skill.id;
			}
		);

		if( findSkill != null ) 
		{
			// Release runs while the skill is still in the list, so the checks called from Release
			// overrides skip the releasing skill by reference.
			skill.Release();
			activeList.Remove( skill );
		}
	}

	public void RemoveActiveSkillAll()
	{
		for( int i=0; i<activeList.Count; ++i )
		{
			// Entries with no sender are neither released nor reported, but the Clear below still
			// drops them.
			if( activeList[i].sender != null )
			{
				activeList[i].Release();
				if( skillSlotList != null )
				{
					skillSlotList.OnRemoveSkill( activeList[i] );
				}
			}
		}

		for( int i=0; i<equipList.Count; ++i )
		{
			equipList[i].RemoveChildSkill();
		}

		activeList.Clear();
	}

	/// <summary>
	/// Removes at most one non-passive buff per call, the first in list order, and shows the dispel
	/// effect only when one was found; dispel skills call it once per count.
	/// </summary>
	public void RemoveBuff()
	{
		List<ActiveSkill> findSkill = activeList.FindAll(
			delegate ( ActiveSkill skill )
			{
                return skill.isBuffExceptPassive ? true : false;
			}
		);

		if( findSkill.Count > 0 )
		{
            owner.SpawnEffect("Eff_Dispell", ESocketId.Mid, false);
            RemoveActiveSkill( findSkill[0] );
		}
	}

	/// <summary>
	/// Matches by id, so a different instance with the same id counts as present.
	/// </summary>
	public bool IsExistActiveSkill( ActiveSkill skill )
	{
		ActiveSkill findSkill = activeList.Find(
			delegate ( ActiveSkill s )
			{
				return s.id == skill.id;
			}
		);

		if( findSkill == null )
			return false;

		return true;
	}

	public bool IsExistActiveDebuffSkill()
	{
		List<ActiveSkill> findSkill = activeList.FindAll(
			delegate ( ActiveSkill skill )
			{
				return skill.isDebuff ? true : false;
			}
		);

		if( findSkill.Count > 0 )
			return true;

		return false;
	}

	public bool IsExistActiveBuffSkill()
	{
		List<ActiveSkill> findSkill = activeList.FindAll(
			delegate ( ActiveSkill skill )
			{
				return skill.isBuff ? true : false;
			}
		);

		if( findSkill.Count > 0 )
			return true;

		return false;
	}

	public bool IsExistActiveBuffSkillExceptPassive()
	{
		List<ActiveSkill> findSkill = activeList.FindAll(
			delegate ( ActiveSkill skill )
			{
				return skill.isBuffExceptPassive ? true : false;
			}
		);

		if( findSkill.Count > 0 )
			return true;

		return false;
	}

	/// <summary>
	/// Matches any active skill with this id, whatever its buff flags.
	/// </summary>
	public bool IsExistActiveBuffSkill( uint id )
	{
		List<ActiveSkill> findSkill = activeList.FindAll(
			delegate ( ActiveSkill skill )
			{
				return skill.id == id ? true : false;
			}
		);

		if( findSkill.Count > 0 )
			return true;

		return false;
	}

	/// <summary>
	/// Same one-per-call rule as RemoveBuff, applied to debuffs.
	/// </summary>
	public void RemoveDebuff()
	{
		List<ActiveSkill> findSkill = activeList.FindAll(
			delegate ( ActiveSkill skill )
			{
				return skill.isDebuff ? true : false;
			}
		);

		if( findSkill.Count > 0 )
		{
			owner.SpawnEffect( "Eff_Dispell", ESocketId.Mid, false);
			RemoveActiveSkill( findSkill[0] );
		}
	}

	/// <summary>
	/// Iterates the copy that FindAll returns, so RemoveActiveSkill can shrink activeList safely
	/// mid-loop. The dispel effect spawns even when nothing matched.
	/// </summary>
	public void RemoveAllBuffAndDeBuff()
	{
		List<ActiveSkill> findSkill = activeList.FindAll(
			delegate ( ActiveSkill skill )
			{
				return skill.isBuffExceptPassive || skill.isDebuff == true;
			}
		);

		foreach( ActiveSkill skill in findSkill )
		{
			RemoveActiveSkill( skill );
		}

		owner.SpawnEffect( "Eff_Dispell", ESocketId.Mid, false);
	}

	/// <summary>
	/// Checks presence in the list, not applied state. Releases call it so that one ending CC
	/// doesn't clear IsSilence while another still holds.
	/// </summary>
	public bool IsAppliedSilenceSkill( ActiveSkill currentSkill = null )
	{
		foreach( ActiveSkill skill in activeList )
		{
			if( skill == currentSkill )
				continue;

			if( skill is SkillFreezing || skill is SkillSilence || skill is SkillStun || skill is SkillSleep )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// This check and the four immunity checks below exclude the asking skill by reference, so a
	/// skill's own Release doesn't keep its flag set.
	/// </summary>
	public bool IsExistInvincibleSkill( ActiveSkill skill )
	{
		foreach( ActiveSkill findSkill in activeList )
		{
			if( findSkill is SkillInvincible && skill != findSkill )
				return true;
		}

		return false;
	}

	public bool IsExistAttackImmuneSkill( ActiveSkill skill )
	{
		foreach( ActiveSkill findSkill in activeList )
		{
			if( findSkill is SkillAttackImmune && skill != findSkill )
				return true;
		}

		return false;
	}

	public bool IsExistSkillImmuneSkill( ActiveSkill skill )
	{
		foreach( ActiveSkill findSkill in activeList )
		{
			if( findSkill is SkillSkillImmune && skill != findSkill )
				return true;
		}

		return false;
	}

	public bool IsExistDamageImmuneSkill( ActiveSkill skill )
	{
		foreach( ActiveSkill findSkill in activeList )
		{
			if( findSkill is SkillDamageImmune && skill != findSkill )
				return true;
		}

		return false;
	}

	public bool IsExistDebuffImmuneSkill( ActiveSkill skill )
	{
		foreach( ActiveSkill findSkill in activeList )
		{
			if( findSkill is SkillDebuffImmune && skill != findSkill )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the first equipped skill in list order with a positive cooldown, or null.
	/// </summary>
	public EquipSkill GetCooldownSkill()
	{
		foreach( EquipSkill skill in equipList )
		{
			if( skill.dataSkill.GetOCCUR_COOLTIME() > 0 )
				return skill;
		}

		return null;
	}

	/// <summary>
	/// Only the upper bound is checked; callers must pass a non-negative index.
	/// </summary>
	public EquipSkill GetSkillByIndex( int index )
	{
		if( index >= equipList.Count )
		{
			return null;
		}
		else
			return equipList[index];
	}

	public int GetEquipSkillCount()
	{
		return equipList.Count;
	}

	/// <summary>
	/// Gives the equipList index for use with GetSkillByIndex, or -1 when the id isn't equipped.
	/// </summary>
	public int GetIndexBySkill( uint id )
	{
		for( int i=0; i<equipList.Count; ++i )
		{
			if( equipList[i].id == id )
			{
				return i;
			}
		}

		return -1;
	}

	public void RefreshActiveSkillEffectLayer()
	{
		foreach( ActiveSkill skill in activeList )
		{
			skill.RefreshEffectLayer();
		}
	}
}
