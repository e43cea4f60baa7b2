// Stand-in for the Fenvirio SDK's Android settings (not available here).
using Fenvirio;

/// <summary>
/// The Android side's settings: markets, live or test mode, and the store's public key.
/// </summary>
public class FenvirioSDKAndroidManager
{
	public static readonly FenvirioSDKAndroidManager instance = new FenvirioSDKAndroidManager();

	public FenvirioCommon.GameMarketId MarketId;
	public FenvirioCommon.PayMarketId payMarketId;
	public bool IS_LIVE;
	public bool TStoreIsTestPay;
	public string GooglePlayApiPublicKey = string.Empty;
}
