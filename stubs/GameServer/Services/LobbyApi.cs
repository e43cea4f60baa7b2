// Stand-in for the game server's lobby services (the notices the lobby asks on its first entry): answers from the request and the server's notice list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Api
	{
		/// <summary>One notice the operators post: its language (the client's language code), title and text, and when it runs.</summary>
		public class Notice
		{
			public string Language;
			public string Title;
			public string Contents;
			public DateTime Start = DateTime.MinValue;
			public DateTime End = DateTime.MaxValue;
		}

		/// <summary>The notices posted; none by default.</summary>
		public readonly List<Notice> Notices = new List<Notice>();

		private void RegisterLobby()
		{
			Add("GlobalService.getNotices", LobbyGetNotices);
		}

		// Lobby.OnState_NOTICE: params storeType, language. The notices of that language running now,
		// newest first (GameDataManager.SettingNotices keeps the reply).
		private Dictionary<string, object> LobbyGetNotices(Call c)
		{
			DateTime now = DateTime.Now;
			List<object> notices;
			lock (Notices)
			{
				notices = Notices
					.Where(n => n.Language == c.Arg(1) && n.Start <= now && now < n.End)
					.OrderByDescending(n => n.Start)
					.Select(n => (object)Reply("title", n.Title, "contents", n.Contents, "startDateTime", n.Start.ToString(TimeFormat)))
					.ToList();
			}
			return Reply("notices", notices);
		}
	}
}
