// Stand-in for Unity's by-name script messages (SendMessage, Invoke, Awake, Update...) (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

		// The methods of that name declared nearest to the type, public or not, taking at most one argument.
		internal static MethodInfo[] Find(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && list.Count == 0; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						list.Add(m);
					}
				}
			}
			found = list.ToArray();
			cache[key] = found;
			return found;
		}

		private static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
		{
			MethodInfo noArg = null;
			MethodInfo oneArg = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					noArg = m;
				}
				else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
				{
					oneArg = m;
				}
			}
			if (hasValue && oneArg != null)
			{
				return oneArg;
			}
			return noArg ?? oneArg;
		}

		// Calls the method by name; exceptions are logged, as Unity does. False when there is no such method.
		internal static bool Call(Component target, string name, object value, bool hasValue, out object result)
		{
			result = null;
			MethodInfo m = Pick(Find(target.GetType(), name), value, hasValue);
			if (m == null)
			{
				return false;
			}
			try
			{
				result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		// A message the engine gives (Awake, OnEnable, Start...): one returning IEnumerator runs as a coroutine.
		internal static void Message(MonoBehaviour target, string name)
		{
			object result;
			// Any message returning IEnumerator is started as a coroutine here; Unity does this
			// for Start, but Awake and OnEnable cannot be coroutines there.
			if (Call(target, name, null, false, out result) && result is IEnumerator && !Object.IsNull(target))
			{
				target.StartCoroutine((IEnumerator)result);
			}
		}

		internal static Action Bind(MonoBehaviour target, string name)
		{
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				if (m.GetParameters().Length == 0 && m.ReturnType == typeof(void))
				{
					return (Action)m.CreateDelegate(typeof(Action), target);
				}
			}
			return null;
		}

		private static bool SendTo(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
				{
					continue;
				}
				object result;
				if (Call(mb, name, value, value != null, out result))
				{
					received = true;
					if (result is IEnumerator && !Object.IsNull(mb))
					{
						mb.StartCoroutine((IEnumerator)result);
					}
				}
			}
			return received;
		}

		private static void NoReceiver(GameObject go, string name, SendMessageOptions options, bool received)
		{
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage: nothing takes " + name);
			}
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = go.activeInHierarchy && SendTo(go, name, value);
			NoReceiver(go, name, options, received);
		}

		internal static void SendUpwards(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy && SendTo(t.gameObject, name, value))
				{
					received = true;
				}
			}
			NoReceiver(go, name, options, received);
		}

		internal static void Broadcast(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				if (t.gameObject.activeInHierarchy && SendTo(t.gameObject, name, value))
				{
					received = true;
				}
			}
			NoReceiver(go, name, options, received);
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in SafeTypes(a))
				{
					if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					{
						return t;
					}
				}
			}
			return null;
		}

		private static Type[] SafeTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
		}
	}
}
