using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the arena, raid and tournament jobs rest on: the battle server's packet encoding, the
/// tournament's best of three and the arena's result numbers.
/// </summary>
public class PvpRulesTests : IDisposable
{
	public PvpRulesTests()
	{
		EngineLoop.Reset();
		new GameObject("[Root]", typeof(Root), typeof(GameDataManager));
		Root.Instance.UserInfo = new UserInfo("me");
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	// A party's status and skill packets go out as BattleSender writes them and come back through
	// the receiver in the same field order: the status list with its count, the boss sequence and
	// hp; the skill's character, boss hp and skill. A packet cut short at the end of the read
	// waits for the rest.
	[Fact]
	public void RaidPartyPacketsReadBackInTheSendersOrder()
	{
		UIRaid.RaidPartyInfo me = new UIRaid.RaidPartyInfo(0, "me", new CharInfo[5], 1);
		GameDataManager.Instance.GetRaidInfo().listRaidPartyInfo = new List<UIRaid.RaidPartyInfo> { me };
		BattleServer link = new BattleServer();
		List<byte[]> sent = new List<byte[]>();
		link.Sender.Send = bytes => { sent.Add(bytes); return true; };
		link.Sender.PlayBattleP2PPacket_Status(new List<int> { 3, 0, 7 }, 4, 900);
		link.Sender.PlayBattleP2PPacket_UseSkill(12, 850, 310001u);

		link.OnPlayBattleP2PPacket = new BattleNetworkInterface().OnPlayBattleP2PPacket;
		List<object[]> heard = new List<object[]>();
		Callback<UIRaid.RaidPartyInfo, List<int>, int, int> onStatus = (p, status, seq, hp) => heard.Add(new object[] { p, status, seq, hp });
		Callback<UIRaid.RaidPartyInfo, int, int, uint> onSkill = (p, charKey, hp, skill) => heard.Add(new object[] { p, charKey, hp, skill });
		Messenger<UIRaid.RaidPartyInfo, List<int>, int, int>.AddListener("OnRecvPacketRaidStatus", onStatus);
		Messenger<UIRaid.RaidPartyInfo, int, int, uint>.AddListener("OnRecvPacketRaidUseSkill", onSkill);
		try
		{
			byte[] received = sent[0].Concat(sent[1]).Concat(sent[0].Take(12)).ToArray();
			Assert.Equal(sent[0].Length + sent[1].Length, link.Parse(received, received.Length));
		}
		finally
		{
			Messenger<UIRaid.RaidPartyInfo, List<int>, int, int>.RemoveListener("OnRecvPacketRaidStatus", onStatus);
			Messenger<UIRaid.RaidPartyInfo, int, int, uint>.RemoveListener("OnRecvPacketRaidUseSkill", onSkill);
		}

		Assert.Equal(2, heard.Count);
		Assert.Same(me, heard[0][0]);
		Assert.Equal(new List<int> { 3, 0, 7 }, heard[0][1]);
		Assert.Equal(4, heard[0][2]);
		Assert.Equal(900, heard[0][3]);
		Assert.Equal(new object[] { me, 12, 850, 310001u }, heard[1]);
	}

	// The tournament is the best of three rounds: two wins or two losses end it, and a third
	// round decides a split; the round stays on the one that decided.
	[Theory]
	[InlineData("WW", 2, 1)]
	[InlineData("LWL", 1, 2)]
	public void TournamentIsTheBestOfThreeRounds(string rounds, int wins, int lastRound)
	{
		TournamentInfo info = new TournamentInfo();
		info.InitBattleInfo();
		for (int i = 0; i < rounds.Length; i++)
		{
			Assert.Equal(i < rounds.Length - 1, info.OnNextRound(rounds[i] == 'W'));
		}
		Assert.Equal(wins, info.roundWinCount);
		Assert.Equal(lastRound, info.currentRound);
	}

	// The arena's result shows the points the match moved: "(+10)" after a win, "(-5)" after a
	// defeat.
	[Fact]
	public void ArenaResultShowsThePointsGainedOrLost()
	{
		GamePlayer.Scenes.Register();
		Application.LoadLevelAdditiveAsync("11.PlayUI");
		EngineLoop.RunFrame();
		UIArenaMain main = UIWindowManager.Instance.OnShowUIWindow("ArenaMain").GetComponent<UIArenaMain>();
		ArenaInfo arena = GameDataManager.Instance.GetArenaInfo();
		arena.myUserInfo = new ArenaUserInfo(20, 20, new AllyInfo());
		arena.enemyUserInfo = new ArenaUserInfo(1, 30, new AllyInfo());

		Play(arena, 15, 22, false);
		Assert.EndsWith("(-5)", main.uiResultInfo[1].labelArenaPointValue.text);
		Play(arena, 25, 18, true);
		Assert.EndsWith("(+10)", main.uiResultInfo[0].labelArenaPointValue.text);
	}

	/// <summary>A match from its start to its end, with the points and rank the server answered.</summary>
	static void Play(ArenaInfo arena, int points, int rank, bool isWin)
	{
		Messenger.Broadcast("OnArenaStart");
		arena.myUserInfo.arenaPoint = points;
		arena.myUserInfo.rankingInList = rank;
		Messenger<bool>.Broadcast("OnArenaEnd", isWin);
	}
}
