// Stand-in for Unity's Camera: its settings and projection maths, nothing is drawn (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField]
		private float m_FieldOfView = 60f;
		[SerializeField]
		private bool m_Orthographic;
		[SerializeField]
		private float m_OrthographicSize = 5f;
		[SerializeField]
		private float m_NearClipPlane = 0.3f;
		[SerializeField]
		private float m_Depth;
		[SerializeField]
		private int m_CullingMask = -1;
		[SerializeField]
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float fov { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public float[] layerCullDistances { get; set; } = new float[32];
		public DepthTextureMode depthTextureMode { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
			set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		/// <summary>
		/// Unity lets a script set aspect. Here it is read-only and always the pixel rect's width
		/// over its height, or 1 when that height is 0 or less.
		/// </summary>
		public float aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineLoop.FindObjects(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		private float HalfHeight(float distance)
		{
			return m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float half = HalfHeight(local.z);
			if (half == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(local.x / (half * aspect) * 0.5f + 0.5f, local.y / half * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float half = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half * aspect, (position.y - 0.5f) * 2f * half, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane + 1f));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
