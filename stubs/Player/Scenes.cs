// Stand-in for the Unity scenes of the game (the scene files are not available here): each scene name the game loads, built from the game's own components.
using System;
using System.Collections.Generic;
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
		/// Each file Scenes/NAME.txt beside the program is the scene NAME; files NAME+PART.txt
		/// hold more of its objects, built after it.
		/// </summary>
		public static void Register()
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Scenes");
			foreach (string file in Directory.GetFiles(folder, "*.txt"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (name.Contains("+"))
					continue;
				string path = file;
				string[] parts = Directory.GetFiles(folder, name + "+*.txt");
				Array.Sort(parts, StringComparer.Ordinal);
				EngineLoop.Scenes[name] = () =>
				{
					Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
					SceneFile.Load(path, objects);
					foreach (string part in parts)
						SceneFile.Load(part, objects);
				};
			}
			AdventureScenes.Register();
			PvpScenes.Register();
			GuildScenes.Register();
			Art.Register();
		}

		/// <summary>
		/// The player's taps on the battle simulator's screen for a versus: two new groups, then each
		/// group's add member button and a hero of the heroes' list (the first hero into the first
		/// group, the second into the second), then the battle page (its default options) and start.
		/// </summary>
		public static void TapSimulatorVersus(UISimulator ui)
		{
			UICharacterFrameLow[] heroes = ui.panelCharacterList.GetComponentsInChildren<UICharacterFrameLow>();
			ui.GetControlGameObject("btnNewGroup").SendMessage("OnClick");
			ui.GetControlGameObject("btnNewGroup").SendMessage("OnClick");
			int i = 0;
			foreach (string group in ui.dicGroups.Keys)
			{
				ui.panelGroups.transform.Find("Grid/" + group + "/Menu/btnAddMember").SendMessage("OnClick");
				heroes[i++].SendMessage("OnClick");
			}
			ui.GetControlGameObject("btnBattle").SendMessage("OnClick");
			ui.GetControlGameObject("btnStartSimulate").SendMessage("OnClick");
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
