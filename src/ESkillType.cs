/// <summary>
/// Skill effect polarity, buff or debuff, with ST_None at 0.
/// </summary>
public enum ESkillType  
{
	ST_None = 0,
	ST_Buff,
	ST_Debuff,
}
