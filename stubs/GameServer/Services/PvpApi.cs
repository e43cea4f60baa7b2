// Stand-in for the game server's arena, raid, hero tournament and treasure island services: answers from the request and the in-memory accounts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServerStandIn
{
	public partial class User
	{
		/// <summary>Arena points this week; the rank is the place among all arena users by them.</summary>
		public int ArenaPoint;
		public int ArenaConsecutiveWin;
		public int ArenaConsecutiveLose;
		/// <summary>Every arena point ever won (the leaderboard score).</summary>
		public int TotalArenaPoint;
		public int ArenaTotalWin;
		public int ArenaTotalDefence;
		public int ArenaTotalMatchCount;
		public int BestArenaRank;
		public int BestArenaPoint;
		public int BestConsecutiveWin;
		public int BestConsecutiveLose;
		/// <summary>Honor won in the arena.</summary>
		public int ArenaAllyPoint;
		/// <summary>The arena opponent the last refresh matched and the extra points beating it gives.</summary>
		public uint ArenaMatchKey;
		public int ArenaMatchAddPoint;
	}

	public partial class Api
	{
		public const int ERROR_NOT_FOUND_ARENA_USERKEY = 245;
		public const int ERROR_GAME_NOTENOUGH_PSTAMINA = 295;

		/// <summary>Arena points lost by a defeat (never below zero).</summary>
		public const int DefeatArenaPoint = 5;
		/// <summary>Rows of a top ranking page.</summary>
		public const int ArenaRankPage = 20;

		/// <summary>The generated arena users that stand beside the accounts.</summary>
		private List<User> arenaBots;

		/// <summary>The battle manager and battle server the environment reply names.</summary>
		public BattleServer Battle { get; private set; }

		private void RegisterPvp()
		{
			Battle = new BattleServer(server.Accounts) { Log = line => server.Log(line) };
			Battle.Start();
			server.BattleManagerServerIP = Battle.IP;
			server.BattleManagerServerPort = Battle.ManagerPort;

			// Arena: UIArenaWait, UIArenaSelectAlly, PlayArena, UIArenaRank, UIArenaRecord and
			// ChatNetworkInterface's weekly reward.
			Add("ArenaService.refreshMatchUser", RefreshMatchUser);
			Add("ArenaService.enterArena", EnterArena);
			Add("ArenaService.finishArena", FinishArena);
			Add("ArenaService.getTopRankings", GetArenaTopRankings);
			Add("ArenaService.getMyRankings", GetArenaMyRankings);
			Add("ArenaService.getMyRecord", GetArenaMyRecord);
			Add("ArenaService.getMyArenaReward", c => Reply());
		}

		public void StopPvp()
		{
			Battle.Stop();
		}

		#region Arena

		/// <summary>
		/// Three generated arena users with the start heroes and some points, so a lone account
		/// still finds opponents and a ranking.
		/// </summary>
		private List<User> ArenaBots()
		{
			if (arenaBots == null)
			{
				arenaBots = new List<User>();
				for (int i = 1; i <= 3; i++)
				{
					User bot = new User { Key = 90000u + (uint)i, Nickname = "Challenger" + i, ArenaPoint = 30 * i };
					Deck deck = new Deck { Key = bot.NewKey() };
					for (int h = 0; h < server.Accounts.StartHeroes.Length; h++)
					{
						Character ch = bot.AddHero(server.Accounts.StartHeroes[h]);
						ch.Exp = 50 * i;
						deck.Slots[h] = ch.Key;
					}
					bot.Decks.Add(deck);
					bot.SelectedDeckKey = (int)deck.Key;
					arenaBots.Add(bot);
				}
			}
			return arenaBots;
		}

		/// <summary>Every arena user: the accounts' users and the generated ones.</summary>
		private List<User> ArenaUsers()
		{
			return server.Accounts.All().Select(a => a.User).Concat(ArenaBots()).ToList();
		}

		private User ArenaUser(uint userKey)
		{
			return ArenaUsers().FirstOrDefault(u => u.Key == userKey);
		}

		/// <summary>The place by arena points: one more than the users with more points.</summary>
		private int ArenaRank(User u)
		{
			return ArenaUsers().Count(o => o.ArenaPoint > u.ArenaPoint) + 1;
		}

		/// <summary>The arena users by points, most first (ties by user key).</summary>
		private List<User> ArenaRanking()
		{
			return ArenaUsers().OrderByDescending(u => u.ArenaPoint).ThenBy(u => u.Key).ToList();
		}

		private static Deck SelectedDeck(User u)
		{
			return u.Decks.Find(d => d.Key == (uint)u.SelectedDeckKey) ?? u.Decks.FirstOrDefault();
		}

		private static List<Character> DeckCharacters(User u)
		{
			Deck deck = SelectedDeck(u);
			List<Character> list = new List<Character>();
			if (deck != null)
				foreach (uint key in deck.Slots)
				{
					Character ch = key == 0 ? null : u.Hero(key);
					if (ch != null)
						list.Add(ch);
				}
			return list;
		}

		/// <summary>Worn equipment rows (CharInfo.SetEquipItem) of the given characters.</summary>
		private static List<object> EquipRows(User u, IEnumerable<Character> characters)
		{
			HashSet<uint> keys = new HashSet<uint>(characters.Select(ch => ch.Key));
			return u.Worn.Where(w => keys.Contains(w.CharacterKey)).Select(w => (object)Reply(
				"itemKey", w.Key.ToString(),
				"equipItemID", w.ID.ToString(),
				"characterKey", w.CharacterKey.ToString(),
				"slotNo", w.SlotNo.ToString(),
				"state", w.State.ToString(),
				"enchantExp", w.EnchantExp.ToString(),
				"socketID1", w.Sockets[0].ToString(),
				"socketID2", w.Sockets[1].ToString())).ToList();
		}

		/// <summary>The nation skill levels as the client's NationSkill setters read them: skillNo1..N.</summary>
		private Dictionary<string, object> NationSkillRow(User u)
		{
			int[] levels = NationSkills(u);
			Dictionary<string, object> row = new Dictionary<string, object>();
			for (int i = 0; i < levels.Length; i++)
				row["skillNo" + (i + 1)] = levels[i].ToString();
			return row;
		}

		/// <summary>
		/// An arena user as ArenaUserInfo and AllyInfo read it (FIND rows): the arena fields, the
		/// leader of the selected deck and the nation skill levels.
		/// </summary>
		private Dictionary<string, object> ArenaUserRow(User u)
		{
			Dictionary<string, object> row = Reply(
				"userKey", u.Key.ToString(),
				"nickName", u.Nickname,
				"exp", u.Exp.ToString(),
				"arenaTitle", u.ArenaTitle.ToString(),
				"arenaPoint", u.ArenaPoint.ToString(),
				"rank", ArenaRank(u).ToString(),
				"consecutiveWin", u.ArenaConsecutiveWin.ToString(),
				"countryCode", "KR");
			Character leader = DeckCharacters(u).FirstOrDefault();
			if (leader != null)
			{
				row["characterKey"] = leader.Key.ToString();
				row["characterID"] = leader.ID.ToString();
				row["characterExp"] = leader.Exp.ToString();
				row["enchantCount"] = leader.EnchantCount.ToString();
				row["ultimateCount"] = leader.UltimateCount.ToString();
			}
			foreach (KeyValuePair<string, object> skill in NationSkillRow(u))
				row[skill.Key] = skill.Value;
			return row;
		}

		/// <summary>Extra points for beating an opponent: a tenth of the points it is ahead by.</summary>
		public static int ArenaAddPoint(int myPoint, int enemyPoint)
		{
			return Math.Max(0, (enemyPoint - myPoint) / 10);
		}

		// UIArenaWait.OnNetworkCallback_RefreshMatchUser: the refresh costs
		// prices.refreshArenaMatchUser gold; the opponent is the other arena user nearest in
		// points (an account before a generated user, then the lower key).
		private Dictionary<string, object> RefreshMatchUser(Call c)
		{
			User u = c.Account.User;
			if (!Spend(u, ExtraInt("prices", "refreshArenaMatchUser")))
				return Error(ERROR_GAME_NOTENOUGH_GOLD, "not enough gold");
			List<User> accounts = server.Accounts.All().Select(a => a.User).ToList();
			User enemy = ArenaUsers().Where(o => o.Key != u.Key)
				.OrderBy(o => Math.Abs(o.ArenaPoint - u.ArenaPoint))
				.ThenBy(o => accounts.Contains(o) ? 0 : 1)
				.ThenBy(o => o.Key)
				.First();
			u.ArenaMatchKey = enemy.Key;
			u.ArenaMatchAddPoint = ArenaAddPoint(u.ArenaPoint, enemy.ArenaPoint);
			List<Character> deck = DeckCharacters(enemy);
			return Reply(
				"gold", u.Gold,
				"enemyUser", ArenaUserRow(enemy),
				"addPoint", u.ArenaMatchAddPoint,
				"rank", ArenaRank(enemy),
				"characters", deck.Select(ch => (object)CharacterRow(ch)).ToList(),
				"equipItems", EquipRows(enemy, deck));
		}

		// UIArenaSelectAlly.OnNetworkCallback_EnterArena: allyKey, 1. A friendship match against
		// the ally's deck; nothing is counted.
		private Dictionary<string, object> EnterArena(Call c)
		{
			User enemy = ArenaUser(UInt(c.Arg(0)));
			if (enemy == null)
				return Error(ERROR_NOT_FOUND_ARENA_USERKEY, "no arena user " + c.Arg(0));
			List<Character> deck = DeckCharacters(enemy);
			return Reply(
				"characters", deck.Select(ch => (object)CharacterRow(ch)).ToList(),
				"equipItems", EquipRows(enemy, deck),
				"enemyUser", ArenaUserRow(enemy));
		}

		// PlayArena.OnNetworkCallback_FinishArena: enemyKey, result (1 win), consecutive wins,
		// deck keys, play time, end time, attack power. A ranked match takes one pvp stamina. A
		// win gains etc.victoryArenaPoint plus the match's extra points, a defeat loses
		// DefeatArenaPoint and counts a defence for the opponent; honor is rewards.arenaWinAllyPoint
		// or arenaLoseAllyPoint. The reply's rank is the user's new place.
		private Dictionary<string, object> FinishArena(Call c)
		{
			User u = c.Account.User;
			User enemy = ArenaUser(UInt(c.Arg(0)));
			if (enemy == null || enemy.Key != u.ArenaMatchKey)
				return Error(ERROR_NOT_FOUND_ARENA_USERKEY, "no match against " + c.Arg(0));
			if (u.PStamina <= 0)
				return Error(ERROR_GAME_NOTENOUGH_PSTAMINA, "not enough pvp stamina");
			u.PStamina--;

			bool win = Int(c.Arg(1)) == 1;
			int allyPoint;
			if (win)
			{
				int gain = ExtraInt("etc", "victoryArenaPoint") + u.ArenaMatchAddPoint;
				u.ArenaPoint += gain;
				u.TotalArenaPoint += gain;
				u.ArenaTotalWin++;
				u.ArenaConsecutiveWin++;
				u.ArenaConsecutiveLose = 0;
				allyPoint = ExtraInt("rewards", "arenaWinAllyPoint");
			}
			else
			{
				u.ArenaPoint = Math.Max(0, u.ArenaPoint - DefeatArenaPoint);
				u.ArenaConsecutiveWin = 0;
				u.ArenaConsecutiveLose++;
				enemy.ArenaTotalDefence++;
				allyPoint = ExtraInt("rewards", "arenaLoseAllyPoint");
			}
			u.ArenaAllyPoint += allyPoint;
			u.ArenaTotalMatchCount++;
			u.ArenaMatchKey = 0;
			int rank = ArenaRank(u);
			u.BestArenaPoint = Math.Max(u.BestArenaPoint, u.ArenaPoint);
			u.BestArenaRank = u.BestArenaRank == 0 ? rank : Math.Min(u.BestArenaRank, rank);
			u.BestConsecutiveWin = Math.Max(u.BestConsecutiveWin, u.ArenaConsecutiveWin);
			u.BestConsecutiveLose = Math.Max(u.BestConsecutiveLose, u.ArenaConsecutiveLose);

			return Reply(
				"rank", rank,
				"result", Reply(
					"arenaPoint", u.ArenaPoint.ToString(),
					"consecutiveWin", u.ArenaConsecutiveWin.ToString(),
					"allyPoint", u.ArenaAllyPoint.ToString(),
					"totalArenaPoint", u.TotalArenaPoint.ToString()));
		}

		// UIArenaRank.OnNetworkCallback_GetTopRankings: page (0 first) of the ranking.
		private Dictionary<string, object> GetArenaTopRankings(Call c)
		{
			int page = Math.Max(0, Int(c.Arg(0)));
			return Reply("rankUsers", ArenaRanking().Skip(page * ArenaRankPage).Take(ArenaRankPage).Select(u => (object)ArenaUserRow(u)).ToList());
		}

		// UIArenaRank.OnNetworkCallback_GetMyRankings: the user's rank and the rows around it.
		private Dictionary<string, object> GetArenaMyRankings(Call c)
		{
			User u = c.Account.User;
			List<User> ranking = ArenaRanking();
			int index = ranking.IndexOf(u);
			return Reply(
				"myRank", ArenaRank(u),
				"rankUsers", ranking.Skip(Math.Max(0, index - 5)).Take(11).Select(o => (object)ArenaUserRow(o)).ToList());
		}

		// UIArenaRecord.OnNetworkCallback_GetMyRecord: the record's numbers as strings; no week
		// has ended here, so last week's are 0.
		private Dictionary<string, object> GetArenaMyRecord(Call c)
		{
			User u = c.Account.User;
			return Reply("myRecord", Reply(
				"lastArenaRank", "0",
				"lastArenaPoint", "0",
				"lastArenaTitle", "0",
				"totalWin", u.ArenaTotalWin.ToString(),
				"totalMatchCount", u.ArenaTotalMatchCount.ToString(),
				"totalDefence", u.ArenaTotalDefence.ToString(),
				"totalArenaPoint", u.TotalArenaPoint.ToString(),
				"bestArenaRank", u.BestArenaRank.ToString(),
				"bestArenaPoint", u.BestArenaPoint.ToString(),
				"bestConsecutiveWin", u.BestConsecutiveWin.ToString(),
				"bestConsecutiveLose", u.BestConsecutiveLose.ToString(),
				"bestArenaTitle", u.ArenaTitle.ToString()));
		}

		#endregion
	}
}
