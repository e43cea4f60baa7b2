using UnityEngine;

/// <summary>
/// Turns the object a full circle about axis, starting from its rotation at Awake, once per
/// duration; looping by default, so an enabled tween keeps spinning.
/// </summary>
public class TweenRotation360 : UITweener
{
	public Vector3 axis = Vector3.up;

	private Transform mTrans;
	private Quaternion mStart;

	void Awake()
	{
		mTrans = transform;
		mStart = mTrans.localRotation;
		style = Style.Loop;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		mTrans.localRotation = mStart * Quaternion.AngleAxis(factor * 360f, axis);
	}
}
