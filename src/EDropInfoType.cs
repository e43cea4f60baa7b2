/// <summary>
/// Drop entry kinds with explicit values 0 to 10, so reordering members keeps each number.
/// </summary>
public enum EDropInfoType
{
	Monster = 0,
	RandomMonster = 1,
	Character = 2,
	Item = 3,
	Gold = 4,
	Heal = 5,
	Trap = 6,
	Skill = 7,
    BattleResultReward = 8,
	BattleMonster = 9,
	BattleMonsterReward = 10,
}
