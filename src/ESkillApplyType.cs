/// <summary>
/// Effects a skill can apply, such as status changes, damage, healing, immunities and crowd
/// control, numbered by position from SAT_Status at 0.
/// </summary>
public enum ESkillApplyType
{
	SAT_Status = 0,
	SAT_Silence,
	SAT_Freezing,
	SAT_Invincible,
	SAT_ExceptTargeting,
	SAT_Healing,
	SAT_Damage,
	SAT_AreaDamage,
	SAT_Shield,
	SAT_Thorns,
	SAT_DispelBuff,
	SAT_DispelDebuff,
	SAT_Reserrection,
	SAT_DispelBuffAndDebuff,
	SAT_AttackImmune,
	SAT_SkillImmune,
	SAT_DamageImmune,
	SAT_DebuffImmune,
	SAT_Provoke,
	SAT_Vampire,
	SAT_Sleep,
	SAT_Stun,
	SAT_AreaStatus,
	SAT_Siege,
}
