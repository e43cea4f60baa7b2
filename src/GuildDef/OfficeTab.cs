namespace GuildDef
{
	/// <summary>
	/// Tabs of the Office view (player without a guild); Validate(0, 0) fills Search and
	/// Validate(0, 1) fills Request.
	/// </summary>
	public enum OfficeTab
	{
		Search = 0,
		Request,
		Create,
		Max
	}
}
