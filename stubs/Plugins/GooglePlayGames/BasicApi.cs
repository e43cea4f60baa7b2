// Stand-in for Google Play Games' BasicApi enums (not available here).
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly,
	}

	public enum ResponseStatus
	{
		Success,
	}
}
