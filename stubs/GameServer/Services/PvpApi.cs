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
		/// <summary>The arena opponent the last refresh matched and the extra points beating it gives.</summary>
		public uint ArenaMatchKey;
		public int ArenaMatchAddPoint;
	}

	public partial class User
	{
		/// <summary>The raid entered (dungeon, battle channel; 0 for a single raid), 0 when none.</summary>
		public uint RaidDungeonID;
		public int RaidChannelID;
	}

	/// <summary>One hero tournament match of a user, as its history lists it.</summary>
	public class HeroTournamentMatch
	{
		public User Target;
		public int MyRank;
		public int TargetRank;
		public bool IsWin;
		public DateTime EndPlayTime;
	}

	public partial class User
	{
		/// <summary>The hero tournament place (1 the top), 0 before the first defense deck.</summary>
		public int HeroTournamentRank;
		public int HeroTournamentBeforeRank;
		public int HeroTournamentMatchCount;
		public int HeroTournamentWinCount;
		public int HeroTournamentAccumTrophy;
		public DateTime HeroTournamentStartPlayTime = DateTime.MinValue;
		public DateTime HeroTournamentEndPlayTime = DateTime.MinValue;
		public DateTime HeroTournamentLastAccumTrophyUpdateTime = DateTime.Now;
		public DateTime HeroTournamentLastRankUpdateTime = DateTime.Now;
		/// <summary>The three defense parties, five character keys each (0 empty), and their powers.</summary>
		public uint[][] HeroTournamentDefense = { new uint[5], new uint[5], new uint[5] };
		public int[] HeroTournamentDefensePowers = new int[3];
		public string HeroTournamentOffense = string.Empty;
		/// <summary>The user entered against, 0 when none.</summary>
		public uint HeroTournamentTargetKey;
		public List<HeroTournamentMatch> HeroTournamentHistory = new List<HeroTournamentMatch>();
	}

	public partial class User
	{
		/// <summary>
		/// Where the user stands on the treasure island: even steps are the fights against
		/// TreasureEnemies[step / 2], odd steps the chests between them.
		/// </summary>
		public int TreasureStep;
		public int TreasureBeforeStep;
		public int TreasureBestStep;
		public int TreasureResetCount;
		public DateTime TreasureLastResetTime = DateTime.Now;
		/// <summary>The characters used on the island by key: "hpRate,cooltime,slotNo" (slot -1 out of the deck).</summary>
		public Dictionary<string, string> TreasureMyCharacters = new Dictionary<string, string>();
		/// <summary>The matched enemies' rows, slot by slot, with what the fights left of them.</summary>
		public List<Dictionary<string, object>> TreasureEnemies = new List<Dictionary<string, object>>();
	}

	public partial class Api
	{
		public const int ERROR_NOT_FOUND_ARENA_USERKEY = 245;
		public const int ERROR_GAME_NOTENOUGH_DUNGEONTICKET = 308;
		/// <summary>TreasureIslandInfo.MAX_BATTLE_COUNT: the island's fights.</summary>
		public const int TreasureBattles = 15;
		/// <summary>The dungeon ticket material (UserInfo.SetDungeonTicketCount).</summary>
		public const uint DungeonTicketID = 2200144;
		public const int ERROR_GAME_HEROTOURNAMENT_NOT_FOUND_MATCHING_USER = 350;
		public const int ERROR_GAME_HEROTOURNAMENT_NO_PLAY_COUNT = 354;
		public const int ERROR_GAME_HEROTOURNAMENT_RETRY_COOL_TIME = 355;
		/// <summary>DataDungeon.eDungeonID.HERO_TOURNAMENT.</summary>
		public const uint HeroTournamentDungeonID = 820007;
		/// <summary>Targets listed for a challenge.</summary>
		public const int HeroTournamentTargets = 3;
		public const int ERROR_GAME_NOTENOUGH_STAMINA = 256;
		public const int ERROR_NOT_FOUND_RAID_USERKEY = 301;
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
			Add("ArenaService.getAlliesRanks", GetArenaAlliesRanks);
			Add("ArenaService.getMyArenaReward", GetMyArenaReward);
			// The arena matches the user has played (UIArenaWait shows beginners a plain rival).
			Func<Call, Dictionary<string, object>> loginUser = handlers["UserService.loginUser"];
			Add("UserService.loginUser", c =>
			{
				Dictionary<string, object> reply = loginUser(c);
				if (!reply.ContainsKey("errorCode"))
					reply["totalMatchCount"] = c.Account.User.ArenaTotalMatchCount;
				return reply;
			});

			// Raids: UIRaid and UISingleRaid (entry), PlayRaid (defeat), UISelectRewardRaid (clear).
			Add("CharacterService.getCharactersSimpleInfo", GetCharactersSimpleInfo);
			Add("RaidService.getRaidCharacterInfos", GetRaidCharacterInfos);
			Add("RaidService.enterRaid", EnterRaid);
			Add("RaidService.exitRaid", ExitRaid);
			Add("RaidService.finishRaid", FinishRaid);

			// Hero tournament: UIHeroTournament, UIHeroTournamentBattleReady, PlayTournament,
			// UITournamentRank.
			Add("HeroTournamentService.getMyHeroTournament", GetMyHeroTournament);
			Add("HeroTournamentService.updateHeroTournamentDefenseDeck", UpdateHeroTournamentDefenseDeck);
			Add("HeroTournamentService.getEnemyInfos", GetHeroTournamentEnemyInfos);
			Add("HeroTournamentService.enterHeroTournament", EnterHeroTournament);
			Add("HeroTournamentService.playHeroTournament", PlayHeroTournament);
			Add("HeroTournamentService.finishHeroTournament", FinishHeroTournament);
			Add("HeroTournamentService.getMyHeroTournamentHistory", GetMyHeroTournamentHistory);
			Add("HeroTournamentService.refreshRetryCoolTime", RefreshHeroTournamentRetryCoolTime);
			Add("HeroTournamentService.receiveAccumTrophy", ReceiveAccumTrophy);
			Add("HeroTournamentService.getTopRankings", GetHeroTournamentTopRankings);
			Add("HeroTournamentService.getMyRankings", GetHeroTournamentMyRankings);
			Add("HeroTournamentService.getAlliesRanks", GetHeroTournamentAlliesRanks);

			// Treasure island: UILobbyMain, UITreasureIsland, PlayTreasure.
			Add("TreasureIslandService.getTreasureIsland", c => Reply("treasure", TreasureRow(c.Account.User)));
			Add("TreasureIslandService.updateMyCharacterInfos", UpdateTreasureMyCharacterInfos);
			Add("TreasureIslandService.finishTreasureIsland", FinishTreasureIsland);
			Add("TreasureIslandService.getTreasureIslandReward", GetTreasureIslandReward);
			Add("TreasureIslandService.resetTreasureIsland", ResetTreasureIsland);
			Add("TreasureIslandService.instantFinishTreasureIsland", InstantFinishTreasureIsland);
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
			return u.Worn.Where(w => keys.Contains(w.CharacterKey)).Select(w => (object)WornRow(w)).ToList();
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
			u.AllyPoint += allyPoint;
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
					"allyPoint", u.AllyPoint.ToString(),
					"totalArenaPoint", u.TotalArenaPoint.ToString()));
		}

		// ChatNetworkInterface.OnNetworkCallback_GetMyArenaReward, once the chat server's keep-alive
		// tells the rank update is over: the title the user's place earns, by UIArenaReward's
		// season tiers (1 to 8 the top 100% to 3% of the arena users, 9 to 15 the top 500 to 1
		// places), and the matches played; nothing for a user who has played none.
		private Dictionary<string, object> GetMyArenaReward(Call c)
		{
			User u = c.Account.User;
			if (u.ArenaTotalMatchCount == 0)
				return Reply();
			int rank = ArenaRank(u);
			int users = ArenaUsers().Count;
			int[] rates = { 100, 90, 60, 40, 24, 12, 6, 3 };
			int[] places = { 500, 250, 100, 30, 10, 3, 1 };
			int title = 0;
			for (int i = 0; i < rates.Length; i++)
				if (rank * 100 <= rates[i] * users)
					title = i + 1;
			for (int i = 0; i < places.Length; i++)
				if (rank <= places[i])
					title = rates.Length + i + 1;
			u.ArenaTitle = title;
			return Reply("rewardArenaTitle", title.ToString(), "totalMatchCount", u.ArenaTotalMatchCount.ToString());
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

		// UIArenaRank.OnNetworkCallback_GetAlliesRanks: each ally's place and points (numbers),
		// then their arena rows.
		private Dictionary<string, object> GetArenaAlliesRanks(Call c)
		{
			List<User> allies = c.Account.User.Allies.Where(a => a.State == AllyAllied)
				.Select(a => ArenaUser(a.UserKey)).Where(a => a != null).ToList();
			return Reply(
				"alliesRanks", allies.Select(a => (object)Reply("rank", ArenaRank(a), "arenaPoint", a.ArenaPoint, "userKey", a.Key.ToString())).ToList(),
				"allyArenaUsers", allies.Select(a => (object)ArenaUserRow(a)).ToList());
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

		#region Hero tournament

		private static string TimeText(DateTime time)
		{
			return (time == DateTime.MinValue ? new DateTime(1900, 1, 1) : time).ToString(TimeFormat);
		}

		/// <summary>
		/// The ranked users by place. The generated arena users hold the first places with their
		/// heroes spread over the three parties.
		/// </summary>
		private List<User> HeroTournamentRanking()
		{
			List<User> bots = ArenaBots();
			for (int i = 0; i < bots.Count; i++)
				if (bots[i].HeroTournamentRank == 0 && !ArenaUsers().Exists(u => u.HeroTournamentRank == bots.Count - i))
				{
					bots[i].HeroTournamentRank = bots.Count - i;
					for (int p = 0; p < 3; p++)
						bots[i].HeroTournamentDefense[p][0] = bots[i].Characters[p % bots[i].Characters.Count].Key;
				}
			return ArenaUsers().Where(u => u.HeroTournamentRank > 0).OrderBy(u => u.HeroTournamentRank).ToList();
		}

		/// <summary>The trophies an hour at a place: the rate of the smallest place bound at or past it.</summary>
		private int HeroTournamentTrophyRate(int rank)
		{
			if (rank <= 0)
				return 0;
			int rate = 0, bound = int.MaxValue;
			foreach (System.Text.Json.JsonProperty p in Extra("etc", "heroTournamentAccumTrophyAmountPerHourByRank").EnumerateObject())
			{
				int b = int.Parse(p.Name);
				if (rank <= b && b < bound)
				{
					bound = b;
					rate = p.Value.GetInt32();
				}
			}
			return rate;
		}

		/// <summary>Adds the trophies earned at the current place since the last update, as whole minutes.</summary>
		private void AccrueTrophies(User u, DateTime now)
		{
			int minutes = (int)(now - u.HeroTournamentLastAccumTrophyUpdateTime).TotalMinutes;
			u.HeroTournamentAccumTrophy += (int)(minutes * (HeroTournamentTrophyRate(u.HeroTournamentRank) / 60f));
			u.HeroTournamentLastAccumTrophyUpdateTime = now;
		}

		/// <summary>
		/// A user's tournament row as TournamentInfo.SetTournamentInfoByHashtable reads it (all
		/// strings), with the first defense party's characters by key.
		/// </summary>
		private Dictionary<string, object> HeroTournamentRow(User u)
		{
			Character leader = DeckCharacters(u).FirstOrDefault() ?? u.Characters.FirstOrDefault();
			Dictionary<string, object> row = Reply(
				"userKey", u.Key.ToString(),
				"rank", u.HeroTournamentRank.ToString(),
				"beforeRank", u.HeroTournamentBeforeRank.ToString(),
				"matchCount", u.HeroTournamentMatchCount.ToString(),
				"winCount", u.HeroTournamentWinCount.ToString(),
				"nickName", u.Nickname,
				"arenaTitle", u.ArenaTitle.ToString(),
				"exp", u.Exp.ToString(),
				"accumTrophy", u.HeroTournamentAccumTrophy.ToString(),
				"startPlayTime", TimeText(u.HeroTournamentStartPlayTime),
				"endPlayTime", TimeText(u.HeroTournamentEndPlayTime),
				"lastAccumTrophyUpdateTime", TimeText(u.HeroTournamentLastAccumTrophyUpdateTime),
				"lastRankUpdateTime", TimeText(u.HeroTournamentLastRankUpdateTime),
				"characterKey", leader == null ? "0" : leader.Key.ToString(),
				"characterID", leader == null ? "0" : leader.ID.ToString(),
				"characterExp", leader == null ? "0" : leader.Exp.ToString(),
				"characterEnchantCount", leader == null ? "0" : leader.EnchantCount.ToString(),
				"defenseDeckPowers", string.Join(",", u.HeroTournamentDefensePowers));
			Dictionary<string, object> characters = new Dictionary<string, object>();
			for (int p = 0; p < 3; p++)
			{
				row["defenseDeck" + (p + 1)] = string.Join(",", u.HeroTournamentDefense[p]);
				foreach (uint key in u.HeroTournamentDefense[p])
				{
					Character ch = key == 0 ? null : u.Hero(key);
					if (ch != null && p == 0)
						characters[key.ToString()] = Reply(
							"characterID", ch.ID.ToString(),
							"exp", ch.Exp.ToString(),
							"enchantCount", ch.EnchantCount.ToString(),
							"ultimateCount", ch.UltimateCount.ToString());
				}
			}
			row["characters"] = characters;
			return row;
		}

		private Tables.Record HeroTournamentDungeon()
		{
			return tables.Get("DataDungeon", HeroTournamentDungeonID);
		}

		// UIHeroTournament.OnNetworkCallback_GetMyHeroTournament.
		private Dictionary<string, object> GetMyHeroTournament(Call c)
		{
			User u = c.Account.User;
			HeroTournamentRanking();
			AccrueTrophies(u, DateTime.Now);
			return Reply("myHeroTournamentInfo", HeroTournamentRow(u));
		}

		// UIHeroTournament.OnClickClosePopup: the three defense parties' keys and "power,power,power".
		// The first defense deck enters the user at the last place.
		private Dictionary<string, object> UpdateHeroTournamentDefenseDeck(Call c)
		{
			User u = c.Account.User;
			uint[][] decks = new uint[3][];
			for (int p = 0; p < 3; p++)
			{
				decks[p] = new uint[5];
				List<uint> keys = KeyList(c.Arg(p), true);
				if (keys.Count == 0 || keys.Count > 5 || keys.Exists(k => u.Hero(k) == null))
					return Error(ERROR_SYSTEM_WRONG_PACKET_PARAMETER, "defense party " + (p + 1) + " not valid");
				keys.CopyTo(decks[p]);
			}
			u.HeroTournamentDefense = decks;
			string[] powers = c.Arg(3).Split(',');
			for (int p = 0; p < 3; p++)
				u.HeroTournamentDefensePowers[p] = p < powers.Length ? Int(powers[p]) : 0;
			if (u.HeroTournamentRank == 0)
			{
				u.HeroTournamentRank = HeroTournamentRanking().Count + 1;
				u.HeroTournamentLastAccumTrophyUpdateTime = DateTime.Now;
			}
			return Reply();
		}

		// UIHeroTournament.OnNetworkCallback_GetEnemyInfos: my rank. The nearest ranked users
		// above (or, for the first place, below) are the targets.
		private Dictionary<string, object> GetHeroTournamentEnemyInfos(Call c)
		{
			User u = c.Account.User;
			List<User> ranking = HeroTournamentRanking().Where(o => o != u).ToList();
			List<User> above = ranking.Where(o => u.HeroTournamentRank == 0 || o.HeroTournamentRank < u.HeroTournamentRank).ToList();
			List<User> targets = above.Count > 0
				? above.Skip(Math.Max(0, above.Count - HeroTournamentTargets)).ToList()
				: ranking.Take(HeroTournamentTargets).ToList();
			return Reply("enemyInfos", targets.Select(o => (object)HeroTournamentRow(o)).ToList());
		}

		// UIHeroTournament.OnClickChallengeTarget: target, my three parties and powers, leader
		// strings. An entry needs a defense deck, an entry left today (the dungeon's ENTER_COUNT in
		// its battle area) and the retry cool time (times.heroTouranmentRetryCoolTime minutes) passed.
		private Dictionary<string, object> EnterHeroTournament(Call c)
		{
			User u = c.Account.User;
			DateTime now = DateTime.Now;
			User target = ArenaUser(UInt(c.Arg(0)));
			Tables.Record dungeon = HeroTournamentDungeon();
			if (u.HeroTournamentRank == 0)
				return Error(ERROR_SYSTEM_WRONG_PACKET_PARAMETER, "no defense deck");
			if (target == null || target == u || target.HeroTournamentRank == 0)
				return Error(ERROR_GAME_HEROTOURNAMENT_NOT_FOUND_MATCHING_USER, "no target " + c.Arg(0));
			AreaEntries entries = dungeon == null ? null : Entries(u, (uint)dungeon.Num("BATTLEAREA_ID"));
			if (entries == null || entries.EnterCount >= dungeon.Num("ENTER_COUNT"))
				return Error(ERROR_GAME_HEROTOURNAMENT_NO_PLAY_COUNT, "no entry left");
			if ((now - u.HeroTournamentEndPlayTime).TotalMinutes < ExtraInt("times", "heroTouranmentRetryCoolTime"))
				return Error(ERROR_GAME_HEROTOURNAMENT_RETRY_COOL_TIME, "retry cool time");
			entries.EnterCount++;
			entries.Updated = now;
			u.HeroTournamentTargetKey = target.Key;
			u.HeroTournamentStartPlayTime = now;

			List<Character> defense = target.HeroTournamentDefense.SelectMany(p => p).Distinct()
				.Select(k => k == 0 ? null : target.Hero(k)).Where(ch => ch != null).ToList();
			return Reply(
				"dungeonRetry", DungeonRetry(u),
				"characters", defense.Select(ch => (object)CharacterRow(ch)).ToList(),
				"equipItems", EquipRows(target, defense),
				"nationSkill", NationSkillRow(target));
		}

		// UIHeroTournamentBattleReady.OnClickChallenge: the offense parties' keys in party order.
		private Dictionary<string, object> PlayHeroTournament(Call c)
		{
			User u = c.Account.User;
			if (u.HeroTournamentTargetKey == 0)
				return Error(ERROR_GAME_HEROTOURNAMENT_NOT_FOUND_MATCHING_USER, "not entered");
			u.HeroTournamentOffense = c.Arg(0);
			return Reply();
		}

		// PlayTournament.OnNetworkCallback_FinishTournament: target, result (1 win), play time, end
		// time. Beating a target placed above takes its place and gives it the user's; both
		// collect the trophies of their old places first. A finish against another than the
		// target entered against answers "error" with the retry counts.
		private Dictionary<string, object> FinishHeroTournament(Call c)
		{
			User u = c.Account.User;
			DateTime now = DateTime.Now;
			User target = ArenaUser(UInt(c.Arg(0)));
			if (target == null || target.Key != u.HeroTournamentTargetKey)
				return Reply(
					"error", ERROR_GAME_HEROTOURNAMENT_NOT_FOUND_MATCHING_USER,
					"dungeonRetry", DungeonRetry(u),
					"endPlayTime", TimeText(u.HeroTournamentEndPlayTime),
					"accumTrophy", u.HeroTournamentAccumTrophy,
					"lastAccumTrophyUpdateTime", TimeText(u.HeroTournamentLastAccumTrophyUpdateTime));

			bool win = Int(c.Arg(1)) == 1;
			int myRank = u.HeroTournamentRank;
			int targetRank = target.HeroTournamentRank;
			AccrueTrophies(u, now);
			AccrueTrophies(target, now);
			if (win && targetRank < myRank)
			{
				u.HeroTournamentBeforeRank = myRank;
				target.HeroTournamentBeforeRank = targetRank;
				u.HeroTournamentRank = targetRank;
				target.HeroTournamentRank = myRank;
				u.HeroTournamentLastRankUpdateTime = target.HeroTournamentLastRankUpdateTime = now;
			}
			u.HeroTournamentMatchCount++;
			if (win)
				u.HeroTournamentWinCount++;
			u.HeroTournamentEndPlayTime = now;
			u.HeroTournamentTargetKey = 0;
			u.HeroTournamentHistory.Insert(0, new HeroTournamentMatch { Target = target, MyRank = myRank, TargetRank = targetRank, IsWin = win, EndPlayTime = now });
			target.HeroTournamentHistory.Insert(0, new HeroTournamentMatch { Target = u, MyRank = targetRank, TargetRank = myRank, IsWin = !win, EndPlayTime = now });

			return Reply(
				"endPlayTime", TimeText(now),
				"accumTrophy", u.HeroTournamentAccumTrophy,
				"lastAccumTrophyUpdateTime", TimeText(u.HeroTournamentLastAccumTrophyUpdateTime),
				"targetRank", u.HeroTournamentRank,
				"rank", target.HeroTournamentRank);
		}

		// TournamentInfo.SetArrayHistory: the user's matches, latest first, all strings.
		private Dictionary<string, object> GetMyHeroTournamentHistory(Call c)
		{
			List<object> list = new List<object>();
			foreach (HeroTournamentMatch m in c.Account.User.HeroTournamentHistory)
			{
				Character leader = DeckCharacters(m.Target).FirstOrDefault() ?? m.Target.Characters.FirstOrDefault();
				list.Add(Reply(
					"targetUserKey", m.Target.Key.ToString(),
					"targetUserExp", m.Target.Exp.ToString(),
					"myRank", m.MyRank.ToString(),
					"targetRank", m.TargetRank.ToString(),
					"isWin", m.IsWin ? "1" : "0",
					"targetLeaderCharacterInfo", leader == null ? "0,1,0,0" : leader.ID + "," + CharacterLevel(leader) + "," + leader.EnchantCount + "," + m.Target.ArenaTitle,
					"targetNickName", m.Target.Nickname,
					"endPlayTime", TimeText(m.EndPlayTime)));
			}
			return Reply("myHeroTournamentHistory", list);
		}

		/// <summary>A character's level: LEVEL[i] of its exp table is the exp of level i + 1 (GameHelper.CalculateLevel).</summary>
		private int CharacterLevel(Character ch)
		{
			Tables.Record actor = tables.Get("DataActor", ch.ID);
			Tables.Record balance = actor == null ? null : tables.Get("DataBalance", (uint)actor.Num("EXP_TABLE"));
			List<string> levels = balance == null ? new List<string>() : balance.List("LEVEL");
			int level = 1;
			while (level < levels.Count && ch.Exp >= int.Parse(levels[level]))
				level++;
			return level;
		}

		// UIHeroTournament.OnNetworkCallback_ReceiveAccumTrophy: the trophies gathered so far go to
		// the user's trophies.
		private Dictionary<string, object> ReceiveAccumTrophy(Call c)
		{
			User u = c.Account.User;
			if (u.HeroTournamentRank == 0)
				return Error(ERROR_GAME_HEROTOURNAMENT_NOT_FOUND_MATCHING_USER, "not ranked");
			AccrueTrophies(u, DateTime.Now);
			int received = u.HeroTournamentAccumTrophy;
			u.Trophy += received;
			u.HeroTournamentAccumTrophy = 0;
			return Reply(
				"trophy", u.Trophy,
				"lastAccumTrophyUpdateTime", TimeText(u.HeroTournamentLastAccumTrophyUpdateTime),
				"accumTrophy", received.ToString());
		}

		// UIHeroTournament.OnNetworkCallback_RefreshRetryCoolTime (GameHelper.SetMyGoods): ends the
		// cool time for prices.refreshHeroTournamentRetryCoolTime cash.
		private Dictionary<string, object> RefreshHeroTournamentRetryCoolTime(Call c)
		{
			User u = c.Account.User;
			int price = ExtraInt("prices", "refreshHeroTournamentRetryCoolTime");
			if (u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			u.Cash -= price;
			u.HeroTournamentEndPlayTime = DateTime.MinValue;
			return Reply("goodsType", 2, "goods", u.Cash);
		}

		// UITournamentRank: a page of 20 of the ranking, the rows around the user, the allies' places.
		private Dictionary<string, object> GetHeroTournamentTopRankings(Call c)
		{
			int page = Math.Max(0, Int(c.Arg(0)));
			return Reply("rankUsers", HeroTournamentRanking().Skip(page * ArenaRankPage).Take(ArenaRankPage).Select(u => (object)HeroTournamentRow(u)).ToList());
		}

		private Dictionary<string, object> GetHeroTournamentMyRankings(Call c)
		{
			List<User> ranking = HeroTournamentRanking();
			int index = Math.Max(0, ranking.IndexOf(c.Account.User));
			return Reply("rankUsers", ranking.Skip(Math.Max(0, index - 5)).Take(11).Select(u => (object)HeroTournamentRow(u)).ToList());
		}

		private Dictionary<string, object> GetHeroTournamentAlliesRanks(Call c)
		{
			List<object> list = new List<object>();
			foreach (uint key in KeyList(c.Arg(0), true))
			{
				User ally = ArenaUser(key);
				if (ally != null)
					list.Add(Reply("userKey", key.ToString(), "rank", ally.HeroTournamentRank.ToString()));
			}
			return Reply("alliesRanks", list);
		}

		#endregion

		#region Treasure island

		/// <summary>A deck's weight for the island's order: each hero's grade and level.</summary>
		private int DeckPower(User u)
		{
			return DeckCharacters(u).Sum(ch => Grade(ch) * 100 + CharacterLevel(ch));
		}

		/// <summary>
		/// An enemy of the island as TreasureIslandInfo.Set reads it (all strings): the user, its
		/// leader, nation skill levels and the selected deck's characters with their equipment.
		/// </summary>
		private Dictionary<string, object> TreasureEnemyRow(User e, int slot)
		{
			List<Character> deck = DeckCharacters(e);
			Character leader = deck.First();
			List<object> characters = deck.Select(ch => (object)Reply(
				"characterID", ch.ID.ToString(),
				"exp", ch.Exp.ToString(),
				"enchantCount", ch.EnchantCount.ToString(),
				"skillLevel", ch.SkillLevel,
				"ultimateCount", ch.UltimateCount.ToString(),
				"equipItems", EquipRows(e, new[] { ch }))).ToList();
			return Reply(
				"userKey", e.Key.ToString(),
				"nickName", e.Nickname,
				"arenaTitle", e.ArenaTitle.ToString(),
				"exp", e.Exp.ToString(),
				"countryCode", e.CountryCode,
				"characterID", leader.ID.ToString(),
				"characterExp", leader.Exp.ToString(),
				"enchantCount", leader.EnchantCount.ToString(),
				"nationSkillLevels", string.Join(",", NationSkills(e)),
				"characterInfos", characters,
				"slotNo", slot.ToString());
		}

		/// <summary>
		/// The island's fifteen fights: the other arena users with a deck, weakest first, taken
		/// again from the first when there are fewer.
		/// </summary>
		private void MatchTreasureEnemies(User u)
		{
			List<User> others = ArenaUsers().Where(o => o != u && DeckCharacters(o).Count > 0).OrderBy(DeckPower).ThenBy(o => o.Key).ToList();
			u.TreasureEnemies.Clear();
			for (int i = 0; i < TreasureBattles && others.Count > 0; i++)
				u.TreasureEnemies.Add(TreasureEnemyRow(others[i % others.Count], i));
		}

		/// <summary>The island as TreasureIslandInfo.Set reads it, matched on the first look.</summary>
		private Dictionary<string, object> TreasureRow(User u)
		{
			if (u.TreasureEnemies.Count == 0)
				MatchTreasureEnemies(u);
			return Reply(
				"step", u.TreasureStep.ToString(),
				"resetCount", u.TreasureResetCount.ToString(),
				"lastResetDateTime", TimeText(u.TreasureLastResetTime),
				"beforeStep", u.TreasureBeforeStep.ToString(),
				"bestStep", u.TreasureBestStep.ToString(),
				"myCharacterInfos", u.TreasureMyCharacters.ToDictionary(kv => kv.Key, kv => (object)kv.Value),
				"enemyInfos", Reply("matchingEnemyInfos", u.TreasureEnemies.Cast<object>().ToList()));
		}

		/// <summary>A JSON value as the replies hold them: objects, lists, strings (numbers as text).</summary>
		private static object FromJson(System.Text.Json.JsonElement e)
		{
			switch (e.ValueKind)
			{
				case System.Text.Json.JsonValueKind.Object:
					return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
				case System.Text.Json.JsonValueKind.Array:
					return e.EnumerateArray().Select(FromJson).ToList();
				case System.Text.Json.JsonValueKind.String:
					return e.GetString();
				default:
					return e.GetRawText();
			}
		}

		/// <summary>The characters' "hpRate,cooltime,slotNo" by key from GetJsonUsedMyCharacterInfo (empty for none).</summary>
		private static Dictionary<string, string> TreasureMyCharacters(string json)
		{
			if (string.IsNullOrEmpty(json))
				return new Dictionary<string, string>();
			using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json))
				return doc.RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString());
		}

		// UITreasureIsland.OnClickBack: the island deck as GetJsonUsedMyCharacterInfo writes it.
		private Dictionary<string, object> UpdateTreasureMyCharacterInfos(Call c)
		{
			c.Account.User.TreasureMyCharacters = TreasureMyCharacters(c.Arg(0));
			return Reply();
		}

		// PlayTreasure.OnNetworkCallback_FinishTreasureIsland: win (1), the deck's and the enemies'
		// state as the fight left them, play time, end time. A won fight moves the user on to the
		// chest after it.
		private Dictionary<string, object> FinishTreasureIsland(Call c)
		{
			User u = c.Account.User;
			if (u.TreasureStep % 2 != 0 || u.TreasureStep / 2 >= u.TreasureEnemies.Count)
				return Error(ERROR_SYSTEM_WRONG_PACKET_PARAMETER, "no fight at step " + u.TreasureStep);
			u.TreasureMyCharacters = TreasureMyCharacters(c.Arg(1));
			if (!string.IsNullOrEmpty(c.Arg(2)))
				using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(c.Arg(2)))
					u.TreasureEnemies = ((List<object>)FromJson(doc.RootElement.GetProperty("matchingEnemyInfos")))
						.Cast<Dictionary<string, object>>().OrderBy(row => Int(row.ContainsKey("slotNo") ? (string)row["slotNo"] : "0")).ToList();
			bool win = Int(c.Arg(0)) == 1;
			if (win)
			{
				u.TreasureStep++;
				u.TreasureBestStep = Math.Max(u.TreasureBestStep, u.TreasureStep);
			}
			return Reply("treasure", TreasureRow(u), "win", win ? "1" : "0");
		}

		// UITreasureIsland.OnNetworkCallback_GetTreasureIslandReward: the chest of the current (odd)
		// step: its row of the extra infos' rewards.treasureIslandChest (the chests past the rows
		// take the last), "goodsType,amount" or "itemEnumID,count" entries ';' between them (the
		// items as the popup's itemInfo rows); the user moves on to the next fight.
		private Dictionary<string, object> GetTreasureIslandReward(Call c)
		{
			User u = c.Account.User;
			if (u.TreasureStep % 2 != 1)
				return Error(ERROR_SYSTEM_WRONG_PACKET_PARAMETER, "no chest at step " + u.TreasureStep);
			System.Text.Json.JsonElement rows = Extra("rewards", "treasureIslandChest");
			List<object> items = new List<object>();
			foreach (string entry in rows[Math.Min(u.TreasureStep / 2, rows.GetArrayLength() - 1)].GetString().Split(';'))
			{
				string[] goods = entry.Split(',');
				uint id = tables.IDOfEnum(goods[0]);
				if (id != 0)
					items.Add(u.AddItem(id, Int(goods[1])).Key + "," + id + "," + goods[1]);
				else
					SetGoods(u, Int(goods[0]), GetGoods(u, Int(goods[0])) + Int(goods[1]));
			}
			u.TreasureStep++;
			u.TreasureBestStep = Math.Max(u.TreasureBestStep, u.TreasureStep);
			return Reply("gold", u.Gold, "skullRing", u.SkullRing, "step", u.TreasureStep, "itemInfo", items);
		}

		// UITreasureIsland.OnMessageBoxCallback_Reset: a new island, matched again, from the first
		// fight; the step reached stays as beforeStep.
		private Dictionary<string, object> ResetTreasureIsland(Call c)
		{
			User u = c.Account.User;
			u.TreasureBeforeStep = u.TreasureStep;
			u.TreasureStep = 0;
			u.TreasureResetCount++;
			u.TreasureLastResetTime = DateTime.Now;
			u.TreasureMyCharacters.Clear();
			MatchTreasureEnemies(u);
			return Reply("treasure", TreasureRow(u));
		}

		// UITreasureIsland.OnClickInstant: prices.treasureIslandDungeonTicket dungeon tickets pass
		// the current fight, while it lies more than maxes.treasureIslandInstant fights before the
		// step reached before the last reset.
		private Dictionary<string, object> InstantFinishTreasureIsland(Call c)
		{
			User u = c.Account.User;
			int price = ExtraInt("prices", "treasureIslandDungeonTicket");
			if (u.TreasureStep % 2 != 0 || u.TreasureStep / 2 >= u.TreasureBeforeStep / 2 - ExtraInt("maxes", "treasureIslandInstant"))
				return Error(ERROR_SYSTEM_WRONG_PACKET_PARAMETER, "no instant finish at step " + u.TreasureStep);
			if (u.CountOf(DungeonTicketID) < price)
				return Error(ERROR_GAME_NOTENOUGH_DUNGEONTICKET, "not enough dungeon tickets");
			u.AddItem(DungeonTicketID, -price);
			u.TreasureStep++;
			return Reply("treasure", TreasureRow(u), "dungeonTicketCount", u.CountOf(DungeonTicketID));
		}

		#endregion

		#region Raid

		/// <summary>The chests of each raid's users once drawn, by "dungeon:channel:user" (channel 0 for a single raid).</summary>
		private readonly Dictionary<string, string> raidChests = new Dictionary<string, string>();
		private readonly Random pvpRandom = new Random();

		/// <summary>"a,b;c" or "k,s;k,s": the first number of each entry (or every number with all).</summary>
		private static List<uint> KeyList(string list, bool all)
		{
			List<uint> keys = new List<uint>();
			foreach (string entry in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				foreach (string key in all ? entry.Split(',') : new[] { entry.Split(',')[0] })
				{
					uint k = UInt(key.Trim());
					if (k != 0)
						keys.Add(k);
				}
			return keys;
		}

		// DeckInfo / UISingleRaid.RaidPartyInfo / TournamentInfo.PartyInfo.SetCharactersSimpleInfo:
		// the listed characters of the user (key 0 is an empty slot) and its nation skills.
		private Dictionary<string, object> GetCharactersSimpleInfo(Call c)
		{
			User u = c.Account.User;
			List<object> list = new List<object>();
			foreach (uint key in KeyList(c.Arg(0), true))
			{
				Character ch = u.Hero(key);
				if (ch != null)
					list.Add(Reply(
						"characterKey", ch.Key.ToString(),
						"exp", ch.Exp.ToString(),
						"enchantCount", ch.EnchantCount.ToString(),
						"ultimateCount", ch.UltimateCount.ToString()));
			}
			return Reply("charactersSimpleInfo", list, "nationSkill", NationSkillRow(u));
		}

		/// <summary>
		/// The other raid members' characters (UIRaid.SettingRaidPartyCharacterInfos): each a
		/// character row with its user key, their worn equipment and each user's nation skills.
		/// </summary>
		private Dictionary<string, object> RaidParty(string characterKeys, string userKeys)
		{
			List<object> characters = new List<object>();
			List<object> equipItems = new List<object>();
			List<object> nationSkills = new List<object>();
			HashSet<uint> wanted = new HashSet<uint>(KeyList(characterKeys, true));
			foreach (uint userKey in KeyList(userKeys, false))
			{
				Account other = server.Accounts.ByUserKey(userKey);
				if (other == null)
					continue;
				List<Character> party = other.User.Characters.Where(ch => wanted.Contains(ch.Key)).ToList();
				foreach (Character ch in party)
				{
					Dictionary<string, object> row = CharacterRow(ch);
					row["userKey"] = userKey.ToString();
					characters.Add(row);
				}
				equipItems.AddRange(EquipRows(other.User, party));
				Dictionary<string, object> skills = NationSkillRow(other.User);
				skills["userKey"] = userKey.ToString();
				nationSkills.Add(skills);
			}
			return Reply("characters", characters, "equipItems", equipItems, "nationSkills", nationSkills);
		}

		// UIRaid.OnNetworkCallback_GetRaidCharacterInfos: characterKeys, userKeys of members.
		private Dictionary<string, object> GetRaidCharacterInfos(Call c)
		{
			return RaidParty(c.Arg(0), c.Arg(1));
		}

		// UIRaid / UISingleRaid.OnNetworkCallback_EnterRaid: channelID (0 single), dungeonID, the
		// other members' characterKeys and userKeys. Entering takes the dungeon's COST_STAMINA and,
		// where it has an ENTER_COUNT, one of the day's entries; the day's entries are sent back.
		private Dictionary<string, object> EnterRaid(Call c)
		{
			User u = c.Account.User;
			Tables.Record dungeon = tables.Get("DataDungeon", UInt(c.Arg(1)));
			if (dungeon == null)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no dungeon " + c.Arg(1));
			int cost = (int)dungeon.Num("COST_STAMINA");
			if (u.Stamina < cost)
				return Error(ERROR_GAME_NOTENOUGH_STAMINA, "not enough stamina");
			// A raid with an entry limit (the single raids) counts the day's entries in its battle area.
			if (dungeon.Num("ENTER_COUNT") > 0)
			{
				AreaEntries entries = Entries(u, (uint)dungeon.Num("BATTLEAREA_ID"));
				if (entries.EnterCount >= dungeon.Num("ENTER_COUNT"))
					return Error(ERROR_GAME_DUNGEON_LIMIT_DAYS, "no raid entries left today");
				entries.EnterCount++;
				entries.Updated = DateTime.Now;
			}
			u.Stamina -= cost;
			u.RaidDungeonID = UInt(c.Arg(1));
			u.RaidChannelID = Int(c.Arg(0));
			Dictionary<string, object> reply = RaidParty(c.Arg(2), c.Arg(3));
			reply["restStamina"] = u.Stamina;
			reply["dungeonRetry"] = DungeonRetry(u);
			return reply;
		}

		// PlayRaid.OnNetworkCallback_ExitRaid: play time. The raid is lost; nothing is given.
		private Dictionary<string, object> ExitRaid(Call c)
		{
			c.Account.User.RaidDungeonID = 0;
			return Reply();
		}

		/// <summary>
		/// A raid user's two chests, "id,count;id,count", drawn once per raid and user from the
		/// dungeon's drop entries (DataDropInfo of TYPE 8 or 10, "M_ID,count" or "E_ID,count").
		/// </summary>
		private string RaidChests(uint dungeonID, int channelID, uint userKey)
		{
			string name = dungeonID + ":" + channelID + ":" + userKey;
			string chests;
			if (raidChests.TryGetValue(name, out chests))
				return chests;
			List<string> drops = tables.Table("DataDropInfo").Values
				.Where(d => d.Num("DUNGEON_ID") == dungeonID && (d.Num("TYPE") == 8 || d.Num("TYPE") == 10))
				.SelectMany(d => d.Str("RANDOM_VALUE").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				.Where(v => v.StartsWith("M_") || v.StartsWith("E_")).ToList();
			List<string> picks = new List<string>();
			for (int i = 0; i < 2; i++)
			{
				if (drops.Count == 0)
				{
					picks.Add("0,0");
					continue;
				}
				string[] drop = drops[pvpRandom.Next(drops.Count)].Split(',');
				picks.Add(tables.IDOfEnum(drop[0].Trim()) + "," + (drop.Length > 1 ? Int(drop[1].Trim()) : 1));
			}
			return raidChests[name] = string.Join(";", picks);
		}

		// UISelectRewardRaid.OnNetworkCallback_FinishRaid: isBuyRewardExtra, party "userKey,server;..",
		// characters "key,maxed;..", play time, end time. The user gets its chest (and the extra
		// chest when bought for prices.raidPremiumItem cash) and the dungeon's COST_STAMINA in exp
		// (as the reward screen tells it);
		// a level reached refills the stamina by the new level's cap. The party's chests are
		// named for display, and the day's entries sent.
		private Dictionary<string, object> FinishRaid(Call c)
		{
			User u = c.Account.User;
			uint dungeonID = u.RaidDungeonID;
			Tables.Record dungeon = tables.Get("DataDungeon", dungeonID);
			if (dungeon == null)
				return Error(ERROR_NOT_FOUND_RAID_USERKEY, "no raid entered");
			bool extra = Int(c.Arg(0)) == 1;
			int price = ExtraInt("prices", "raidPremiumItem");
			if (extra && u.Cash < price)
				return Error(ERROR_GAME_NOTENOUGH_CASH, "not enough cash");
			if (extra)
				u.Cash -= price;

			string chests = RaidChests(dungeonID, u.RaidChannelID, u.Key);
			List<object> rewardItemInfos = new List<object>();
			string[] mine = chests.Split(';');
			for (int i = 0; i < (extra ? 2 : 1); i++)
			{
				string[] chest = mine[i].Split(',');
				uint id = UInt(chest[0]);
				if (id == 0)
					continue;
				ItemStack stack = u.AddItem(id, Int(chest[1]));
				rewardItemInfos.Add(stack.Key + "," + id + "," + chest[1]);
			}

			int level = UserLevel(u);
			u.Exp += (int)dungeon.Num("COST_STAMINA");
			int newLevel = UserLevel(u);
			int addStamina = 0;
			if (newLevel > level)
			{
				Tables.Record caps = tables.Get("DataBalance", 1100011);
				List<string> levels = caps == null ? new List<string>() : caps.List("LEVEL");
				addStamina = newLevel - 1 < levels.Count ? int.Parse(levels[newLevel - 1]) : 0;
				u.Stamina += addStamina;
			}

			List<object> party = new List<object>();
			if (u.RaidChannelID != 0)
				foreach (uint key in KeyList(c.Arg(1), false))
					if (key != u.Key)
						party.Add(Reply("userKey", key.ToString(), "rewardItemIDs", RaidChests(dungeonID, u.RaidChannelID, key)));
			u.RaidDungeonID = 0;

			return Reply(
				"rewardItemInfos", rewardItemInfos,
				"cash", u.Cash,
				"gold", u.Gold,
				"userExp", u.Exp,
				"addStamina", addStamina,
				"myRewardItemIDs", chests,
				"partyRewardItemIDs", party,
				"dungeonRetry", DungeonRetry(u));
		}

		#endregion
	}
}
