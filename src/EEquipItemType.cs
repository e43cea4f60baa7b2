/// <summary>
/// Equipment kind codes 0 to 8, including All and gem types.
/// </summary>
public enum EEquipItemType
{
	None = 0,
	Weapon = 1,
	Armor = 2,
	Accessory = 3,
	All = 4,
	Enchant = 5,
	Ruby = 6,
	Sapphire = 7,
	Topaz = 8,
}
