// Stand-in for NGUI's UIPanel, UIDrawCall and BetterList (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// The root of a group of widgets: keeps the clip area (x, y centre and z, w size in local
/// units) and the list of materials its widgets would be drawn with.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public bool widgetsAreStatic = false;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 clipRange = Vector4.zero;
	public Vector2 clipSoftness = Vector2.zero;

	BetterList<UIDrawCall> mDrawCalls = new BetterList<UIDrawCall>();
	Transform mTrans;

	public BetterList<UIDrawCall> drawCalls
	{
		get { return mDrawCalls; }
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	void LateUpdate()
	{
		// Static widgets are only gathered again when Refresh is called.
		if (!widgetsAreStatic) Refresh();
	}

	/// <summary>
	/// Gathers the widgets of this panel (not of panels below it) into one draw call per
	/// material.
	/// </summary>
	public void Refresh()
	{
		mDrawCalls.Clear();
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (w.material == null || NGUITools.FindInParents<UIPanel>(w.gameObject) != this) continue;

			bool found = false;
			for (int j = 0; j < mDrawCalls.size; ++j)
			{
				if (mDrawCalls.buffer[j].material == w.material)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				UIDrawCall dc = new UIDrawCall();
				dc.material = w.material;
				mDrawCalls.Add(dc);
			}
		}
	}

	/// <summary>
	/// How far content spanning min..max (local units) must move to sit within the clip area
	/// (softness included): content smaller than the area is pulled inside it, larger content
	/// is pulled until it covers the area.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector2 half = new Vector2(clipRange.z * 0.5f, clipRange.w * 0.5f);
		if (clipping == UIDrawCall.Clipping.SoftClip)
		{
			half.x -= clipSoftness.x;
			half.y -= clipSoftness.y;
		}
		return new Vector3(Constrain(min.x, max.x, clipRange.x - half.x, clipRange.x + half.x),
			Constrain(min.y, max.y, clipRange.y - half.y, clipRange.y + half.y), 0f);
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		if (max - min <= areaMax - areaMin)
		{
			if (min < areaMin) return areaMin - min;
			if (max > areaMax) return areaMax - max;
		}
		else
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
		}
		return 0f;
	}
}

/// <summary>
/// One batch of widgets sharing a material.
/// </summary>
public class UIDrawCall
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}

	public Material material;
}

/// <summary>
/// A growable array whose buffer is read directly up to size.
/// </summary>
public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size = 0;

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, buffer.Length == 0 ? 8 : buffer.Length * 2);
		buffer[size++] = item;
	}

	public void Clear()
	{
		System.Array.Clear(buffer, 0, size);
		size = 0;
	}
}
