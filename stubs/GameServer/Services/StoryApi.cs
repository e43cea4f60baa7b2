// Stand-in for the game server's story services: a new account's user made when the player has chosen a nation and a nickname.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Accounts
	{
		/// <summary>
		/// Whether an account's first login makes its user at once; when false the login answers
		/// that the account has no user yet, and the opening makes it (UserService.createUser).
		/// </summary>
		public bool UserAtLogin = true;

		/// <summary>A new user of the nation and nickname chosen, with the nation's starting heroes.</summary>
		public User CreateUser(Account account, string nickname, int nation, uint[] heroes)
		{
			lock (this)
			{
				account.User = NewUser(heroes);
				account.User.Nickname = nickname;
				account.User.SelectedNation = nation;
				return account.User;
			}
		}
	}

	public partial class Api
	{
		// The game's error codes (ErrorCode.cs) these services answer.
		public const int ERROR_LOGIN_ALREADY_EXIST_NICKNAME = 109;
		public const int ERROR_NOT_FOUND_USER_BY_ACCOUNTKEY = 231;

		private void RegisterStory()
		{
			// An account with no user yet: the intro sends the player to the opening
			// (ErrorHandler, Intro.OnCreateNewCharacter).
			Func<Call, Dictionary<string, object>> loginUser = handlers["UserService.loginUser"];
			Add("UserService.loginUser", c => c.Account.User == null ? Error(ERROR_NOT_FOUND_USER_BY_ACCOUNTKEY, "no user for the account") : loginUser(c));

			// The opening's nickname (UICreateNickname.OnClickConfirm); answered as loginUser.
			Add("UserService.createUser", StoryCreateUser);
		}

		// params nickName, nation, profile, language, device model, key, so and apk signatures. The
		// user starts with the heroes of the nation's DataNation record (ENation n is record 999999 + n).
		private Dictionary<string, object> StoryCreateUser(Call c)
		{
			string nickname = c.Arg(0);
			if (server.Accounts.All().Exists(a => a.User != null && a.User.Nickname == nickname))
				return Error(ERROR_LOGIN_ALREADY_EXIST_NICKNAME, "nickname exists");
			Tables.Record nation = tables.Get("DataNation", (uint)(999999 + Int(c.Arg(1))));
			if (nation == null)
				return Error(ERROR_GAME_STATICDATA_NOT_FOUND_ID, "no nation " + c.Arg(1));
			User user = server.Accounts.CreateUser(c.Account, nickname, Int(c.Arg(1)), nation.List("ACTOR_ID").Select(uint.Parse).ToArray());
			user.Profile = c.Arg(2);
			return LoginUser(c);
		}
	}
}
