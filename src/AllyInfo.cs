using System;
using System.Collections;

/// <summary>
/// Another player as the ally screens see them: an entry of the player's ally list (NORMAL), a
/// recommended helper (MERCENARY) or a user found by a search (FIND). Key is that player's user
/// key; the leader character sits in slot 0 of the ally's deck.
/// </summary>
public class AllyInfo
{
	public enum AllyType
	{
		NORMAL,
		MERCENARY,
		FIND,
	}

	/// <summary>
	/// Received requests not looked at yet, shown on the ally menu badge. Like
	/// CharInfo.newLableCount it changes only when an isNew flag really flips.
	/// </summary>
	public static int newLableCount { get; set; }

	private bool newLabel;
	private int userExp;
	protected DeckInfo deck = new DeckInfo(0);

	public AllyInfo()
	{
		State = EAllyStateType.None;
		Nickname = string.Empty;
		Profile = string.Empty;
		CountryCode = "XX";
	}

	/// <summary>
	/// Reads one ally row of a server reply. Ally lists name the other player allyUserKey, a user
	/// search and the arena rows name them userKey. The other fields are optional, since each
	/// reply carries only some of them; the leader character is given by the same fields as a
	/// guild member row. A received request (WaittingForAccept) in the player's own list is new.
	/// </summary>
	public AllyInfo(Hashtable data, AllyType type) : this()
	{
		AllyInfoType = type;
		Key = uint.Parse((data["allyUserKey"] ?? data["userKey"]).ToString());

		if (data["allyKey"] != null)
			AllyKey = uint.Parse(data["allyKey"].ToString());
		if (data["accountKey"] != null)
			AccountKey = uint.Parse(data["accountKey"].ToString());
		if (data["allyState"] != null)
			State = (EAllyStateType)int.Parse(data["allyState"].ToString());
		if (data["nickName"] != null)
			Nickname = data["nickName"].ToString();
		if (data["profile"] != null)
			Profile = data["profile"].ToString();
		if (data["countryCode"] != null)
			CountryCode = data["countryCode"].ToString();
		if (data["exp"] != null)
			userExp = int.Parse(data["exp"].ToString());
		if (data["arenaTitle"] != null)
			arenaTitle = int.Parse(data["arenaTitle"].ToString());
		if (data["lastDungeonID"] != null)
			LastDungeonID = int.Parse(data["lastDungeonID"].ToString());
		if (data["loginDate"] != null)
			LoginTime = DateTime.Parse(data["loginDate"].ToString());
		if (data["createDate"] != null)
			CreateTime = DateTime.Parse(data["createDate"].ToString());
		if (data["allyPointSendTimeWithMessage"] != null)
			AllyPointSendTimeWithMessage = DateTime.Parse(data["allyPointSendTimeWithMessage"].ToString());
		if (data["lastWithPlayTime"] != null)
			lastWithPlayTime = DateTime.Parse(data["lastWithPlayTime"].ToString());

		if (data["characterID"] != null)
		{
			uint characterKey = data["characterKey"] == null ? 0 : uint.Parse(data["characterKey"].ToString());
			CharInfo leader = new CharInfo(characterKey, uint.Parse(data["characterID"].ToString()));
			if (data["characterExp"] != null)
				leader.Exp = int.Parse(data["characterExp"].ToString());
			if (data["enchantCount"] != null)
				leader.LvEnchant = int.Parse(data["enchantCount"].ToString());
			if (data["ultimateCount"] != null)
				leader.ultimate = int.Parse(data["ultimateCount"].ToString());
			deck.SetCharInfo(0, leader);
		}

		if (type == AllyType.NORMAL && State == EAllyStateType.WaittingForAccept)
			isNew = true;
	}

	/// <summary>
	/// The tutorial's helper: already allied, with key 0 so that no server call names it, and the
	/// given character as leader.
	/// </summary>
	public static AllyInfo Dummy(uint characterID)
	{
		AllyInfo ally = new AllyInfo();
		ally.State = EAllyStateType.Allied;
		ally.LoginTime = TimeHelper.GetServerCurrentTime();
		ally.SetLeader(characterID);
		return ally;
	}

	/// <summary>
	/// Puts a level-one copy of the character in the leader slot, named after it.
	/// </summary>
	protected void SetLeader(uint characterID)
	{
		CharInfo leader = new CharInfo(0, characterID);
		deck.SetCharInfo(0, leader);
		if (leader.CharacterData != null)
			Nickname = leader.CharacterData.GetNAME();
	}

	public uint Key { get; set; }
	public uint AllyKey { get; set; }
	public uint AccountKey { get; private set; }
	public AllyType AllyInfoType { get; set; }
	public EAllyStateType State { get; set; }
	public string Nickname { get; private set; }
	public string Profile { get; private set; }
	public string CountryCode { get; private set; }
	public int arenaTitle { get; set; }
	public int LastDungeonID { get; private set; }
	public DateTime LoginTime { get; protected set; }
	public DateTime CreateTime { get; set; }
	public DateTime AllyPointSendTimeWithMessage { get; set; }

	/// <summary>
	/// Row of the ally in the helper list; UISelectAlly sets it while building the list.
	/// </summary>
	public int index { get; set; }

	/// <summary>
	/// Set once the helper has been summoned in the battle, so the clear reports it.
	/// </summary>
	public bool IsSummonAlly { get; set; }

	public Hashtable NationSkill { get; set; }

	private DateTime lastWithPlayTime;

	/// <summary>
	/// Last time the player played with this ally; the ally point for playing together waits
	/// sendAllyPointWithPlay minutes after it.
	/// </summary>
	public virtual DateTime LastWithPlayTime
	{
		get { return lastWithPlayTime; }
	}

	public virtual bool isExosAlly
	{
		get { return false; }
	}

	public bool isNew
	{
		set
		{
			if (newLabel != value)
			{
				newLabel = value;
				if (value)
				{
					newLableCount++;
				}
				else if (newLableCount > 0)
				{
					newLableCount--;
				}
			}
		}
		get { return newLabel; }
	}

	public void SetNickName(string nickName)
	{
		Nickname = nickName;
	}

	public int GetUserLevel()
	{
		return GameHelper.GetUserLevel(userExp);
	}

	public DeckInfo GetDeck()
	{
		return deck;
	}

	public CharInfo GetMainCharInfo()
	{
		return deck.GetCharInfo(0);
	}
}
