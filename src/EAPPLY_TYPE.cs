/// <summary>
/// Skill APPLY_TYPE values compared against DataSkill.GetAPPLY_TYPE(); they follow ESkillApplyType.
/// </summary>
public static class EAPPLY_TYPE
{
	// Area skills hit the area target list (ESkillApplyType.SAT_AreaDamage).
	public const uint TARGET_AREA = (uint)ESkillApplyType.SAT_AreaDamage;
}
