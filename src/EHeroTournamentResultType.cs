/// <summary>
/// Tournament match result: Win is 1, Lose is 2, None 0.
/// </summary>
public enum EHeroTournamentResultType
{
	None = 0,
	Win,
	Lose
}
