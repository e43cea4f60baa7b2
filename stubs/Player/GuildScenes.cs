// Stand-in for the Unity scene of the guild siege (the scene files are not available here): the siege battle scene the guild screen's siege entry loads.
namespace GamePlayer
{
	/// <summary>
	/// "10.PlaySiegeBattle" (GuildDef.NetworkCallback.EnterSiegeWarfare loads it): PlaySiege with
	/// its siege battle system, built as the play scenes of PvpScenes are. Its screens (SiegeMain,
	/// SiegeResult) come with "11.PlayUI", which PlaySiege loads on top.
	/// </summary>
	public static class GuildScenes
	{
		public static void Register()
		{
			UnityEngine.EngineLoop.Scenes["10.PlaySiegeBattle"] = () => PvpScenes.Play<PlaySiege, BattleSystemSiege>("PlaySiege", (p, b) => { p.battleSystem = b; b.gameObject.SetActive(true); });
		}
	}
}
