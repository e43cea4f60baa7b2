using System.Collections;
using Xunit;

/// <summary>
/// Ally rows as the server sends them, read through the game's own code.
/// </summary>
public class DataTypesAllyTests
{
	// A second load replaces each ally; the request that stays must not be counted twice.
	[Fact]
	public void ReloadedAllyListCountsRequestOnce()
	{
		AllyInfo.newLableCount = 0;
		UserInfo user = new UserInfo("tester");
		ArrayList allies = new ArrayList { new Hashtable { { "allyUserKey", "8" }, { "accountKey", "80" }, { "allyState", "1" } } };
		user.SettingAllies(allies);
		user.SettingAllies(allies);
		Assert.Equal(1, AllyInfo.newLableCount);

		user.ClearAllyNewFlag();
		Assert.Equal(0, AllyInfo.newLableCount);
	}
}
