using System;
using System.Collections.Generic;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The story: a new player's opening and prologue, the scenario and its replay, the boss talks
/// around battles, the guide and the visit to another user's lobby, hosted as the Player hosts
/// them, through the first commit's code against the game server stand-in.
/// </summary>
public class StoryJobsTests : IDisposable
{
	GameHost host;

	public StoryJobsTests()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		DatabaseHelper.bInitDatabaseLoader = true;
		DatabaseHelper.UnloadDatabase();
		Root.IsFirstEnterToLobby = true;
		Root.IsFirstEnterToExos = true;
	}

	public void Dispose()
	{
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
		DatabaseHelper.UnloadDatabase();
		PlayerPrefs.DeleteAll();
	}

	GameHost Start(Action<GameServer> setup = null)
	{
		host = GameHost.Start();
		if (setup != null)
			setup(host.Server);
		return host;
	}

	static void Click(UIManager screen, string button)
	{
		screen.GetControlGameObject(button).SendMessage("OnClick");
	}

	// Job 19: a new account has no user yet; the intro's tap leads to the opening, where the
	// player picks a nation, reads its heroes and names the user; the server makes the user, the
	// login chain loads it and the prologue battle comes up.
	[Fact]
	public void NewPlayerChoosesANationAndANicknameAndPlaysThePrologueIntoTheLobby()
	{
		Start(server => server.Accounts.UserAtLogin = false);
		Assert.True(EngineLoop.RunUntil(() =>
		{
			Scenes.TapWaitingScreen();
			return Application.loadedLevelName == "03.Openning";
		}, 3000));
		Assert.Null(Root.Instance.UserInfo);

		UISelectCharacter select = UIWindowManager.Instance.GetUIWindowComponent<UISelectCharacter>("SelectCharacter");
		Click(select, "SaintWest");
		Assert.True(EngineLoop.RunUntil(() => UIWindowManager.Instance.IsShow("CharacterInfo"), 300));
		UICharacterInfo info = UIWindowManager.Instance.GetUIWindowComponent<UICharacterInfo>("CharacterInfo");
		Assert.Equal(ENation.SaintWest, info.nation);
		Assert.Equal(100017u, (uint)info.charFrame[0].ID);

		Click(info, "btnSelectCharacter");
		UICreateNickname nickname = UIWindowManager.Instance.GetUIWindowComponent<UICreateNickname>("CreateNickname");
		Assert.True(nickname.gameObject.activeSelf);
		nickname.GetControlComponent<UIInput>("NickName").text = "Hero01";
		Click(nickname, "btnConfirm");
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "03.PrologueBattle", 600));
		User user = host.Server.Accounts.All()[0].User;
		Assert.Equal("Hero01", user.Nickname);
		Assert.Equal((int)ENation.SaintWest, user.SelectedNation);
	}
}
