// Stand-in for Unity's Renderer, Material, Shader and textures: they hold their settings, nothing is drawn (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		private bool m_Enabled = true;
		[SerializeField]
		private Material[] m_Materials = new Material[0];
		private bool instanced;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isVisible
		{
			// Here visible means enabled and active in the hierarchy; in Unity it means the
			// renderer is actually seen by some camera.
			get { return m_Enabled && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
				instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				instanced = false;
			}
		}

		// The renderer's own copies of its materials, made on first use as in Unity.
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		private void Instance()
		{
			if (instanced)
			{
				return;
			}
			instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null)
				{
					m_Materials[i] = new Material(m_Materials[i]);
					m_Materials[i].name += " (Instance)";
				}
			}
		}

		public Bounds bounds
		{
			// A zero-sized box at the transform's position; Unity gives the world-space box around
			// the rendered mesh.
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		private int m_RenderQueue = -1;

		// For Resources' blank placeholder.
		private Material()
		{
		}

		// The renderer's own copy.
		internal Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_RenderQueue = source.m_RenderQueue;
			foreach (KeyValuePair<string, Color> p in source.colors)
			{
				colors[p.Key] = p.Value;
			}
			foreach (KeyValuePair<string, float> p in source.floats)
			{
				floats[p.Key] = p.Value;
			}
			foreach (KeyValuePair<string, Vector2> p in source.offsets)
			{
				offsets[p.Key] = p.Value;
			}
		}

		public Shader shader { get; set; }

		public Vector2 mainTextureOffset
		{
			get
			{
				Vector2 v;
				return offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero;
			}
			set { SetTextureOffset("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		// -1 means the shader's queue, as in Unity.
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public int renderQueue { get; internal set; } = 2000;

		public bool isSupported
		{
			// Always true in this stub; in Unity it depends on whether the shader runs on the
			// current graphics hardware.
			get { return true; }
		}

		// Shaders are named, not compiled: each name gives one shader.
		public static Shader Find(string name)
		{
			// Any name yields a shader, made on first request and reused after; Unity's
			// Shader.Find returns null for a name it cannot find.
			Shader s;
			if (!found.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s.renderQueue = name.Contains("Transparent") ? 3000 : 2000;
				found[name] = s;
			}
			return s;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		// For Resources' blank placeholder.
		private Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
