/// <summary>
/// Which key a user lookup searches by, numbered 0 to 3.
/// </summary>
public enum EFindUserType
{
	AccountKey,
	UserKey,
	NickName,
	UserKeyByNickName
}
