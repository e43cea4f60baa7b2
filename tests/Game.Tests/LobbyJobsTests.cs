using System;
using System.Reflection;
using GamePlayer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby (banner, notices, attendance sheet, town, the common UI's chat and content notices)
/// and the result cards' shell game, hosted as the Player hosts them, through the first commit's
/// screens against the game server stand-in.
/// </summary>
public class LobbyJobsTests : IDisposable
{
	GameHost host;

	public LobbyJobsTests()
	{
		EngineLoop.Reset();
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
	}

	void ToLobby()
	{
		host = GameHost.Start();
		Assert.True(host.RunToLobby(3000));
	}

	static GameObject Common(string name)
	{
		return Root.Instance.CommonUIManager.GetControlGameObject(name);
	}

	static MessageBox Box()
	{
		return Common("MessageBox").GetComponent<MessageBox>();
	}

	// Job 2, banner and notices: the first lobby entry opens the full banner (its back collider
	// holds the taps until the banner closes) and keeps the notices of the player's language;
	// a later entry shows neither again and asks only the badges.
	[Fact]
	public void FirstEntryShowsTheBannerAndNoticesLaterEntriesSkipThem()
	{
		host = GameHost.Start();
		host.Server.Api.Notices.Add(new Api.Notice { Language = "ko", Title = "점검", Contents = "02:00" });
		host.Server.Api.Notices.Add(new Api.Notice { Language = "en", Title = "Inspection", Contents = "02:00" });
		Assert.True(host.RunToLobby(3000));

		System.Collections.ArrayList notices = (System.Collections.ArrayList)GameDataManager.Instance.GetNotices()["notices"];
		Assert.Equal("점검", ((System.Collections.Hashtable)Assert.Single(notices))["title"]);
		Assert.True(Common("BannerBackCollider").activeSelf);
		Fenvirio.FenvirioSDK.InGameSP.closeFullBanner();
		EngineLoop.RunFrames(10);
		Assert.False(Common("BannerBackCollider").activeSelf);

		int calls = host.Server.Calls.Count;
		SceneManager.Instance.ChangeScene("04.Lobby");
		Assert.True(EngineLoop.RunUntil(() => host.Server.Calls.Count > calls && GameHost.InLobby(), 600));
		Assert.Equal(new[] { "UserService.getBadgeCount" }, host.Server.Calls.GetRange(calls, host.Server.Calls.Count - calls));
		Assert.False(Common("BannerBackCollider").activeSelf);
	}

	static void Tap(string path)
	{
		GameObject.Find(path).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	// Job 2, a lobby menu: the first entry of the day opens the month's attendance sheet on day
	// one; its confirm tells today's reward once. The lobby's attendance button opens the sheet
	// again, whose confirm now just closes it.
	[Fact]
	public void AttendanceSheetTellsTodaysRewardOnceAndReopensFromTheLobby()
	{
		ToLobby();
		UIAttendance sheet = UIWindowManager.Instance.GetUIWindowComponent<UIAttendance>("AttendanceCheck");
		Assert.True(sheet.gameObject.activeSelf);
		Assert.Equal("1", sheet.labelToDay.text);
		Transform grid = sheet.paneRewardList.transform.Find("Grid");
		Assert.Equal(28, grid.GetComponentsInChildren<UIAttendanceItem>().Length);
		Assert.Equal("ToDay", grid.Find("1").GetComponent<UIAttendanceItem>().stampState.GetActive().name);
		Assert.Equal("NextDay", grid.Find("2").GetComponent<UIAttendanceItem>().stampState.GetActive().name);

		Tap("AttendanceCheck/btnConfirm");
		Assert.True(Box().gameObject.activeSelf);
		Box().SendMessage("OnClickOneButton");
		Assert.False(sheet.gameObject.activeSelf);

		Tap("btnAttendanceCheck");
		Assert.True(sheet.gameObject.activeSelf);
		Tap("AttendanceCheck/btnConfirm");
		Assert.False(Box().gameObject.activeSelf);
		Assert.False(sheet.gameObject.activeSelf);
	}
}
