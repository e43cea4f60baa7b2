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
			get { return m_Enabled && gameObject.activeInHierarchy; }
		}

		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }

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
		private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		private int m_RenderQueue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		// -1 means the shader's queue, as in Unity.
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}

		public bool HasProperty(string propertyName)
		{
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || vectors.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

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

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, Color> p in mat.colors) colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in mat.floats) floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector4> p in mat.vectors) vectors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in mat.textures) textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in mat.offsets) offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in mat.scales) scales[p.Key] = p.Value;
			m_RenderQueue = mat.m_RenderQueue;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public int renderQueue { get; internal set; } = 2000;

		// Shaders are named, not compiled: each name gives one shader.
		public static Shader Find(string name)
		{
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
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
