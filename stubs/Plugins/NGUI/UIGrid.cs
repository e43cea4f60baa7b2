// Stand-in for NGUI's UIGrid and UITable (the UI kit is not available here).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out its children in fixed cells, rows of maxPerLine (0: one line), in child order or
/// sorted by name. Inactive children are skipped.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool skipReposition = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		// Rows placed by hand (see XSUIDraggablePanelInventory) are left where they are.
		if (skipReposition) return;

		List<Transform> children = UITable.GetChildren(transform, sorted, true);
		int x = 0;
		int y = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
	}
}

/// <summary>
/// Lays out its children by their widget bounds in rows of columns (0: one row), each column
/// as wide as its widest child and each row as tall as its tallest, padding around each.
/// </summary>
public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start()
	{
		Reposition(false);
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition(false);
		}
	}

	/// <summary>
	/// With keepWithinPanel the draggable panel above is also pulled back within its bounds at
	/// once.
	/// </summary>
	public void Reposition(bool keepWithinPanel = false)
	{
		Transform myTrans = transform;
		List<Transform> children = GetChildren(myTrans, sorted, hideInactive);
		int count = children.Count;
		int cols = columns > 0 ? columns : Mathf.Max(count, 1);
		int rows = (count + cols - 1) / cols;

		Bounds[] bounds = new Bounds[count];
		float[] widths = new float[cols];
		float[] heights = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < count; ++i)
		{
			// Bounds of the child's widgets around the child's own position.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(myTrans, children[i]);
			b.center -= children[i].localPosition;
			bounds[i] = b;
			widths[i % cols] = Mathf.Max(widths[i % cols], b.size.x);
			heights[i / cols] = Mathf.Max(heights[i / cols], b.size.y);
		}

		float y = 0f;
		for (int row = 0; row < rows; ++row)
		{
			float x = 0f;
			for (int col = 0; col < cols && row * cols + col < count; ++col)
			{
				int i = row * cols + col;
				Bounds b = bounds[i];
				Transform t = children[i];
				Vector3 pos = t.localPosition;
				pos.x = x + padding.x - b.min.x;
				pos.y = direction == Direction.Down ? -y - padding.y - b.max.y : y + padding.y - b.min.y;
				t.localPosition = pos;
				x += widths[col] + padding.x * 2f;
			}
			y += heights[row] + padding.y * 2f;
		}

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null)
		{
			drag.UpdateScrollbars(true);
			if (keepWithinPanel) drag.RestrictWithinBounds(true);
		}
	}

	/// <summary>
	/// The direct children to lay out, in order or sorted by name.
	/// </summary>
	internal static List<Transform> GetChildren(Transform parent, bool sorted, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (hideInactive && !t.gameObject.activeSelf) continue;
			list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}
}
