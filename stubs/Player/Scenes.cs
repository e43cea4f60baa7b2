// Stand-in for the Unity scenes of the game (the scene files are not available here): each scene name the game loads, built from the game's own components.
using System;
using System.IO;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// The scenes, one description file each (see SceneFile), and the player's taps.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Each file Scenes/NAME.txt beside the program is the scene NAME.
		/// </summary>
		public static void Register()
		{
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Scenes"), "*.txt"))
			{
				string path = file;
				EngineLoop.Scenes[Path.GetFileNameWithoutExtension(file)] = () => SceneFile.Load(path);
			}
			AdventureScenes.Register();
			PvpScenes.Register();
			GuildScenes.Register();
		}

		/// <summary>
		/// The player's tap: a screen waiting for a touch (the intro's TouchScreen window) gets
		/// one click.
		/// </summary>
		public static void TapWaitingScreen()
		{
			GameObject touch = GameObject.Find("TouchScreen");
			Intro intro = UnityEngine.Object.FindObjectOfType(typeof(Intro)) as Intro;
			if (touch != null && intro != null && intro.isReady)
			{
				Debug.Log("Player: tap on TouchScreen");
				touch.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
