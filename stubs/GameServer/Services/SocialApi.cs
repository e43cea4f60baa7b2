// Stand-in for the game server's shop, mail, completion, attendance and ally services: answers from the request and the in-memory account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServerStandIn
{
	/// <summary>A mail in a user's mailbox (MailInfo reads it).</summary>
	public class Mail
	{
		public uint Key;
		/// <summary>0 for a system mail, whose sender nickname is a localization key.</summary>
		public uint SendUserKey;
		public string SendNickName = string.Empty;
		/// <summary>EMailType: where the mail comes from.</summary>
		public int MainType;
		/// <summary>EGoodsType of the reward, 0 for a message.</summary>
		public int SubType;
		public string Title = string.Empty;
		public string Message = string.Empty;
		public DateTime SendDate;
		/// <summary>The amount, the id, "id,count" for a material, or the package or gacha id.</summary>
		public string Value = "0";
		public int ValidDays = 30;
		/// <summary>EMailConfirmType: 0 new, 1 read, 10 received, 11 deleted.</summary>
		public int Confirm;
	}

	/// <summary>A user's count of one completion key (a DataCompletion TYPE or ID) in a term.</summary>
	public class CompletionState
	{
		public uint Key;
		/// <summary>The TYPE or ID counted.</summary>
		public uint ID;
		public int Count;
		/// <summary>Start of the period (day, week, month) the count belongs to.</summary>
		public DateTime Period;
	}

	/// <summary>A user's purchases of one shop item (the "rebuy" the client reads).</summary>
	public class Purchase
	{
		public uint ShopID;
		public int LimitedType;
		public int Count;
		/// <summary>Until when the item is waiting to be bought again (REBUY_PERIOD minutes).</summary>
		public DateTime ExpiredTime;
		/// <summary>Until when a monthly item sends its daily reward.</summary>
		public DateTime RewardExpiredTime;
		/// <summary>The day (from the daily reset hour) the count belongs to.</summary>
		public DateTime Day;
		public DateTime LastRewardDay;
	}

	/// <summary>Another user in a user's ally list.</summary>
	public class AllyLink
	{
		public uint AllyKey;
		public uint UserKey;
		/// <summary>EAllyStateType: 0 request sent, 1 request received, 10 allied.</summary>
		public int State;
		public DateTime CreateDate;
		public DateTime AllyPointSendTime = DateTime.MinValue;
		/// <summary>When the user last played with this ally as its helper.</summary>
		public DateTime LastWithPlayTime = DateTime.MinValue;
	}

	public partial class User
	{
		public int Gem;
		public int AllyPoint;
		public int SkullRing;
		public int Trophy;
		public int VipExp;
		/// <summary>Nations bought in the shop, as bits by ENation (the selected one is owned too).</summary>
		public int BoughtNations;
		public DateTime LoginDate = DateTime.Now;
		public string CountryCode = "KR";
		public List<Mail> Mails = new List<Mail>();
		/// <summary>Completion counts by term and key (CompletionsJson).</summary>
		public Dictionary<uint, CompletionState> Completions = new Dictionary<uint, CompletionState>();
		/// <summary>DataCompletion records completed, with the period they were completed in.</summary>
		public Dictionary<uint, DateTime> FinishedCompletions = new Dictionary<uint, DateTime>();
		public Dictionary<uint, Purchase> Purchases = new Dictionary<uint, Purchase>();
		public List<AllyLink> Allies = new List<AllyLink>();
		/// <summary>Users this user recommended (UIFriendRecommend), and whether it recommended someone.</summary>
		public HashSet<uint> Recommended = new HashSet<uint>();
		public bool HasRecommended;
		public DateTime LastAttendanceRewardDay = DateTime.MinValue;
		/// <summary>Days of the comeback a returning user is on (UIComeback), 0 when none.</summary>
		public int ReturnCount;
	}

	/// <summary>The game's error codes (ErrorCode.cs) the shop, mail, completion and ally services answer.</summary>
	public static class SocialError
	{
		public const int ERROR_NOT_FOUND_PURCHASE_CASHKEY = 236;
		public const int ERROR_NOT_FOUND_PURCHASE_GOLDKEY = 237;
		public const int ERROR_NOT_FOUND_ALLY_BY_USERKEY = 241;
		public const int ERROR_NOT_FOUND_FIND_USER = 243;
		public const int ERROR_GAME_STATICDATA_NOT_FOUND_ID = 251;
		public const int ERROR_GAME_STAMINA_ALREADY_FULL = 259;
		public const int ERROR_GAME_NOTENOUGH_CASH = 260;
		public const int ERROR_GAME_NOTENOUGH_GOLD = 261;
		public const int ERROR_GAME_ALLY_MAX_ALLY_COUNT = 268;
		public const int ERROR_GAME_ALLY_TARGET_MAX_ALLY_COUNT = 269;
		public const int ERROR_GAME_ALLY_NOT_EXIST_TARGET = 270;
		public const int ERROR_GAME_ALLY_ALREADY_EXIST_TARGET = 272;
		public const int ERROR_GAME_ALLY_MAX_APPLY_COUNT = 273;
		public const int ERROR_GAME_ALLY_TARGET_MAX_APPLY_COUNT = 274;
		public const int ERROR_GAME_MAIL_NOT_EXIST_RECV_USER = 278;
		public const int ERROR_GAME_MAIL_NOT_EXIST_SUBTYPE = 280;
		public const int ERROR_GAME_ALREADY_ALLIED = 285;
		public const int ERROR_GAME_NOT_EXIST_CHARACTERGACHAGRADE = 290;
		public const int ERROR_GAME_CHARACTER_BUY = 292;
		public const int ERROR_GAME_NOTENOUGH_ALLYPOINT = 293;
		public const int ERROR_GAME_ALREADY_EXIST_NATION = 294;
		public const int ERROR_GAME_PSTAMINA_ALREADY_FULL = 296;
		public const int ERROR_NOT_FOUND_MAIL = 304;
		public const int ERROR_GAME_NOTENOUGH_GEM = 305;
		public const int ERROR_GAME_NOTENOUGH_SKULLRING = 306;
		public const int ERROR_GAME_ALLY_AREADY_ALLIED_NO_REFUSE = 311;
		public const int ERROR_GAME_NOTENOUGH_SILVER = 333;
		public const int ERROR_GAME_NOTENOUGH_TROPHY = 356;
		public const int ERROR_SYSTEM_WRONG_PACKET_PARAMETER = 1402;
	}

	public partial class Api
	{
		// EGoodsType
		public const int GoodsNone = 0, GoodsGold = 1, GoodsCash = 2, GoodsAllyPoint = 3, GoodsSkullRing = 4, GoodsGem = 5,
			GoodsStamina = 6, GoodsPStamina = 7, GoodsTrophy = 8, GoodsSilver = 9, GoodsCharacter = 10, GoodsEquipment = 11,
			GoodsMaterial = 12, GoodsCharacterGacha = 20, GoodsEquipmentGacha = 21, GoodsMaterialGacha = 22, GoodsItemGacha = 23,
			GoodsPackage = 24, GoodsSelectCharacter = 25, GoodsSelectItem = 26, GoodsDollar = 101;

		// EMailType
		public const int MailMessage = 0, MailPresent = 1, MailMission = 2, MailEvent = 5, MailAttendance = 6, MailMasterSystem = 7, MailMonthly = 9,
			MailPartySystem = 10, MailTutorial = 11, MailPackageShop = 13, MailQuest = 14, MailGuildAttendance = 18, MailReturnAttendance = 20;

		/// <summary>The localization key a system mail names as its sender.</summary>
		public const string SystemSender = "MAIL_SENDER_SYSTEM";

		/// <summary>The chat manager and chat server (ChatServer), started with the game server.</summary>
		public ChatServer Chat { get; private set; }

		private SocialTables socialTables;
		private readonly Random socialRandom = new Random();
		private uint nextSocialKey = 200000;

		private void RegisterSocial()
		{
			socialTables = new SocialTables(server.DataDirectory);

			Chat = new ChatServer(server.Accounts);
			Chat.Log = line => server.Log(line);
			Chat.GuildKeyOf = userKey =>
			{
				// Read from the chat server's threads while a call may change the guilds: a
				// change in between reads as no guild this time.
				try
				{
					Guild guild = Guilds.OfUser(userKey);
					return guild == null ? 0 : (int)guild.Key;
				}
				catch (InvalidOperationException)
				{
					return 0;
				}
			};
			Chat.EventsOf = OpenEvents;
			Chat.Start();
			server.ChatManagerServerIP = Chat.IP;
			server.ChatManagerServerPort = Chat.Port;

			// The user's own currencies, purchases and completions on login (UserInfo(Hashtable)).
			Func<Call, Dictionary<string, object>> loginUser = handlers["UserService.loginUser"];
			Add("UserService.loginUser", c => LoginUserSocial(c, loginUser(c)));

			RegisterMail();
			RegisterShop();
			RegisterCompletions();
			RegisterAllies();
		}

		/// <summary>Stops the chat server started with this one.</summary>
		public void StopSocial()
		{
			if (Chat != null)
				Chat.Stop();
		}

		private uint NewSocialKey()
		{
			lock (this)
				return nextSocialKey++;
		}

		private Dictionary<string, object> LoginUserSocial(Call c, Dictionary<string, object> reply)
		{
			if (reply.ContainsKey("errorCode"))
				return reply;
			User u = c.Account.User;
			u.LoginDate = DateTime.Now;
			reply["gem"] = u.Gem;
			reply["allyPoint"] = u.AllyPoint;
			reply["skullRing"] = u.SkullRing;
			reply["trophy"] = u.Trophy;
			reply["silver"] = u.Silver;
			reply["vipExp"] = u.VipExp;
			reply["nations"] = Nations(u);
			reply["exp"] = u.Exp;
			reply["stamina"] = u.Stamina;
			reply["pstamina"] = u.PStamina;
			reply["rebuy"] = RebuyJson(u);
			reply["specialShop"] = JsonSerializer.Serialize(SpecialShopJson(u));
			reply["completions"] = CompletionsJson(u);
			reply["recommendation"] = u.Recommended.Count;
			reply["getRecommendation"] = u.HasRecommended ? 1 : 0;
			return reply;
		}

		#region Goods

		public static int GetGoods(User u, int type)
		{
			switch (type)
			{
				case GoodsGold: return u.Gold;
				case GoodsCash: return u.Cash;
				case GoodsAllyPoint: return u.AllyPoint;
				case GoodsSkullRing: return u.SkullRing;
				case GoodsGem: return u.Gem;
				case GoodsStamina: return u.Stamina;
				case GoodsPStamina: return u.PStamina;
				case GoodsTrophy: return u.Trophy;
				case GoodsSilver: return u.Silver;
				default: return 0;
			}
		}

		public static void SetGoods(User u, int type, int value)
		{
			switch (type)
			{
				case GoodsGold: u.Gold = value; break;
				case GoodsCash: u.Cash = value; break;
				case GoodsAllyPoint: u.AllyPoint = value; break;
				case GoodsSkullRing: u.SkullRing = value; break;
				case GoodsGem: u.Gem = value; break;
				case GoodsStamina: u.Stamina = value; break;
				case GoodsPStamina: u.PStamina = value; break;
				case GoodsTrophy: u.Trophy = value; break;
				case GoodsSilver: u.Silver = value; break;
				default: throw new ArgumentException("not a currency: " + type);
			}
		}

		public static bool IsCurrency(int type)
		{
			return type >= GoodsGold && type <= GoodsSilver;
		}

		/// <summary>The error a payment short of the currency answers.</summary>
		private static Dictionary<string, object> NotEnough(int type)
		{
			switch (type)
			{
				case GoodsGold: return Error(SocialError.ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
				case GoodsAllyPoint: return Error(SocialError.ERROR_GAME_NOTENOUGH_ALLYPOINT, "not enough ally points");
				case GoodsSkullRing: return Error(SocialError.ERROR_GAME_NOTENOUGH_SKULLRING, "not enough skull rings");
				case GoodsGem: return Error(SocialError.ERROR_GAME_NOTENOUGH_GEM, "not enough gems");
				case GoodsTrophy: return Error(SocialError.ERROR_GAME_NOTENOUGH_TROPHY, "not enough trophies");
				case GoodsSilver: return Error(SocialError.ERROR_GAME_NOTENOUGH_SILVER, "not enough silver");
				default: return Error(SocialError.ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			}
		}

		/// <summary>Takes cost of the currency, or answers why not (null when paid).</summary>
		private static Dictionary<string, object> PayGoods(User u, int type, int cost)
		{
			if (cost <= 0)
				return null;
			if (!IsCurrency(type) || GetGoods(u, type) < cost)
				return NotEnough(type);
			SetGoods(u, type, GetGoods(u, type) - cost);
			return null;
		}

		/// <summary>The absolute amounts UIMailBox.UpdateByConfirmation compares with its own.</summary>
		private static Dictionary<string, object> GoodsReply(User u)
		{
			return Reply("cash", u.Cash, "gold", u.Gold, "allyPoint", u.AllyPoint, "stamina", u.Stamina, "pstamina", u.PStamina,
				"gem", u.Gem, "skullRing", u.SkullRing, "trophy", u.Trophy, "silver", u.Silver);
		}

		/// <summary>The cap a currency may not pass by a reward (the extra infos' maxes), 0 for none.</summary>
		private int GoodsCap(int type)
		{
			switch (type)
			{
				case GoodsAllyPoint: return SocialExtraInt("maxes", "allyPoint");
				case GoodsPStamina: return SocialExtraInt("maxes", "pstamina");
				default: return 0;
			}
		}

		#endregion

		#region Gacha

		/// <summary>One draw of a gacha: a random entry of its PITS list (ids, ';' or ',' separated).</summary>
		private uint DrawGacha(uint gachaID)
		{
			SocialTables.Record gacha = socialTables.Get("DataGacha", gachaID);
			if (gacha == null)
				return 0;
			List<string> pits = gacha.List("PITS");
			if (pits.Count == 0)
				return 0;
			uint id;
			lock (socialRandom)
				uint.TryParse(pits[socialRandom.Next(pits.Count)], out id);
			return id;
		}

		#endregion

		#region Extra infos

		private JsonElement SocialExtra(params string[] path)
		{
			JsonElement e = JsonDocument.Parse(File.ReadAllText(Path.Combine(server.DataDirectory, "gameExtraInfos.json"))).RootElement;
			foreach (string name in path)
			{
				if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out e))
					return default(JsonElement);
			}
			return e;
		}

		private int SocialExtraInt(params string[] path)
		{
			JsonElement e = SocialExtra(path);
			return e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : 0;
		}

		/// <summary>The start of the day a time belongs to when days turn at the given hour.</summary>
		private static DateTime ResetDay(DateTime time, int resetHour)
		{
			return time.AddHours(-resetHour).Date;
		}

		private static string SocialTime(DateTime t)
		{
			return t.ToString(TimeFormat);
		}

		private static uint ArgUInt(Call c, int index)
		{
			uint value;
			uint.TryParse(c.Arg(index), out value);
			return value;
		}

		private static int ArgInt(Call c, int index)
		{
			int value;
			int.TryParse(c.Arg(index), out value);
			return value;
		}

		#endregion
	}

	/// <summary>
	/// The game data tables the services read (Data/tables/NAME.txt, the format DataFile writes
	/// from): each record's fields by name.
	/// </summary>
	public class SocialTables
	{
		public class Record
		{
			public Dictionary<string, string> Fields = new Dictionary<string, string>();

			public string Str(string name)
			{
				string v;
				return Fields.TryGetValue(name, out v) && v != "(null)" ? v : string.Empty;
			}

			public int Int(string name)
			{
				string v = Str(name);
				return v.Length == 0 ? 0 : (int)double.Parse(v, CultureInfo.InvariantCulture);
			}

			public uint UInt(string name)
			{
				return (uint)Int(name);
			}

			/// <summary>A list field: comma separated (as DataFile writes lists, \, a comma in an item); a string of ids may use ';'.</summary>
			public List<string> List(string name)
			{
				return Regex.Split(Str(name), @"(?<!\\)[,;]").Where(s => s.Trim().Length > 0).Select(s => s.Trim().Replace("\\,", ",")).ToList();
			}
		}

		private readonly string directory;
		private readonly Dictionary<string, Dictionary<uint, Record>> tables = new Dictionary<string, Dictionary<uint, Record>>();

		public SocialTables(string dataDirectory)
		{
			directory = Path.Combine(dataDirectory, "tables");
		}

		public Dictionary<uint, Record> Table(string name)
		{
			lock (tables)
			{
				Dictionary<uint, Record> table;
				if (tables.TryGetValue(name, out table))
					return table;
				table = new Dictionary<uint, Record>();
				string path = Path.Combine(directory, name + ".txt");
				if (File.Exists(path))
				{
					Record record = null;
					foreach (string raw in File.ReadAllLines(path))
					{
						string line = raw.Trim();
						if (line.StartsWith("#"))
							continue;
						if (line == "[record]")
							record = new Record();
						else if (line.StartsWith("["))
							record = null;
						else if (record != null && line.Length > 0)
						{
							int space = line.IndexOfAny(new[] { ' ', '\t' });
							string field = space < 0 ? line : line.Substring(0, space);
							record.Fields[field] = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
							if (field == "ID")
								table[uint.Parse(record.Fields["ID"])] = record;
						}
					}
				}
				tables[name] = table;
				return table;
			}
		}

		public Record Get(string name, uint id)
		{
			Record r;
			return Table(name).TryGetValue(id, out r) ? r : null;
		}
	}
}
