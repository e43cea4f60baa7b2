/// <summary>
/// Top-level event categories with fixed values 0 to 3.
/// </summary>
public enum EEventMainType
{
	Notice = 0,
	Game = 1,
	Dungeon = 2,  
	Shop = 3,
}
