using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The arena fight: the user's deck against the matched user's deck on the arena ground. The end
/// goes to PlayArena as Result with "1" for a win and "2" for a defeat.
/// </summary>
public class BattleSystemArena : BattleSystem
{
	public string battleGroundName = "BattleGroundPVP";

	/// <summary>
	/// Spawns the matched user's characters on the enemy side.
	/// </summary>
	public virtual void InitEnemyActor()
	{
		SpawnParty(GameDataManager.Instance.GetArenaInfo().enemyInfos, EActorSide.Enemy, battleBound.center);
	}

	/// <summary>
	/// Test fight: each entry is an actor enum id, optionally followed by ",level".
	/// </summary>
	public void InitForTest(string[] allyInfos, string[] enemyInfos)
	{
		RemoveAllActors();
		SpawnTestActors(allyInfos, EActorSide.Ally);
		SpawnTestActors(enemyInfos, EActorSide.Enemy);
	}

	protected void SpawnTestActors(string[] infos, EActorSide side)
	{
		for (int i = 0; infos != null && i < infos.Length; i++)
		{
			string[] parts = infos[i].Split(',');
			TestPlayBattle.ActorInfo info = new TestPlayBattle.ActorInfo();
			info.id = parts[0].Trim();
			if (parts.Length > 1)
			{
				int.TryParse(parts[1], out info.level);
			}
			SpawnTestActor(info, side, i);
		}
	}

	public void SpawnBattleGroundPVP()
	{
		SpawnBattlefieldByName(battleGroundName);
	}

	protected override void OnEndBattle(bool isWin)
	{
		IsPlayableBattle = false;
		PlayWinners(isWin ? allyList : enemyList);
		ReportEnd(isWin);
	}

	protected virtual void ReportEnd(bool isWin)
	{
		Messenger<PlayArena.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayArena.EPlayState.Result, isWin ? "1" : "2", string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
