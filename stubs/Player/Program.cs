// Stand-in for the Unity player (the engine is not available here): runs the game headless from its first scene to the lobby (or the battle simulator), printing the log.
using System;
using UnityEngine;

namespace GamePlayer
{
	public static class Program
	{
		public const string SimulatorScene = "Simulator";

		/// <summary>
		/// Usage: Player [maxFrames]. Exits 0 once the lobby is up, 1 when the frames run out first.
		/// Player Simulator [maxFrames] starts the battle simulator instead.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length > 0 && args[0] == SimulatorScene)
				return RunSimulator(args.Length > 1 ? int.Parse(args[1]) : 3000);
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

		/// <summary>
		/// The battle simulator's scene; once its screen is up, the player's versus of two one-hero
		/// groups (Scenes.TapSimulatorVersus), played until the result board shows, whose result is
		/// printed. The simulator saves its groups under the working directory: the run's folder.
		/// Exits 0 with a result, 1 when the frames run out first.
		/// </summary>
		private static int RunSimulator(int maxFrames)
		{
			GameHost host = GameHost.StartAt(SimulatorScene);
			string directory = Environment.CurrentDirectory;
			Environment.CurrentDirectory = host.WorkDirectory;
			Simulator simulator = null;
			bool up = EngineLoop.RunUntil(() => (simulator = UnityEngine.Object.FindObjectOfType<Simulator>()) != null && simulator.uiSimulator.gameObject.activeInHierarchy, maxFrames);
			GameObject result = null;
			if (up)
			{
				Scenes.TapSimulatorVersus(simulator.uiSimulator);
				EngineLoop.RunUntil(() => (result = simulator.uiSimulator.uiBattleState.GetActive()) != null && result.name == "Result", maxFrames);
			}
			bool done = result != null && result.name == "Result";
			if (done)
			{
				foreach (string side in new[] { "Home", "Away" })
				{
					Transform board = result.transform.Find(side);
					Console.WriteLine(string.Format("Player: simulator {0} {1}: {2}", side, board.Find("labelTitle").GetComponent<UILabel>().text, board.Find("labelResult").GetComponent<UILabel>().text));
				}
			}
			else
				Console.WriteLine(string.Format("Player: simulator stopped after {0} frames", Time.frameCount));
			Environment.CurrentDirectory = directory;
			host.Stop();
			return done ? 0 : 1;
		}
	}
}
