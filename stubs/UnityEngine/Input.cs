// Stand-in for Unity's Input: values a test or the start program sets (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static readonly HashSet<int> buttonsHeld = new HashSet<int>();
		private static readonly HashSet<int> buttonsDown = new HashSet<int>();
		private static readonly HashSet<int> buttonsUp = new HashSet<int>();
		private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];

		public static int touchCount
		{
			get { return touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetMouseButton(int button) { return buttonsHeld.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float value;
			// An unset axis gives 0 here, while Unity throws an ArgumentException for an axis that
			// is not set up.
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		// The Player's press of a key (the phone's back key is Escape): let go at once, so GetKeyUp
		// answers it in the next frame.
		public static void PressKey(KeyCode key)
		{
			keysUp.Add(key);
		}

		internal static void EndFrame()
		{
			buttonsDown.Clear();
			buttonsUp.Clear();
			keysUp.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			buttonsHeld.Clear();
			keysHeld.Clear();
			axes.Clear();
			touches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}

	public struct LayerMask
	{
		// Unity's built-in layers; other names take a free user layer when first named (the project's layer table).
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		private static readonly string[] layers = new string[32];
		private int m_Mask;

		static LayerMask()
		{
			names.CopyTo(layers, 0);
		}

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer > 31)
			{
				return "";
			}
			return layers[layer] ?? "";
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			for (int i = 0; i < 32; i++)
			{
				if (layers[i] == layerName)
				{
					return i;
				}
			}
			// Unity returns -1 for an undefined name, but this stub gives -1 only once layers 8 to
			// 31 are all named.
			for (int i = 8; i < 32; i++)
			{
				if (string.IsNullOrEmpty(layers[i]))
				{
					layers[i] = layerName;
					return i;
				}
			}
			return -1;
		}
	}
}
