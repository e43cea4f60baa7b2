/// <summary>
/// Matchup relation signed around zero: Bad -1, Normal 0, Good 1.
/// </summary>
public enum ERelativity
{
	Bad = -1,
	Normal = 0,
	Good = 1,
}
