// Stand-in for NGUI's NGUITools and NGUIMath (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// Hierarchy helpers.
/// </summary>
static public class NGUITools
{
	/// <summary>
	/// Instantiates prefab under parent with an identity local transform and the parent's
	/// layer.
	/// </summary>
	static public GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Destroys at once, so sibling indices and counts are right when this returns.
	/// </summary>
	static public void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	/// <summary>
	/// The first T on go or one of its parents.
	/// </summary>
	static public T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Sets the layer of go and everything below it.
	/// </summary>
	static public void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}
}

/// <summary>
/// Widget bounds and spring maths.
/// </summary>
static public class NGUIMath
{
	/// <summary>
	/// Bounds of the active widgets at child and below, in root's local space; with none, an
	/// empty box at child.
	/// </summary>
	static public Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(root.InverseTransformPoint(child.position), Vector3.zero);

		bool first = true;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		for (int i = 0; i < widgets.Length; ++i)
		{
			Transform wt = widgets[i].cachedTransform;
			Vector2 half = widgets[i].relativeSize * 0.5f;
			for (int c = 0; c < 4; ++c)
			{
				Vector3 corner = new Vector3((c & 1) == 0 ? -half.x : half.x, (c & 2) == 0 ? -half.y : half.y, 0f);
				Vector3 v = root.InverseTransformPoint(wt.TransformPoint(corner));
				if (first)
				{
					b = new Bounds(v, Vector3.zero);
					first = false;
				}
				else b.Encapsulate(v);
			}
		}
		return b;
	}

	/// <summary>
	/// Bounds of the widgets under content, in the draggable panel's local space.
	/// </summary>
	static public Bounds CalculateRelativeWidgetBounds2(Transform content, UIDraggablePanel panel)
	{
		return CalculateRelativeWidgetBounds(panel.transform, content);
	}

	/// <summary>
	/// Moves from toward to, closing the same share of the gap per second whatever the frame
	/// rate: the higher the strength, the faster.
	/// </summary>
	static public float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
	}

	static public Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
	}

	/// <summary>
	/// Spends part of the momentum (a distance still to travel) this frame: returns the part
	/// moved and leaves the rest in velocity.
	/// </summary>
	static public Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		Vector2 moved = velocity * (1f - Mathf.Exp(-strength * deltaTime));
		velocity -= moved;
		return moved;
	}
}
