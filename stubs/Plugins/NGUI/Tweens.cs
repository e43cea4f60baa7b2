// Stand-in for NGUI's TweenAlpha, TweenColor, TweenPosition and TweenRotation (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// Tweens the alpha of the first widget on this object or below it.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;
	float mAlpha = 1f;

	public float alpha
	{
		get
		{
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			return mWidget != null ? mWidget.alpha : mAlpha;
		}
		set
		{
			mAlpha = value;
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			if (mWidget != null) mWidget.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}

/// <summary>
/// Tweens the colour of the first widget on this object or below it.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mColor = Color.white;

	public Color color
	{
		get
		{
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			return mWidget != null ? mWidget.color : mColor;
		}
		set
		{
			mColor = value;
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			if (mWidget != null) mWidget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}
}

/// <summary>
/// Tweens the local position.
/// </summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>
/// Tweens the local rotation through Euler angles, so a target below the start (90 to -270)
/// turns the whole way round instead of taking the short path.
/// </summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 toForRotation;

	Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localRotation = Quaternion.Euler(Vector3.Lerp(from, toForRotation, factor));
	}
}
