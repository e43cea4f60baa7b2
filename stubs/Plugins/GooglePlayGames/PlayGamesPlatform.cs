// Stand-in for Google Play Games' PlayGamesPlatform (not available here).
using System;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Quests;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// The Social platform of Play Games on this machine: Authenticate signs in a local test user,
	/// reports are accepted while signed in, and the UIs show nothing.
	/// </summary>
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform instance;

		private PlayGamesUser user = new PlayGamesUser();

		public static PlayGamesPlatform Instance
		{
			get { return instance ?? (instance = new PlayGamesPlatform()); }
		}

		public IQuestsClient Quests { get; private set; }
		public IEventsClient Events { get; private set; }

		private PlayGamesPlatform()
		{
			Quests = new LocalQuestsClient();
			Events = new LocalEventsClient();
		}

		/// <summary>
		/// Makes Play Games the active Social platform.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		public void SignOut()
		{
			user.authenticated = false;
		}

		/// <summary>
		/// Accepted while a user is signed in; there is no server to hold it.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(user.authenticated);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(user.authenticated);
			}
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("PlayGamesPlatform: achievements UI");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("PlayGamesPlatform: leaderboard UI");
		}

		private sealed class PlayGamesUser : ILocalUser
		{
			public bool authenticated { get; set; }

			public string userName
			{
				get { return authenticated ? "PlayGamesTestUser" : string.Empty; }
			}

			public string id
			{
				get { return authenticated ? "local-play-games-user" : "0"; }
			}

			public Texture2D image
			{
				get { return null; }
			}

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				if (callback != null)
				{
					callback(true);
				}
			}
		}
	}
}
