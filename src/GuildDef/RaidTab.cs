namespace GuildDef
{
	/// <summary>
	/// Tabs of the Raid view; Validate(8, 1) fills Rank.
	/// </summary>
	public enum RaidTab
	{
		Member = 0,
		Rank,
		Max
	}
}
