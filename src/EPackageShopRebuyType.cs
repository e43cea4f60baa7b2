// 패키지샵 구매제한 타입
public enum EPackageShopRebuyType
{
	/// <summary>
	/// Purchase limit kind of a package; None means no limit.
	/// </summary>
	None = 0,

	Once,       // 일회성
	Monthly,    // 월별
	Period,     // 기간별
}
