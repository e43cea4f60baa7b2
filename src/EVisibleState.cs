/// <summary>
/// Visibility stages from UnitTest 1 through Live 3, with None 0.
/// </summary>
public enum EVisibleState
{
	None        = 0,
	UnitTest    = 1,
	Test        = 2,
	Live        = 3,
}
