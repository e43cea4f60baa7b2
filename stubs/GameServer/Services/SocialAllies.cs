// Stand-in for the game server's ally service and user search: ally lists kept in the in-memory accounts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	/// <summary>
	/// AllyService, UserService.findUser and UserService.recommendation (UIAlly, UIAllyRequest,
	/// UIAllyDetailInfo, UIFindAlly, UIFriendRecommend, UIChatting, UISelectAlly). An ally request
	/// puts the pair in both lists: the sender's as sent (EAllyStateType.Request), the other's as
	/// received (WaittingForAccept); accepting allies both.
	/// </summary>
	public partial class Api
	{
		// EAllyStateType
		public const int AllyRequest = 0, AllyWaitingForAccept = 1, AllyAllied = 10;
		// EFindUserType
		public const int FindAccountKey = 0, FindUserKey = 1, FindNickName = 2, FindUserKeyByNickName = 3;
		/// <summary>Users a recommendation list holds at most.</summary>
		public int RecommendedAllyCount = 10;

		private void RegisterAllies()
		{
			Add("AllyService.getMyAllies", c => Reply("allies", AllyRows(c.Account.User, a => true)));
			Add("AllyService.getAlliesOnlyAlly", c => Reply("allies", AllyRows(c.Account.User, a => a.State == AllyAllied)));
			Add("AllyService.getRecommendedAllies", GetRecommendedAllies);
			Add("AllyService.applyAlly", ApplyAlly);
			Add("AllyService.acceptAlly", AcceptAlly);
			Add("AllyService.removeAlly", RemoveAlly);
			Add("UserService.findUser", FindUser);
			Add("UserService.recommendation", Recommendation);
		}

		/// <summary>The user with the key, or null.</summary>
		private User UserByKey(uint userKey)
		{
			Account account = server.Accounts.ByUserKey(userKey);
			return account == null ? null : account.User;
		}

		private Account AccountOf(User u)
		{
			return server.Accounts.All().FirstOrDefault(a => a.User == u);
		}

		/// <summary>
		/// A user as an ally row (AllyInfo(Hashtable)): the key as allyUserKey (and userKey for a
		/// search), the leader (the first hero of its selected deck), and the link's state and
		/// times when it is in the list of the user asking.
		/// </summary>
		private Dictionary<string, object> UserRow(User other, AllyLink link)
		{
			Account account = AccountOf(other);
			Dictionary<string, object> row = Reply(
				"allyUserKey", other.Key.ToString(),
				"userKey", other.Key.ToString(),
				"accountKey", account == null ? "0" : account.AccountKey.ToString(),
				"nickName", other.Nickname,
				"profile", other.Profile,
				"arenaTitle", other.ArenaTitle.ToString(),
				"lastDungeonID", other.LastDungeonID.ToString(),
				"countryCode", other.CountryCode,
				"exp", other.Exp.ToString(),
				"loginDate", SocialTime(other.LoginDate));
			Deck deck = other.Decks.FirstOrDefault(d => d.Key == (uint)other.SelectedDeckKey) ?? other.Decks.FirstOrDefault();
			Character leader = deck == null ? null : other.Characters.FirstOrDefault(ch => ch.Key == deck.Slots[0]);
			if (leader == null)
				leader = other.Characters.FirstOrDefault();
			if (leader != null)
			{
				row["characterKey"] = leader.Key.ToString();
				row["characterID"] = leader.ID.ToString();
				row["characterExp"] = leader.Exp.ToString();
			}
			if (link != null)
			{
				row["allyKey"] = link.AllyKey.ToString();
				row["allyState"] = link.State.ToString();
				row["createDate"] = SocialTime(link.CreateDate);
				row["allyPointSendTimeWithMessage"] = SocialTime(link.AllyPointSendTime == DateTime.MinValue ? DateTime.Now.AddYears(-1) : link.AllyPointSendTime);
				row["lastWithPlayTime"] = SocialTime(link.LastWithPlayTime == DateTime.MinValue ? DateTime.Now.AddYears(-1) : link.LastWithPlayTime);
			}
			return row;
		}

		private List<object> AllyRows(User u, Func<AllyLink, bool> which)
		{
			List<object> rows = new List<object>();
			foreach (AllyLink link in u.Allies.Where(which).ToList())
			{
				User other = UserByKey(link.UserKey);
				if (other != null)
					rows.Add(UserRow(other, link));
			}
			return rows;
		}

		// UIAlly.OnNetworkCallback_GetRecommendedAllies: the other users not in the list, the most
		// recently logged in first.
		private Dictionary<string, object> GetRecommendedAllies(Call c)
		{
			User u = c.Account.User;
			List<object> rows = new List<object>();
			foreach (Account other in server.Accounts.All().OrderByDescending(a => a.User.LoginDate))
			{
				if (other.User == u || u.Allies.Any(a => a.UserKey == other.User.Key))
					continue;
				rows.Add(UserRow(other.User, null));
				if (rows.Count >= RecommendedAllyCount)
					break;
			}
			return Reply("recommendAllies", rows);
		}

		// UIAlly / UIAllyRequest.OnNetworkCallback_ApplyAlly: the new link's key as a string, "0"
		// when the other user had asked first and the two are now allies.
		private Dictionary<string, object> ApplyAlly(Call c)
		{
			User u = c.Account.User;
			User other = UserByKey(ArgUInt(c, 0));
			if (other == null || other == u)
				return Error(SocialError.ERROR_GAME_ALLY_NOT_EXIST_TARGET, "no such user");
			AllyLink mine = u.Allies.FirstOrDefault(a => a.UserKey == other.Key);
			if (mine != null && mine.State == AllyWaitingForAccept)
			{
				Dictionary<string, object> full = CheckAllyCounts(u, other);
				if (full != null)
					return full;
				Ally(u, other);
				return Reply("allyKey", "0");
			}
			if (mine != null)
				return Error(SocialError.ERROR_GAME_ALLY_ALREADY_EXIST_TARGET, "already in the list");
			int maxRequests = SocialExtraInt("maxes", "allyRequestCount");
			if (u.Allies.Count(a => a.State == AllyRequest) >= maxRequests)
				return Error(SocialError.ERROR_GAME_ALLY_MAX_APPLY_COUNT, "too many requests sent");
			if (other.Allies.Count(a => a.State == AllyWaitingForAccept) >= maxRequests)
				return Error(SocialError.ERROR_GAME_ALLY_TARGET_MAX_APPLY_COUNT, "too many requests received");
			Dictionary<string, object> refused = CheckAllyCounts(u, other);
			if (refused != null)
				return refused;

			uint allyKey = NewSocialKey();
			u.Allies.Add(new AllyLink { AllyKey = allyKey, UserKey = other.Key, State = AllyRequest, CreateDate = DateTime.Now });
			other.Allies.Add(new AllyLink { AllyKey = allyKey, UserKey = u.Key, State = AllyWaitingForAccept, CreateDate = DateTime.Now });
			return Reply("allyKey", allyKey.ToString());
		}

		private Dictionary<string, object> CheckAllyCounts(User u, User other)
		{
			int max = SocialExtraInt("maxes", "allyCount");
			if (u.Allies.Count(a => a.State == AllyAllied) >= max)
				return Error(SocialError.ERROR_GAME_ALLY_MAX_ALLY_COUNT, "ally list full");
			if (other.Allies.Count(a => a.State == AllyAllied) >= max)
				return Error(SocialError.ERROR_GAME_ALLY_TARGET_MAX_ALLY_COUNT, "the other's ally list full");
			return null;
		}

		private static void Ally(User u, User other)
		{
			foreach (AllyLink link in u.Allies.Where(a => a.UserKey == other.Key).Concat(other.Allies.Where(a => a.UserKey == u.Key)))
				link.State = AllyAllied;
		}

		// UIAlly.OnNetworkCallback_AcceptAlly: the other user's key as a number.
		private Dictionary<string, object> AcceptAlly(Call c)
		{
			User u = c.Account.User;
			User other = UserByKey(ArgUInt(c, 0));
			AllyLink mine = other == null ? null : u.Allies.FirstOrDefault(a => a.UserKey == other.Key && a.State == AllyWaitingForAccept);
			if (mine == null)
				return Error(SocialError.ERROR_NOT_FOUND_ALLY_BY_USERKEY, "no request from the user");
			Dictionary<string, object> refused = CheckAllyCounts(u, other);
			if (refused != null)
				return refused;
			Ally(u, other);
			return Reply("allyUserKey", other.Key);
		}

		// UIAlly / UIAllyDetailInfo.OnNetworkCallback_RemoveAlly: params the other user's key and
		// the kind (EAlly_RemoveType, or false/true). The pair leaves both lists; refusing a
		// request from someone already allied is refused, answered with the key negative.
		private Dictionary<string, object> RemoveAlly(Call c)
		{
			User u = c.Account.User;
			uint otherKey = ArgUInt(c, 0);
			bool refuse = c.Arg(1) == "1" || c.Arg(1).Equals("true", StringComparison.OrdinalIgnoreCase);
			AllyLink mine = u.Allies.FirstOrDefault(a => a.UserKey == otherKey);
			if (mine == null)
				return Error(SocialError.ERROR_NOT_FOUND_ALLY_BY_USERKEY, "not in the list");
			if (refuse && mine.State == AllyAllied)
				return Reply("removeAllyUserKey", -(long)otherKey);
			u.Allies.Remove(mine);
			User other = UserByKey(otherKey);
			if (other != null)
				other.Allies.RemoveAll(a => a.UserKey == u.Key);
			return Reply("removeAllyUserKey", (long)otherKey);
		}

		// UIFindAlly / UIAlly / UIChatting / UISearchPopup: params the kind (EFindUserType) and the
		// key or nickname; the user as an ally row.
		private Dictionary<string, object> FindUser(Call c)
		{
			int type = ArgInt(c, 0);
			string value = c.Arg(1);
			Account found = null;
			foreach (Account a in server.Accounts.All())
			{
				bool match = type == FindAccountKey ? a.AccountKey.ToString() == value
					: type == FindUserKey ? a.User.Key.ToString() == value
					: a.User.Nickname == value;
				if (match)
				{
					found = a;
					break;
				}
			}
			if (found == null)
				return Error(SocialError.ERROR_NOT_FOUND_FIND_USER, "no such user");
			User u = c.Account.User;
			return UserRow(found.User, u.Allies.FirstOrDefault(a => a.UserKey == found.User.Key));
		}

		// UIFriendRecommend.OnNetworkCallback_Recommendation: the user names who brought it to the
		// game, once; the count of users it recommended comes back.
		private Dictionary<string, object> Recommendation(Call c)
		{
			User u = c.Account.User;
			User other = UserByKey(ArgUInt(c, 0));
			if (other == null || other == u || u.HasRecommended)
				return Error(SocialError.ERROR_NOT_FOUND_FIND_USER, "no such user");
			u.HasRecommended = true;
			other.Recommended.Add(u.Key);
			return Reply("recommendation", u.Recommended.Count);
		}
	}
}
