/// <summary>
/// Values of the server's "etc/serverEvent" setting. The store builds (2 and 3) get the client
/// file checksum check, as UISelectAlly and HotTimeDef.DungeonDef do for serverEvent 2 or 3.
/// </summary>
public partial class NetworkManager
{
	public enum EventType
	{
		GoogleMarket = 2,
		AppleAppStore = 3,
	}
}
