// Stand-in for the Unity player (the engine is not available here): runs the game headless from its first scene to the lobby, printing the log.
using System;
using UnityEngine;

namespace GamePlayer
{
	public static class Program
	{
		/// <summary>
		/// Usage: Player [maxFrames]. Exits 0 once the lobby is up, 1 when the frames run out first.
		/// </summary>
		public static int Main(string[] args)
		{
			int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
			GameHost host = GameHost.Start();
			bool lobby = host.RunToLobby(maxFrames);
			Console.WriteLine(lobby
				? string.Format("Player: the lobby is up after {0} frames", Time.frameCount)
				: string.Format("Player: stopped after {0} frames in scene {1}", Time.frameCount, Application.loadedLevelName));
			Console.WriteLine("Player: API calls: " + string.Join(", ", host.Server.Calls));
			host.Stop();
			return lobby ? 0 : 1;
		}
	}
}
