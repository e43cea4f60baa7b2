/*
 * Holds one shop item's rebuy state and decides whether it can be taken free now. The check looks
 * up shop data by id and stops once the rebuy count reaches the limit for the four limited types.
 * It then requires a free item or the monthly type, and finally an expiry that is absent or past.
 */
using System;

public struct RebuyInfo
{
	public static DateTime updateDate = TimeHelper.GetServerCurrentTime();

	public RebuyInfo(string exTime, string reExTime, int reCnt)
	{
		this.expiredTime = exTime;
		this.rewardExpiredTime = reExTime;
		this.rebuyCount = reCnt;
	}
	
	public string expiredTime;
	public string rewardExpiredTime;
	public int rebuyCount;
	
	public bool canBePurchasedForFree(uint id)
	{
		DataShop data = DataShop.GetByID( id );
		if( data == null ) return false;

		EShopLimitedType limitType = (EShopLimitedType)(int)data.GetLIMITED_TYPE();

		if( limitType == EShopLimitedType.DailyRebuy || 
			limitType == EShopLimitedType.DailyFreeRebuy || 
			limitType == EShopLimitedType.DailyRebuyVip || 
			limitType == EShopLimitedType.Monthly )
		{
			int shopLimitedCount = UIShopItem.GetShopLimitedCount( data );
			if( this.rebuyCount >= shopLimitedCount ) return false;
		}

		// (무료 구매거나, 월정액) 아니면 false.
		if( isFreeRebuy( data ) == false && limitType != EShopLimitedType.Monthly ) return false;

		TimeSpan timeSpan = TimeSpan.Zero;
		// A null expiry passes. An expiry ten minutes ahead gives a positive span and false.
		if( this.expiredTime != null ) timeSpan = DateTime.Parse( this.expiredTime ) - TimeHelper.GetServerCurrentTime();

		return this.expiredTime == null || timeSpan < TimeSpan.Zero;
	}

    public static bool isFreeRebuy( DataShop data )
    {
		EShopLimitedType limitType = (EShopLimitedType)(int)data.GetLIMITED_TYPE();
		int costNum = -1;
		// A non-numeric cost fails TryParse and counts as not free.
		return ( limitType == EShopLimitedType.FreeRebuy || limitType == EShopLimitedType.DailyFreeRebuy || ( int.TryParse( data.GetCOST(), out costNum ) && costNum == 0 ) );
    }
}
