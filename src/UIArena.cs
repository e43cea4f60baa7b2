/// <summary>
/// Arena state shared by the arena screens. The chat server's keep-alive reports while the weekly
/// arena ranking is being recalculated; ChatNetworkInterface keeps that flag here and asks for the
/// arena reward once it drops.
/// </summary>
public class UIArena
{
	private static bool isResetArenaRank = false;

	public static bool GetIsResetArenaRank()
	{
		return isResetArenaRank;
	}

	public static void SetIsResetArenaRank(bool value)
	{
		isResetArenaRank = value;
	}
}
