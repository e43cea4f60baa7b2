/// <summary>
/// Event dungeon kinds; None is -1, so 0 is a real kind, Special.
/// </summary>
public enum EEventDungeonType
{
	None = -1,  
	Special = 0,  
	Guerrilla = 1,
	Event = 2,
}
