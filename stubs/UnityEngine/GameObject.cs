// Stand-in for Unity's GameObject (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// Whether Awake/OnEnable have been given for the current active state (false for templates).
		internal bool activeState;
		// A template (a prefab from Resources): outside the scene, never awake; Instantiate copies it.
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		private int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool asset)
		{
			base.name = name;
			isAsset = asset;
			Component.constructingFor = this;
			m_Transform = new Transform();
			components.Add(m_Transform);
			if (!asset)
			{
				activeState = true;
				EngineLoop.objects.Add(this);
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer
		{
			get { return m_Layer; }
			set
			{
				if (value < 0 || value > 31)
				{
					Debug.LogError("layer: " + value + " is not one of the layers 0 to 31");
					return;
				}
				m_Layer = value;
			}
		}

		/// <summary>
		/// Any string is taken as a tag here, unlike Unity, which rejects a tag not defined in the
		/// tag manager with an error.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !m_ActiveSelf)
				{
					return false;
				}
				Transform p = m_Transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		// Unity 3's form: reads the state in the hierarchy, sets the object's own state.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (destroyed || m_ActiveSelf == value)
			{
				return;
			}
			m_ActiveSelf = value;
			EngineLoop.Propagate(this);
		}

		/// <summary>
		/// Compares the strings only, so an undefined tag just gives false, where Unity logs an
		/// error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent req = (RequireComponent)attr;
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			Component c = EngineLoop.CreateComponent(componentType, this);
			components.Add(c);
			if (activeState)
			{
				EngineLoop.Activate(c);
			}
			return c;
		}

		public Component AddComponent(string className)
		{
			Type t = Messages.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no component class " + className);
				return null;
			}
			return AddComponent(t);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return Cast<T>(GetComponents(typeof(T)));
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(type, found);
			return found.ToArray();
		}

		internal void Collect(Type type, List<Component> found)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					found.Add(c);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		// Depth first, the object itself first; inactive objects only when asked.
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			Collect(type, found);
			foreach (Transform child in m_Transform.children)
			{
				child.gameObject.CollectInChildren(type, includeInactive, found);
			}
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			Component[] all = GetComponentsInParent(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInParent(typeof(T), includeInactive));
		}

		public Component[] GetComponentsInParent(Type type)
		{
			return GetComponentsInParent(type, false);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					t.gameObject.Collect(type, found);
				}
			}
			return found.ToArray();
		}

		internal static T[] Cast<T>(Component[] all)
		{
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				result[i] = (T)(object)all[i];
			}
			return result;
		}

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			Messages.SendUpwards(this, methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			Messages.SendUpwards(this, methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			Messages.SendUpwards(this, methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			Messages.SendUpwards(this, methodName, null, options);
		}

		public void BroadcastMessage(string methodName)
		{
			Messages.Broadcast(this, methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Messages.Broadcast(this, methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Messages.Broadcast(this, methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Messages.Broadcast(this, methodName, null, options);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// By name, or by path "a/b" (a leading "/" asks for a root); active objects only.
		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != parts[i])
					{
						match = false;
						break;
					}
				}
				if (match && (!rooted || t.parent == null))
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws a
		/// UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineLoop.objects)
			{
				if (!go.destroyed && go.activeInHierarchy && go.tag == tag)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}
