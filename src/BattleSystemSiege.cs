using UnityEngine;

/// <summary>
/// The guild siege: waves as in the wave battle, and the end goes to PlaySiege as Result with
/// "1" for a win and "2" for a defeat.
/// </summary>
public class BattleSystemSiege : BattleSystemWave
{
	protected override void ReportEnd(bool isWin)
	{
		Messenger<PlaySiege.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlaySiege.EPlayState.Result, isWin ? "1" : "2", string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
