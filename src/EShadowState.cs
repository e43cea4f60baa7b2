/// <summary>
/// Shadow animation state: Stand at 0 or Walk at 1.
/// </summary>
public enum EShadowState
{
	Stand = 0,
	Walk
}
