using UnityEngine;

/// <summary>
/// Centers the draggable panel on the nearest child like UICenterOnChild, and when the spring
/// stops it keeps that child as centeredObject and sends functionName to target with the
/// panel's index (GetStartIndex, so a pooled inventory reports its line). UIManager fills
/// target and functionName ("OnFinishedDrag" + object name without "list").
/// </summary>
public class XSUICenterOnChild : UICenterOnChild
{
	public GameObject target;
	public string functionName = string.Empty;
	public bool doNotAutoRegister = false;

	private GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	void Awake()
	{
		onFinished = OnFinishedCenter;
	}

	void OnFinishedCenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null || drag.panel == null)
			return;

		mCenteredObject = FindCenteredChild(drag.panel);
		if (target != null && !string.IsNullOrEmpty(functionName))
		{
			target.SendMessage(functionName, drag.GetStartIndex(true), SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The active child nearest the centre of the panel's clip area.
	/// </summary>
	GameObject FindCenteredChild(UIPanel panel)
	{
		Transform pt = panel.cachedTransform;
		Vector4 clip = panel.clipRange;
		Vector3 center = new Vector3(clip.x, clip.y, 0f);

		GameObject closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy)
				continue;
			Vector3 p = pt.InverseTransformPoint(t.position);
			p.z = 0f;
			float d = (p - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = t.gameObject;
			}
		}
		return closest;
	}
}
