// Stand-in for NGUI's IgnoreTimeScale (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// Base for components that measure time in real (unscaled) seconds, so they keep running while
/// the game is paused or slowed.
/// </summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mTimeStart;
	bool mTimeStarted;

	protected virtual void OnEnable()
	{
		mTimeStarted = true;
		mTimeStart = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Real seconds since the previous call (or since the component was enabled); 0 on the very
	/// first call when OnEnable was hidden by a subclass.
	/// </summary>
	protected float UpdateRealTimeDelta()
	{
		float time = Time.realtimeSinceStartup;
		float delta = mTimeStarted ? Mathf.Max(0f, time - mTimeStart) : 0f;
		mTimeStarted = true;
		mTimeStart = time;
		return delta;
	}
}
