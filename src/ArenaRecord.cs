/// <summary>
/// The player's arena statistics: last week's result, totals and bests, as
/// UserInfo.SettingArenaRecord reads them from the server.
/// </summary>
public class ArenaRecord
{
	public int lastArenaRank;
	public int lastArenaPoint;
	public int arenaTitle;
	public int totalArenaPoint;
	public int totalWin;
	public int totalDefence;
	public int totalMatchCount;
	public int bestArenaRank;
	public int bestArenaPoint;
	public int bestArenaTitle;
	public int bestConsecutiveWin;
	public int bestConsecutiveLose;
}
