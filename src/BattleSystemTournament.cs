using UnityEngine;

/// <summary>
/// One round of the hero tournament: the user's offense party of the round against the target's
/// defense party of the same round. The end goes to PlayTournament as Result "1" or "2".
/// </summary>
public class BattleSystemTournament : BattleSystemArena
{
	public string tournamentGroundName = "BattleGroundTournament";

	protected override CharInfo[] GetAllyCharInfos()
	{
		TournamentInfo tournamentInfo = GameDataManager.Instance.GetTouramentInfo();
		return tournamentInfo.offensePartyInfos[tournamentInfo.currentRound].charInfos;
	}

	public override void InitEnemyActor()
	{
		TournamentInfo tournamentInfo = GameDataManager.Instance.GetTouramentInfo();
		TournamentInfo target = tournamentInfo.GetCurrentTargetTournamentInfo();
		if (target == null)
		{
			return;
		}
		SpawnParty(target.defensePartyInfos[tournamentInfo.currentRound].charInfos, EActorSide.Enemy, battleBound.center);
	}

	public void SpawnBattleGroundTournament()
	{
		SpawnBattlefieldByName(tournamentGroundName);
	}

	protected override void ReportEnd(bool isWin)
	{
		Messenger<PlayTournament.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTournament.EPlayState.Result, isWin ? "1" : "2", string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
