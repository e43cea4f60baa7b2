// Stand-in for Unity's coroutines, yield instructions and Invoke (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		// What the routine waits for: null (next frame), WaitForSeconds, WaitForEndOfFrame, WWW, AsyncOperation or Coroutine.
		internal object waitingFor;
		internal float resumeTime;
		internal int steppedFrame;
		internal bool steppedAtEndOfFrame;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		/// <summary>
		/// Jumps from 0 to 1 when the operation is done, unlike Unity, which also reports fractions
		/// while the operation runs.
		/// </summary>
		public float progress
		{
			get { return m_IsDone ? 1f : 0f; }
		}

		/// <summary>
		/// Stored but read by nothing here, unlike Unity, which uses it to order pending
		/// asynchronous operations.
		/// </summary>
		public int priority { get; set; }
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		// Runs the routine up to its first yield, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (Object.IsNull(owner) || Object.IsNull(owner.gameObject) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("No coroutine starts on the inactive object '" + (Object.IsNull(owner) ? "" : owner.name) + "'");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			c.stack.Push(routine);
			all.Add(c);
			Step(c, false);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in all)
			{
				if (ReferenceEquals(c.owner, owner) && match(c))
				{
					c.done = true;
				}
			}
		}

		private static void Step(Coroutine c, bool atEndOfFrame)
		{
			c.steppedFrame = Time.frameCount;
			c.steppedAtEndOfFrame = atEndOfFrame;
			c.waitingFor = null;
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (c.done)
				{
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.done = true;
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					c.stack.Push((IEnumerator)current);
					continue;
				}
				c.waitingFor = current;
				if (current is WaitForSeconds)
				{
					c.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
				}
				return;
			}
		}

		private static bool Ready(Coroutine c)
		{
			object w = c.waitingFor;
			if (w is WaitForEndOfFrame || c.steppedFrame >= Time.frameCount)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= c.resumeTime;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).done;
			}
			if (w is WWW)
			{
				return ((WWW)w).isDone;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return true;
		}

		private static bool Alive(Coroutine c)
		{
			if (!c.done && (Object.IsNull(c.owner) || !c.owner.gameObject.activeState))
			{
				c.done = true;
			}
			return !c.done;
		}

		// After Update: routines waiting for the next frame, for time, a download, a level or another routine.
		internal static void RunFrame()
		{
			foreach (Coroutine c in all.ToArray())
			{
				if (Alive(c) && Ready(c))
				{
					Step(c, false);
				}
			}
			all.RemoveAll(c => c.done);
		}

		internal static void RunEndOfFrame()
		{
			foreach (Coroutine c in all.ToArray())
			{
				if (Alive(c) && c.waitingFor is WaitForEndOfFrame && !(c.steppedAtEndOfFrame && c.steppedFrame == Time.frameCount))
				{
					Step(c, true);
				}
			}
			all.RemoveAll(c => c.done);
		}

		internal static void RunFixed()
		{
			foreach (Coroutine c in all.ToArray())
			{
				if (Alive(c) && c.waitingFor is WaitForFixedUpdate && c.steppedFrame < Time.frameCount)
				{
					Step(c, false);
				}
			}
		}
	}

	internal static class Invokes
	{
		private class Entry
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float rate;
			public bool cancelled;
		}

		private static readonly List<Entry> all = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			Entry e = new Entry();
			e.owner = owner;
			e.methodName = methodName;
			e.due = Time.time + time;
			e.rate = repeatRate;
			all.Add(e);
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			foreach (Entry e in all)
			{
				if (ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName))
				{
					e.cancelled = true;
				}
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (Entry e in all)
			{
				if (!e.cancelled && ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName))
				{
					return true;
				}
			}
			return false;
		}

		internal static void RunFrame()
		{
			foreach (Entry e in all.ToArray())
			{
				if (e.cancelled || Object.IsNull(e.owner))
				{
					e.cancelled = true;
					continue;
				}
				if (Time.time < e.due)
				{
					continue;
				}
				if (e.rate > 0f)
				{
					e.due += e.rate;
				}
				else
				{
					e.cancelled = true;
				}
				object result;
				if (!Messages.Call(e.owner, e.methodName, null, false, out result))
				{
					Debug.LogError("Invoke: " + e.owner.GetType().Name + " has no method " + e.methodName);
				}
			}
			all.RemoveAll(e => e.cancelled);
		}

		internal static void Clear()
		{
			all.Clear();
		}
	}
}
