// Stand-in for Unity's player loop: the scene, script messages in Unity's order, and the frame (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// Seconds per frame.
		public static float FrameTime = 1f / 30f;

		// Scene name -> builds that scene's objects; Application.LoadLevel clears the scene, then calls it.
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly List<KeyValuePair<string, AsyncOperation>> pendingLevels = new List<KeyValuePair<string, AsyncOperation>>();
		private static readonly List<bool> pendingAdditive = new List<bool>();
		private static float fixedTimeLeft;
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		// The longest a frame waits for the downloads in flight.
		private const int DownloadWaitMilliseconds = 5000;
		// Set by Application.Quit: no more frames run.
		internal static bool quitRequested;

		public static void RunFrame()
		{
			if (quitRequested)
			{
				return;
			}
			// While a download is in flight the frame waits for it, so a reply takes the same frames
			// however fast this machine and the server are; one not done within the wait lets the
			// real time it took pass in this frame, so the game's time-outs still mean seconds.
			float frameTime = FrameTime;
			long start = clock.ElapsedTicks;
			if (!WWW.WaitForAll(DownloadWaitMilliseconds))
			{
				frameTime = Math.Max(FrameTime, (float)(clock.ElapsedTicks - start) / Stopwatch.Frequency);
			}

			Time.BeginFrame(frameTime);
			RunStarts();

			fixedTimeLeft += Time.deltaTime;
			int steps = 0;
			while (Time.fixedDeltaTime > 0f && fixedTimeLeft >= Time.fixedDeltaTime && steps < 10)
			{
				fixedTimeLeft -= Time.fixedDeltaTime;
				steps++;
				foreach (MonoBehaviour mb in Live())
				{
					Call(mb, mb.fixedUpdateCall);
				}
				Coroutines.RunFixed();
			}

			foreach (GameObject go in objects.ToArray())
			{
				if (go.activeState)
				{
					foreach (Component c in go.components.ToArray())
					{
						if (!c.destroyed)
						{
							c.Tick(Time.deltaTime);
						}
					}
				}
			}

			foreach (MonoBehaviour mb in Live())
			{
				Call(mb, mb.updateCall);
			}
			Coroutines.RunFrame();
			Invokes.RunFrame();
			// What Update, its coroutines and invokes enabled starts before the frame ends, as in Unity.
			RunStarts();
			foreach (MonoBehaviour mb in Live())
			{
				Call(mb, mb.lateUpdateCall);
			}
			Coroutines.RunEndOfFrame();

			foreach (KeyValuePair<Object, float> d in pendingDestroy.ToArray())
			{
				if (d.Value <= Time.time)
				{
					pendingDestroy.Remove(d);
					DestroyNow(d.Key);
				}
			}
			while (pendingLevels.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> level = pendingLevels[0];
				bool additive = pendingAdditive[0];
				pendingLevels.RemoveAt(0);
				pendingAdditive.RemoveAt(0);
				LoadLevelNow(level.Key, additive);
				if (level.Value != null)
				{
					level.Value.m_IsDone = true;
				}
			}
			behaviours.RemoveAll(mb => mb.destroyed);
			objects.RemoveAll(go => go.destroyed);
			Input.EndFrame();
		}

		// Returns how many frames ran (fewer when the application quits).
		public static int RunFrames(int count)
		{
			int ran = 0;
			while (ran < count && !quitRequested)
			{
				RunFrame();
				ran++;
			}
			return ran;
		}

		// The second half of the frames keeps to real time (a frame's time apart), so what the game
		// waits for outside the frames (a server's answer on a socket) has time to come however
		// slow the machine.
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			long last = clock.ElapsedTicks;
			for (int i = 0; i < maxFrames && !quitRequested; i++)
			{
				if (done())
				{
					return true;
				}
				if (i >= maxFrames / 2)
				{
					long wait = last + (long)(FrameTime * Stopwatch.Frequency) - clock.ElapsedTicks;
					if (wait > 0)
					{
						System.Threading.Thread.Sleep((int)(wait * 1000 / Stopwatch.Frequency));
					}
					last = clock.ElapsedTicks;
				}
				RunFrame();
			}
			return done();
		}

		// For tests, as a new start of the player: destroys every object and drops all pending work
		// and loaded assets; time goes back to 0, the scripts' static fields to their initial values
		// (ScriptDomain) and the preferences are read from their file again.
		public static void Reset()
		{
			DestroyAll();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			ScriptDomain.Reload();
			// An initializer run by the reload may have made an object (an instance on first use).
			DestroyAll();
			pendingStart.Clear();
			pendingDestroy.Clear();
			pendingLevels.Clear();
			pendingAdditive.Clear();
			Coroutines.all.Clear();
			Invokes.Clear();
			fixedTimeLeft = 0f;
			quitRequested = false;
			Application.loadedLevelName = "";
		}

		// As at quit, every object is disabled before any is destroyed. Objects made while others
		// are destroyed (a script's OnDestroy may make one) go too.
		private static void DestroyAll()
		{
			List<Transform> live = new List<Transform>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null)
				{
					live.AddRange(go.transform.SelfAndDescendants());
				}
			}
			DisableTree(live);
			for (int pass = 0; pass < 10 && objects.Exists(go => !go.destroyed); pass++)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (!go.destroyed && go.transform.parent == null)
					{
						DestroyNow(go);
					}
				}
				objects.RemoveAll(go => go.destroyed);
			}
			objects.Clear();
			behaviours.Clear();
		}

		private static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.destroyed && mb.enabledState && mb.started)
				{
					live.Add(mb);
				}
			}
			return live;
		}

		private static void Call(MonoBehaviour mb, Action call)
		{
			if (call == null || mb.destroyed || !mb.enabledState)
			{
				return;
			}
			try
			{
				call();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				MonoBehaviour[] batch = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.startPending = false;
					// A component already given to Destroy this frame gets no Start, as in Unity.
					if (mb.destroyed || mb.started || !mb.enabledState || pendingDestroy.Exists(d => d.Key == mb && d.Value <= Time.time))
					{
						continue;
					}
					mb.started = true;
					Messages.Message(mb, "Start");
				}
			}
		}

		internal static Component CreateComponent(Type type, GameObject go)
		{
			Component.constructingFor = go;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				Component.constructingFor = null;
			}
			c.m_GameObject = go;
			return c;
		}

		// Awake (once) and OnEnable for a component whose object is active.
		internal static void Activate(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (!c.awoken)
			{
				c.awoken = true;
				if (mb != null)
				{
					mb.updateCall = Messages.Bind(mb, "Update");
					mb.lateUpdateCall = Messages.Bind(mb, "LateUpdate");
					mb.fixedUpdateCall = Messages.Bind(mb, "FixedUpdate");
					behaviours.Add(mb);
					Messages.Message(mb, "Awake");
				}
				else
				{
					c.EngineAwake();
				}
				if (c.destroyed || !c.m_GameObject.activeState)
				{
					return;
				}
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !b.enabledState)
			{
				b.enabledState = true;
				if (mb != null)
				{
					Messages.Message(mb, "OnEnable");
					if (!mb.started && !mb.startPending && !mb.destroyed)
					{
						mb.startPending = true;
						pendingStart.Add(mb);
					}
				}
				else
				{
					b.EngineEnable();
				}
			}
		}

		// OnDisable; when the object itself goes inactive its coroutines stop, as in Unity.
		internal static void Deactivate(Component c, bool objectInactive)
		{
			Behaviour b = c as Behaviour;
			MonoBehaviour mb = c as MonoBehaviour;
			if (b != null && b.enabledState)
			{
				b.enabledState = false;
				if (mb != null)
				{
					Messages.Message(mb, "OnDisable");
				}
			}
			if (objectInactive && mb != null)
			{
				mb.StopAllCoroutines();
			}
		}

		// Brings the object and its children to the state their active flags give.
		internal static void Propagate(GameObject go)
		{
			if (go.isAsset || go.destroyed)
			{
				return;
			}
			Transform parent = go.transform.parent;
			bool now = go.m_ActiveSelf && (parent == null || parent.gameObject.activeState);
			if (now == go.activeState)
			{
				return;
			}
			go.activeState = now;
			foreach (Component c in go.components.ToArray())
			{
				if (go.activeState != now)
				{
					break;
				}
				if (now)
				{
					Activate(c);
				}
				else
				{
					Deactivate(c, true);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Propagate(child.gameObject);
			}
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		private static void DisableTree(List<Transform> all)
		{
			foreach (Transform t in all)
			{
				GameObject g = t.gameObject;
				if (g.activeState)
				{
					g.activeState = false;
					foreach (Component c in g.components.ToArray())
					{
						Deactivate(c, true);
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<Transform> all = new List<Transform>(go.transform.SelfAndDescendants());
				DisableTree(all);
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						DestroyComponent(c);
					}
					t.gameObject.destroyed = true;
				}
				Transform p = go.transform.parent;
				if (p != null)
				{
					p.children.Remove(go.transform);
					go.transform.m_Parent = null;
				}
			}
			else if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroy: a Transform goes only with its game object");
					return;
				}
				Deactivate(comp, true);
				DestroyComponent(comp);
				comp.m_GameObject.components.Remove(comp);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.awoken)
			{
				Messages.Message(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || (!includeInactive && !go.activeState))
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.components.ToArray())
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		internal static void QueueLevel(string name, bool additive, AsyncOperation op)
		{
			pendingLevels.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			pendingAdditive.Add(additive);
		}

		private static void LoadLevelNow(string name, bool additive)
		{
			Action build;
			if (name == null || !Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("LoadLevel: the scene map has no scene " + name);
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad)
					{
						DestroyNow(go);
					}
				}
				objects.RemoveAll(go => go.destroyed);
				Application.loadedLevelName = name;
			}
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (!additive)
			{
				int level = Application.loadedLevel;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					object result;
					if (!mb.destroyed && mb.gameObject.activeInHierarchy)
					{
						Messages.Call(mb, "OnLevelWasLoaded", level, true, out result);
					}
				}
			}
		}
	}
}
