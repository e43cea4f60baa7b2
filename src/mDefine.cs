/// <summary>
/// Sizes of a dungeon block's arrays; they match the dungeon file's layout.
/// </summary>
public static class mDefine
{
	// Switch flags per block, as many as the file stores.
	public const int DUNGEON_MAX_SWITCH = CommonDefine.DEF_SWITCH_COUNT;
	// Links per block: up, down, left and right.
	public const int DUNGEON_MAX_LINK_BLOCK = 4;
}
