// Stand-in for the game server's guild tables: guilds, members, sign-ups, board posts and logs, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public class GuildMember
	{
		public uint UserKey;
		/// <summary>EGuildMember: 0 member, 1 sub master.</summary>
		public int Position;
		public DateTime AttendanceDateTime = Guilds.Never;
		public DateTime RewardDateTime = Guilds.Never;
		public uint SiegeWarfareScore;
		public int SiegeWarfareCount;
		public string SiegeWarfareDeck = "0;0;0;0;0";
		public DateTime SiegeWarfareRewardDateTime = Guilds.Never;
		public uint RaidScore;
		public int RaidCount;
		public string RaidDeck = "0;0;0;0;0";
	}

	public class GuildSignUp
	{
		public uint Key;
		public uint UserKey;
		public DateTime UpdateDateTime;
	}

	public class GuildBoard
	{
		public uint Key;
		public uint UserKey;
		public string Message;
		public DateTime CreateDateTime;
	}

	public class GuildLog
	{
		public uint Key;
		/// <summary>EGuildLogType.</summary>
		public int Type;
		public string NickName;
		public DateTime Date;
	}

	public class Guild
	{
		public uint Key;
		public string Name;
		public string Desc;
		public string Emblem;
		public string Notice = "MSG_GUILD_NOTICE";
		public string Language;
		/// <summary>EGuildSignUpType: 0 free, 1 permit.</summary>
		public int SignUpType;
		public uint MasterKey;
		public int MaxMemberCount;
		public uint Exp;
		public int Gp;
		public DateTime CreateDateTime;
		public DateTime DelegateMasterDateTime = Guilds.Never;
		public int AttendanceCount;
		public int LastAttendanceCount;
		/// <summary>The attendance day (shifted by the reset hour) the counts above belong to.</summary>
		public DateTime AttendanceDay;
		/// <summary>The siege and raid day the member scores belong to; the day before's totals stay as the "before" scores.</summary>
		public DateTime SiegeDay;
		public uint BeforeSiegeWarfareScore;
		public uint BeforeRaidScore;
		public int RaidRewardID;
		public DateTime RaidRewardStartDateTime = Guilds.Never;
		public DateTime RaidRewardEndDateTime = Guilds.Never;
		/// <summary>Levels of the five guild skills (EGuildSkill order).</summary>
		public int[] Skills = new int[5];
		public List<GuildMember> Members = new List<GuildMember>();
		public List<GuildSignUp> SignUps = new List<GuildSignUp>();
		public List<GuildBoard> Boards = new List<GuildBoard>();
		public List<GuildLog> Logs = new List<GuildLog>();

		public GuildMember Member(uint userKey)
		{
			return Members.Find(m => m.UserKey == userKey);
		}

		public bool IsManager(uint userKey)
		{
			GuildMember member = Member(userKey);
			return userKey == MasterKey || (member != null && member.Position == 1);
		}

		public int SubMasterCount
		{
			get { return Members.Count(m => m.Position == 1); }
		}

		public uint SiegeWarfareScore
		{
			get { return (uint)Members.Sum(m => (long)m.SiegeWarfareScore); }
		}

		public uint RaidScore
		{
			get { return (uint)Members.Sum(m => (long)m.RaidScore); }
		}
	}

	/// <summary>
	/// Every guild by key, with the counters for new keys. A user belongs to at most one guild and
	/// may have sign-ups pending with several.
	/// </summary>
	public class Guilds
	{
		/// <summary>A date that stands for "never" (old enough that any reset day has passed since).</summary>
		public static readonly DateTime Never = new DateTime(2000, 1, 1);

		public readonly Dictionary<uint, Guild> ByKey = new Dictionary<uint, Guild>();
		private uint nextGuildKey = 1;
		private uint nextKey = 1;

		public uint NextKey()
		{
			return nextKey++;
		}

		public Guild Create(string name)
		{
			Guild guild = new Guild { Key = nextGuildKey++, Name = name };
			ByKey[guild.Key] = guild;
			return guild;
		}

		public Guild Get(uint key)
		{
			Guild guild;
			return ByKey.TryGetValue(key, out guild) ? guild : null;
		}

		public Guild ByName(string name)
		{
			return ByKey.Values.FirstOrDefault(g => g.Name == name);
		}

		public Guild OfUser(uint userKey)
		{
			return ByKey.Values.FirstOrDefault(g => g.Member(userKey) != null);
		}

		public List<Guild> AppliedBy(uint userKey)
		{
			return ByKey.Values.Where(g => g.SignUps.Exists(s => s.UserKey == userKey)).ToList();
		}

		/// <summary>Guild ranks: the higher experience first, the older guild first among equals.</summary>
		public List<Guild> Ranked()
		{
			return ByKey.Values.OrderByDescending(g => g.Exp).ThenBy(g => g.Key).ToList();
		}

		public int RankOf(Guild guild)
		{
			return Ranked().IndexOf(guild) + 1;
		}

		public void Log(Guild guild, int type, string nickName)
		{
			guild.Logs.Add(new GuildLog { Key = NextKey(), Type = type, NickName = nickName, Date = DateTime.Now });
		}
	}
}
