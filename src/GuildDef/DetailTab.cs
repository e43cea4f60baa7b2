namespace GuildDef
{
	/// <summary>
	/// Tabs of the Detail view (another guild); Validate(1, 0) fills Lobby with the guild.
	/// </summary>
	public enum DetailTab
	{
		Lobby = 0,
		Member,
		Max
	}
}
