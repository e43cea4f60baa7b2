using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the stack of open windows (UIWindow objects, found by object name). A window enabled
/// goes on top (it gets OnTopPosition, the one it covers OnBottomPosition) and one disabled leaves
/// the stack; the window that comes back on top gets OnTopPosition. Before a scene change the open windows are saved, each filling its own state on
/// OnSaveWindow; when RestoreSceneWindow is set, the next load of that scene opens them again in
/// order and hands each its state with OnRestoreWindow. Reserved windows are skipped (disable) or
/// opened after (enable) on the next load.
/// </summary>
public class UIWindowManager : MonoBehaviour
{
	/// <summary>
	/// One saved window: its name, its place in the stack and whatever state it stored.
	/// </summary>
	public class saveUIWindow
	{
		public string name;
		public int depth;
		public object data;

		public saveUIWindow(string name, int depth)
		{
			this.name = name;
			this.depth = depth;
		}
	}

	private static UIWindowManager instance = null;

	public static UIWindowManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(UIWindowManager)) as UIWindowManager;
				if (instance == null)
				{
					GameObject go = new GameObject("[Manager] UIWindow");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<UIWindowManager>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// When set, the next load of a scene reopens the windows saved when it was left. Every load
	/// clears it again.
	/// </summary>
	public bool RestoreSceneWindow { get; set; }

	/// <summary>
	/// When set, windows under the top one have their particles turned off.
	/// </summary>
	public bool CullingParticle { get; set; }

	private Dictionary<string, UIWindow> windows = new Dictionary<string, UIWindow>();
	private List<UIWindow> stack = new List<UIWindow>();
	private Dictionary<string, List<saveUIWindow>> sceneWindows = new Dictionary<string, List<saveUIWindow>>();
	private List<string> visibleWindows = new List<string>();
	private List<string> reservedEnable = new List<string>();
	private List<string> reservedDisable = new List<string>();

	public string topWindowName
	{
		get
		{
			if (stack.Count == 0)
			{
				FindWindows();
			}
			return stack.Count > 0 ? stack[stack.Count - 1].name : string.Empty;
		}
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		Messenger<UIWindow>.AddListener("OnEnableUIWindow", OnEnableUIWindow);
		Messenger<UIWindow>.AddListener("OnDisableUIWindow", OnDisableUIWindow);
		Messenger<string, string>.AddListener("OnChangeSceneLevel", OnChangeSceneLevel);
	}

	private void OnDestroy()
	{
		Messenger<UIWindow>.RemoveListener("OnEnableUIWindow", OnEnableUIWindow);
		Messenger<UIWindow>.RemoveListener("OnDisableUIWindow", OnDisableUIWindow);
		Messenger<string, string>.RemoveListener("OnChangeSceneLevel", OnChangeSceneLevel);
		if (instance == this)
		{
			instance = null;
		}
	}

	#region Lookup
	/// <summary>
	/// Collects every window of the loaded scenes, open or not. Open windows that were enabled
	/// before this manager listened go under the known stack.
	/// </summary>
	private void FindWindows()
	{
		windows.Clear();
		stack.RemoveAll(w => w == null);
		int bottom = 0;
		Object[] gos = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		foreach (Object o in gos)
		{
			GameObject go = o as GameObject;
			if (go == null)
			{
				continue;
			}
			UIWindow window = go.GetComponent<UIWindow>();
			if (window != null)
			{
				windows[go.name] = window;
				if (go.activeInHierarchy && !stack.Contains(window))
				{
					stack.Insert(bottom++, window);
				}
			}
		}
		if (bottom > 0)
		{
			RefreshDepth();
		}
	}

	public UIWindow GetUIWindow(string name)
	{
		UIWindow window;
		if (windows.TryGetValue(name, out window) && window != null)
		{
			return window;
		}

		FindWindows();
		windows.TryGetValue(name, out window);
		return window;
	}

	/// <summary>
	/// With no name, the first window carrying T.
	/// </summary>
	public T GetUIWindowComponent<T>(string name = "") where T : Component
	{
		if (!string.IsNullOrEmpty(name))
		{
			UIWindow window = GetUIWindow(name);
			return window != null ? window.GetComponent<T>() : null;
		}

		FindWindows();
		foreach (UIWindow window in windows.Values)
		{
			T component = window.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	public bool IsShow(string name)
	{
		UIWindow window = GetUIWindow(name);
		return window != null && window.gameObject.activeSelf;
	}
	#endregion

	#region Show and hide
	/// <summary>
	/// Opens (or closes) a window by name; an open window asked again comes to the top. Null when
	/// no such window exists.
	/// </summary>
	public UIWindow OnShowUIWindow(string name, bool show = true)
	{
		UIWindow window = GetUIWindow(name);
		if (window == null)
		{
			Debug.LogWarning("UIWindowManager: no window " + name);
			return null;
		}

		if (show)
		{
			if (window.gameObject.activeSelf)
			{
				PushWindow(window);
			}
			else
			{
				window.gameObject.SetActive(true);
			}
		}
		else
		{
			window.gameObject.SetActive(false);
		}
		return window;
	}

	public void OnHideAllWindow()
	{
		List<UIWindow> open = new List<UIWindow>(stack);
		for (int i = open.Count - 1; i >= 0; --i)
		{
			if (open[i] != null)
			{
				open[i].gameObject.SetActive(false);
			}
		}
		stack.Clear();
	}

	/// <summary>
	/// Remembers the open windows, bottom first, for OnRestoreVisibleUIWindow.
	/// </summary>
	public void OnSaveVisibleUIWindow()
	{
		visibleWindows.Clear();
		foreach (UIWindow window in stack)
		{
			visibleWindows.Add(window.name);
		}
	}

	public void OnRestoreVisibleUIWindow()
	{
		foreach (string name in visibleWindows)
		{
			OnShowUIWindow(name, true);
		}
		visibleWindows.Clear();
	}

	private void OnEnableUIWindow(UIWindow window)
	{
		windows[window.name] = window;
		PushWindow(window);
	}

	private void OnDisableUIWindow(UIWindow window)
	{
		bool wasTop = stack.Count > 0 && stack[stack.Count - 1] == window;
		stack.Remove(window);
		RefreshDepth();

		if (wasTop && stack.Count > 0)
		{
			stack[stack.Count - 1].SendMessage("OnTopPosition", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void PushWindow(UIWindow window)
	{
		stack.Remove(window);
		if (stack.Count > 0 && stack[stack.Count - 1] != null)
		{
			stack[stack.Count - 1].SendMessage("OnBottomPosition", SendMessageOptions.DontRequireReceiver);
		}
		stack.Add(window);
		RefreshDepth();
		window.SendMessage("OnTopPosition", SendMessageOptions.DontRequireReceiver);
	}

	private void RefreshDepth()
	{
		stack.RemoveAll(w => w == null);
		for (int i = 0; i < stack.Count; ++i)
		{
			stack[i].depth = i;
			stack[i].OnChangeDepth();
			if (CullingParticle)
			{
				stack[i].SetActiveParticle(i == stack.Count - 1);
			}
		}
	}
	#endregion

	#region Scene change
	public void AddReservedEnableUIWindow(params string[] names)
	{
		reservedEnable.AddRange(names);
	}

	public void AddReservedDisableUIWindow(params string[] names)
	{
		reservedDisable.AddRange(names);
	}

	/// <summary>
	/// Saves the open windows of the scene being left, each asked for its state.
	/// </summary>
	private void OnChangeSceneLevel(string prevScene, string nextScene)
	{
		if (string.IsNullOrEmpty(prevScene))
		{
			return;
		}

		List<saveUIWindow> saved = new List<saveUIWindow>();
		stack.RemoveAll(w => w == null);
		for (int i = 0; i < stack.Count; ++i)
		{
			saveUIWindow w = new saveUIWindow(stack[i].name, i);
			stack[i].SendMessage("OnSaveWindow", w, SendMessageOptions.DontRequireReceiver);
			saved.Add(w);
		}
		sceneWindows[prevScene] = saved;
	}

	/// <summary>
	/// After a load: forgets the windows of the old scene, reopens the saved ones of this scene if
	/// asked (except the reserved-disabled), then opens the reserved-enabled ones.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		stack.RemoveAll(w => w == null || !w.gameObject.activeInHierarchy);
		FindWindows();

		string scene = SceneManager.Instance.CurrentSceneName;
		List<saveUIWindow> saved;
		if (RestoreSceneWindow && scene != null && sceneWindows.TryGetValue(scene, out saved))
		{
			foreach (saveUIWindow w in saved)
			{
				if (reservedDisable.Contains(w.name))
				{
					continue;
				}

				UIWindow window = OnShowUIWindow(w.name, true);
				if (window != null)
				{
					window.SendMessage("OnRestoreWindow", w, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		if (scene != null)
		{
			sceneWindows.Remove(scene);
		}

		foreach (string name in reservedEnable)
		{
			OnShowUIWindow(name, true);
		}

		reservedEnable.Clear();
		reservedDisable.Clear();
		RestoreSceneWindow = false;
	}
	#endregion
}
