// Stand-in for Unity's Android bridge and Social sign-in (the engine is not available here).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// There is no Java machine here: calls do nothing and answer the type's default.
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			Debug.LogWarning("AndroidJavaObject " + className + ": there is no Android runtime here.");
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		public void Set<FieldType>(string fieldName, FieldType val)
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class Social
	{
		private static ISocialPlatform active;

		// Without a platform set, a local one that signs in a local test user.
		public static ISocialPlatform Active
		{
			get { return active ?? (active = new LocalPlatform()); }
			set { active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}

		private sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			public string userName { get { return authenticated ? "TestUser" : ""; } }
			public string id { get { return authenticated ? "local-test-user" : "0"; } }
			public Texture2D image { get { return null; } }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				if (callback != null)
				{
					callback(true);
				}
			}
		}

		private sealed class LocalPlatform : ISocialPlatform
		{
			private readonly LocalUser user = new LocalUser();

			public ILocalUser localUser
			{
				get { return user; }
			}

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
			}

			public void ShowLeaderboardUI()
			{
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}
