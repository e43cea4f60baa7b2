namespace GuildDef
{
	/// <summary>
	/// Tabs of the Main view; Validate(3, 2) fills Search and Validate(3, 3) fills Board.
	/// </summary>
	public enum MainTab
	{
		Lobby = 0,
		Member,
		Search,
		Board,
		Post,
		Max
	}
}
