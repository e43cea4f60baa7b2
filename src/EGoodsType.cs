/// <summary>
/// Goods and reward kinds; gaps group values: 1–9 resources, 10–12 owned items, 20–26 gachas and
/// packages, 100–101 real money.
/// </summary>
public enum EGoodsType
{
	None = 0,
	Gold = 1,
	Cash = 2,
	AllyPoint = 3,
	SkullRing = 4,
	Gem = 5,
	Stamina = 6,
	PStamina = 7,
	Trophy = 8,
	Silver = 9,

	Character = 10,
	Equipment = 11,
	Material = 12,

	CharacterGacha = 20,
	EquipmentGacha = 21,
	MaterialGacha = 22,
	ItemGacha = 23,
	Package = 24,
	SelectCharacter = 25,
	SelectItem = 26,

	Won = 100,
	Dollar = 101
}
