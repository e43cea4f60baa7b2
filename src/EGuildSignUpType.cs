/// <summary>
/// Join mode of a guild: open joining, or joining after approval.
/// </summary>
public enum EGuildSignUpType
{
	Free = 0,						/// 자유 가입
	Permit = 1,						/// 승낙 가입
}
