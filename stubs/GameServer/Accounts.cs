// Stand-in for the game server's account store: a small in-memory account per channel user.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
	public partial class Character
	{
		public uint Key;
		public uint ID;
		public int Exp;
		public DateTime CreateDate;
	}

	public class Deck
	{
		public uint Key;
		public uint[] Slots = new uint[5];
	}

	public partial class User
	{
		public uint Key;
		public string Nickname;
		public int SelectedNation;
		public int Gold = 10000;
		public int Cash = 100;
		public int Exp;
		public int Stamina = 30;
		public int PStamina = 10;
		public int TutorialPoint;
		public int LastDungeonID;
		public List<Character> Characters = new List<Character>();
		public List<Deck> Decks = new List<Deck>();
		public int SelectedDeckKey;
		public DateTime LastAttendance = DateTime.MinValue;
		public int AttendanceCount;
	}

	public partial class Account
	{
		public uint AccountKey;
		public string ChannelUserID;
		public string SessionKey;
		public User User;
	}

	/// <summary>
	/// Accounts by channel user id. The first login of a channel user creates its account and a new
	/// user with the starting heroes in one deck.
	/// </summary>
	public partial class Accounts
	{
		/// <summary>The new user's nation and heroes (ids of the shipped DataActor records).</summary>
		public int StartNation = 2;
		public uint[] StartHeroes = { 100017, 100009 };
		/// <summary>Tutorial point a new user starts with; GameExtraInfos' maxes.tutorialPoint ends it.</summary>
		public int StartTutorialPoint = 6;
		/// <summary>The dungeon a new user stands at: the first stage of the shipped DataDungeon records.</summary>
		public int StartLastDungeonID = 800001;

		private readonly Dictionary<string, Account> byChannelUser = new Dictionary<string, Account>();
		private readonly Dictionary<uint, Account> byKey = new Dictionary<uint, Account>();
		private uint nextAccountKey = 1000;
		private uint nextUserKey = 5000;
		private uint nextItemKey = 1;

		public int Count
		{
			get { lock (this) return byKey.Count; }
		}

		public Account Login(string channelUserID, out bool created)
		{
			lock (this)
			{
				Account account;
				created = !byChannelUser.TryGetValue(channelUserID, out account);
				if (created)
				{
					account = new Account { AccountKey = nextAccountKey++, ChannelUserID = channelUserID };
					account.User = UserAtLogin ? NewUser(StartHeroes) : null;
					byChannelUser[channelUserID] = account;
					byKey[account.AccountKey] = account;
				}
				account.SessionKey = Guid.NewGuid().ToString("N");
				return account;
			}
		}

		/// <summary>The account whose key and session the call carries, or null.</summary>
		public Account BySession(string accountKey, string sessionKey)
		{
			lock (this)
			{
				uint key;
				Account account;
				if (uint.TryParse(accountKey, out key) && byKey.TryGetValue(key, out account) && account.SessionKey == sessionKey)
					return account;
				return null;
			}
		}

		private User NewUser(uint[] heroes)
		{
			User user = new User();
			user.Key = nextUserKey++;
			user.Nickname = "Player" + user.Key;
			user.SelectedNation = StartNation;
			user.TutorialPoint = StartTutorialPoint;
			user.LastDungeonID = StartLastDungeonID;
			Deck deck = new Deck { Key = nextItemKey++ };
			for (int i = 0; i < heroes.Length; i++)
			{
				Character c = new Character { Key = nextItemKey++, ID = heroes[i], CreateDate = DateTime.Now };
				user.Characters.Add(c);
				if (i < deck.Slots.Length)
					deck.Slots[i] = c.Key;
			}
			user.Decks.Add(deck);
			user.SelectedDeckKey = (int)deck.Key;
			return user;
		}
	}
}
