// Stand-in for the game server's lobby, story, mini-game and board services: answers from the request and the in-memory accounts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStandIn
{
	public partial class User
	{
		/// <summary>Days counted in the current hero event (UserInfo.haveHeroEvent ends it at 15).</summary>
		public int HeroEventCount;
		/// <summary>Characters the user bought; the wheel of destiny ranks users by it.</summary>
		public int BuyCharacterCount;
		public string Profile = string.Empty;
		public int ArenaTitle;
	}

	public partial class Accounts
	{
		/// <summary>Every account, in the order they were made.</summary>
		public List<Account> All()
		{
			lock (this)
				return byKey.Values.OrderBy(a => a.AccountKey).ToList();
		}

		/// <summary>The hero event running, then the next one (DataHeroEvent ids); none by default.</summary>
		public uint[] HeroEvents = new uint[0];

		/// <summary>Heroes the wheel of destiny holds: each hero bought in the shop fills one place.</summary>
		public int WheelOfDestinySize = 100;

		/// <summary>
		/// The wheel of destiny as the chat server's keep-alive tells it: its size and how many
		/// places the heroes bought by all users fill since it was last full.
		/// </summary>
		public int[] WheelOfDestiny()
		{
			int bought = All().Sum(a => a.User.BuyCharacterCount);
			return new[] { WheelOfDestinySize, WheelOfDestinySize > 0 ? bought % WheelOfDestinySize : 0 };
		}

		/// <summary>The account whose user has the given key, or null.</summary>
		public Account ByUserKey(uint userKey)
		{
			lock (this)
				return byKey.Values.FirstOrDefault(a => a.User.Key == userKey);
		}
	}

	public partial class Api
	{
		// The game's error codes (ErrorCode.cs) these services answer.
		public const int ERROR_NOT_FOUND_USER_BY_USERKEY = 230;
		public const int ERROR_GAME_NOT_FOUND_CHARACTER_BOARD = 327;
		public const int ERROR_GAME_CAN_NOT_LIKE_BOARD_MINE = 328;
		public const int ERROR_GAME_ALREADY_LIKE_BOARD = 329;
		public const int ERROR_SYSTEM_WRONG_PACKET_PARAMETER = 1402;

		/// <summary>Days a hero event runs (UserInfo.haveHeroEvent).</summary>
		public const int HeroEventDays = 15;

		/// <summary>One posting of a character or dungeon board.</summary>
		private class MiscPosting
		{
			public uint Key;
			public uint TargetID;
			public uint UserKey;
			public string Nickname;
			public int Level;
			public string Language;
			public string Desc;
			public DateTime UpdateTime;
			public HashSet<uint> Likes = new HashSet<uint>();
		}

		private readonly Dictionary<string, List<MiscPosting>> miscBoards = new Dictionary<string, List<MiscPosting>>();
		private readonly Dictionary<uint, Dictionary<uint, int>> miscCharacterRatings = new Dictionary<uint, Dictionary<uint, int>>();
		private uint miscNextPostingKey = 1;

		private void RegisterMisc()
		{
			// Lobby: another user's lobby (Lobby.OnVisitUser -> UserInfo.SettingVisitUserInfos).
			Add("UserService.getVisitUserInfos", MiscGetVisitUserInfos);

			// Attendance also names the user's hero event (Lobby.OnNetworkCallback_Attendance).
			Func<Call, Dictionary<string, object>> attendance = handlers["UserService.attendance"];
			Add("UserService.attendance", c => MiscHeroEvent(c, attendance(c)));

			// Wheel of destiny: the caller's rank among all users by characters bought.
			Add("GlobalService.getWheelOfDestinyRank", MiscGetWheelOfDestinyRank);

			// Tutorial: UserInfo.SaveTutorial / RestoreTutorial / SkipTutorial.
			Add("UserService.saveTutorial", MiscSaveTutorial);

			// Rating board (UIRatingBoard) and tip board (UITipBoard, Tip.NetworkCallback).
			Add("CharacterBoardService.getCharacterBoards", c => MiscGetBoards(c, "character", "characterBoards", "characterBoardKey"));
			Add("CharacterBoardService.posting", c => MiscPost(c, "character", "characterBoardKey", "characterID"));
			Add("CharacterBoardService.deletePosting", c => MiscDeletePosting(c, "character", "characterBoardKey"));
			Add("CharacterBoardService.likeCharacterBoard", c => MiscLike(c, "character", "characterBoardKey"));
			Add("CharacterBoardService.characterRating", MiscCharacterRating);
			Add("DungeonBoardService.getDungeonBoards", c => MiscGetBoards(c, "dungeon", "dungeonBoards", "dungeonBoardKey"));
			Add("DungeonBoardService.posting", c => MiscPost(c, "dungeon", "dungeonBoardKey", "dungeonID"));
			Add("DungeonBoardService.deletePosting", c => MiscDeletePosting(c, "dungeon", "dungeonBoardKey"));
			Add("DungeonBoardService.likeDungeonBoard", c => MiscLike(c, "dungeon", "dungeonBoardKey"));
		}

		private static uint UInt(string s)
		{
			uint value;
			uint.TryParse(s, out value);
			return value;
		}

		private static int Int(string s)
		{
			int value;
			int.TryParse(s, out value);
			return value;
		}

		/// <summary>The records of a shipped table (Data/tables/NAME.txt), field name to text, in file order.</summary>
		private List<Dictionary<string, string>> MiscTableRecords(string table)
		{
			List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();
			string path = Path.Combine(server.DataDirectory, "tables", table + ".txt");
			if (!File.Exists(path))
				return records;
			Dictionary<string, string> record = null;
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				if (line.StartsWith("["))
				{
					record = null;
					if (line == "[record]")
						records.Add(record = new Dictionary<string, string>());
				}
				else if (record != null && line.Length > 0 && !line.StartsWith("#"))
				{
					int space = line.IndexOf(' ');
					record[space < 0 ? line : line.Substring(0, space)] = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
				}
			}
			return records;
		}

		// UserInfo.SettingVisitUserInfos: userInfo fields as strings, the nation skill table, the
		// visited user's characters, decks and worn equipment as the user's own load reads them.
		private Dictionary<string, object> MiscGetVisitUserInfos(Call c)
		{
			Account other = server.Accounts.ByUserKey(UInt(c.Arg(0)));
			if (other == null)
				return Error(ERROR_NOT_FOUND_USER_BY_USERKEY, "no user " + c.Arg(0));
			User u = other.User;
			Call visit = new Call { Packet = c.Packet, Account = other, Args = new List<string>() };
			return Reply(
				"userInfo", Reply(
					"selectedDeckKey", u.SelectedDeckKey.ToString(),
					"arenaTitle", u.ArenaTitle.ToString(),
					"lastDungeonID", u.LastDungeonID.ToString(),
					"nickName", u.Nickname,
					"profile", u.Profile,
					"selectedNation", u.SelectedNation.ToString(),
					"exp", u.Exp.ToString()),
				"nationSkill", GetNationSkillLevels(visit)["nationSkill"],
				"characters", GetMyCharactersFull(visit)["characters"],
				"decks", GetMyDecks(visit)["decks"],
				"equipItems", u.Worn.Select(w => (object)WornRow(w)).ToList());
		}

		// The hero event running (Accounts.HeroEvents, ids of shipped DataHeroEvent records), if
		// any, and the next; each new attendance day counts one day of it, up to its last day.
		private Dictionary<string, object> MiscHeroEvent(Call c, Dictionary<string, object> reply)
		{
			uint[] events = server.Accounts.HeroEvents;
			if (reply.ContainsKey("errorCode") || events.Length == 0)
				return reply;
			User u = c.Account.User;
			if (Convert.ToInt32(reply["isUpdate"]) == 1 && u.HeroEventCount < HeroEventDays)
				u.HeroEventCount++;
			reply["heroEventID"] = events[0];
			reply["nextHeroEventID"] = events.Length > 1 ? events[1] : 0u;
			reply["heroEventCount"] = u.HeroEventCount;
			return reply;
		}

		// WheelOfDestiny.SetRank: users counted, the caller's characters bought and its place
		// among all users by that count (1 = most).
		private Dictionary<string, object> MiscGetWheelOfDestinyRank(Call c)
		{
			List<Account> all = server.Accounts.All();
			Account me = server.Accounts.ByUserKey(UInt(c.Arg(0)));
			int bought = me != null ? me.User.BuyCharacterCount : 0;
			int rank = me != null ? all.Count(a => a.User.BuyCharacterCount > bought) + 1 : 0;
			return Reply("totalUser", all.Count, "buyCharacterCount", bought, "rank", rank);
		}

		// UserInfo's tutorial calls: the point reached (and the seconds it took). The tutorial's
		// quests (DataCompletion of TYPE Tutorial, COUNT the point each asks) the point reaches are
		// done once, their rewards mailed as tutorial mails.
		private Dictionary<string, object> MiscSaveTutorial(Call c)
		{
			User u = c.Account.User;
			u.TutorialPoint = Int(c.Arg(0));
			foreach (SocialTables.Record data in socialTables.Table("DataCompletion").Values)
			{
				if (data.Int("TYPE") == CompletionTutorial && data.Int("COUNT") <= u.TutorialPoint && !u.FinishedCompletions.ContainsKey(data.UInt("ID")))
				{
					u.FinishedCompletions[data.UInt("ID")] = DateTime.MinValue;
					Complete(u, data);
				}
			}
			return Reply("tutorialPoint", u.TutorialPoint);
		}

		private List<MiscPosting> MiscBoard(string kind, uint target)
		{
			string name = kind + ":" + target;
			List<MiscPosting> board;
			if (!miscBoards.TryGetValue(name, out board))
				miscBoards[name] = board = new List<MiscPosting>();
			return board;
		}

		private MiscPosting MiscFindPosting(string kind, uint key)
		{
			foreach (KeyValuePair<string, List<MiscPosting>> board in miscBoards)
			{
				if (!board.Key.StartsWith(kind + ":"))
					continue;
				MiscPosting p = board.Value.Find(x => x.Key == key);
				if (p != null)
					return p;
			}
			return null;
		}

		// params: target id, language, order (RatingBoard.Order: 0 newest first, 1 most liked
		// first), page. A page holds maxes.characterBoardPageCount postings.
		private Dictionary<string, object> MiscGetBoards(Call c, string kind, string listName, string keyName)
		{
			uint target = UInt(c.Arg(0));
			string language = c.Arg(1);
			int order = Int(c.Arg(2));
			int page = Int(c.Arg(3));
			int perPage = MiscExtraInt("maxes", "characterBoardPageCount", 20);

			lock (miscBoards)
			{
				IEnumerable<MiscPosting> postings = MiscBoard(kind, target).Where(p => p.Language == language);
				postings = order == 1
					? postings.OrderByDescending(p => p.Likes.Count).ThenBy(p => p.UpdateTime)
					: postings.OrderByDescending(p => p.UpdateTime);
				List<object> list = new List<object>();
				foreach (MiscPosting p in postings.Skip(page * perPage).Take(perPage))
				{
					list.Add(Reply(
						keyName, p.Key.ToString(),
						"userKey", p.UserKey.ToString(),
						"userNickName", p.Nickname,
						"userLevel", p.Level.ToString(),
						"likeCount", p.Likes.Count.ToString(),
						"updateTime", p.UpdateTime.ToString(TimeFormat),
						"language", p.Language,
						"desc", p.Desc));
				}
				Dictionary<string, object> reply = Reply(listName, list);
				if (kind == "character")
				{
					Dictionary<uint, int> scores = MiscRatings(target);
					reply["userCount"] = scores.Count;
					reply["score"] = scores.Values.Sum();
				}
				return reply;
			}
		}

		// params: target id, language, text.
		private Dictionary<string, object> MiscPost(Call c, string kind, string keyName, string targetName)
		{
			User u = c.Account.User;
			lock (miscBoards)
			{
				MiscPosting p = new MiscPosting
				{
					Key = miscNextPostingKey++,
					TargetID = UInt(c.Arg(0)),
					UserKey = u.Key,
					Nickname = u.Nickname,
					Level = MiscUserLevel(u.Exp),
					Language = c.Arg(1),
					Desc = c.Arg(2),
					UpdateTime = DateTime.Now,
				};
				MiscBoard(kind, p.TargetID).Add(p);
				return Reply(keyName, p.Key.ToString(), targetName, p.TargetID.ToString());
			}
		}

		// Only the writer may delete a posting.
		private Dictionary<string, object> MiscDeletePosting(Call c, string kind, string keyName)
		{
			lock (miscBoards)
			{
				MiscPosting p = MiscFindPosting(kind, UInt(c.Arg(0)));
				if (p == null || p.UserKey != c.Account.User.Key)
					return Error(ERROR_GAME_NOT_FOUND_CHARACTER_BOARD, "no posting " + c.Arg(0) + " of this user");
				MiscBoard(kind, p.TargetID).Remove(p);
				return Reply(keyName, p.Key.ToString());
			}
		}

		// A user likes another's posting once.
		private Dictionary<string, object> MiscLike(Call c, string kind, string keyName)
		{
			lock (miscBoards)
			{
				MiscPosting p = MiscFindPosting(kind, UInt(c.Arg(0)));
				uint me = c.Account.User.Key;
				if (p == null)
					return Error(ERROR_GAME_NOT_FOUND_CHARACTER_BOARD, "no posting " + c.Arg(0));
				if (p.UserKey == me)
					return Error(ERROR_GAME_CAN_NOT_LIKE_BOARD_MINE, "own posting " + c.Arg(0));
				if (!p.Likes.Add(me))
					return Error(ERROR_GAME_ALREADY_LIKE_BOARD, "already liked " + c.Arg(0));
				return Reply(keyName, p.Key.ToString(), "likeCount", p.Likes.Count);
			}
		}

		private Dictionary<uint, int> MiscRatings(uint characterID)
		{
			Dictionary<uint, int> scores;
			if (!miscCharacterRatings.TryGetValue(characterID, out scores))
				miscCharacterRatings[characterID] = scores = new Dictionary<uint, int>();
			return scores;
		}

		// params: character id, stars 1..5. A user's later rating replaces the earlier one.
		private Dictionary<string, object> MiscCharacterRating(Call c)
		{
			int stars = Int(c.Arg(1));
			if (stars < 1 || stars > 5)
				return Error(ERROR_SYSTEM_WRONG_PACKET_PARAMETER, "rating out of range " + c.Arg(1));
			lock (miscBoards)
			{
				Dictionary<uint, int> scores = MiscRatings(UInt(c.Arg(0)));
				scores[c.Account.User.Key] = stars;
				return Reply("userCount", scores.Count, "score", scores.Values.Sum());
			}
		}

		/// <summary>A number of the game extra infos, or the fallback when it has none.</summary>
		private int MiscExtraInt(string group, string name, int fallback)
		{
			System.Text.Json.JsonElement g, v;
			Dictionary<string, object> extra = ReadJson("gameExtraInfos.json");
			object o;
			if (extra.TryGetValue(group, out o) && o is System.Text.Json.JsonElement)
			{
				g = (System.Text.Json.JsonElement)o;
				if (g.TryGetProperty(name, out v) && v.ValueKind == System.Text.Json.JsonValueKind.Number)
					return v.GetInt32();
			}
			return fallback;
		}

		/// <summary>
		/// The user level of an exp total as GameHelper.GetUserLevel counts it: the highest level
		/// whose DataBalance USER_EXP threshold the exp reached, 1 when none.
		/// </summary>
		private int MiscUserLevel(int exp)
		{
			Dictionary<string, string> balance = MiscTableRecords("DataBalance").Find(r => r["ID"] == "1100000");
			if (balance == null)
				return 1;
			int[] levels = balance["LEVEL"].Split(',').Select(Int).ToArray();
			for (int i = levels.Length - 1; i >= 0; i--)
			{
				if (exp >= levels[i])
					return i + 1;
			}
			return 1;
		}
	}
}
