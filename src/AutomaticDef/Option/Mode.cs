namespace AutomaticDef.Option
{
	/// <summary>
	/// Which automatic play an option belongs to; the value indexes instance's two options.
	/// </summary>
	public enum Mode
	{
		Wave = 0,
		Raid = 1,
	}
}
