/// <summary>
/// Elements numbered 1 to 4, with None at 0 for no element.
/// </summary>
public enum EElement
{
	None = 0,
	Fire = 1,
	Water = 2,
	Wind = 3,
	Earth = 4,
}
