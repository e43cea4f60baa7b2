// Stand-in for Unity's reload of the scripts' domain on entering play mode (the engine is not available here): the scripts' static fields go back to their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
	/// <summary>
	/// The script assemblies are the ones loaded by the application that use the engine (the game, its plugins). The
	/// initial value of a static field is read from a copy of its assembly loaded on its own (with
	/// its own engine, so its initializers touch nothing here). A value of plain data (number,
	/// text, enum member, date, array of those, null) is set back; a list or dictionary is emptied
	/// in place (other fields may share it) and given the initial items; a field first holding an
	/// object of the scripts' own types keeps what it holds.
	/// </summary>
	internal static class ScriptDomain
	{
		private sealed class Initial
		{
			public FieldInfo Field;
			public bool IsCollection;
			public object Value;
			public List<object> Items;
		}

		private static readonly Dictionary<Assembly, List<Initial>> initials = new Dictionary<Assembly, List<Initial>>();

		internal static void Reload()
		{
			List<Assembly> scripts = new List<Assembly>();
			string engine = typeof(Object).Assembly.GetName().Name;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (AssemblyLoadContext.GetLoadContext(assembly) == AssemblyLoadContext.Default && !assembly.IsDynamic && assembly.GetName().Name != engine && Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == engine))
				{
					scripts.Add(assembly);
				}
			}
			if (!scripts.TrueForAll(initials.ContainsKey))
			{
				ReadInitials(scripts);
			}
			foreach (Assembly assembly in scripts)
			{
				foreach (Initial initial in initials[assembly])
				{
					SetBack(initial);
				}
			}
		}

		private static void ReadInitials(List<Assembly> scripts)
		{
			Dictionary<string, string> locations = new Dictionary<string, string>();
			locations[typeof(Object).Assembly.GetName().Name] = typeof(Object).Assembly.Location;
			foreach (Assembly assembly in scripts)
			{
				locations[assembly.GetName().Name] = assembly.Location;
			}
			Copies copies = new Copies(locations);
			foreach (Assembly assembly in scripts)
			{
				Assembly copy = copies.LoadFromAssemblyPath(assembly.Location);
				List<Initial> list = new List<Initial>();
				foreach (Type type in assembly.GetTypes())
				{
					Type copyType = type.ContainsGenericParameters ? null : copy.GetType(type.FullName);
					if (copyType == null)
					{
						continue;
					}
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsLiteral || field.IsInitOnly)
						{
							continue;
						}
						Initial initial;
						try
						{
							initial = Read(copyType.GetField(field.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).GetValue(null));
						}
						catch (TargetInvocationException)
						{
							initial = null;
						}
						if (initial != null)
						{
							initial.Field = field;
							list.Add(initial);
						}
					}
				}
				initials[assembly] = list;
			}
			copies.Unload();
		}

		// The engine and the script assemblies loaded again, on their own.
		private sealed class Copies : AssemblyLoadContext
		{
			private readonly Dictionary<string, string> locations;

			public Copies(Dictionary<string, string> locations) : base("initial statics", true)
			{
				this.locations = locations;
			}

			protected override Assembly Load(AssemblyName name)
			{
				string location;
				return locations.TryGetValue(name.Name, out location) ? LoadFromAssemblyPath(location) : null;
			}
		}

		// Null when the value is an object of the scripts' own types (kept as it is).
		private static Initial Read(object value)
		{
			if (IsData(value) || value is Enum)
			{
				return new Initial { Value = value is Array ? ((Array)value).Clone() : value };
			}
			ICollection collection = value as ICollection;
			if (collection == null || value is Array)
			{
				return null;
			}
			Initial initial = new Initial { IsCollection = true, Items = new List<object>() };
			foreach (object item in collection)
			{
				object entry = item is DictionaryEntry ? ((DictionaryEntry)item).Key : item;
				if (!IsData(entry) || (item is DictionaryEntry && !IsData(((DictionaryEntry)item).Value)))
				{
					return null;
				}
				initial.Items.Add(item);
			}
			return initial;
		}

		private static bool IsData(object value)
		{
			if (value == null || value is string)
			{
				return true;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				return type.GetElementType().IsPrimitive || type.GetElementType() == typeof(string);
			}
			return type.IsValueType && type.Assembly == typeof(object).Assembly;
		}

		private static void SetBack(Initial initial)
		{
			FieldInfo field = initial.Field;
			if (!initial.IsCollection)
			{
				object value = initial.Value;
				if (value is Enum)
				{
					value = Enum.ToObject(field.FieldType, Convert.ToInt64(value));
				}
				field.SetValue(null, value is Array ? ((Array)value).Clone() : value);
				return;
			}
			object current = field.GetValue(null);
			if (current == null)
			{
				current = Activator.CreateInstance(field.FieldType);
				field.SetValue(null, current);
			}
			IDictionary dictionary = current as IDictionary;
			IList list = current as IList;
			if (dictionary != null)
			{
				dictionary.Clear();
			}
			else if (list != null && !(current is Array))
			{
				list.Clear();
			}
			foreach (object item in initial.Items)
			{
				if (item is DictionaryEntry)
				{
					dictionary.Add(((DictionaryEntry)item).Key, ((DictionaryEntry)item).Value);
				}
				else
				{
					list.Add(item);
				}
			}
		}
	}
}
