// Stand-in for the Unity player that hosts the game (the engine is not available here): sets up this machine and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// Starts the game server stand-in on a free loopback port, gives the game a fresh data and
	/// save folder with the shipped resources (the build settings' server address pointed at that
	/// server) and, as a phone does, the app package that Application.dataPath names (the game's
	/// code and those resources, which the game hashes for the server), maps the scenes and loads
	/// the first one.
	/// </summary>
	public class GameHost
	{
		public const string FirstScene = "01.Logo";
		public const string LobbyScene = "04.Lobby";

		public GameServer Server { get; private set; }
		public string WorkDirectory { get; private set; }

		/// <summary>
		/// settings are build settings lines ("encrypt = true") that replace the shipped ones.
		/// </summary>
		public static GameHost Start(params string[] settings)
		{
			return StartAt(FirstScene, settings);
		}

		/// <summary>
		/// As Start, with scene loaded first (the battle simulator's "Simulator" in place of the logo).
		/// </summary>
		public static GameHost StartAt(string scene, params string[] settings)
		{
			// A new launch of the app: nothing of a run before in this process is left.
			EngineLoop.Reset();

			GameHost host = new GameHost();
			host.Server = GameServer.Start();
			host.WorkDirectory = Path.Combine(Path.GetTempPath(), "GamePlayer", Guid.NewGuid().ToString("N"));

			string data = Path.Combine(host.WorkDirectory, "Data");
			CopyDirectory(Path.Combine(AppContext.BaseDirectory, "Data", "Resources"), Path.Combine(data, "Resources"));
			string file = Path.Combine(data, "Resources", "BuildSettings.txt");
			List<string> lines = new List<string>(File.ReadAllLines(file));
			lines.Add("serverUrl = " + host.Server.ConfigUrl);
			lines.AddRange(settings);
			File.WriteAllLines(file, lines);
			string package = Path.Combine(data, "base.apk");
			ZipFile.CreateFromDirectory(Path.Combine(data, "Resources"), package, CompressionLevel.Optimal, true);
			using (ZipArchive zip = ZipFile.Open(package, ZipArchiveMode.Update))
				zip.CreateEntryFromFile(typeof(Root).Assembly.Location, Path.GetFileName(typeof(Root).Assembly.Location));

			// The battle simulator, an editor scene, runs in the editor's project: it lists the battle
			// grounds of the project's folder as its stages.
			if (scene == Program.SimulatorScene)
				CopyDirectory(Path.Combine(AppContext.BaseDirectory, "Project"), host.WorkDirectory);

			host.saved = new object[] { Application.platform, Application.dataPath, Application.persistentDataPath };
			// A phone: the game signs in through the publisher's SDK only on a mobile platform.
			Application.platform = RuntimePlatform.Android;
			Application.dataPath = package;
			Application.persistentDataPath = Path.Combine(host.WorkDirectory, "persistent");
			Directory.CreateDirectory(Application.persistentDataPath);

			Scenes.Register();
			Application.LoadLevel(scene);
			return host;
		}

		/// <summary>
		/// Runs frames until the lobby has come up (its FSM in the LOBBY state) or maxFrames have
		/// run; a tap goes to the intro's touch screen once it waits for one.
		/// </summary>
		public bool RunToLobby(int maxFrames)
		{
			return EngineLoop.RunUntil(() =>
			{
				LogChanges();
				Scenes.TapWaitingScreen();
				return InLobby();
			}, maxFrames);
		}

		private string lastScene = string.Empty;
		private readonly Dictionary<MonoBehaviour, string> lastStates = new Dictionary<MonoBehaviour, string>();

		/// <summary>
		/// Prints each scene load and each state change of the game's state machines (FSM).
		/// </summary>
		private void LogChanges()
		{
			if (Application.loadedLevelName != lastScene)
			{
				lastScene = Application.loadedLevelName;
				Console.WriteLine("Player: scene " + lastScene);
			}
			foreach (MonoBehaviour mb in Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour)))
			{
				PropertyInfo state = IsFSM(mb.GetType()) ? mb.GetType().GetProperty("CurrentState") : null;
				if (state == null)
					continue;
				string now = state.GetValue(mb).ToString();
				string before;
				if (!lastStates.TryGetValue(mb, out before) || before != now)
				{
					lastStates[mb] = now;
					Console.WriteLine(string.Format("Player: {0} state {1}", mb.GetType().Name, now));
				}
			}
		}

		private static bool IsFSM(Type type)
		{
			for (; type != null; type = type.BaseType)
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(FSM<>))
					return true;
			return false;
		}

		public static bool InLobby()
		{
			if (Application.loadedLevelName != LobbyScene)
				return false;
			Lobby lobby = UnityEngine.Object.FindObjectOfType(typeof(Lobby)) as Lobby;
			return lobby != null && lobby.CurrentState == Lobby.State.LOBBY;
		}

		private object[] saved;

		/// <summary>
		/// Ends the run's scene, stops the server, deletes the run's folder and gives the platform
		/// settings back.
		/// </summary>
		public void Stop()
		{
			EngineLoop.Reset();
			Server.Stop();
			Application.platform = (RuntimePlatform)saved[0];
			Application.dataPath = (string)saved[1];
			Application.persistentDataPath = (string)saved[2];
			try
			{
				Directory.Delete(WorkDirectory, true);
			}
			catch (IOException)
			{
			}
		}

		private static void CopyDirectory(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			foreach (string dir in Directory.GetDirectories(from))
				CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}
}
