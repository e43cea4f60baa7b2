/// <summary>
/// Kinds of data record, with None as the default zero value.
/// </summary>
public enum EDataType
{
	None,
	Character,
	Monster,
	Dungeon,
	Skill,
}
