// Stand-in for Unity's PlayerPrefs, kept in a file (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Where the preferences are kept; by default PlayerPrefs.txt in Application.persistentDataPath.
		public static string FilePath { get; set; }

		private static Dictionary<string, object> values;
		private static string loadedFrom;
		private static bool dirty;

		// As Unity writes them when the application ends.
		static PlayerPrefs()
		{
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => Save();
		}

		private static string CurrentPath
		{
			// Unity keeps its preferences in a platform-specific store (the registry on Windows),
			// not in a text file under persistentDataPath as this stub does.
			get { return FilePath ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				string path = CurrentPath;
				if (values == null || loadedFrom != path)
				{
					// Unlike Unity, which has one fixed store per application, this stub keeps one
					// file per FilePath: changing FilePath writes pending changes to the old file
					// and then reads the new one.
					Save();
					values = Read(path);
					loadedFrom = path;
				}
				return values;
			}
		}

		private static Dictionary<string, object> Read(string path)
		{
			Dictionary<string, object> read = new Dictionary<string, object>();
			if (!File.Exists(path))
			{
				return read;
			}
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Uri.UnescapeDataString(parts[1]);
				string value = Uri.UnescapeDataString(parts[2]);
				switch (parts[0])
				{
					case "i":
						read[key] = int.Parse(value, CultureInfo.InvariantCulture);
						break;
					case "f":
						read[key] = float.Parse(value, CultureInfo.InvariantCulture);
						break;
					default:
						read[key] = value;
						break;
				}
			}
			return read;
		}

		private static void Set(string key, object value)
		{
			Values[key] = value;
			dirty = true;
		}

		private static T Get<T>(string key, T defaultValue)
		{
			object value;
			if (Values.TryGetValue(key, out value) && value is T)
			{
				return (T)value;
			}
			return defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				dirty = true;
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			dirty = true;
		}

		// The application ends (its preferences are written) and the next reads them again.
		internal static void Reset()
		{
			Save();
			values = null;
		}

		// Writes the preferences to the file (also done on Application.Quit and when the process ends).
		public static void Save()
		{
			if (values == null || !dirty)
			{
				return;
			}
			dirty = false;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
			}
			string dir = Path.GetDirectoryName(loadedFrom);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			File.WriteAllText(loadedFrom, sb.ToString(), Encoding.UTF8);
		}
	}
}
