// Stand-in for Unity's Object.Instantiate: copies a hierarchy and its components' serialized fields (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("Instantiate: the original is null");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = position ?? source.transform.position;
			clone.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
					if (pair.Key is Behaviour)
					{
						((Behaviour)pair.Value).m_Enabled = ((Behaviour)pair.Key).enabled;
					}
				}
			}
			foreach (Transform t in clone.transform.SelfAndDescendants())
			{
				t.gameObject.isAsset = false;
				EngineLoop.objects.Add(t.gameObject);
			}
			EngineLoop.Propagate(clone);
			if (original is Component)
			{
				return map[original];
			}
			return clone;
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, true);
			map[source] = go;
			map[source.transform] = go.transform;
			go.layer = source.layer;
			go.tag = source.tag;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null)
			{
				go.transform.m_Parent = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = EngineLoop.CreateComponent(c.GetType(), go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (IsSerialized(f))
					{
						f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
					}
				}
			}
		}

		// Public or [SerializeField] fields of a type Unity serializes.
		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializable(f.FieldType);
		}

		private static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			if (t.Namespace == "UnityEngine" && t.IsValueType)
			{
				return true;
			}
			if (t == typeof(object))
			{
				return false;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field whose type is a serializable class stays null in this copy. Unity's
			// serializer does not keep null for such classes and puts a new instance there.
			if (value == null)
			{
				return null;
			}
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || (t.Namespace == "UnityEngine" && t.IsValueType))
			{
				return value;
			}
			if (depth > 7)
			{
				return null;
			}
			if (t.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
				}
				return dst;
			}
			if (value is IList && t.IsGenericType)
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object item in src)
				{
					dst.Add(CopyValue(item, map, depth + 1));
				}
				return dst;
			}
			object copy = t.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				copy = Activator.CreateInstance(t, true);
			}
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(Fields))
				{
					if (IsSerialized(f))
					{
						f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
					}
				}
			}
			return copy;
		}
	}
}
