using System;
using System.IO;
using System.Security.Cryptography;
using GamePlayer;
using UnityEngine;
using Xunit;

/// <summary>
/// The start through the first commit's Logo, Intro and Lobby, hosted as the Player hosts them,
/// against the game server stand-in.
/// </summary>
public class StartTests : IDisposable
{
	GameHost host;

	public StartTests()
	{
		// As at the app's launch: no data tables loaded (other tests fill some), and the first
		// lobby entry shows its banner and notices.
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		if (host != null)
			host.Stop();
		EngineLoop.Reset();
	}

	static readonly string[] LoginChain =
	{
		"GlobalService.getEnvironmentInfos", "LoginService.login", "GlobalService.getGameExtraInfos",
		"UserService.loginUser", "CharacterService.getMyCharacters", "ItemService.getMyItems", "DeckService.getMyDecks",
		"UserService.getNationSkill", "AllyService.getMyAllies", "CompletionService.getMyCompletions",
		"CollectionBookService.getMyCollectionBook", "ShopService.getPackageShop", "GlobalService.getWheelOfDestinyRank",
		"UserService.attendance", "DungeonService.getMyClearedDungeonIDs",
	};

	// A new device: the publisher's logo is tapped away; the intro patches the data, signs in, logs
	// in a new user with the MD5 of its app package and loads it; the lobby asks its notices and
	// badges (with that MD5) and comes up on the lobby state.
	[Fact]
	public void NewUserGoesFromLogoToLobby()
	{
		host = GameHost.Start();
		string sent = string.Empty;
		host.Server.Log = line => sent += line.Contains("loginUser(") || line.Contains("getBadgeCount(") ? line : string.Empty;
		EngineLoop.RunFrames(1);
		GameObject publisher = GameObject.Find("Logo/CI/FenvirioCI");
		publisher.SendMessage("OnClick");
		Assert.False(publisher.activeSelf);
		Assert.True(host.RunToLobby(3000));
		string md5 = Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(Application.dataPath)));
		Assert.Contains("loginUser(PC, , , " + md5 + ")", sent);
		Assert.Contains("getBadgeCount(" + md5 + ")", sent);

		Assert.Equal(new[] { "GlobalService.getNotices", "UserService.getBadgeCount" },
			host.Server.Calls.GetRange(LoginChain.Length, host.Server.Calls.Count - LoginChain.Length));
		Assert.Equal(LoginChain, host.Server.Calls.GetRange(0, LoginChain.Length));
		Assert.Equal(1, DatabaseHelper.dataVersion);
		UserInfo user = Root.Instance.UserInfo;
		Assert.Equal("Player5000", user.Nickname);
		Assert.Equal(1, user.Level);
		Assert.Equal("0/100", UnityEngine.Object.FindObjectOfType<UILobbyMain>().transform.Find("UserInfo/sliderUserExp/labelUserExp").GetComponent<UILabel>().text);
		Assert.Equal(2, user.characterListRef.Count);
		Assert.Equal(2, user.GetCurrentDeckInfo().GetCharInfoCount());
		Assert.True(user.IsAttendanceCheck);
		// The first lobby of the day ends on the month's attendance sheet over the lobby main.
		Assert.Equal("AttendanceCheck", UIWindowManager.Instance.topWindowName);
	}

	// With encryption on, every post goes out XORed with the packet key and every reply comes back
	// framed the same way; the login chain still runs through.
	[Fact]
	public void EncryptedPacketsCarryTheLoginChain()
	{
		host = GameHost.Start("encrypt = true");
		Assert.True(host.RunToLobby(3000));
		Assert.Equal(LoginChain, host.Server.Calls.GetRange(0, LoginChain.Length));
		Assert.Equal(host.Server.Calls.Count, host.Server.EncryptedCalls);
	}

	// Back to the title and in again: the same account logs in, and the data file, unchanged
	// by its MD5, is not downloaded a second time.
	[Fact]
	public void ReturnToIntroLogsInTheSameAccountWithoutDownloadingAgain()
	{
		host = GameHost.Start();
		Assert.True(host.RunToLobby(3000));
		uint key = Root.Instance.UserInfo.Key;

		NetworkManager.Instance.ReturnToIntro();
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "02.Intro", 100));
		Assert.True(host.RunToLobby(3000));

		Assert.Equal(key, Root.Instance.UserInfo.Key);
		Assert.Equal(1, host.Server.Accounts.Count);
		Assert.Single(host.Server.Files, f => f.EndsWith("data_v1.bytes"));
		Assert.Single(host.Server.Files, f => f.EndsWith("data_v1.txt"));
	}

	// Under inspection the intro stops at MAINTENANCE with the inspection box and its period, and
	// asks the game server nothing.
	[Fact]
	public void MaintenanceStopsTheIntro()
	{
		host = GameHost.Start();
		host.Server.Maintenance = 1;
		host.Server.MaintenanceTime = "02:00~06:00";
		Assert.False(host.RunToLobby(600));

		Intro intro = UnityEngine.Object.FindObjectOfType(typeof(Intro)) as Intro;
		Assert.Equal(Intro.State.MAINTENANCE, intro.CurrentState);
		MessageBox box = Root.Instance.CommonUIManager.GetUI("MessageBox").GetComponent<MessageBox>();
		Assert.True(box.gameObject.activeSelf);
		Assert.Contains("02:00~06:00", box.labelMessage.text);
		Assert.Empty(host.Server.Calls);
	}
}
