// Stand-in for NGUI's UIDraggablePanel, UIDragPanelContents, UICenterOnChild and SpringPanel (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// Scrolls the panel it sits on: moving the transform one way moves the clip area the other,
/// so the same content stays framed. scale says which axes scroll. Drags arrive as Press/Drag
/// from UIDragPanelContents; no input is read here.
/// </summary>
public class UIDraggablePanel : IgnoreTimeScale
{
	public bool disableDragIfFits = false;
	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public Vector3 originLocalPosition;
	public Vector4 originClipRange;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;

	bool mInitialized = false;
	bool mPressed = false;

	public UIPanel panel
	{
		get { return mPanel; }
	}

	public bool isDragging
	{
		get { return mPressed; }
	}

	/// <summary>
	/// Bounds of the content in the panel's local space, measured once until marked dirty (a
	/// window's OnEnable may ask before this panel's own Awake).
	/// </summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				Init();
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	/// <summary>
	/// With disableDragIfFits, dragging is allowed only when the content overflows the clip
	/// area on a scrolling axis.
	/// </summary>
	protected virtual bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			Vector4 clip = mPanel.clipRange;
			Bounds b = bounds;
			float hx = clip.z * 0.5f;
			float hy = clip.w * 0.5f;
			if (scale.x != 0f && (b.min.x < clip.x - hx || b.max.x > clip.x + hx)) return true;
			if (scale.y != 0f && (b.min.y < clip.y - hy || b.max.y > clip.y + hy)) return true;
			return false;
		}
	}

	public virtual void Awake()
	{
		Init();
	}

	public virtual void Start()
	{
		Init();
	}

	/// <summary>
	/// Takes the transform and panel, and keeps the first position and clip area as the
	/// origin; later calls change nothing.
	/// </summary>
	public void Init()
	{
		if (mInitialized) return;
		mInitialized = true;
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		originLocalPosition = mTrans.localPosition;
		if (mPanel != null) originClipRange = mPanel.clipRange;
	}

	/// <summary>
	/// Called after every move; subclasses that pool their rows refresh them here.
	/// </summary>
	public virtual void UpdateList()
	{
	}

	public virtual void MoveRelative(Vector3 relative)
	{
		mTrans.localPosition += relative;
		Vector4 clip = mPanel.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		mPanel.clipRange = clip;
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Puts the panel at pos, clipRange being how far it scrolled from the origin (x to the
	/// right, y downward).
	/// </summary>
	public virtual void MoveToPos(Vector3 pos, Vector2 clipRange)
	{
		mTrans.localPosition = pos;
		Vector4 clip = mPanel.clipRange;
		clip.x = originClipRange.x + clipRange.x;
		clip.y = originClipRange.y - clipRange.y;
		mPanel.clipRange = clip;
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Scrolls to a share of the content: x 0 shows its left edge and 1 its right, y 0 its top
	/// and 1 its bottom.
	/// </summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();

		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = mPanel.clipRange;
		float hw = clip.z * 0.5f;
		float hh = clip.w * 0.5f;
		float left = b.min.x + hw;
		float right = b.max.x - hw;
		float bottom = b.min.y + hh;
		float top = b.max.y - hh;
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= mPanel.clipSoftness.x;
			right += mPanel.clipSoftness.x;
			bottom -= mPanel.clipSoftness.y;
			top += mPanel.clipSoftness.y;
		}

		Vector3 pos = mTrans.localPosition;
		if (scale.x != 0f)
		{
			float cx = Mathf.Lerp(left, right, x);
			pos.x += clip.x - cx;
			clip.x = cx;
		}
		if (scale.y != 0f)
		{
			float cy = Mathf.Lerp(top, bottom, y);
			pos.y += clip.y - cy;
			clip.y = cy;
		}
		mTrans.localPosition = pos;
		mPanel.clipRange = clip;

		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>
	/// Back to the top left of the content.
	/// </summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>
	/// The grid cell at the panel's scroll offset from its origin; with adjustItemCenter, the
	/// nearest cell.
	/// </summary>
	public virtual int GetStartIndex(bool adjustItemCenter)
	{
		UIGrid grid = GetComponentInChildren<UIGrid>();
		if (grid == null) return 0;

		Vector3 offset = mTrans.localPosition - originLocalPosition;
		float distance = 0f;
		float cell = 0f;
		if (scale.x > 0f)
		{
			distance = -offset.x;
			cell = grid.cellWidth * grid.transform.localScale.x;
		}
		else if (scale.y > 0f)
		{
			distance = offset.y;
			cell = grid.cellHeight * grid.transform.localScale.y;
		}
		if (cell <= 0f) return 0;
		if (adjustItemCenter) distance += cell * 0.5f;
		return Mathf.Max(0, (int)(distance / cell));
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>
	/// Pulls the content back within the clip area, at once or by a spring; true when it had
	/// to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (scale.x == 0f) constraint.x = 0f;
		if (scale.y == 0f) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.000001f) return false;

		if (instant) MoveRelative(constraint);
		else SpringPanel.Begin(gameObject, mTrans.localPosition + constraint, 13f);
		return true;
	}

	/// <summary>
	/// No scroll bars are drawn here; recalculateBounds marks the content bounds for measuring
	/// again.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mCalculatedBounds = false;
	}

	/// <summary>
	/// A press starts a drag and stops any spring; the release recenters on a child (with a
	/// UICenterOnChild below) or restricts the content within bounds.
	/// </summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		mPressed = pressed;
		if (pressed)
		{
			DisableSpring();
			return;
		}
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null) center.Recenter();
		else RestrictWithinBounds(false);
	}

	public void Drag(Vector2 delta)
	{
		if (!mPressed || !shouldMove) return;
		Vector3 move = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
		if (move != Vector3.zero) MoveRelative(move);
	}
}

