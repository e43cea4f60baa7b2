/// <summary>
/// Experience table selector; members take values 0 to 4 by position.
/// </summary>
public enum EExpTable
{
	TABLE_100,
	TABLE_200,
	TABLE_300,
	TABLE_400,
	TABLE_500
}
