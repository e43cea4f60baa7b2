/// <summary>
/// Dungeon categories with fixed numbers 0 to 7, None being 0.
/// </summary>
public enum EDungeonType
{
	None = 0,
	BattleNormal = 1,
	BattleItem = 2,
	BattleBoss = 3,
	Dungeon = 4,
	BattleRaid = 5,
	DungeonItem = 6,
	HeroTournament = 7
}
