/// <summary>
/// Target filter by life state: alive, dead, or none at 0.
/// </summary>
public enum ETargetState
{
	TS_None = 0,
	TS_Alive,
	TS_Dead,
}
