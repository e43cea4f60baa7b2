using System.Collections;

/// <summary>
/// One player in the arena lists and matches: the player as an AllyInfo with arena points,
/// place in the shown list, current win streak and country.
/// </summary>
public class ArenaUserInfo
{
	public AllyInfo ally;
	public int arenaPoint;
	public int rankingInList;
	public int consecutiveWin;
	public string countryCode = "XX";

	/// <summary>
	/// A player row of a rank list or a match reply (keyed userKey); with withAlly the player is
	/// read from the same row.
	/// </summary>
	public ArenaUserInfo(Hashtable data, bool withAlly)
	{
		if (withAlly)
			ally = new AllyInfo(data, AllyInfo.AllyType.FIND);
		SetArenaInfo(data);
	}

	/// <summary>
	/// The player's own row, when the server left it out of a rank list.
	/// </summary>
	public ArenaUserInfo(UserInfo user, int rank)
	{
		ally = new AllyInfo();
		ally.Key = user.Key;
		ally.SetNickName(user.Nickname);
		ally.arenaTitle = user.ArenaTitle;
		CharInfo leader = user.GetCurrentDeckInfo().GetCharInfo(0);
		if (leader != null)
			ally.GetDeck().SetCharInfo(0, leader);
		if (user.CountryCode != null)
			countryCode = user.CountryCode;
		rankingInList = rank;
	}

	public ArenaUserInfo(int ranking, int arenaPoint, AllyInfo ally)
	{
		this.ally = ally;
		this.arenaPoint = arenaPoint;
		rankingInList = ranking;
	}

	/// <summary>
	/// Takes the arena fields the row carries and keeps the others.
	/// </summary>
	public void SetArenaInfo(Hashtable data)
	{
		if (data["arenaPoint"] != null)
			arenaPoint = int.Parse(data["arenaPoint"].ToString());
		if (data["rank"] != null)
			rankingInList = int.Parse(data["rank"].ToString());
		if (data["consecutiveWin"] != null)
			consecutiveWin = int.Parse(data["consecutiveWin"].ToString());
		if (data["countryCode"] != null)
			countryCode = data["countryCode"].ToString();
	}
}
