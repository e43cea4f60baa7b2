// Stand-in for the game's art (the prefabs and models are not available here): blank prefabs with the parts the game's code looks up.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// Each file of Art/ beside the program describes one prefab in the scene files' form
	/// (SceneFile), its root first and inactive; Art/Paths.txt names the Resources paths it stands
	/// for. Resources.Load builds it for such a path.
	/// </summary>
	public static class Art
	{
		public static void Register()
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Art");
			List<string[]> paths = new List<string[]>();
			foreach (string line in File.ReadAllLines(Path.Combine(folder, "Paths.txt")))
			{
				string[] t = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length == 2 && !t[0].StartsWith("#"))
					paths.Add(t);
			}
			Resources.Art = path =>
			{
				string[] found = paths.Find(p => p[0].EndsWith("*") ? path.StartsWith(p[0].TrimEnd('*')) : path == p[0]);
				if (found == null)
					return null;
				Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
				SceneFile.Load(Path.Combine(folder, found[1]), objects);
				foreach (GameObject go in objects.Values)
					if (go.transform.parent == null)
						return go;
				return null;
			};
		}
	}
}
