// Stand-in for the game server's API services: answers each call of the start path with the fields its client callback reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServerStandIn
{
	/// <summary>
	/// Dispatches "Service.method" calls. Calls other than GlobalService and LoginService carry
	/// accountKey, sessionKey and sequence as their first three params (NetworkManager.CallRpc);
	/// their replies echo the sequence. Numbers the client unboxes as long go out as JSON numbers,
	/// fields it parses from strings go out as strings.
	/// </summary>
	public partial class Api
	{
		public const int ERROR_SESSION_INVALID = 1502;
		public const int ERROR_SYSTEM_UNKNOWN_API = 1;
		public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

		private readonly GameServer server;
		private readonly Dictionary<string, Func<Call, Dictionary<string, object>>> handlers = new Dictionary<string, Func<Call, Dictionary<string, object>>>();

		public class Call
		{
			public Packet Packet;
			public Account Account;
			/// <summary>The call's own arguments, after the session params.</summary>
			public List<string> Args;
			public string Arg(int index) { return index < Args.Count ? Args[index] : string.Empty; }
		}

		public Api(GameServer server)
		{
			this.server = server;

			handlers["GlobalService.getEnvironmentInfos"] = GetEnvironmentInfos;
			handlers["LoginService.login"] = Login;
			handlers["GlobalService.getGameExtraInfos"] = c => ReadJson("gameExtraInfos.json");
			handlers["UserService.loginUser"] = LoginUser;
			handlers["DeckService.getMyDecks"] = GetMyDecks;
			handlers["UserService.attendance"] = Attendance;
			handlers["GlobalService.getNotices"] = c => Reply("notices", new List<object>());
			handlers["UserService.getBadgeCount"] = c => Reply("badgeCount", Reply("mailCount", 0, "allyCount", 0, "receiveAllyCount", 0));
			handlers["UserService.keepalive"] = c => Reply();
			RegisterHeroes();
			RegisterMisc();
			RegisterGuild();
			RegisterSocial();
			RegisterPvp();
			RegisterAdventure();
			RegisterLobby();
			RegisterStory();
			RegisterSpecialShop();
		}

		public void Add(string api, Func<Call, Dictionary<string, object>> handler)
		{
			handlers[api] = handler;
		}

		public byte[] Handle(byte[] body)
		{
			Packet packet = Packet.Decode(body, GameServer.PacketKey);
			Call call = new Call { Packet = packet, Args = packet.Params };
			Dictionary<string, object> reply;

			lock (server.Calls)
			{
				server.Calls.Add(packet.Api);
				if (packet.Encrypted)
					server.EncryptedCalls++;
			}

			bool sessionCall = !packet.Api.StartsWith("GlobalService.") && !packet.Api.StartsWith("LoginService.");
			if (sessionCall)
			{
				call.Account = server.Accounts.BySession(packet.Param(0), packet.Param(1));
				call.Args = packet.Params.GetRange(Math.Min(3, packet.Params.Count), Math.Max(0, packet.Params.Count - 3));
			}

			Func<Call, Dictionary<string, object>> handler;
			if (sessionCall && call.Account == null)
				reply = Error(ERROR_SESSION_INVALID, "session invalid");
			else if (!handlers.TryGetValue(packet.Api, out handler))
				reply = Error(ERROR_SYSTEM_UNKNOWN_API, "unknown api " + packet.Api);
			else
				reply = handler(call);
			AddPayloads(call, reply);

			// Sequences start at 1; a call without one (CallNoRetry) sends 0 and gets none back.
			if (sessionCall && !reply.ContainsKey("errorCode") && packet.Param(2) != "0")
				reply["sequence"] = long.Parse(packet.Param(2));

			server.Log(string.Format("[GameServer] {0}({1}){2} -> {3}", packet.Api, string.Join(", ", call.Args),
				packet.Encrypted ? " encrypted" : string.Empty, JsonSerializer.Serialize(reply)));
			return Packet.EncodeReply(reply, packet.Encrypted, GameServer.PacketKey);
		}

		public static Dictionary<string, object> Reply(params object[] namesAndValues)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				reply[(string)namesAndValues[i]] = namesAndValues[i + 1];
			return reply;
		}

		public static Dictionary<string, object> Error(int code, string message)
		{
			return Reply("errorCode", code, "errorMessage", message);
		}

		private Dictionary<string, object> ReadJson(string name)
		{
			string json = File.ReadAllText(Path.Combine(server.DataDirectory, name));
			return JsonSerializer.Deserialize<Dictionary<string, object>>(json);
		}

		private static string Now()
		{
			return DateTime.Now.ToString(TimeFormat);
		}

		// Intro_Packet.OnNetworkCallback_GetEnvironmentInfos and ServerProperty.SettingEnvironmentInfos.
		private Dictionary<string, object> GetEnvironmentInfos(Call c)
		{
			return Reply(
				"gameServerIP", server.ApiUrl,
				"patchDungeonUrl", server.BaseUrl + "/patch/dungeon",
				"patchGameDataUrl", server.PatchGameDataUrl,
				"patchAssetBundleUrl", server.BaseUrl + "/patch/assetbundle",
				"patchClientUrl", server.BaseUrl + "/patch/client",
				"chatManagerServerIP", server.ChatManagerServerIP,
				"chatManagerServerPort", server.ChatManagerServerPort,
				"battleManagerServerIP", server.BattleManagerServerIP,
				"battleManagerServerPort", server.BattleManagerServerPort,
				"serverTime", Now(),
				"isStoreSubmission", false,
				"clientDataVersion", server.DataFile.Version,
				"globalSessionID", 1,
				"patchType", "none");
		}

		// Intro_Packet.OnNetworkCallback_Login: params globalSessionID, channelUserID, storeType,
		// language, bundleVersion, dataVersion, ... The sign-in's user number (the options' login
		// ID) is the account key.
		private Dictionary<string, object> Login(Call c)
		{
			bool created;
			Account account = server.Accounts.Login(c.Arg(1), out created);
			server.Log(string.Format("[GameServer] {0} account {1} for channel user {2}", created ? "created" : "found", account.AccountKey, c.Arg(1)));
			return Reply("accountKey", account.AccountKey, "sessionKey", account.SessionKey,
				"fenvirioAuthData", Reply("SessionToken", Reply("no", account.AccountKey)));
		}

		// UserInfo(Hashtable) and Intro.OnNetworkCallback_LoginUser. The ally points others' plays
		// with the user as their helper gave since the last login are told once.
		private Dictionary<string, object> LoginUser(Call c)
		{
			User u = c.Account.User;
			string now = Now();
			int receivedAllyPoint = u.ReceiveAllyPointWithPlay, receivedAllyPointCount = u.ReceiveAllyPointCountWithPlay;
			u.ReceiveAllyPointWithPlay = u.ReceiveAllyPointCountWithPlay = 0;
			return Reply(
				"userKey", u.Key,
				"nickName", u.Nickname,
				"gold", u.Gold,
				"cash", u.Cash,
				"exp", u.Exp,
				"gem", 0,
				"skullRing", 0,
				"vipExp", 0,
				"profile", u.Profile,
				"allyPoint", 0,
				"selectedNation", u.SelectedNation,
				"nations", 1 << u.SelectedNation,
				"stamina", u.Stamina,
				"pstamina", u.PStamina,
				"arenaTitle", u.ArenaTitle,
				"lastDungeonID", u.LastDungeonID,
				"staminaUpdatedTime", now,
				"pstaminaUpdatedTime", now,
				"selectedDeckKey", u.SelectedDeckKey,
				"leaderCharacterKey", u.Characters.Count > 0 ? u.Characters[0].Key : 0u,
				"maxCharacterInventoryCount", u.MaxCharacterInventoryCount,
				"maxItemInventoryCount", u.MaxItemInventoryCount,
				"maxDeckCount", u.Decks.Count,
				"receiveAllyPointWithPlay", receivedAllyPoint,
				"receiveAllyPointCountWithPlay", receivedAllyPointCount,
				"userType", 0,
				"dungeonRating", string.Empty,
				"dungeonRetry", "{}",
				"specialShop", "{}",
				"gameDBServerID", 1,
				"countryCode", u.CountryCode,
				"countryCodeIndex", 0,
				"rebuy", string.Empty,
				"completions", string.Empty,
				"tutorialPoint", u.TutorialPoint,
				"gameEvents", new List<object>(),
				"totalMatchCount", 0);
		}

		// DeckInfo.UpdateDeckSlot: deckKey and slot1..slot5 as strings.
		private Dictionary<string, object> GetMyDecks(Call c)
		{
			List<object> list = new List<object>();
			foreach (Deck d in c.Account.User.Decks)
			{
				Dictionary<string, object> deck = Reply("deckKey", d.Key.ToString());
				for (int i = 0; i < d.Slots.Length; i++)
					deck["slot" + (i + 1)] = d.Slots[i].ToString();
				list.Add(deck);
			}
			return Reply("decks", list);
		}

		// Intro.OnNetworkCallback_Attendance and Lobby.OnNetworkCallback_Attendance: the first call
		// of a day counts one more attendance and answers isUpdate 1.
		private Dictionary<string, object> Attendance(Call c)
		{
			User u = c.Account.User;
			int isUpdate = 0;
			if (u.LastAttendance.Date != DateTime.Now.Date)
			{
				u.LastAttendance = DateTime.Now;
				u.AttendanceCount++;
				isUpdate = 1;
			}
			return Reply(
				"isUpdate", isUpdate,
				"attendanceCount", u.AttendanceCount,
				"heroEventID", 0,
				"nextHeroEventID", 0,
				"heroEventCount", 0,
				"returnCount", 0);
		}
	}
}
