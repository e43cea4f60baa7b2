// Stand-in for the Fenvirio SDK's market ids (not available here).
namespace Fenvirio
{
	public static class FenvirioCommon
	{
		public enum GameMarketId
		{
			GOOGLE_PLAY,
			T_STORE,
		}

		public enum PayMarketId
		{
			GOOGLE_PLAY,
			T_STORE,
		}
	}
}
