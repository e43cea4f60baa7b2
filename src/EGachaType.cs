/// <summary>
/// Kind of gacha pool; None (0) means not applicable.
/// </summary>
public enum EGachaType
{
	None = 0,						/// 해당사항 없음
	Character =1,					/// 케릭터
	Item = 2,						/// 아이템
	Equipment = 3,					/// 장비
	Material = 4,					/// 재료
}
