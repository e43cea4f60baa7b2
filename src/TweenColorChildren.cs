/*
 * Tweens the color of every UIWidget under applyTarget, or under this object if none is set.
 * Widgets are cached in Awake, the color setter pushes each value to them, and OnUpdate sets it to
 * a Lerp of from and to.
 */
using UnityEngine;

/// <summary>
/// Tween the object's color.
/// </summary>

[AddComponentMenu("NGUI/Tween/ColorChildren")]
public class TweenColorChildren : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	public bool ignoreAlpha = false;
	public bool includeInactive = false;

	Transform mTrans;
	UIWidget[] mWidgets;
	Color _color = Color.white;

	public Color color
	{
		get
		{
			return _color;
		}
		set
		{
			_color = value;

			// With ignoreAlpha each widget keeps its own alpha.
			if(this.ignoreAlpha)
			{
				if (mWidgets != null)
				{
					for (int i = 0, imax = mWidgets.Length; i < imax; ++i)
					{
						mWidgets[i].color = new Color(_color.r, _color.g, _color.b, mWidgets[i].color.a);
					}
				}
			}
			else
			{
				if (mWidgets != null)
				{
					for (int i = 0, imax = mWidgets.Length; i < imax; ++i)
					{
						mWidgets[i].color = _color;
					}
				}
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
        mStartTime = Time.realtimeSinceStartup + delay;
	}

	/// <summary>
	/// Find all necessary components.
	/// </summary>

	void Awake()
	{
		if (applyTarget == null)
			applyTarget = this.gameObject;

		// Cached once, so widgets added later are not tinted.
		mWidgets = applyTarget.GetComponentsInChildren<UIWidget>(this.includeInactive);
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished)
	{	
        float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
        // Nothing changes until delay seconds of real time have passed since OnEnable.
        if (Time.realtimeSinceStartup < mStartTime) return;
		color = Color.Lerp(from, to, factor);
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenColorChildren Begin (GameObject go, float duration, Color color)
	{
		TweenColorChildren comp = UITweener.Begin<TweenColorChildren>(go, duration);
		// The tween starts from the first widget's color, or the last set color if there are no
		// widgets. A duration of zero or less jumps straight to the end color and disables the
		// tween.
		comp.from = (comp.mWidgets != null && comp.mWidgets.Length > 0) ? comp.mWidgets[0].color : comp.color;
		comp.to = color;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
