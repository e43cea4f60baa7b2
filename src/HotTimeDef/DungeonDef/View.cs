namespace HotTimeDef.DungeonDef
{
	/// <summary>
	/// Event dungeon window views; UIDungeonEvent keeps two slots, for Lobby and Detail, and
	/// each name is the child panel of uiViewState.
	/// </summary>
	public enum View
	{
		Lobby = 0,
		Detail,
		Max
	}
}
