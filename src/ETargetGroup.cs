/// <summary>
/// Which units an effect targets, relative to the acting unit and its side.
/// </summary>
public enum ETargetGroup
{
	TG_Me = 0,
	TG_Ally,
	TG_Enemy,
	TG_AllyWithoutMe,
	TG_CurrentTarget,
	TG_AllWithoutMe	
}
