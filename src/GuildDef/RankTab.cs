namespace GuildDef
{
	/// <summary>
	/// Tabs of the guild rank popup over the Main view; Validate(3, 0) fills Top and
	/// Validate(3, 1) fills My.
	/// </summary>
	public enum RankTab
	{
		Top = 0,
		My,
		Max
	}
}
