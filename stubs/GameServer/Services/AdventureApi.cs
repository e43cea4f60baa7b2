// Stand-in for the game server's dungeon service: entering, clearing, continuing and leaving the adventure's dungeons, their daily entry counts and the cleared event areas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	/// <summary>The entries into the dungeons of one battle area since the last daily reset.</summary>
	public class AreaEntries
	{
		public int EnterCount;
		public int ResetCount;
		public DateTime Updated;
	}

	public partial class User
	{
		/// <summary>The dungeon entered and not yet cleared or left; 0 when none.</summary>
		public uint PlayingDungeonID;
		/// <summary>Paid reshuffles of the result cards in the playing dungeon.</summary>
		public int PlayingRetries;
		/// <summary>Entries by battle area, for the dungeons with an entry limit.</summary>
		public Dictionary<uint, AreaEntries> AreaEntries = new Dictionary<uint, AreaEntries>();
		/// <summary>Event battle areas cleared, with the time of the clear.</summary>
		public Dictionary<uint, DateTime> ClearedAreas = new Dictionary<uint, DateTime>();
		/// <summary>The best rating of each story stage, one digit a stage from 800001 on (UserInfo.DungeonRating).</summary>
		public string DungeonRating = string.Empty;
		/// <summary>The user key of the helper taken into the playing dungeon; 0 when none.</summary>
		public uint PlayingAllyKey;
		/// <summary>Ally points others' plays with this user as their helper gave since the last login, and those plays.</summary>
		public int ReceiveAllyPointWithPlay;
		public int ReceiveAllyPointCountWithPlay;
		/// <summary>Characters whose top level the user reached (the book's masters).</summary>
		public HashSet<uint> MasteredCharacters = new HashSet<uint>();
	}

	public partial class Api
	{
		public const int ERROR_NOT_FOUND_DUNGEON_DUNGEONKEY = 235;
		public const int ERROR_GAME_DUNGEON_LIMIT_DAYS = 258;
		public const int ERROR_GAME_ALREADY_CLREAR_DUNGEON = 284;
		public const int ERROR_GAME_DUNGEON_ENTER_TIME = 297;

		/// <summary>Battle area EVENT_TYPE values (EBattleAreaEventType).</summary>
		private const int AREA_EVENT_SPECIAL = 2;
		private const int AREA_EVENT_GUERRILLA = 3;
		private const int AREA_EVENT_EVENT = 4;

		/// <summary>EEventMainType of the chat server's running events: hot-time buffs and hot-time dungeons.</summary>
		private const int EVENT_GAME = 1;
		private const int EVENT_DUNGEON = 2;
		/// <summary>ECompletionType of the hot-time buffs.</summary>
		public const int BuffDungeonUserExp = 34, BuffDungeonCharacterExp = 35, BuffDungeonGold = 36, BuffPurchaseAdd = 37;

		/// <summary>DataDropInfo TYPE values of the rewards (EDropInfoType).</summary>
		private const int DROP_GOLD = 4;
		private const int DROP_BATTLE_RESULT_REWARD = 8;
		private const int DROP_BATTLE_MONSTER_REWARD = 10;

		/// <summary>CommonDefine.START_TUTORIAL_DUNGEON_ID: the tutorial's copies of the story stages start here.</summary>
		private const uint START_TUTORIAL_DUNGEON_ID = 850001;
		private const uint TUTORIAL_DUNGEON_OFFSET = 50000;

		private readonly Random adventureRandom = new Random();

		private void RegisterAdventure()
		{
			Add("DungeonService.enterDungeon", EnterDungeon);
			Add("DungeonService.clearDungeon", ClearDungeon);
			Add("DungeonService.exitDungeon", ExitDungeon);
			Add("DungeonService.continueDungeon", ContinueDungeon);
			Add("DungeonService.resetEnterCount", ResetEnterCount);
			Add("DungeonService.getMyClearedDungeonIDs", GetMyClearedDungeonIDs);
			Add("DungeonService.instantClearDungeon", InstantClearDungeon);
			// UserInfo reads the day's entries (dungeonRetry) at login as a JSON string, and the
			// stages' best ratings (dungeonRating).
			Func<Call, Dictionary<string, object>> loginUser = handlers["UserService.loginUser"];
			Add("UserService.loginUser", c =>
			{
				Dictionary<string, object> reply = loginUser(c);
				if (!reply.ContainsKey("errorCode"))
				{
					reply["dungeonRetry"] = JsonSerializer.Serialize(DungeonRetry(c.Account.User));
					reply["dungeonRating"] = c.Account.User.DungeonRating;
				}
				return reply;
			});
		}

		#region Dungeon data

		private Tables.Record Dungeon(uint id)
		{
			return tables.Get("DataDungeon", id);
		}

		private Tables.Record AreaOf(Tables.Record dungeon)
		{
			return tables.Get("DataBattleArea", (uint)dungeon.Num("BATTLEAREA_ID"));
		}

		/// <summary>The day the daily counts belong to: the day turns at the dungeonRetryDailyResetHour.</summary>
		private DateTime RetryDay(DateTime time)
		{
			return time.AddHours(-ExtraInt("times", "dungeonRetryDailyResetHour")).Date;
		}

		/// <summary>An area's entries, counted from zero again once the reset day has turned.</summary>
		private AreaEntries Entries(User u, uint areaID)
		{
			AreaEntries entries;
			if (!u.AreaEntries.TryGetValue(areaID, out entries))
			{
				entries = new AreaEntries { Updated = DateTime.Now };
				u.AreaEntries[areaID] = entries;
			}
			if (RetryDay(entries.Updated) != RetryDay(DateTime.Now))
			{
				entries.EnterCount = 0;
				entries.ResetCount = 0;
				entries.Updated = DateTime.Now;
			}
			return entries;
		}

		// UserInfo.DungeonRetry: {"dungeons": {areaID: {enterCount, resetCount, lastUpdateDateTime}}}.
		private Dictionary<string, object> DungeonRetry(User u)
		{
			Dictionary<string, object> dungeons = new Dictionary<string, object>();
			foreach (KeyValuePair<uint, AreaEntries> e in u.AreaEntries)
			{
				dungeons[e.Key.ToString()] = Reply(
					"enterCount", e.Value.EnterCount,
					"resetCount", e.Value.ResetCount,
					"lastUpdateDateTime", e.Value.Updated.ToString(TimeFormat));
			}
			return Reply("dungeons", dungeons, "lastUpdateDateTime", Now());
		}

		/// <summary>
		/// The events open to a user, the list of its chat keep-alive: the chat server's running
		/// events and, while its guild's master has it open, the guild raid's reward dungeon (a
		/// dungeon event of key 0 on its battle area, as GuildDef.RaidRewardDungeon keys it).
		/// </summary>
		private string OpenEvents(uint userKey)
		{
			Guild guild = Guilds.Get((uint)Chat.GuildKeyOf(userKey));
			if (guild == null || guild.RaidRewardEndDateTime <= DateTime.Now)
				return Chat.Events;
			List<object> events = string.IsNullOrEmpty(Chat.Events) ? new List<object>() : JsonSerializer.Deserialize<List<object>>(Chat.Events);
			events.Add(Reply("mainType", EVENT_DUNGEON, "subType", 1, "eventKey", 0, "contents", guild.RaidRewardID.ToString(),
				"startDateTime", guild.RaidRewardStartDateTime.ToString(TimeFormat), "endDateTime", guild.RaidRewardEndDateTime.ToString(TimeFormat)));
			return JsonSerializer.Serialize(events);
		}

		/// <summary>The running events of a main type open to a user (any user: 0), started and not ended.</summary>
		private List<JsonElement> RunningEvents(int mainType, uint userKey = 0)
		{
			string events = userKey == 0 ? Chat.Events : OpenEvents(userKey);
			if (string.IsNullOrEmpty(events))
				return new List<JsonElement>();
			return JsonSerializer.Deserialize<List<JsonElement>>(events).Where(e => e.GetProperty("mainType").GetInt32() == mainType
				&& DateTime.Parse(e.GetProperty("startDateTime").GetString(), CultureInfo.InvariantCulture) <= DateTime.Now
				&& DateTime.Parse(e.GetProperty("endDateTime").GetString(), CultureInfo.InvariantCulture) > DateTime.Now).ToList();
		}

		/// <summary>The rate (percent) of the first running hot-time buff of this ECompletionType; 0 when none runs.</summary>
		private int BuffRate(int completionType)
		{
			foreach (JsonElement e in RunningEvents(EVENT_GAME).Where(e => e.GetProperty("subType").GetInt32() == completionType))
				using (JsonDocument contents = JsonDocument.Parse(e.GetProperty("contents").GetString()))
					return int.Parse(contents.RootElement.GetProperty("rewardValue").ToString());
			return 0;
		}

		/// <summary>
		/// The event of the extra infos' events.dungeons, or of the user's open dungeon events, with
		/// this key on this battle area, while it has not ended; null otherwise.
		/// </summary>
		private JsonElement? ActiveEvent(uint userKey, uint eventKey, uint areaID)
		{
			foreach (JsonElement e in Extra("events", "dungeons").EnumerateArray().Concat(RunningEvents(EVENT_DUNGEON, userKey)))
			{
				if (e.GetProperty("eventKey").ToString() == eventKey.ToString() && e.GetProperty("contents").ToString() == areaID.ToString()
					&& DateTime.Parse(e.GetProperty("endDateTime").GetString(), CultureInfo.InvariantCulture) > DateTime.Now)
					return e;
			}
			return null;
		}

		/// <summary>ELimitDays of today: Mondays 1 to Sundays 7, the day turning at the reset hour.</summary>
		private int LimitDayToday()
		{
			DayOfWeek day = RetryDay(DateTime.Now).DayOfWeek;
			return day == DayOfWeek.Sunday ? 7 : (int)day;
		}

		/// <summary>
		/// One pick of each repeat of a drop row: the value whose running per-mille ratio first
		/// reaches a roll of 0..1000 (a single value needs no roll), as BattleInfo picks them.
		/// </summary>
		private List<string> DropPicks(Tables.Record row)
		{
			string[] values = row.Str("RANDOM_VALUE").Split(';');
			string[] ratios = row.Str("RANDOM_RATIO").Split(';');
			List<string> picks = new List<string>();
			for (int repeat = 0; repeat < Math.Max(1, (int)row.Num("REPEAT_COUNT")); repeat++)
			{
				int index = 0;
				if (ratios.Length > 1)
				{
					int roll = adventureRandom.Next(0, 1001);
					int sum = 0;
					for (; index < ratios.Length; index++)
					{
						sum += int.Parse(ratios[index]);
						if (roll <= sum)
							break;
					}
				}
				picks.Add(values[Math.Min(index, values.Length - 1)].Trim());
			}
			return picks;
		}

		/// <summary>
		/// Gives one reward value of a drop row: "E_..,count" equipment or "M_..,count" materials go
		/// to the stacks, an actor id to the heroes; gold amounts are left to the client's report.
		/// </summary>
		private void GiveReward(User u, string value, List<object> characters, List<object> items)
		{
			string[] parts = value.Split(',');
			string enumID = parts[0].Trim();
			int count = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			uint gold;
			if (uint.TryParse(enumID, out gold))
				return;
			uint id = tables.IDOfEnum(enumID);
			if (id == 0)
				return;
			if (enumID.StartsWith("E_") || enumID.StartsWith("M_"))
			{
				ItemStack s = u.AddItem(id, count);
				items.Add(string.Format("{0},{1},{2}", s.Key, id, count));
			}
			else
			{
				Character ch = u.AddHero(id);
				characters.Add(string.Format("{0},{1},1,0", ch.Key, id));
			}
		}

		#endregion

		// UISelectAlly, UIDailyDungeon, UIBattleResult, UIBattleDefeat, UIDungeonEventDef:
		// params dungeonID, eventKey, allyKey (the helper's user key, 0 for none),
		// allyCharacterKey, client hash. Spends the dungeon's stamina and counts the entry of a
		// limited area; answers dungeonID and restStamina, and the helper's character, its worn
		// equipment and the helper's nation skills.
		private Dictionary<string, object> EnterDungeon(Call c)
		{
			User u = c.Account.User;
			uint id = uint.Parse(c.Arg(0));
			uint eventKey = c.Arg(1).Length > 0 ? uint.Parse(c.Arg(1)) : 0;
			Tables.Record dungeon = Dungeon(id);
			Tables.Record area = dungeon == null ? null : AreaOf(dungeon);
			if (area == null)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no dungeon " + id);
			uint areaID = (uint)area.Num("ID");
			uint allyKey = UInt(c.Arg(2));
			User helper = allyKey == 0 ? null : UserByKey(allyKey);
			Character allyCharacter = helper == null ? null : helper.Hero(UInt(c.Arg(3)));
			if (allyKey != 0 && allyCharacter == null)
				return Error(SocialError.ERROR_NOT_FOUND_ALLY_BY_USERKEY, "no helper " + allyKey + " with character " + c.Arg(3));

			int cost = (int)dungeon.Num("COST_STAMINA");
			if (u.Stamina < cost)
				return Error(ERROR_GAME_NOTENOUGH_STAMINA, "not enough stamina");

			int limitDays = (int)area.Num("LIMIT_DAYS");
			if (limitDays != 0 && limitDays != LimitDayToday())
				return Error(ERROR_GAME_DUNGEON_LIMIT_DAYS, "not the day of battle area " + areaID);

			int eventType = (int)area.Num("EVENT_TYPE");
			if (eventType == AREA_EVENT_SPECIAL || eventType == AREA_EVENT_GUERRILLA || eventType == AREA_EVENT_EVENT)
			{
				JsonElement? active = ActiveEvent(u.Key, eventKey, areaID);
				if (active == null)
					return Error(ERROR_GAME_DUNGEON_ENTER_TIME, "no event " + eventKey + " on battle area " + areaID);
				DateTime cleared;
				if (eventType == AREA_EVENT_SPECIAL && u.ClearedAreas.TryGetValue(areaID, out cleared)
					&& cleared > DateTime.Parse(active.Value.GetProperty("startDateTime").GetString(), CultureInfo.InvariantCulture))
					return Error(ERROR_GAME_ALREADY_CLREAR_DUNGEON, "battle area " + areaID + " already cleared in this event");
			}

			int enterCount = (int)dungeon.Num("ENTER_COUNT");
			if (enterCount > 0)
			{
				AreaEntries entries = Entries(u, areaID);
				if (entries.EnterCount >= enterCount)
					return Error(ERROR_GAME_DUNGEON_LIMIT_DAYS, "no entries left today in battle area " + areaID);
				entries.EnterCount++;
				entries.Updated = DateTime.Now;
			}

			u.Stamina -= cost;
			u.PlayingDungeonID = id;
			u.PlayingRetries = 0;
			u.PlayingAllyKey = allyKey;
			Dictionary<string, object> reply = Reply("dungeonID", id, "restStamina", u.Stamina);
			if (helper != null)
			{
				reply["allyCharacter"] = CharacterRow(allyCharacter);
				reply["allyEquipItems"] = EquipRows(helper, new[] { allyCharacter }).Select(row =>
				{
					((Dictionary<string, object>)row)["userKey"] = allyKey.ToString();
					return row;
				}).ToList();
				reply["allyNationSkills"] = NationSkillRow(helper);
			}
			return reply;
		}

		// UIRewardShellGame.OnSendPacketClearDungeon: params retry (1 a paid reshuffle), "key,flag;.."
		// of the characters gaining exp, the clear gold, acquired materials, acquired equipments,
		// "index,rating", continue count, play time, attack power, guerrilla shop, ally key, time,
		// check values. A reshuffle takes its price and clears as a confirm does: the clear gives the
		// reported gold, the dungeon's exp to the user and the listed characters (each raised by the
		// running hot-time buff), the drop rows' rewards (one result reward more per reshuffle), opens the next dungeon and
		// records a cleared event area. The helper summoned gives both users rewards.allyPointWithPlay
		// ally points, once in times.sendAllyPointWithPlay minutes; the characters reaching their
		// top level are named once.
		// Play (the dungeon map, DataDungeon TYPE 4 and 6) sends its own layout: 0, an empty
		// string, the gold found, "id,level;.." of the companions met, the equipment ids found,
		// continue count, play time, attack power, 0, ally key, time, check values. Its clear
		// gives the exp to the selected deck's characters, and the companions and items found in
		// place of the drop rows.
		private Dictionary<string, object> ClearDungeon(Call c)
		{
			User u = c.Account.User;
			Tables.Record dungeon = u.PlayingDungeonID == 0 ? null : Dungeon(u.PlayingDungeonID);
			if (dungeon == null)
				return Error(ERROR_NOT_FOUND_DUNGEON_DUNGEONKEY, "no dungeon entered");

			List<object> characters = new List<object>();
			List<object> items = new List<object>();
			List<string> expUpKeys = new List<string>();
			List<string> mastered = new List<string>();
			int clearExp = (int)dungeon.Num("CLEAR_EXP");
			int characterExp = clearExp * (100 + BuffRate(BuffDungeonCharacterExp)) / 100;

			bool map = dungeon.Num("TYPE") == 4 || dungeon.Num("TYPE") == 6;
			// The shell game takes the reshuffle's answer as the clear's; its second pick's confirm
			// only shows the result.
			if (c.Arg(0) == "1")
			{
				int price = ExtraInt("prices", "retryRandomCard");
				if (u.Cash < price)
					return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
				u.Cash -= price;
				u.PlayingRetries++;
			}

			u.Gold += int.Parse(c.Arg(2)) * (100 + BuffRate(BuffDungeonGold)) / 100;
			u.Exp += clearExp * (100 + BuffRate(BuffDungeonUserExp)) / 100;
			IEnumerable<Character> heroes = map ? DeckCharacters(u)
				: c.Arg(1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(entry => u.Hero(uint.Parse(entry.Split(',')[0])));
			foreach (Character ch in heroes)
			{
				if (ch == null)
					continue;
				ch.Exp = Math.Min(MaxExp(ch.ID), ch.Exp + characterExp);
				expUpKeys.Add(ch.Key.ToString());
				if (ch.Exp > 0 && ch.Exp == MaxExp(ch.ID) && Master(u, ch.ID))
					mastered.Add(ch.ID.ToString());
			}
			CreditAllyPoint(u, UInt(c.Arg(map ? 9 : 10)));

			if (map)
				GiveFound(u, c.Arg(3), c.Arg(4), characters, items);
			else
			{
				List<Tables.Record> rows = tables.Table("DataDropInfo").Values
					.Where(r => r.Num("DUNGEON_ID") == dungeon.Num("ID")).OrderBy(r => r.Num("ID")).ToList();
				foreach (Tables.Record row in rows)
				{
					List<string> picks = DropPicks(row);
					if (row.Num("TYPE") == DROP_BATTLE_RESULT_REWARD)
						picks = picks.Take(u.PlayingRetries + 1).ToList();
					else if (row.Num("TYPE") != DROP_BATTLE_MONSTER_REWARD)
						continue;
					foreach (string pick in picks)
						GiveReward(u, pick, characters, items);
				}
				SetRating(u, c.Arg(5));
			}

			uint next = (uint)dungeon.Num("NEXT_DUNGEON_ID");
			// A tutorial copy (the story stage's id + 50000, UISelectAlly) moves the story on.
			if (u.PlayingDungeonID >= START_TUTORIAL_DUNGEON_ID)
				next -= TUTORIAL_DUNGEON_OFFSET;
			if (next > u.LastDungeonID && Dungeon(next) != null)
				u.LastDungeonID = (int)next;

			Tables.Record area = AreaOf(dungeon);
			if (area != null && area.Num("EVENT_TYPE") == AREA_EVENT_SPECIAL)
				u.ClearedAreas[(uint)area.Num("ID")] = DateTime.Now;
			u.PlayingDungeonID = 0;

			return Reply(
				"allyPoint", u.AllyPoint,
				"rewardCharacterInfos", characters,
				"rewardItemInfos", items,
				"expUpCharacterKeysString", string.Join(",", expUpKeys),
				"maxLevelRewardCharacterIDs", string.Join(",", mastered),
				"nextDungeonID", u.LastDungeonID,
				"gold", u.Gold,
				"cash", u.Cash,
				"stamina", u.Stamina,
				"dungeonRetry", DungeonRetry(u),
				"userExp", u.Exp,
				"rewardCharacterExp", characterExp,
				"retryRandomCard", c.Arg(0) == "1" ? u.PlayingRetries : 0);
		}

		/// <summary>
		/// What the dungeon map's party found: each companion ("id,level;..") a new character with
		/// the exp of its level (its exp table's entry level - 1, as the clear's callback reads it),
		/// answered "key,id,level"; each equipment id found (comma separated) one item, answered
		/// "key,id,count".
		/// </summary>
		private void GiveFound(User u, string companions, string equipments, List<object> characters, List<object> items)
		{
			foreach (string entry in companions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(',');
				uint id = uint.Parse(parts[0]);
				int level = int.Parse(parts[1]);
				Tables.Record actor = tables.Get("DataActor", id);
				Tables.Record table = actor == null ? null : tables.Get("DataBalance", (uint)actor.Num("EXP_TABLE"));
				if (table == null)
					continue;
				List<string> levels = table.List("LEVEL");
				Character ch = u.AddHero(id);
				ch.Exp = level >= 1 && level <= levels.Count ? int.Parse(levels[level - 1]) : 0;
				characters.Add(string.Format("{0},{1},{2}", ch.Key, id, level));
			}
			foreach (string entry in equipments.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				uint id = uint.Parse(entry);
				ItemStack s = u.AddItem(id, 1);
				items.Add(string.Format("{0},{1},{2}", s.Key, id, 1));
			}
		}

		/// <summary>
		/// A character at its top level becomes the book's master the first time; its reward, the
		/// rewards.characterMaster cash the client's popup shows, comes by mail (the popup counts it).
		/// </summary>
		private bool Master(User u, uint characterID)
		{
			if (!u.MasteredCharacters.Add(characterID))
				return false;
			SendMail(u, MailMasterSystem, GoodsCash, ExtraInt("rewards", "characterMaster").ToString(),
				"UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_TITLE", "UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_DESC");
			return true;
		}

		/// <summary>The ally points for the helper taken in and summoned, to the user and the helper.</summary>
		private void CreditAllyPoint(User u, uint allyKey)
		{
			AllyLink link = u.Allies.Find(a => a.UserKey == allyKey && a.State == AllyAllied);
			User helper = UserByKey(allyKey);
			if (allyKey == 0 || allyKey != u.PlayingAllyKey || link == null || helper == null
				|| link.LastWithPlayTime.AddMinutes(ExtraInt("times", "sendAllyPointWithPlay")) > DateTime.Now)
				return;
			int points = ExtraInt("rewards", "allyPointWithPlay");
			int max = ExtraInt("maxes", "allyPoint");
			u.AllyPoint = Math.Min(max, u.AllyPoint + points);
			helper.AllyPoint = Math.Min(max, helper.AllyPoint + points);
			helper.ReceiveAllyPointWithPlay += points;
			helper.ReceiveAllyPointCountWithPlay++;
			link.LastWithPlayTime = DateTime.Now;
		}

		/// <summary>
		/// Keeps a reported "index,rating" of a story stage when it beats the stage's best; the
		/// ratings stand one digit a stage, '0' for the stages between.
		/// </summary>
		private static void SetRating(User u, string report)
		{
			string[] parts = report.Split(',');
			int index, rating;
			if (parts.Length != 2 || !int.TryParse(parts[0], out index) || !int.TryParse(parts[1], out rating) || index < 0 || rating < 0 || rating > 9)
				return;
			char[] digits = u.DungeonRating.PadRight(index + 1, '0').ToCharArray();
			if (rating > digits[index] - '0')
				digits[index] = (char)('0' + rating);
			u.DungeonRating = new string(digits);
		}

		private static int Rating(User u, int index)
		{
			return index >= 0 && index < u.DungeonRating.Length ? u.DungeonRating[index] - '0' : 0;
		}

		// UISelectDungeonNew.OnUseDungeonTicket: params dungeonID, count. A story stage cleared with
		// three stars is cleared count times at once for a dungeon ticket and its stamina each: the
		// clear exp to the user, and each clear's clear gold, monster rewards and one result reward
		// as one reward entry.
		private Dictionary<string, object> InstantClearDungeon(Call c)
		{
			User u = c.Account.User;
			uint id = uint.Parse(c.Arg(0));
			int count = int.Parse(c.Arg(1));
			Tables.Record dungeon = Dungeon(id);
			if (dungeon == null || count <= 0)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no dungeon " + id);
			if (Rating(u, (int)(id - 800001)) < 3)
				return Error(ERROR_SYSTEM_WRONG_PACKET_PARAMETER, "dungeon " + id + " not cleared with three stars");
			int cost = (int)dungeon.Num("COST_STAMINA") * count;
			if (u.Stamina < cost)
				return Error(ERROR_GAME_NOTENOUGH_STAMINA, "not enough stamina");
			if (u.CountOf(DungeonTicketID) < count)
				return Error(ERROR_GAME_NOTENOUGH_DUNGEONTICKET, "not enough dungeon tickets");

			u.Stamina -= cost;
			u.AddItem(DungeonTicketID, -count);
			u.Exp += (int)dungeon.Num("CLEAR_EXP") * count;
			List<Tables.Record> rows = tables.Table("DataDropInfo").Values
				.Where(r => r.Num("DUNGEON_ID") == dungeon.Num("ID")).OrderBy(r => r.Num("ID")).ToList();
			List<object> clears = new List<object>();
			for (int i = 0; i < count; i++)
			{
				List<object> characters = new List<object>();
				List<object> items = new List<object>();
				int gold = 0;
				foreach (Tables.Record row in rows)
				{
					if (row.Num("TYPE") != DROP_GOLD && row.Num("TYPE") != DROP_BATTLE_RESULT_REWARD && row.Num("TYPE") != DROP_BATTLE_MONSTER_REWARD)
						continue;
					List<string> picks = DropPicks(row);
					if (row.Num("TYPE") == DROP_BATTLE_RESULT_REWARD)
						picks = picks.Take(1).ToList();
					foreach (string pick in picks)
					{
						int amount;
						if (int.TryParse(pick.Split(',')[0], out amount))
							gold += amount;
						else
							GiveReward(u, pick, characters, items);
					}
				}
				u.Gold += gold;
				clears.Add(Reply("rewardCharacterInfos", characters, "rewardItemInfos", items, "rewardGold", gold));
			}
			return Reply("userExp", u.Exp, "gold", u.Gold, "restStamina", u.Stamina, "rewardAllInfos", clears);
		}

		// UIBattleDefeat.OnCallExitDungeon: leaving a lost battle ends the run.
		private Dictionary<string, object> ExitDungeon(Call c)
		{
			c.Account.User.PlayingDungeonID = 0;
			return Reply();
		}

		// UIBattleDefeat.OnClickContinue: a continue costs prices.continueDungeon cash.
		private Dictionary<string, object> ContinueDungeon(Call c)
		{
			User u = c.Account.User;
			if (u.PlayingDungeonID == 0)
				return Error(ERROR_NOT_FOUND_DUNGEON_DUNGEONKEY, "no dungeon entered");
			int price = ExtraInt("prices", "continueDungeon");
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			return Reply("cash", u.Cash);
		}

		// UIDailyDungeon.OnMessageBoxCallback_RefreshEnterCount: param dungeonID. Gives the
		// dungeon's battle area its entries again for USER_VIP_DAILY_BUY_COST[resetCount] cash,
		// USER_VIP_DAILY_LIMITED_COUNT[0] times a day (the stand-in's users have no VIP level).
		private Dictionary<string, object> ResetEnterCount(Call c)
		{
			User u = c.Account.User;
			Tables.Record dungeon = Dungeon(uint.Parse(c.Arg(0)));
			Tables.Record area = dungeon == null ? null : AreaOf(dungeon);
			// The single raid's resets have their own balances (UISelectRaid), the others the daily dungeons'.
			string kind = area != null && area.Str("NAME") == "SINGLE_RAID" ? "SINGLE_RAID" : "DAILY";
			Tables.Record limit = BalanceByEnum("USER_VIP_" + kind + "_LIMITED_COUNT");
			Tables.Record cost = BalanceByEnum("USER_VIP_" + kind + "_BUY_COST");
			if (area == null || limit == null || cost == null)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no dungeon or balance for " + c.Arg(0));

			AreaEntries entries = Entries(u, (uint)area.Num("ID"));
			List<string> limits = limit.List("LEVEL");
			List<string> costs = cost.List("LEVEL");
			// The day's resets the player's VIP level allows, as the daily dungeon's window reads them.
			if (entries.ResetCount >= int.Parse(limits[Math.Min(VipLevel(u), limits.Count - 1)]) || entries.ResetCount >= costs.Count)
				return Error(ERROR_GAME_DUNGEON_LIMIT_DAYS, "no resets left today");
			int price = int.Parse(costs[entries.ResetCount]);
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			entries.ResetCount++;
			entries.EnterCount = 0;
			entries.Updated = DateTime.Now;
			return Reply("dungeonRetry", DungeonRetry(u), "cash", u.Cash);
		}

		private Tables.Record BalanceByEnum(string enumID)
		{
			return tables.Table("DataBalance").Values.FirstOrDefault(r => r.EnumID != null && r.EnumID.Split(':')[0].Trim() == enumID);
		}

		// GameDataManager.SettingClearedDungeonIDs: the cleared event areas, as strings.
		private Dictionary<string, object> GetMyClearedDungeonIDs(Call c)
		{
			List<object> list = new List<object>();
			foreach (KeyValuePair<uint, DateTime> area in c.Account.User.ClearedAreas)
				list.Add(Reply("battleAreaID", area.Key.ToString(), "clearTime", area.Value.ToString(TimeFormat)));
			return Reply("clearedDungeonIDs", list);
		}
	}
}
