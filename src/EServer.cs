/// <summary>
/// Server choices indexed 0 to 3 by declaration order.
/// </summary>
public enum EServer
{
	GLOBAL_SERVER01,
	GLOBAL_SERVER02,
	GLOBAL_SERVER03,
	GLOBAL_SERVER04
}
