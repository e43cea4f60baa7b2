// 구매 제한 타입
public enum EShopLimitedType
{
	/// <summary>
	/// Buy limit rule; the Vip kinds allow buying again after the VIP level rises.
	/// </summary>
	None = 0,

	Normal,			// 일반
	Rebuy,			// 재구매
	DailyRebuy,		// 매일 재구매
    FreeRebuy,      // 무료 재구매
    DailyFreeRebuy, // 매일 무료 재구매
    Monthly,        // 월구매
    RebuyVip,       // 재구매(VIP 단계 상승시 구매 가능)
    DailyRebuyVip,  // 매일 재구매(VIP 단계 상승시 구매 가능)
}
