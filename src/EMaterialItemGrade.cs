/// <summary>
/// Material rarity, rising from Normal (1) to Legend (5).
/// </summary>
public enum EMaterialItemGrade
{
	None = 0,
	Normal = 1,                 /// 일반
	Magic = 2,                  /// 마법
	Rare = 3,                   /// 레어
	Hero = 4,                   /// 영웅
	Legend = 5,                 /// 전설
}
