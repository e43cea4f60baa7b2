namespace GuildDef
{
	/// <summary>
	/// Tabs of the Manage view, also indexing manageTabPanelList.
	/// </summary>
	public enum ManageTab
	{
		Member = 0,
		Guild,
		Permission,
		Max
	}
}
