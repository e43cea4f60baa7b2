// Stand-in for the game server's GuildService: guilds, members, board, skills, ranks, raid and siege, computed from the in-memory guild table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	public partial class User
	{
		/// <summary>Silver, the currency the siege reward pays.</summary>
		public int Silver;
	}

	/// <summary>
	/// GuildService. Replies carry the fields GuildDef.NetworkCallback reads: top-level numbers the
	/// client unboxes as long go out as numbers, guild and member rows (parsed from strings) as
	/// strings.
	/// </summary>
	public partial class Api
	{
		/// <summary>The game's error codes (ErrorCode.cs) the guild service answers.</summary>
		public static class GuildError
		{
			public const int ERROR_GAME_NOTENOUGH_CASH = 260;
			public const int ERROR_GAME_NOTENOUGH_GOLD = 261;
			public const int ERROR_GAME_NOT_FOUND_GUILD = 312;
			public const int ERROR_GAME_NOT_FOUND_GUILD_USERKEY = 313;
			public const int ERROR_GAME_EXIST_GUILD_NAME = 314;
			public const int ERROR_GAME_GUILD_SIGN_UP_MAX_APPLY_COUNT = 315;
			public const int ERROR_GAME_DELETE_GUILD_NOT_ALONE_MEMBER = 316;
			public const int ERROR_GAME_GUILD_ALREADY_MAX_MEMBER = 317;
			public const int ERROR_GAME_NOT_FOUND_GUILD_SIGN_UP_LIST = 318;
			public const int ERROR_GAME_NOT_EXPIRED_TIME_DELEGATE_GUILD_MASTER = 319;
			public const int ERROR_GAME_DONT_RECIEVE_GUILD_ATTENDANCE_REWARD = 320;
			public const int ERROR_GAME_NOT_FOUND_GUILD_BY_GUILD_NAME = 321;
			public const int ERROR_GAME_UPDATE_GUILDBOARD_FIALED = 322;
			public const int ERROR_GAME_DELETE_GUILDBOARD_FIALED = 323;
			public const int ERROR_GAME_NOTENOUGH_GP = 330;
			public const int ERROR_GAME_DO_NOT_DEACTIVATE_GUILD_MASTER = 332;
			public const int ERROR_GAME_GUILD_ALREADY_SUBMASTER = 334;
			public const int ERROR_GAME_GUILD_MAX_SUBMASTER = 335;
			public const int ERROR_GAME_GUILD_CAN_NOT_BAN_SUBMASTER = 336;
			public const int ERROR_GAME_GUILD_DO_NOT_HAVE_ENOUGH_PERMISSIONS = 337;
		}

		/// <summary>Rows per page of the board and of the rank lists (GuildDef.Posting, GuildDef.Rank).</summary>
		public const int GuildBoardPageSize = 10;
		public const int GuildRankPageSize = 20;
		/// <summary>Guild experience and GP a member's daily attendance brings.</summary>
		public int GuildAttendanceExp = 10;
		public int GuildAttendanceGP = 10;

		public readonly Guilds Guilds = new Guilds();

		private void RegisterGuild()
		{
			AddGuild("GuildService.getMyGuild", GetMyGuild);
			AddGuild("GuildService.getGuildKey", c => Reply("guildKey", GuildKeyOf(c)));
			AddGuild("GuildService.checkValidateGuildName", c => Reply("result", Guilds.ByName(c.Arg(0)) == null ? "ok" : "exist"));
			AddGuild("GuildService.createGuild", CreateGuild);
			AddGuild("GuildService.deleteGuild", DeleteGuild);
			AddGuild("GuildService.deactivateGuild", DeactivateGuild);
			AddGuild("GuildService.getRecommendedGuilds", GetRecommendedGuilds);
			AddGuild("GuildService.findGuildByName", FindGuildByName);
			AddGuild("GuildService.getMySignUpList", c => Reply("mySignUpList", Guilds.AppliedBy(c.Account.User.Key).Select(GuildRow).ToList<object>()));
			AddGuild("GuildService.applySignUp", ApplySignUp);
			AddGuild("GuildService.cancelSignUp", CancelSignUp);
			AddGuild("GuildService.getGuildByUserKey", GetGuildByUserKey);
			AddGuild("GuildService.getGuildMembers", GetGuildMembers);

			AddGuild("GuildService.getApplySignUpUsers", GetApplySignUpUsers);
			AddGuild("GuildService.permitSignUp", PermitSignUp);
			AddGuild("GuildService.rejectSignUp", RejectSignUp);
			AddGuild("GuildService.banGuildMember", BanGuildMember);
			AddGuild("GuildService.delegateGuildMaster", DelegateGuildMaster);
			AddGuild("GuildService.assignSubMaster", c => SetGuildSubMaster(c, true));
			AddGuild("GuildService.dismissSubMaster", c => SetGuildSubMaster(c, false));
			AddGuild("GuildService.updateGuildSignUpType", UpdateGuildSignUpType);
			AddGuild("GuildService.updateGuildNotice", c => UpdateGuildText(c, false));
			AddGuild("GuildService.updateGuildDesc", c => UpdateGuildText(c, true));
			AddGuild("GuildService.changeGuildName", ChangeGuildName);
			AddGuild("GuildService.updateGuildEmblem", UpdateGuildEmblem);
			AddGuild("GuildService.getGuildLog", GetGuildLog);
			AddGuild("GuildService.checkAttendance", GuildCheckAttendance);
			AddGuild("GuildService.receiveAttendanceReward", GuildReceiveAttendanceReward);

			AddGuild("GuildService.getGuildBoardByGuildKey", GetGuildBoard);
			AddGuild("GuildService.posting", GuildPosting);
			AddGuild("GuildService.updateGuildBoard", UpdateGuildBoard);
			AddGuild("GuildService.deleteGuildBoard", DeleteGuildBoard);

			AddGuild("GuildService.getGuildSKill", c => WithMyGuild(c, g => Reply("guildSkill", GuildSkillRow(g))));
			AddGuild("GuildService.openGuildSkill", OpenGuildSkill);
			AddGuild("GuildService.resetGuildSkill", ResetGuildSkill);

			AddGuild("GuildService.getGuildRank", GetGuildRank);
			AddGuild("GuildService.getMyGuildRank", GetMyGuildRank);

			AddGuild("GuildService.enterRaid", GuildEnterRaid);
			AddGuild("GuildService.finishRaid", GuildFinishRaid);
			AddGuild("GuildService.updateRaidDeck", c => WithMyMember(c, (g, m) => Reply("raidDeck", m.RaidDeck = c.Arg(0))));
			AddGuild("GuildService.receiveRaidReward", GuildReceiveRaidReward);
			AddGuild("GuildService.getGuildBeforeRaidRank", c => GuildBeforeRank(c, g => g.BeforeRaidScore));

			AddGuild("GuildService.enterSiegeWarfare", EnterSiegeWarfare);
			AddGuild("GuildService.finishSiegeWarfare", FinishSiegeWarfare);
			AddGuild("GuildService.updateSiegeWarfareDeck", c => WithMyMember(c, (g, m) => Reply("siegeWarfareDeck", m.SiegeWarfareDeck = c.Arg(0))));
			AddGuild("GuildService.receiveSiegeWarfareReward", ReceiveSiegeWarfareReward);
			AddGuild("GuildService.getGuildBeforeSiegeWarfareRank", c => GuildBeforeRank(c, g => g.BeforeSiegeWarfareScore));
		}

		/// <summary>Every guild call first rolls the guilds over to the current day.</summary>
		private void AddGuild(string api, Func<Call, Dictionary<string, object>> handler)
		{
			Add(api, c =>
			{
				foreach (Guild g in Guilds.ByKey.Values)
					GuildRollOver(g);
				return handler(c);
			});
		}

		#region Settings and rows

		private JsonElement GuildExtra(string section, string name)
		{
			return ((JsonElement)ReadJson("gameExtraInfos.json")[section]).GetProperty(name);
		}

		private int GuildExtraInt(string section, string name)
		{
			return GuildExtra(section, name).GetInt32();
		}

		private static DateTime GuildResetDay(DateTime time, int resetHour)
		{
			return time.AddHours(-resetHour).Date;
		}

		/// <summary>
		/// A new attendance day moves today's count to the last count; a new siege day keeps the
		/// guild's siege and raid totals as the "before" scores and starts the members' over.
		/// </summary>
		private void GuildRollOver(Guild g)
		{
			DateTime day = GuildResetDay(DateTime.Now, GuildExtraInt("times", "guildAttendanceResetHour"));
			if (g.AttendanceDay != day)
			{
				g.LastAttendanceCount = g.AttendanceDay == day.AddDays(-1) ? g.AttendanceCount : 0;
				g.AttendanceCount = 0;
				g.AttendanceDay = day;
			}

			day = GuildResetDay(DateTime.Now, GuildExtraInt("times", "guildSiegeWarfareResetHour"));
			if (g.SiegeDay != day)
			{
				bool yesterday = g.SiegeDay == day.AddDays(-1);
				g.BeforeSiegeWarfareScore = yesterday ? g.SiegeWarfareScore : 0;
				g.BeforeRaidScore = yesterday ? g.RaidScore : 0;
				foreach (GuildMember m in g.Members)
				{
					m.SiegeWarfareScore = 0;
					m.SiegeWarfareCount = 0;
					m.RaidScore = 0;
					m.RaidCount = 0;
				}
				g.SiegeDay = day;
			}
		}

		private static string GuildTime(DateTime time)
		{
			return time.ToString(TimeFormat);
		}

		private static uint GuildArg(Call c, int index)
		{
			uint key;
			uint.TryParse(c.Arg(index), out key);
			return key;
		}

		private uint GuildKeyOf(Call c)
		{
			Guild g = Guilds.OfUser(c.Account.User.Key);
			return g == null ? 0 : g.Key;
		}

		private User GuildUserOf(uint userKey)
		{
			Account account = server.Accounts.ByUserKey(userKey);
			return account == null ? null : account.User;
		}

		private string GuildNickName(uint userKey)
		{
			User u = GuildUserOf(userKey);
			return u == null ? string.Empty : u.Nickname;
		}

		/// <summary>GuildDef.Guild(Hashtable).</summary>
		private Dictionary<string, object> GuildRow(Guild g)
		{
			return Reply(
				"guildKey", g.Key.ToString(),
				"name", g.Name,
				"desc", g.Desc,
				"emblem", g.Emblem,
				"signUpType", g.SignUpType.ToString(),
				"masterUserKey", g.MasterKey.ToString(),
				"masterNickName", GuildNickName(g.MasterKey),
				"memberCount", g.Members.Count.ToString(),
				"maxMemberCount", g.MaxMemberCount.ToString(),
				"exp", g.Exp.ToString(),
				"level", GuildLevel(g.Exp).ToString(),
				"gp", g.Gp.ToString(),
				"notice", g.Notice,
				"delegateMasterDateTime", GuildTime(g.DelegateMasterDateTime),
				"siegeWarfareDateTime", GuildTime(g.SiegeDay),
				"lastAttendanceCount", g.LastAttendanceCount.ToString(),
				"attendanceCount", g.AttendanceCount.ToString(),
				"rank", Guilds.RankOf(g).ToString(),
				"beforeSiegeWarfareScore", g.BeforeSiegeWarfareScore.ToString(),
				"beforeRaidScore", g.BeforeRaidScore.ToString(),
				"raidScore", g.RaidScore.ToString(),
				"raidRewardID", g.RaidRewardID.ToString(),
				"raidRewardStartDateTime", GuildTime(g.RaidRewardStartDateTime),
				"raidRewardEndDateTime", GuildTime(g.RaidRewardEndDateTime));
		}

		/// <summary>The highest level whose total experience (balance.guildExp) the guild has, as GuildDef.Balance counts it.</summary>
		private int GuildLevel(uint exp)
		{
			JsonElement table = ((JsonElement)ReadJson("gameExtraInfos.json")["balance"]).GetProperty("guildExp");
			for (int i = table.GetArrayLength() - 1; i >= 0; i--)
				if (exp >= table[i].GetUInt32())
					return i;
			return 0;
		}

		/// <summary>GuildDef.Member(Hashtable): the user and their leader, the first of their heroes.</summary>
		private Dictionary<string, object> GuildUserInfoRow(uint userKey)
		{
			User u = GuildUserOf(userKey);
			Character leader = u.Characters.Count > 0 ? u.Characters[0] : new Character();
			return Reply(
				"userKey", userKey.ToString(),
				"nickName", u.Nickname,
				"exp", u.Exp.ToString(),
				"countryCode", u.CountryCode,
				"arenaTitle", u.ArenaTitle.ToString(),
				"lastDungeonID", u.LastDungeonID.ToString(),
				"loginDate", GuildTime(u.LoginDate),
				"characterID", leader.ID.ToString(),
				"characterExp", leader.Exp.ToString(),
				"enchantCount", leader.EnchantCount.ToString(),
				"ultimateCount", leader.UltimateCount.ToString());
		}

		/// <summary>GuildDef.Member.AddMemberTable, Siege(Hashtable) and Raid(Hashtable).</summary>
		private static Dictionary<string, object> GuildMemberRow(GuildMember m)
		{
			return Reply(
				"userKey", m.UserKey.ToString(),
				"position", m.Position.ToString(),
				"attendanceDateTime", GuildTime(m.AttendanceDateTime),
				"rewardDateTime", GuildTime(m.RewardDateTime),
				"siegeWarfareScore", m.SiegeWarfareScore.ToString(),
				"siegeWarfareCount", m.SiegeWarfareCount.ToString(),
				"siegeWarfareDeck", m.SiegeWarfareDeck,
				"siegeWarfareRewardDateTime", GuildTime(m.SiegeWarfareRewardDateTime),
				"raidScore", m.RaidScore.ToString(),
				"raidCount", m.RaidCount.ToString(),
				"raidDeck", m.RaidDeck);
		}

		/// <summary>GuildDef.Skill(Hashtable): skillNo1..skillNo5.</summary>
		private static Dictionary<string, object> GuildSkillRow(Guild g)
		{
			Dictionary<string, object> skills = new Dictionary<string, object>();
			for (int i = 0; i < g.Skills.Length; i++)
				skills["skillNo" + (i + 1)] = g.Skills[i].ToString();
			return skills;
		}

		private Dictionary<string, object> GuildMembersReply(Guild g, Dictionary<string, object> reply)
		{
			reply["userInfos"] = g.Members.Select(m => (object)GuildUserInfoRow(m.UserKey)).ToList();
			reply["guildMembers"] = g.Members.Select(m => (object)GuildMemberRow(m)).ToList();
			return reply;
		}

		/// <summary>The maximum member count at the AddMember skill's level (rewards.guildSkillValue[0]).</summary>
		private int GuildMaxMemberCount(Guild g)
		{
			JsonElement values = GuildExtra("rewards", "guildSkillValue")[0];
			return values[Math.Min(g.Skills[0], values.GetArrayLength() - 1)].GetInt32();
		}

		private Dictionary<string, object> WithMyGuild(Call c, Func<Guild, Dictionary<string, object>> action)
		{
			Guild g = Guilds.OfUser(c.Account.User.Key);
			return g == null ? Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_USERKEY, "no guild") : action(g);
		}

		private Dictionary<string, object> WithMyMember(Call c, Func<Guild, GuildMember, Dictionary<string, object>> action)
		{
			return WithMyGuild(c, g => action(g, g.Member(c.Account.User.Key)));
		}

		/// <summary>The caller's guild when it is the guild the call names and the caller may manage it.</summary>
		private Dictionary<string, object> AsGuildManager(Call c, bool masterOnly, Func<Guild, Dictionary<string, object>> action)
		{
			return WithMyGuild(c, g =>
			{
				uint userKey = c.Account.User.Key;
				if (masterOnly ? g.MasterKey != userKey : !g.IsManager(userKey))
					return Error(GuildError.ERROR_GAME_GUILD_DO_NOT_HAVE_ENOUGH_PERMISSIONS, "no permission");
				return action(g);
			});
		}

		private void GuildJoin(Guild g, uint userKey)
		{
			g.Members.Add(new GuildMember { UserKey = userKey });
			foreach (Guild other in Guilds.ByKey.Values)
				other.SignUps.RemoveAll(s => s.UserKey == userKey);
			Guilds.Log(g, 2, GuildNickName(userKey));
		}

		#endregion

		#region Guild core

		// NetworkCallback.GetMyGuild.
		private Dictionary<string, object> GetMyGuild(Call c)
		{
			Guild g = Guilds.OfUser(c.Account.User.Key);
			if (g == null)
				return Reply("guildKey", 0);
			Dictionary<string, object> reply = GuildMembersReply(g, Reply(
				"guildKey", g.Key,
				"guild", GuildRow(g),
				"guildSkill", GuildSkillRow(g)));
			if (g.MasterKey == c.Account.User.Key)
				reply["applySignUpListCount"] = g.SignUps.Count;
			return reply;
		}

		// UIGuild.OnClickCreateGuild: name, emblem, desc, language. Spends prices.createGuild gold.
		private Dictionary<string, object> CreateGuild(Call c)
		{
			User u = c.Account.User;
			int cost = GuildExtraInt("prices", "createGuild");
			if (Guilds.OfUser(u.Key) != null)
				return Error(GuildError.ERROR_GAME_GUILD_DO_NOT_HAVE_ENOUGH_PERMISSIONS, "already in a guild");
			if (Guilds.ByName(c.Arg(0)) != null)
				return Error(GuildError.ERROR_GAME_EXIST_GUILD_NAME, "guild name exists");
			if (u.Gold < cost)
				return Error(GuildError.ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");

			u.Gold -= cost;
			Guild g = Guilds.Create(c.Arg(0));
			g.Emblem = c.Arg(1);
			g.Desc = c.Arg(2);
			g.Language = c.Arg(3);
			g.MasterKey = u.Key;
			g.CreateDateTime = DateTime.Now;
			GuildRollOver(g);
			g.MaxMemberCount = GuildMaxMemberCount(g);
			GuildJoin(g, u.Key);
			g.Logs.Clear();
			Guilds.Log(g, 1, u.Nickname);
			return Reply("guildKey", g.Key, "gold", u.Gold);
		}

		// MessageBoxCallback.DeleteGuildWarning: the master disbands a guild left with no one else.
		private Dictionary<string, object> DeleteGuild(Call c)
		{
			return AsGuildManager(c, true, g =>
			{
				if (g.Members.Count > 1)
					return Error(GuildError.ERROR_GAME_DELETE_GUILD_NOT_ALONE_MEMBER, "guild has members");
				Guilds.ByKey.Remove(g.Key);
				return Reply("guildKey", g.Key);
			});
		}

		// MessageBoxCallback.OutGuildWarning: a member leaves; the master must hand over first.
		private Dictionary<string, object> DeactivateGuild(Call c)
		{
			return WithMyGuild(c, g =>
			{
				if (g.MasterKey == c.Account.User.Key)
					return Error(GuildError.ERROR_GAME_DO_NOT_DEACTIVATE_GUILD_MASTER, "master cannot leave");
				g.Members.RemoveAll(m => m.UserKey == c.Account.User.Key);
				Guilds.Log(g, 3, c.Account.User.Nickname);
				return Reply("guildKey", g.Key);
			});
		}

		// NetworkCallback.GetRecommendedGuilds: guilds of the language with room, the caller's sign-ups.
		private Dictionary<string, object> GetRecommendedGuilds(Call c)
		{
			uint userKey = c.Account.User.Key;
			List<object> recommended = Guilds.Ranked()
				.Where(g => g.Language == c.Arg(0) && g.Members.Count < g.MaxMemberCount && g.Member(userKey) == null)
				.Take(GuildRankPageSize).Select(g => (object)GuildRow(g)).ToList();
			return Reply(
				"guildKey", GuildKeyOf(c),
				"myApplySignUpList", Guilds.AppliedBy(userKey).Select(g => (object)GuildRow(g)).ToList(),
				"recommendedGuilds", recommended);
		}

		private Dictionary<string, object> FindGuildByName(Call c)
		{
			Guild g = Guilds.ByName(c.Arg(0));
			return g == null ? Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_BY_GUILD_NAME, "no guild of that name") : Reply("guild", GuildRow(g));
		}

		// UIGuild.OnClickRequest: a free guild takes the user in at once (sign-up key 0), a permit
		// guild keeps the request.
		private Dictionary<string, object> ApplySignUp(Call c)
		{
			uint userKey = c.Account.User.Key;
			Guild g = Guilds.Get(GuildArg(c, 0));
			if (g == null)
				return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD, "no guild");
			if (Guilds.OfUser(userKey) != null)
				return Error(GuildError.ERROR_GAME_GUILD_DO_NOT_HAVE_ENOUGH_PERMISSIONS, "already in a guild");
			if (g.Members.Count >= g.MaxMemberCount)
				return Error(GuildError.ERROR_GAME_GUILD_ALREADY_MAX_MEMBER, "guild is full");

			if (g.SignUpType == 0)
			{
				GuildJoin(g, userKey);
				return Reply("guildSignUpKey", 0, "guildKey", g.Key);
			}

			GuildSignUp signUp = g.SignUps.Find(s => s.UserKey == userKey);
			if (signUp == null)
			{
				if (Guilds.AppliedBy(userKey).Count >= GuildExtraInt("maxes", "guildSignUp"))
					return Error(GuildError.ERROR_GAME_GUILD_SIGN_UP_MAX_APPLY_COUNT, "too many sign-ups");
				signUp = new GuildSignUp { Key = Guilds.NextKey(), UserKey = userKey };
				g.SignUps.Add(signUp);
			}
			signUp.UpdateDateTime = DateTime.Now;
			return Reply("guildSignUpKey", signUp.Key, "guildKey", g.Key);
		}

		private Dictionary<string, object> CancelSignUp(Call c)
		{
			Guild g = Guilds.Get(GuildArg(c, 0));
			if (g == null || g.SignUps.RemoveAll(s => s.UserKey == c.Account.User.Key) == 0)
				return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_SIGN_UP_LIST, "no sign-up");
			return Reply("guildKey", g.Key);
		}

		// UIBottomMenu.OnClickGuild while visiting: the visited user's guild, none when they have none.
		private Dictionary<string, object> GetGuildByUserKey(Call c)
		{
			Guild g = Guilds.OfUser(GuildArg(c, 0));
			return g == null ? Reply() : Reply("guild", GuildRow(g));
		}

		private Dictionary<string, object> GetGuildMembers(Call c)
		{
			Guild g = Guilds.Get(GuildArg(c, 0));
			return g == null ? Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD, "no guild") : GuildMembersReply(g, Reply());
		}

		#endregion

		#region Management

		private Dictionary<string, object> GetApplySignUpUsers(Call c)
		{
			return AsGuildManager(c, false, g => Reply(
				"userInfos", g.SignUps.Select(s => (object)GuildUserInfoRow(s.UserKey)).ToList(),
				"applySignUpUsers", g.SignUps.Select(s => (object)Reply("userKey", s.UserKey.ToString(), "updateDateTime", GuildTime(s.UpdateDateTime))).ToList()));
		}

		// UIGuild.OnClickPermit: user key and name.
		private Dictionary<string, object> PermitSignUp(Call c)
		{
			uint userKey = GuildArg(c, 0);
			return AsGuildManager(c, false, g =>
			{
				if (!g.SignUps.Exists(s => s.UserKey == userKey))
					return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_SIGN_UP_LIST, "no sign-up");
				if (g.Members.Count >= g.MaxMemberCount)
					return Error(GuildError.ERROR_GAME_GUILD_ALREADY_MAX_MEMBER, "guild is full");
				if (Guilds.OfUser(userKey) != null)
				{
					g.SignUps.RemoveAll(s => s.UserKey == userKey);
					return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_SIGN_UP_LIST, "already in a guild");
				}
				GuildJoin(g, userKey);
				return Reply("permitUserKey", userKey.ToString());
			});
		}

		// MessageBoxCallback.RejectWarning: guild key, user key.
		private Dictionary<string, object> RejectSignUp(Call c)
		{
			uint userKey = GuildArg(c, 1);
			return AsGuildManager(c, false, g =>
			{
				if (g.SignUps.RemoveAll(s => s.UserKey == userKey) == 0)
					return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_SIGN_UP_LIST, "no sign-up");
				return Reply("rejectUserKey", userKey.ToString());
			});
		}

		// MessageBoxCallback.KickWarning: user key and name; the master bans plain members.
		private Dictionary<string, object> BanGuildMember(Call c)
		{
			uint userKey = GuildArg(c, 0);
			return AsGuildManager(c, true, g =>
			{
				GuildMember m = g.Member(userKey);
				if (m == null || userKey == g.MasterKey)
					return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_USERKEY, "not a member");
				if (m.Position == 1)
					return Error(GuildError.ERROR_GAME_GUILD_CAN_NOT_BAN_SUBMASTER, "sub master");
				g.Members.Remove(m);
				Guilds.Log(g, 4, GuildNickName(userKey));
				return Reply("banUserKey", userKey.ToString());
			});
		}

		// MessageBoxCallback.DelegateWarning: guild key, user key, name; once per times.guildDelegateTermTime hours.
		private Dictionary<string, object> DelegateGuildMaster(Call c)
		{
			uint userKey = GuildArg(c, 1);
			return AsGuildManager(c, true, g =>
			{
				GuildMember m = g.Member(userKey);
				if (m == null || userKey == g.MasterKey)
					return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_USERKEY, "not a member");
				if (DateTime.Now < g.DelegateMasterDateTime.AddHours(GuildExtraInt("times", "guildDelegateTermTime")))
					return Error(GuildError.ERROR_GAME_NOT_EXPIRED_TIME_DELEGATE_GUILD_MASTER, "too soon");
				g.MasterKey = userKey;
				m.Position = 0;
				g.DelegateMasterDateTime = DateTime.Now;
				Guilds.Log(g, 5, GuildNickName(userKey));
				return Reply("guildKey", g.Key, "newMasterUserKey", userKey, "newMasterUserNickName", GuildNickName(userKey));
			});
		}

		// MessageBoxCallback.AssignWarning and DismissWarning: guild key, user key, name.
		private Dictionary<string, object> SetGuildSubMaster(Call c, bool assign)
		{
			uint userKey = GuildArg(c, 1);
			return AsGuildManager(c, true, g =>
			{
				GuildMember m = g.Member(userKey);
				if (m == null || userKey == g.MasterKey)
					return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD_USERKEY, "not a member");
				if (assign && m.Position == 1)
					return Error(GuildError.ERROR_GAME_GUILD_ALREADY_SUBMASTER, "already sub master");
				if (assign && g.SubMasterCount >= GuildExtraInt("maxes", "subMasterCount"))
					return Error(GuildError.ERROR_GAME_GUILD_MAX_SUBMASTER, "too many sub masters");
				m.Position = assign ? 1 : 0;
				Guilds.Log(g, assign ? 12 : 13, GuildNickName(userKey));
				return Reply("subMasterCount", g.SubMasterCount, "subMasterUserKey", userKey);
			});
		}

		private Dictionary<string, object> UpdateGuildSignUpType(Call c)
		{
			return AsGuildManager(c, true, g =>
			{
				g.SignUpType = c.Arg(1) == "0" ? 0 : 1;
				Guilds.Log(g, g.SignUpType == 0 ? 6 : 7, c.Account.User.Nickname);
				return Reply("signUpType", g.SignUpType);
			});
		}

		private Dictionary<string, object> UpdateGuildText(Call c, bool desc)
		{
			return AsGuildManager(c, false, g =>
			{
				if (desc)
					g.Desc = c.Arg(1);
				else
					g.Notice = c.Arg(1);
				Guilds.Log(g, desc ? 9 : 8, c.Account.User.Nickname);
				return Reply("result", "ok");
			});
		}

		// UIGuild.OnClickSaveName: spends prices.changeGuildName cash.
		private Dictionary<string, object> ChangeGuildName(Call c)
		{
			User u = c.Account.User;
			return AsGuildManager(c, false, g =>
			{
				int price = GuildExtraInt("prices", "changeGuildName");
				if (Guilds.ByName(c.Arg(1)) != null)
					return Error(GuildError.ERROR_GAME_EXIST_GUILD_NAME, "guild name exists");
				if (u.Cash < price)
					return Error(GuildError.ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
				u.Cash -= price;
				g.Name = c.Arg(1);
				return Reply("name", g.Name, "cash", u.Cash);
			});
		}

		private Dictionary<string, object> UpdateGuildEmblem(Call c)
		{
			return AsGuildManager(c, false, g =>
			{
				g.Emblem = c.Arg(1);
				Guilds.Log(g, 10, c.Account.User.Nickname);
				return Reply("emblem", g.Emblem);
			});
		}

		private Dictionary<string, object> GetGuildLog(Call c)
		{
			Guild g = Guilds.Get(GuildArg(c, 0));
			if (g == null)
				return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD, "no guild");
			return Reply("guildLogs", g.Logs.OrderByDescending(l => l.Date).ThenByDescending(l => l.Key)
				.Select(l => (object)Reply("guildLogKey", l.Key.ToString(), "logType", l.Type.ToString(), "nickName", l.NickName, "logDateTime", GuildTime(l.Date))).ToList());
		}

		// UIGuild.OnClickAttendance: once per attendance day; brings the guild experience and GP.
		private Dictionary<string, object> GuildCheckAttendance(Call c)
		{
			return WithMyMember(c, (g, m) =>
			{
				int resetHour = GuildExtraInt("times", "guildAttendanceResetHour");
				if (GuildResetDay(m.AttendanceDateTime, resetHour) < GuildResetDay(DateTime.Now, resetHour))
				{
					m.AttendanceDateTime = DateTime.Now;
					g.AttendanceCount++;
					g.Exp += (uint)GuildAttendanceExp;
					g.Gp += GuildAttendanceGP;
				}
				return Reply("attendanceCount", g.AttendanceCount);
			});
		}

		// UIGuild.OnClickReceiveReward: the AttendanceReward skill's rewards for the last day's
		// attendance, once per reward day. The rewards go by mail; the reply names the mails.
		private Dictionary<string, object> GuildReceiveAttendanceReward(Call c)
		{
			return WithMyMember(c, (g, m) =>
			{
				int resetHour = GuildExtraInt("times", "guildAttendanceRewardResetHour");
				if (g.LastAttendanceCount <= 0 || GuildResetDay(m.RewardDateTime, resetHour) >= GuildResetDay(DateTime.Now, resetHour))
					return Error(GuildError.ERROR_GAME_DONT_RECIEVE_GUILD_ATTENDANCE_REWARD, "no reward");

				// The reward of the highest attendance step (count of members) the last day reached.
				List<object> mailKeys = new List<object>();
				JsonElement steps = GuildExtra("rewards", "guildSkillValue")[4][g.Skills[4]];
				string rewards = null;
				int best = 0;
				foreach (JsonProperty step in steps.EnumerateObject())
				{
					int count = int.Parse(step.Name);
					if (count <= g.LastAttendanceCount && count > best)
					{
						best = count;
						rewards = step.Value.GetString();
					}
				}
				if (rewards == null)
					return Error(GuildError.ERROR_GAME_DONT_RECIEVE_GUILD_ATTENDANCE_REWARD, "no reward");
				foreach (string reward in rewards.Split(';', StringSplitOptions.RemoveEmptyEntries))
					mailKeys.Add(GuildRewardMail(c.Account.User, reward));
				m.RewardDateTime = DateTime.Now;
				return Reply("mailKeys", mailKeys);
			});
		}

		/// <summary>One "goodsType,amount" reward of the guild attendance, as a mail (EMailType.GuildAttendance).</summary>
		private long GuildRewardMail(User u, string reward)
		{
			string[] parts = reward.Split(',');
			return SendMail(u, MailGuildAttendance, int.Parse(parts[0]), parts.Length > 1 ? parts[1] : "0", string.Empty, string.Empty).Key;
		}

		#endregion

		#region Board

		private Dictionary<string, object> GuildBoardRow(GuildBoard b)
		{
			return Reply("guildBoardKey", b.Key.ToString(), "userKey", b.UserKey.ToString(), "message", b.Message, "createDateTime", GuildTime(b.CreateDateTime));
		}

		// Guild key and page: ten posts a page, newest first.
		private Dictionary<string, object> GetGuildBoard(Call c)
		{
			int page;
			int.TryParse(c.Arg(1), out page);
			return WithMyGuild(c, g => Reply(
				"page", page,
				"guildBoards", g.Boards.OrderByDescending(b => b.CreateDateTime).ThenByDescending(b => b.Key)
					.Skip(page * GuildBoardPageSize).Take(GuildBoardPageSize).Select(b => (object)GuildBoardRow(b)).ToList()));
		}

		private Dictionary<string, object> GuildPosting(Call c)
		{
			return WithMyGuild(c, g =>
			{
				GuildBoard b = new GuildBoard { Key = Guilds.NextKey(), UserKey = c.Account.User.Key, Message = c.Arg(1), CreateDateTime = DateTime.Now };
				g.Boards.Add(b);
				return Reply("guildBoardKey", b.Key);
			});
		}

		// UIGuild.OnClickSavePosting: board key and text; only the author edits.
		private Dictionary<string, object> UpdateGuildBoard(Call c)
		{
			uint key = GuildArg(c, 0);
			return WithMyGuild(c, g =>
			{
				GuildBoard b = g.Boards.Find(x => x.Key == key);
				if (b == null || b.UserKey != c.Account.User.Key)
					return Error(GuildError.ERROR_GAME_UPDATE_GUILDBOARD_FIALED, "cannot update");
				b.Message = c.Arg(1);
				return Reply("guildBoardKey", b.Key);
			});
		}

		// MessageBoxCallback.DeletePostingWarning: the author, the master and sub masters delete.
		private Dictionary<string, object> DeleteGuildBoard(Call c)
		{
			uint key = GuildArg(c, 1);
			return WithMyGuild(c, g =>
			{
				GuildBoard b = g.Boards.Find(x => x.Key == key);
				if (b == null || (b.UserKey != c.Account.User.Key && !g.IsManager(c.Account.User.Key)))
					return Error(GuildError.ERROR_GAME_DELETE_GUILDBOARD_FIALED, "cannot delete");
				g.Boards.Remove(b);
				return Reply("guildBoardKey", b.Key);
			});
		}

		#endregion

		#region Skills

		// MessageBoxCallback.SkillLevelUp: guild key, skill number; the next level costs
		// prices.guildSkillByIndex[level - 1] GP.
		private Dictionary<string, object> OpenGuildSkill(Call c)
		{
			int skillNo;
			int.TryParse(c.Arg(1), out skillNo);
			return AsGuildManager(c, true, g =>
			{
				JsonElement prices = GuildExtra("prices", "guildSkillByIndex");
				if (skillNo < 0 || skillNo >= g.Skills.Length || g.Skills[skillNo] >= prices.GetArrayLength())
					return Error(GuildError.ERROR_GAME_NOTENOUGH_GP, "no such level");
				int level = g.Skills[skillNo] + 1;
				int point = prices[level - 1].GetInt32();
				if (g.Gp < point)
					return Error(GuildError.ERROR_GAME_NOTENOUGH_GP, "not enough gp");
				g.Gp -= point;
				g.Skills[skillNo] = level;
				g.MaxMemberCount = GuildMaxMemberCount(g);
				return Reply("skillNo", skillNo, "skillLevel", level, "gp", g.Gp, "maxMemberCount", g.MaxMemberCount);
			});
		}

		// MessageBoxCallback.SkillInitialize: for prices.resetGuildSkill cash, every skill but
		// AddMember goes back to level 0 and its GP comes back.
		private Dictionary<string, object> ResetGuildSkill(Call c)
		{
			User u = c.Account.User;
			return AsGuildManager(c, true, g =>
			{
				int price = GuildExtraInt("prices", "resetGuildSkill");
				if (u.Cash < price)
					return Error(GuildError.ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
				u.Cash -= price;
				JsonElement prices = GuildExtra("prices", "guildSkillByIndex");
				for (int i = 1; i < g.Skills.Length; i++)
				{
					for (int level = 1; level <= g.Skills[i]; level++)
						g.Gp += prices[level - 1].GetInt32();
					g.Skills[i] = 0;
				}
				Guilds.Log(g, 11, u.Nickname);
				return Reply("cash", u.Cash, "gp", g.Gp, "guildSkill", GuildSkillRow(g));
			});
		}

		#endregion

		#region Ranks

		// UIGuild.SetRankTab: page of twenty guilds by rank.
		private Dictionary<string, object> GetGuildRank(Call c)
		{
			int page;
			int.TryParse(c.Arg(0), out page);
			return Reply("guilds", Guilds.Ranked().Skip(page * GuildRankPageSize).Take(GuildRankPageSize).Select(g => (object)GuildRow(g)).ToList());
		}

		// The guilds ranked around the given guild, two on each side.
		private Dictionary<string, object> GetMyGuildRank(Call c)
		{
			List<Guild> ranked = Guilds.Ranked();
			int index = ranked.FindIndex(g => g.Key == GuildArg(c, 0));
			if (index < 0)
				return Error(GuildError.ERROR_GAME_NOT_FOUND_GUILD, "no guild");
			int first = Math.Max(0, index - 2);
			return Reply("guilds", ranked.Skip(first).Take(index + 3 - first).Select(g => (object)GuildRow(g)).ToList());
		}

		// The last day's siege or raid totals, highest first, twenty a page; guilds without a
		// score are left out.
		private Dictionary<string, object> GuildBeforeRank(Call c, Func<Guild, uint> score)
		{
			int page;
			int.TryParse(c.Arg(0), out page);
			return Reply("guilds", Guilds.ByKey.Values.Where(g => score(g) > 0).OrderByDescending(score).ThenBy(g => g.Key)
				.Skip(page * GuildRankPageSize).Take(GuildRankPageSize).Select(g => (object)GuildRow(g)).ToList());
		}

		#endregion

		#region Raid and siege

		// UIGuild.OnClickEnterSiege on the raid view: guild key and deck. The count is the
		// member's entries so far today.
		private Dictionary<string, object> GuildEnterRaid(Call c)
		{
			return WithMyMember(c, (g, m) =>
			{
				m.RaidDeck = c.Arg(1);
				return Reply("raidCount", m.RaidCount, "raidScore", g.RaidScore, "raidDeck", m.RaidDeck);
			});
		}

		// UIRaidResult: guild key, damage, time, dungeon, attack power. The damage adds to the
		// member's score against the day's boss.
		private Dictionary<string, object> GuildFinishRaid(Call c)
		{
			uint damage = GuildArg(c, 1);
			return WithMyMember(c, (g, m) =>
			{
				m.RaidScore += damage;
				m.RaidCount++;
				return Reply("myScore", m.RaidScore, "raidScore", g.RaidScore);
			});
		}

		// UIGuild.OnClickOpenDungeon: the master or a sub master opens the day's reward dungeon
		// (rewards.guildRaidRewardID by weekday) for rewards.guildRaidRewardTime[grade] minutes,
		// once a day, when the last day's raid score reached a grade.
		private Dictionary<string, object> GuildReceiveRaidReward(Call c)
		{
			return AsGuildManager(c, false, g =>
			{
				int grade = GuildGrade(GuildExtra("etc", "guildRaidRank"), g.BeforeRaidScore);
				int resetHour = GuildExtraInt("times", "guildAttendanceRewardResetHour");
				if (grade <= 0 || GuildResetDay(g.RaidRewardStartDateTime, resetHour) >= GuildResetDay(DateTime.Now, resetHour))
					return Error(GuildError.ERROR_GAME_DONT_RECIEVE_GUILD_ATTENDANCE_REWARD, "no reward");
				JsonElement times = GuildExtra("rewards", "guildRaidRewardTime");
				g.RaidRewardID = GuildExtra("rewards", "guildRaidRewardID")[(int)GuildResetDay(DateTime.Now, resetHour).DayOfWeek].GetInt32();
				g.RaidRewardStartDateTime = DateTime.Now;
				g.RaidRewardEndDateTime = DateTime.Now.AddMinutes(times[Math.Min(grade, times.GetArrayLength() - 1)].GetInt32());
				return Reply("battleAreaID", g.RaidRewardID, "raidRewardStartDateTime", GuildTime(g.RaidRewardStartDateTime), "raidRewardEndDateTime", GuildTime(g.RaidRewardEndDateTime));
			});
		}

		/// <summary>The grade (index into the thresholds) a score reaches, 0 for none.</summary>
		private static int GuildGrade(JsonElement thresholds, uint score)
		{
			int grade = 0;
			for (int i = 0; i < thresholds.GetArrayLength(); i++)
				if (thresholds[i].GetUInt32() > 0 && score >= thresholds[i].GetUInt32())
					grade = i;
			return grade;
		}

		private Dictionary<string, object> EnterSiegeWarfare(Call c)
		{
			return WithMyMember(c, (g, m) =>
			{
				m.SiegeWarfareDeck = c.Arg(1);
				return Reply("siegeWarfareCount", m.SiegeWarfareCount, "siegeWarfareDeck", m.SiegeWarfareDeck);
			});
		}

		// UISiegeResult: guild key, score, time, battle, attack power. The member keeps the best
		// score of the day.
		private Dictionary<string, object> FinishSiegeWarfare(Call c)
		{
			uint score = GuildArg(c, 1);
			return WithMyMember(c, (g, m) =>
			{
				m.SiegeWarfareScore = Math.Max(m.SiegeWarfareScore, score);
				m.SiegeWarfareCount++;
				return Reply("siegeWarfareScore", m.SiegeWarfareScore);
			});
		}

		// The siege reward's gachas of each pair of grades (D and C, B and A, S and SS), as
		// UIGuild.OnClickShowRewardDetail lists them: the hero's, the equipment's, the material's.
		private static readonly uint[][] SiegeRewardGachas =
		{
			new uint[] { 1510083, 1520017, 1520018 },
			new uint[] { 1510082, 1520015, 1520016 },
			new uint[] { 1510081, 1520013, 1520014 }
		};

		// UIGuild.OnClickSiegeReward: once a reward day, silver by the last day's grade
		// (rewards.guildSiegeWarfareSilverBase times the grade's multiplier) and one draw of one of
		// the grade's gachas, a hero or an item.
		private Dictionary<string, object> ReceiveSiegeWarfareReward(Call c)
		{
			User u = c.Account.User;
			return WithMyMember(c, (g, m) =>
			{
				int grade = GuildGrade(GuildExtra("etc", "guildSiegeWarfareRank"), g.BeforeSiegeWarfareScore);
				int resetHour = GuildExtraInt("times", "guildAttendanceRewardResetHour");
				if (grade <= 0 || GuildResetDay(m.SiegeWarfareRewardDateTime, resetHour) >= GuildResetDay(DateTime.Now, resetHour))
					return Error(GuildError.ERROR_GAME_DONT_RECIEVE_GUILD_ATTENDANCE_REWARD, "no reward");
				JsonElement multiply = GuildExtra("rewards", "guildSiegeWarfareSilverMultiplyOfRank");
				u.Silver += (int)(GuildExtraInt("rewards", "guildSiegeWarfareSilverBase") * multiply[Math.Min(grade, multiply.GetArrayLength() - 1)].GetDouble());
				m.SiegeWarfareRewardDateTime = DateTime.Now;
				uint[] gachas = SiegeRewardGachas[(grade - 1) / 2];
				int pick;
				lock (socialRandom)
					pick = socialRandom.Next(gachas.Length);
				uint drawn = DrawGacha(gachas[pick]);
				if (pick == 0)
				{
					Character hero = u.AddHero(drawn);
					return Reply("silver", u.Silver, "characterID", hero.ID, "resultKey", hero.Key);
				}
				ItemStack item = u.AddItem(drawn, 1);
				return Reply("silver", u.Silver, "characterID", 0, "materialID", item.ID, "materialCount", 1, "resultKey", item.Key);
			});
		}

		#endregion
	}
}
