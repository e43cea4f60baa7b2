// Stand-in for Unity's Application: plain settings, and levels built from EngineLoop.Scenes (the engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get; set; }
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
		private static string m_PersistentDataPath = Path.Combine(Path.GetTempPath(), "GamePlayer", "persistent");
		private static string m_TemporaryCachePath = Path.Combine(Path.GetTempPath(), "GamePlayer", "cache");

		// Folders the game writes to; they exist once asked for, as on a device.
		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(m_PersistentDataPath).FullName; }
			set { m_PersistentDataPath = value; }
		}

		public static string temporaryCachePath
		{
			get { return Directory.CreateDirectory(m_TemporaryCachePath).FullName; }
			set { m_TemporaryCachePath = value; }
		}
		public static string loadedLevelName { get; internal set; } = "";

		public static int loadedLevel
		{
			get
			{
				int i = 0;
				foreach (string name in EngineLoop.Scenes.Keys)
				{
					if (name == loadedLevelName)
					{
						return i;
					}
					i++;
				}
				return -1;
			}
		}

		private static string LevelName(int index)
		{
			int i = 0;
			foreach (string name in EngineLoop.Scenes.Keys)
			{
				if (i++ == index)
				{
					return name;
				}
			}
			return null;
		}

		// The level is built at the end of the frame, after the scene is cleared.
		public static void LoadLevel(string name)
		{
			EngineLoop.QueueLevel(name, false, null);
		}

		public static void LoadLevel(int index)
		{
			EngineLoop.QueueLevel(LevelName(index), false, null);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.QueueLevel(name, false, op);
			return op;
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.QueueLevel(name, true, op);
			return op;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// Scripts get OnApplicationQuit; the frame loop then runs no more frames.
		public static void Quit()
		{
			if (EngineLoop.quitRequested)
			{
				return;
			}
			EngineLoop.quitRequested = true;
			foreach (Object o in EngineLoop.FindObjects(typeof(MonoBehaviour), false))
			{
				Messages.Message((MonoBehaviour)o, "OnApplicationQuit");
			}
			PlayerPrefs.Save();
		}
	}
}