/// <summary>
/// Passes presses and drags on an item to the draggable panel it belongs to.
/// </summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}
}

/// <summary>
/// Springs the draggable panel above so that the active child nearest the clip centre sits in
/// the centre, then calls onFinished.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;

	void OnEnable()
	{
		Recenter();
	}

	public void Recenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null) return;
		UIPanel panel = drag.GetComponent<UIPanel>();
		if (panel == null) return;

		Transform pt = panel.cachedTransform;
		Vector4 clip = panel.clipRange;
		Vector3 center = new Vector3(clip.x, clip.y, 0f);

		Transform closest = null;
		float best = float.MaxValue;
		Transform myTrans = transform;
		for (int i = 0, imax = myTrans.childCount; i < imax; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 p = pt.InverseTransformPoint(t.position);
			p.z = 0f;
			float d = (p - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = t;
			}
		}
		if (closest == null) return;

		Vector3 offset = pt.InverseTransformPoint(closest.position) - center;
		if (drag.scale.x == 0f) offset.x = 0f;
		if (drag.scale.y == 0f) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(drag.gameObject, pt.localPosition - offset, 8f).onFinished = onFinished;
	}
}

/// <summary>
/// Moves a panel's local position to target over real time, the clip area following, then
/// disables itself and calls onFinished.
/// </summary>
public class SpringPanel : IgnoreTimeScale
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>
	/// How far the panel stands from the draggable panel's origin.
	/// </summary>
	public Vector3 offset
	{
		get
		{
			UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
			return transform.localPosition - (drag != null ? drag.originLocalPosition : Vector3.zero);
		}
	}

	void Update()
	{
		float delta = UpdateRealTimeDelta();
		Transform trans = transform;
		Vector3 before = trans.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		bool done = (after - target).magnitude < 0.01f;
		if (done) after = target;

		// Through the draggable panel, so the clip area and any pooled rows follow.
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null && drag.panel != null) drag.MoveRelative(after - before);
		else
		{
			trans.localPosition = after;
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				Vector4 clip = panel.clipRange;
				clip.x -= after.x - before.x;
				clip.y -= after.y - before.y;
				panel.clipRange = clip;
			}
		}

		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>
	/// Finds or adds the spring on go and starts it toward pos; any earlier onFinished is
	/// dropped.
	/// </summary>
	static public SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
