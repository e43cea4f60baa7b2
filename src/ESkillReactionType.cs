/// <summary>
/// Reaction a skill causes: damage, knockback, buff or debuff; 0 is none.
/// </summary>
public enum ESkillReactionType
{
	SRT_None = 0,
	SRT_Damaged,
	SRT_Knockback,
	SRT_Buffed,
	SRT_Debuffed
}
