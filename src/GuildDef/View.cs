namespace GuildDef
{
	/// <summary>
	/// Guild window views. The callbacks pass these numbers to UIGuild.Validate and GetDataRef
	/// (0 Office, 1 Detail, 3 Main, 4 Log, 5 Manage, 6 Siege, 7 Skill, 8 Raid), and each name is
	/// the child panel of uiViewState. Max sizes the per-view arrays.
	/// </summary>
	public enum View
	{
		Office = 0,
		Detail,
		Emblem,
		Main,
		Log,
		Manage,
		Siege,
		Skill,
		Raid,
		Max
	}
}
