namespace GuildDef
{
	/// <summary>
	/// Tabs of the Siege view; Validate(6, 1) fills Rank.
	/// </summary>
	public enum SiegeTab
	{
		Member = 0,
		Rank,
		Max
	}
}
