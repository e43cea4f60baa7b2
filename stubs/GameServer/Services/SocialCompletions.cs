// Stand-in for the game server's completion service (missions, achievements, quests, events) and the attendance rewards: progress kept in the in-memory account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	/// <summary>
	/// CompletionService and the payloads that ride on other calls. The client reports progress
	/// as "key,id,type,count,condition" entries joined with ';' (CompletionHelper); the server
	/// counts them against the DataCompletion records and, when a record's COUNT is reached,
	/// completes it: its USER_EXP goes to the user's exp and its reward comes by mail.
	///
	/// Counts are kept as UserInfo.SettingCompletion reads them: a mission with no start time and
	/// condition 0 counts by its TYPE (the records of one type share the count, one opening the
	/// next), any other record by its ID, each under its TERM_TYPE; a period (day, week, month)
	/// starts them again. Records completed once and counted by ID also come back as rows
	/// (getMyCompletions).
	/// </summary>
	public partial class Api
	{
		// ECompletionCategory
		public const int CategoryMission = 1, CategoryEvent = 2, CategoryPartySystem = 3, CategoryQuest = 4;
		// ECompletionTermType
		public const int TermOnce = 0, TermDaily = 1, TermWeekly = 2, TermMonthly = 3;
		/// <summary>ECompletionType of the tutorial's quests.</summary>
		public const int CompletionTutorial = 31;

		/// <summary>Days away after which a user's attendance counts as a comeback, and how many comeback days there are.</summary>
		public int ComebackAbsentDays = 15;
		public int ComebackDays = 14;

		private void RegisterCompletions()
		{
			Add("CompletionService.checkCompletions", c => CheckCompletions(c.Account.User, c.Arg(0)));
			Add("CompletionService.getMyCompletions", GetMyCompletions);
			Add("CompletionService.getMyCompetionsByJson", c => Reply("completions", CompletionsJson(c.Account.User), "rebuy", RebuyJson(c.Account.User)));

			// The day's attendance reward (UIAttendance) or comeback reward (UIComeback) by mail,
			// and the monthly items' daily reward.
			Func<Call, Dictionary<string, object>> attendance = handlers["UserService.attendance"];
			Add("UserService.attendance", c => AttendanceRewards(c, attendance(c)));
		}

		#region Counting

		/// <summary>The key a record's count is kept under (its TYPE or its ID) and whether it is by type.</summary>
		private static uint CountKey(SocialTables.Record data, out bool byType)
		{
			uint condition;
			bool keyed = !uint.TryParse(data.Str("CONDITION"), out condition) || condition != 0;
			byType = data.Int("CATEGORY") == CategoryMission && data.Str("START_TIME").Length == 0 && !keyed;
			return byType ? data.UInt("TYPE") : data.UInt("ID");
		}

		/// <summary>The start of the period a term's counts belong to now.</summary>
		private DateTime PeriodStart(int term)
		{
			DateTime now = DateTime.Now;
			switch (term)
			{
				case TermDaily:
					return ResetDay(now, SocialExtraInt("times", "completionDailyResetHour"));
				case TermWeekly:
				{
					DateTime day = ResetDay(now, SocialExtraInt("times", "completionWeeklyResetHour"));
					return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
				}
				case TermMonthly:
					return new DateTime(now.Year, now.Month, 1);
				default:
					return DateTime.MinValue;
			}
		}

		/// <summary>The user's count under a term and key, started again when its period is over.</summary>
		private CompletionState Counter(User u, int term, uint key)
		{
			// Counters live in the user's completions keyed apart from the records' ids: the
			// term in the top bits.
			uint slot = key | ((uint)term << 30);
			CompletionState s;
			if (!u.Completions.TryGetValue(slot, out s))
			{
				s = new CompletionState { Key = NewSocialKey(), ID = key, Period = PeriodStart(term) };
				u.Completions[slot] = s;
			}
			if (s.Period != PeriodStart(term))
			{
				s.Period = PeriodStart(term);
				s.Count = 0;
			}
			return s;
		}

		// CompletionHelper.OnNetworkCallback_CheckCompletions: the counts of the records reported,
		// the user's exp, and its stamina (refilled on a level up).
		private Dictionary<string, object> CheckCompletions(User u, string entries)
		{
			List<object> results = new List<object>();
			HashSet<uint> counted = new HashSet<uint>();
			int levelBefore = SocialUserLevel(u);
			foreach (string entry in (entries ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] tokens = entry.Split(',');
				uint id;
				int add;
				if (tokens.Length < 4 || !uint.TryParse(tokens[1], out id) || !int.TryParse(tokens[3], out add) || add <= 0)
					continue;
				SocialTables.Record data = socialTables.Get("DataCompletion", id);
				if (data == null || SocialUserLevel(u) < data.Int("LIMIT_USER_LEVEL"))
					continue;
				int term = data.Int("TERM_TYPE");
				bool byType;
				uint key = CountKey(data, out byType);
				CompletionState counter = Counter(u, term, key);
				// A count shared by type grows once a call, however many of its records are reported.
				if (counted.Add(key | ((uint)term << 30)))
					counter.Count += add;

				int target = data.Int("COUNT");
				int count = Math.Min(counter.Count, target);
				Dictionary<uint, DateTime> finished = u.FinishedCompletions;
				DateTime finishedIn;
				bool done = finished.TryGetValue(id, out finishedIn) && finishedIn == PeriodStart(term);
				if (count >= target && !done)
				{
					finished[id] = PeriodStart(term);
					Complete(u, data);
				}
				results.Add(Reply("completionKey", counter.Key.ToString(), "completionID", id.ToString(), "count", count.ToString()));
			}
			if (SocialUserLevel(u) > levelBefore)
				u.Stamina = Math.Max(u.Stamina, SocialMaxStamina(u));
			return Reply("resultCompletions", results, "userExp", u.Exp, "stamina", u.Stamina);
		}

		/// <summary>A record's USER_EXP to the user and its reward by mail.</summary>
		private void Complete(User u, SocialTables.Record data)
		{
			u.Exp += data.Int("USER_EXP");
			int rewardType = data.Int("REWARD_TYPE");
			if (rewardType == GoodsNone)
				return;
			int mainType;
			switch (data.Int("CATEGORY"))
			{
				case CategoryEvent: mainType = MailEvent; break;
				case CategoryPartySystem: mainType = MailPartySystem; break;
				case CategoryQuest: mainType = MailQuest; break;
				default: mainType = MailMission; break;
			}
			if (data.Int("TYPE") == CompletionTutorial)
				mainType = MailTutorial;
			SendMail(u, mainType, rewardType, data.Str("REWARD_VALUE"), data.Str("NAME"), data.Str("DESC"));
		}

		/// <summary>
		/// The completions JSON UserInfo.SetCompletionByJson reads: each term's counts by key, and
		/// the update date (as UserInfo.IsChangeDayByCompletion parses it).
		/// </summary>
		private string CompletionsJson(User u)
		{
			Dictionary<string, object> json = new Dictionary<string, object>();
			foreach (KeyValuePair<uint, CompletionState> pair in u.Completions)
			{
				int term = (int)(pair.Key >> 30);
				CompletionState s = Counter(u, term, pair.Value.ID);
				if (s.Count == 0)
					continue;
				object ofTerm;
				if (!json.TryGetValue(term.ToString(), out ofTerm))
					json[term.ToString()] = ofTerm = new Dictionary<string, object>();
				((Dictionary<string, object>)ofTerm)[s.ID.ToString()] = s.Count;
			}
			if (json.Count == 0)
				return string.Empty;
			json["updateDate"] = DateTime.Now.ToString("yyyyMMddHHmmss");
			return JsonSerializer.Serialize(json);
		}

		// UserInfo.SetCompletionByRows: the records done once that count by ID, with their count
		// and reward state (1 when reached); every field a string.
		private Dictionary<string, object> GetMyCompletions(Call c)
		{
			User u = c.Account.User;
			List<object> rows = new List<object>();
			foreach (SocialTables.Record data in socialTables.Table("DataCompletion").Values)
			{
				bool byType;
				uint key = CountKey(data, out byType);
				int term = data.Int("TERM_TYPE");
				if (term != TermOnce || byType || !u.Completions.ContainsKey(key | ((uint)term << 30)))
					continue;
				int count = Math.Min(Counter(u, term, key).Count, data.Int("COUNT"));
				rows.Add(Reply(
					"completionKey", Counter(u, term, key).Key.ToString(),
					"completionID", data.Str("ID"),
					"count", count.ToString(),
					"rewardState", count >= data.Int("COUNT") ? "1" : "0",
					"category", data.Str("CATEGORY")));
			}
			return Reply("completions", rows);
		}

		#endregion

		#region Payloads

		/// <summary>
		/// The payloads a call carries ("xs_payloadN" naming the service, "xs_payloadN_paramM"
		/// its params; NetworkManager.AddPayload) are run after it, their replies under "payload"
		/// by name (PayloadHandler).
		/// </summary>
		private void AddPayloads(Call call, Dictionary<string, object> reply)
		{
			if (call.Account == null || reply.ContainsKey("errorCode"))
				return;
			Dictionary<string, object> payloads = new Dictionary<string, object>();
			for (int i = 1; call.Packet.Fields.ContainsKey("xs_payload" + i); i++)
			{
				string name = call.Packet.Fields["xs_payload" + i];
				string param;
				call.Packet.Fields.TryGetValue("xs_payload" + i + "_param1", out param);
				if (name == "checkCompletions")
					payloads[name] = CheckCompletions(call.Account.User, param);
			}
			if (payloads.Count > 0)
				reply["payload"] = payloads;
		}

		#endregion

		#region Attendance

		// Lobby.OnNetworkCallback_Attendance: on the first attendance of a day the reward of the
		// day comes by mail: the month's DataAttendance record (1600000 + month), its entry for
		// the attendance count, or gold (rewards.attendanceOverSheet) past its entries. A user back
		// after ComebackAbsentDays days away gets the comeback record (1610001) instead, a day at
		// a time for ComebackDays days (returnCount).
		private Dictionary<string, object> AttendanceRewards(Call c, Dictionary<string, object> reply)
		{
			if (reply.ContainsKey("errorCode"))
				return reply;
			User u = c.Account.User;
			DateTime today = DateTime.Now.Date;
			if (u.LastAttendanceRewardDay != today && Convert.ToInt32(reply["isUpdate"]) == 1)
			{
				if (u.LastAttendanceRewardDay != DateTime.MinValue && (today - u.LastAttendanceRewardDay).TotalDays >= ComebackAbsentDays)
					u.ReturnCount = 0;
				bool comeback = u.ReturnCount > 0 || (u.LastAttendanceRewardDay != DateTime.MinValue && (today - u.LastAttendanceRewardDay).TotalDays >= ComebackAbsentDays);
				if (comeback && u.ReturnCount < ComebackDays)
				{
					u.ReturnCount++;
					SendDayReward(u, socialTables.Get("DataAttendance", 1610001), u.ReturnCount, MailReturnAttendance);
				}
				else
				{
					u.ReturnCount = 0;
					int count = Convert.ToInt32(reply["attendanceCount"]);
					if (!SendDayReward(u, socialTables.Get("DataAttendance", (uint)(1600000 + DateTime.Now.Month)), count, MailAttendance))
						SendMail(u, MailAttendance, GoodsGold, SocialExtraInt("rewards", "attendanceOverSheet").ToString(), "ATTENDANCE", string.Empty);
				}
				u.LastAttendanceRewardDay = today;
				SendMonthlyRewards(u);
			}
			reply["returnCount"] = u.ReturnCount;
			return reply;
		}

		/// <summary>The record's reward of the day (1 the first) by mail; false when it has none.</summary>
		private bool SendDayReward(User u, SocialTables.Record sheet, int day, int mainType)
		{
			if (sheet == null || day < 1)
				return false;
			List<string> types = sheet.List("REWARD_TYPE");
			List<string> values = sheet.List("REWARD_VALUE");
			List<string> names = sheet.List("NAME");
			if (day > types.Count || day > values.Count || types[day - 1] == "0")
				return false;
			SendMail(u, mainType, int.Parse(types[day - 1]), values[day - 1], day <= names.Count ? names[day - 1] : string.Empty, string.Empty);
			return true;
		}

		#endregion
	}
}
