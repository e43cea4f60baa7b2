using UnityEngine;

/// <summary>
/// Fades every widget under this object together: alpha (0 to 1, usually driven by an animation)
/// scales each widget's own alpha as it was when the component woke.
/// </summary>
public class UIPanelAlpha : MonoBehaviour
{
	public float alpha = 1f;

	private UIWidget[] widgets;
	private float[] baseAlphas;
	private float lastAlpha = -1f;

	void Awake()
	{
		widgets = GetComponentsInChildren<UIWidget>(true);
		baseAlphas = new float[widgets.Length];
		for (int i = 0; i < widgets.Length; i++)
		{
			baseAlphas[i] = widgets[i].color.a;
		}
	}

	void LateUpdate()
	{
		if (alpha == lastAlpha)
			return;
		lastAlpha = alpha;

		float a = Mathf.Clamp01(alpha);
		for (int i = 0; i < widgets.Length; i++)
		{
			if (widgets[i] == null)
				continue;
			Color c = widgets[i].color;
			c.a = baseAlphas[i] * a;
			widgets[i].color = c;
		}
	}
}
