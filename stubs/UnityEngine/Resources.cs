// Stand-in for Unity's Resources: files under <dataPath>/Resources, the player's stand-in art, else a blank placeholder of the asked type (the engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		// The same path and type give the same asset each time, as in Unity.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (loaded.TryGetValue(key, out asset) && !Object.IsNull(asset))
			{
				return asset;
			}
			asset = LoadFile(path, systemTypeInstance) ?? LoadArt(path, systemTypeInstance) ?? Placeholder(path, systemTypeInstance);
			loaded[key] = asset;
			return asset;
		}

		// The player's stand-in art: the prefab for a path, built with its root inactive (so none
		// of it has woken), or null where there is none.
		public static Func<string, GameObject> Art;

		// The built prefab becomes a template outside the scene, named after its path.
		private static Object LoadArt(string path, Type type)
		{
			GameObject built = Art == null || !(type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) ? null : Art(path);
			if (built == null)
			{
				return null;
			}
			foreach (Transform t in built.transform.SelfAndDescendants())
			{
				t.gameObject.isAsset = true;
				EngineLoop.objects.Remove(t.gameObject);
			}
			built.m_ActiveSelf = true;
			built.name = Path.GetFileName(path);
			return typeof(Component).IsAssignableFrom(type) ? (Object)built.GetComponent(type) : built;
		}

		private static Object LoadFile(string path, Type type)
		{
			if (type != typeof(Object) && type != typeof(TextAsset))
			{
				return null;
			}
			// On a phone dataPath names the app package; the resources it ships lie beside it.
			string root = File.Exists(Application.dataPath) ? Path.GetDirectoryName(Application.dataPath) : Application.dataPath;
			string file = Path.Combine(root, "Resources", path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string candidate in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(candidate) == Path.GetFileName(file) && !candidate.EndsWith(".meta"))
				{
					TextAsset text = new TextAsset(File.ReadAllBytes(candidate));
					text.name = Path.GetFileName(path);
					return text;
				}
			}
			return null;
		}

		// A prefab stands in as an empty template object (Instantiate copies it); other assets as new empty ones.
		private static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileName(path);
			Debug.LogWarning("Resources.Load: '" + path + "' is not here; a blank " + type.Name + " stands in.");
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject template = new GameObject(name, true);
				if (typeof(Component).IsAssignableFrom(type))
				{
					Component c = type == typeof(Transform) ? template.transform : EngineLoop.CreateComponent(type, template);
					if (!(c is Transform))
					{
						template.components.Add(c);
					}
					return c;
				}
				return template;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		// A new start of the player loads every asset afresh.
		internal static void Reset()
		{
			loaded.Clear();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_IsDone = true;
			return op;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return new List<Object>(EngineLoop.FindObjects(type, true)).ToArray();
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset()
		{
			m_Bytes = new byte[0];
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(m_Bytes); }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
