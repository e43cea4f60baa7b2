// Stand-in for the Unity player that hosts the game (the engine is not available here): sets up this machine and runs the frames.
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// Starts the game server stand-in on a free loopback port, gives the game a fresh data and
	/// save folder with the shipped resources (the build settings' server address pointed at that
	/// server), maps the scenes and loads the first one.
	/// </summary>
	public class GameHost
	{
		public const string FirstScene = "01.Logo";
		public const string LobbyScene = "04.Lobby";

		public GameServer Server { get; private set; }
		public string WorkDirectory { get; private set; }

		public static GameHost Start()
		{
			GameHost host = new GameHost();
			host.Server = GameServer.Start();
			host.WorkDirectory = Path.Combine(Path.GetTempPath(), "GamePlayer", Guid.NewGuid().ToString("N"));

			string data = Path.Combine(host.WorkDirectory, "Data");
			CopyDirectory(Path.Combine(AppContext.BaseDirectory, "Data", "Resources"), Path.Combine(data, "Resources"));
			string settings = Path.Combine(data, "Resources", "BuildSettings.txt");
			File.WriteAllLines(settings, Array.ConvertAll(File.ReadAllLines(settings),
				line => line.TrimStart().StartsWith("serverUrl") ? "serverUrl = " + host.Server.ConfigUrl : line));

			// A phone: the game signs in through the publisher's SDK only on a mobile platform.
			Application.platform = RuntimePlatform.Android;
			Application.dataPath = data;
			Application.persistentDataPath = Path.Combine(host.WorkDirectory, "persistent");
			Directory.CreateDirectory(Application.persistentDataPath);

			Scenes.Register();
			Application.LoadLevel(FirstScene);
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
				Scenes.TapWaitingScreen();
				return InLobby();
			}, maxFrames);
		}

		public static bool InLobby()
		{
			if (Application.loadedLevelName != LobbyScene)
				return false;
			Lobby lobby = UnityEngine.Object.FindObjectOfType(typeof(Lobby)) as Lobby;
			return lobby != null && lobby.CurrentState == Lobby.State.LOBBY;
		}

		public void Stop()
		{
			Server.Stop();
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
