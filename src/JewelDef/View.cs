namespace JewelDef
{
	/// <summary>
	/// Jewel window views; each name is the child panel of uiViewState and Max sizes the
	/// per-view arrays.
	/// </summary>
	public enum View
	{
		Lobby = 0,
		Max
	}
}
