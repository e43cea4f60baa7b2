/// <summary>
/// Rarity of a gacha result; values rise with rarity from 1 to 5.
/// </summary>
public enum EGachaGrade
{
	None = 0,				/// 해당사항 없음
	Common = 1,				/// Common
	Uncommon = 2,			/// Uncommon
	Rare = 3,				/// Rare
	Epic = 4,				/// Epic
	Legend = 5,				/// Legend
}
