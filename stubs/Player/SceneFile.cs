// Stand-in for Unity's scene loading (the scene files are not available here): builds a scene from a plain text description of its objects and the game's components on them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace GamePlayer
{
	/// <summary>
	/// One object a line: its path (parent/child, the parent declared before), a quoted name when
	/// the object's name is not the path's last part (names with spaces: "[Scene] Lobby"; the
	/// file still calls the object by its path), "-" when it starts
	/// inactive, "+" for a root kept across scene loads (DontDestroyOnLoad, as the common UI's
	/// objects are kept), "tag=NAME" for the object's tag, then the components to add, each a type
	/// name followed by its field=value settings.
	/// A value "@path" names an object of the scene (a GameObject field gets it, a component field
	/// gets that object's component of the field's type), "@./path" one below the line's object;
	/// "@a,@b" fills an array (or a list); a plain class (a serializable one, as
	/// TestPlayBattle.ActorInfo) is written "field:value;field:value"; "field.2.part=value" sets a
	/// part of the third item of an array of such classes, "field.part=value" a part of one (a field
	/// or a property); an asset (an animation clip, skeleton data) is
	/// written as a plain class, by its fields or properties; other values are
	/// numbers, true/false, enum member names or text. A type named twice on a line adds a second
	/// component of it (two click handlers on a button). '#' starts a comment line. The roots are
	/// switched on after the whole scene is built, so Awake and OnEnable see it complete.
	/// </summary>
	public static class SceneFile
	{
		private static readonly string[] TypeAssemblies = { "Assembly-CSharp", "Plugins", "UnityEngine" };

		public static void Load(string file)
		{
			Load(file, new Dictionary<string, GameObject>());
		}

		/// <summary>
		/// Loads a file into a scene whose earlier files made objects: a line may name one of them
		/// (its path as its file wrote it) to set its components' fields, or put a child under it;
		/// such a child is switched on with the roots.
		/// </summary>
		public static void Load(string file, Dictionary<string, GameObject> objects)
		{
			HashSet<GameObject> made = new HashSet<GameObject>();
			List<GameObject> roots = new List<GameObject>();
			List<bool> rootsActive = new List<bool>();
			List<KeyValuePair<Component, List<string>>> settings = new List<KeyValuePair<Component, List<string>>>();

			int lineNo = 0;
			foreach (string raw in File.ReadAllLines(file))
			{
				lineNo++;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;

				string[] tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				string path = tokens[0];
				string name = path.Substring(path.LastIndexOf('/') + 1);
				string rest = line.Substring(path.Length).TrimStart();
				if (rest.StartsWith("\""))
				{
					int close = rest.IndexOf('"', 1);
					if (close < 0)
						throw new InvalidDataException(string.Format("{0}:{1}: no closing quote", file, lineNo));
					name = rest.Substring(1, close - 1);
					tokens = (path + " " + rest.Substring(close + 1)).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				}
				int next = 1;
				bool active = true;
				bool keep = false;
				for (; next < tokens.Length && (tokens[next] == "-" || tokens[next] == "+"); next++)
				{
					active &= tokens[next] != "-";
					keep |= tokens[next] == "+";
				}

				int slash = path.LastIndexOf('/');
				GameObject go;
				if (objects.TryGetValue(path, out go) && !made.Contains(go))
				{
					// An object an earlier file of the scene made: the line adds to its components.
				}
				else if (slash < 0)
				{
					go = new GameObject(name);
					go.SetActive(false);
					roots.Add(go);
					rootsActive.Add(active);
					if (keep)
						UnityEngine.Object.DontDestroyOnLoad(go);
				}
				else
				{
					GameObject parent;
					if (!objects.TryGetValue(path.Substring(0, slash), out parent))
						throw new InvalidDataException(string.Format("{0}:{1}: no parent for {2}", file, lineNo, path));
					go = new GameObject(name);
					go.SetActive(active && made.Contains(parent));
					if (!made.Contains(parent))
					{
						roots.Add(go);
						rootsActive.Add(active);
					}
					go.transform.parent = parent.transform;
				}
				objects[path] = go;
				made.Add(go);

				List<string> fields = null;
				HashSet<Type> named = new HashSet<Type>();
				for (; next < tokens.Length; next++)
				{
					if (tokens[next].IndexOf('=') > 0)
					{
						if (fields == null && tokens[next].StartsWith("tag="))
						{
							go.tag = tokens[next].Substring(4);
							continue;
						}
						if (fields == null)
							throw new InvalidDataException(string.Format("{0}:{1}: {2} before any component", file, lineNo, tokens[next]));
						fields.Add(tokens[next].Replace("@./", "@" + path + "/"));
						continue;
					}
					Type type = FindType(tokens[next]);
					if (type == null)
						throw new InvalidDataException(string.Format("{0}:{1}: no component type {2}", file, lineNo, tokens[next]));
					fields = new List<string>();
					settings.Add(new KeyValuePair<Component, List<string>>((named.Add(type) ? go.GetComponent(type) : null) ?? go.AddComponent(type), fields));
				}
			}

			foreach (KeyValuePair<Component, List<string>> setting in settings)
				foreach (string field in setting.Value)
					Set(setting.Key, field, objects, file);

			for (int i = 0; i < roots.Count; i++)
				roots[i].SetActive(rootsActive[i]);
		}

		private static Type FindType(string name)
		{
			foreach (string assembly in TypeAssemblies)
			{
				Type type = Type.GetType(name + ", " + assembly) ?? Type.GetType("UnityEngine." + name + ", " + assembly);
				if (type != null && typeof(Component).IsAssignableFrom(type))
					return type;
			}
			return null;
		}

		private static void Set(Component component, string setting, Dictionary<string, GameObject> objects, string file)
		{
			int eq = setting.IndexOf('=');
			string name = setting.Substring(0, eq);
			string value = setting.Substring(eq + 1);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

			if (name.IndexOf('.') > 0)
			{
				SetPart(component, name.Split('.'), 0, value, objects, file);
				return;
			}

			for (Type type = component.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					field.SetValue(component, Parse(field.FieldType, value, objects, file));
					return;
				}
				PropertyInfo property = type.GetProperty(name, flags | BindingFlags.DeclaredOnly);
				if (property != null && property.CanWrite)
				{
					property.SetValue(component, Parse(property.PropertyType, value, objects, file));
					return;
				}
			}
			throw new InvalidDataException(string.Format("{0}: {1} has no field {2}", file, component.GetType().Name, name));
		}

		/// <summary>
		/// Sets parts[i..] of target: a field, or an item of an array field (made or grown to hold
		/// it), and so on down to the last part, which gets the value.
		/// </summary>
		private static void SetPart(object target, string[] parts, int i, string value, Dictionary<string, GameObject> objects, string file)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			FieldInfo field = null;
			PropertyInfo property = null;
			for (Type type = target.GetType(); type != null && field == null && property == null; type = type.BaseType)
			{
				field = type.GetField(parts[i], flags);
				property = field == null ? type.GetProperty(parts[i], flags) : null;
			}
			if (field == null && property == null)
				throw new InvalidDataException(string.Format("{0}: {1} has no field {2}", file, target.GetType().Name, parts[i]));
			Type memberType = field != null ? field.FieldType : property.PropertyType;
			Func<object> get = () => field != null ? field.GetValue(target) : property.GetValue(target);
			Action<object> set = v => { if (field != null) field.SetValue(target, v); else property.SetValue(target, v); };
			if (i == parts.Length - 1)
			{
				set(Parse(memberType, value, objects, file));
				return;
			}
			if (!memberType.IsArray)
			{
				object part = get() ?? Activator.CreateInstance(memberType);
				SetPart(part, parts, i + 1, value, objects, file);
				set(part);
				return;
			}
			Type itemType = memberType.GetElementType();
			int index = int.Parse(parts[i + 1], CultureInfo.InvariantCulture);
			Array items = (Array)get();
			if (items == null || items.Length <= index)
			{
				Array grown = Array.CreateInstance(itemType, index + 1);
				if (items != null)
					Array.Copy(items, grown, items.Length);
				items = grown;
				set(items);
			}
			if (i + 2 == parts.Length)
			{
				items.SetValue(Parse(itemType, value, objects, file), index);
				return;
			}
			object item = items.GetValue(index) ?? Activator.CreateInstance(itemType);
			SetPart(item, parts, i + 2, value, objects, file);
			items.SetValue(item, index);
		}

		private static object Parse(Type type, string value, Dictionary<string, GameObject> objects, string file)
		{
			if (type.IsArray)
			{
				string[] items = value.Length == 0 ? new string[0] : value.Split(',');
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
					array.SetValue(Parse(type.GetElementType(), items[i], objects, file), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (object item in (Array)Parse(type.GetGenericArguments()[0].MakeArrayType(), value, objects, file))
					list.Add(item);
				return list;
			}
			if (value.StartsWith("@"))
			{
				GameObject go;
				if (!objects.TryGetValue(value.Substring(1), out go))
					throw new InvalidDataException(string.Format("{0}: no object {1}", file, value));
				if (type == typeof(GameObject))
					return go;
				if (type == typeof(Transform))
					return go.transform;
				return go.GetComponent(type);
			}
			if (type.IsClass && type != typeof(string) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
			{
				object item = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				foreach (string part in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = part.IndexOf(':');
					FieldInfo field = colon > 0 ? type.GetField(part.Substring(0, colon)) : null;
					PropertyInfo property = colon > 0 && field == null ? type.GetProperty(part.Substring(0, colon)) : null;
					if (field != null)
						field.SetValue(item, Parse(field.FieldType, part.Substring(colon + 1), objects, file));
					else if (property != null)
						property.SetValue(item, Parse(property.PropertyType, part.Substring(colon + 1), objects, file));
					else
						throw new InvalidDataException(string.Format("{0}: {1} has no field {2}", file, type.Name, part));
				}
				return item;
			}
			if (type.IsEnum)
				return Enum.Parse(type, value);
			if (type == typeof(string))
				return value;
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
