// 패키지샵 타입
public enum EPackageShopType
{
	/// <summary>
	/// Package shop kind: normal or event.
	/// </summary>
	None = 0,

	Normal,		// 일반
	Event,		// 이벤트
}
