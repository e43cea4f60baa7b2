/// <summary>
/// Second argument of AllyService.removeAlly: removing an ally (UIAllyDetailInfo sends false)
/// or refusing a request (true).
/// </summary>
public enum EAlly_RemoveType
{
	NORMAL = 0,
	REFUSE = 1,
}
