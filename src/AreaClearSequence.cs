/// <summary>
/// Remembers that the last story dungeon cleared finished its battle area and opened the next one,
/// so the area select screen can play the clear sequence once. currentID is the area just cleared
/// and nextID the area it opened; Reset forgets both.
/// </summary>
public static class AreaClearSequence
{
	public static bool isShow { get; private set; }
	public static uint currentID { get; private set; }
	public static uint nextID { get; private set; }

	/// <summary>
	/// Called when the user's last dungeon moves from preDungeonID to dungeonID. Only a move into a
	/// dungeon of another battle area starts the sequence; a move inside one area, or from no
	/// dungeon at all, leaves it as it was.
	/// </summary>
	public static void ClearDungeon(uint preDungeonID, uint dungeonID)
	{
		DataDungeon preDungeon = DataDungeon.GetByID(preDungeonID);
		DataDungeon dungeon = DataDungeon.GetByID(dungeonID);
		if (preDungeon == null || dungeon == null)
		{
			return;
		}

		DataBattleArea preArea = preDungeon.GetBATTLEAREA_ID();
		DataBattleArea area = dungeon.GetBATTLEAREA_ID();
		if (preArea == null || area == null || preArea.GetID() == area.GetID())
		{
			return;
		}

		isShow = true;
		currentID = preArea.GetID();
		nextID = area.GetID();
	}

	public static void Reset()
	{
		isShow = false;
		currentID = 0;
		nextID = 0;
	}
}
