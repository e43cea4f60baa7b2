// 상점 카테고리
public enum EShopCategory
{
	/// <summary>
	/// Shop tab; None (0) means no tab.
	/// </summary>
	None = 0,

	Nation,			// 국가
	Character,		// 캐릭터
	EquipItem,		// 장비
	Stamina,		// 스테미너
	Gold,			// 골드
	Cash,			// 캐쉬
	PStamina,		// 보핌 스테미너
	Package,        // 패키지샵
}
