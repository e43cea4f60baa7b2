using System;
using System.Collections;
using Xunit;

/// <summary>
/// Ally and arena rows as the server sends them, read through the game's own code.
/// </summary>
public class DataTypesAllyTests
{
	static Hashtable Row(params object[] pairs)
	{
		Hashtable row = new Hashtable();
		for (int i = 0; i < pairs.Length; i += 2)
		{
			row[pairs[i]] = pairs[i + 1];
		}
		return row;
	}

	// Job 16: the ally list reply, read by UserInfo.SettingAllies.
	[Fact]
	public void AllyListFromServerReply()
	{
		AllyInfo.newLableCount = 0;
		UserInfo user = new UserInfo("tester");
		user.SettingAllies(new ArrayList
		{
			Row("allyUserKey", "7", "accountKey", "70", "allyKey", "700", "allyState", "10", "nickName", "Friend",
				"arenaTitle", "3", "loginDate", "2024-01-02 03:04:05"),
			Row("allyUserKey", "8", "accountKey", "80", "allyState", "1", "nickName", "Asker"),
			Row("allyUserKey", "9", "nickName", "NoAccount"),
		});

		AllyInfo friend = user.GetAlly(7);
		Assert.Equal(EAllyStateType.Allied, friend.State);
		Assert.Equal(700u, friend.AllyKey);
		Assert.Equal("Friend", friend.Nickname);
		Assert.Equal(3, friend.arenaTitle);
		Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), friend.LoginTime);
		Assert.Equal(new uint[] { 7 }, user.GetMyAllyKeys().ToArray());
		Assert.Equal("Asker", user.GetAllyByAccountKey(80).Nickname);
		Assert.Null(user.GetAlly(9));
		// Only the received request is new.
		Assert.Equal(1, AllyInfo.newLableCount);
	}

	// A second load replaces each ally; the request that stays must not be counted twice.
	[Fact]
	public void ReloadedAllyListCountsRequestOnce()
	{
		AllyInfo.newLableCount = 0;
		UserInfo user = new UserInfo("tester");
		ArrayList allies = new ArrayList { Row("allyUserKey", "8", "accountKey", "80", "allyState", "1") };
		user.SettingAllies(allies);
		user.SettingAllies(allies);
		Assert.Equal(1, AllyInfo.newLableCount);

		user.ClearAllyNewFlag();
		Assert.Equal(0, AllyInfo.newLableCount);
	}

	// Search and arena rows name the player userKey, and numbers may come as strings or as longs;
	// such rows are not the player's own list, so a pending request there is not new.
	[Fact]
	public void FoundAndArenaRowsTakeUserKey()
	{
		AllyInfo.newLableCount = 0;
		AllyInfo found = new AllyInfo(Row("userKey", 42L, "allyState", "1"), AllyInfo.AllyType.FIND);
		Assert.Equal(42u, found.Key);
		Assert.False(found.isNew);
		Assert.Equal(0, AllyInfo.newLableCount);
		Assert.Null(found.GetMainCharInfo());

		ArenaUserInfo top = new ArenaUserInfo(Row("userKey", "5", "nickName", "Top", "arenaPoint", 1200L, "countryCode", "KR"), true);
		Assert.Equal(5u, top.ally.Key);
		Assert.Equal("Top", top.ally.Nickname);
		Assert.Equal(1200, top.arenaPoint);

		// The ally arena rows fill in what they carry and keep the rest.
		top.SetArenaInfo(Row("userKey", "5", "consecutiveWin", "4"));
		Assert.Equal(1200, top.arenaPoint);
		Assert.Equal(4, top.consecutiveWin);
		Assert.Equal("KR", top.countryCode);
	}
}
