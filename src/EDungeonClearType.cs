/// <summary>
/// Dungeon outcome; None (0) marks no result, others count up from 1.
/// </summary>
public enum EDungeonClearType
{
	None = 0,
	Cleared,
	GiveUp,
	Failed
}
