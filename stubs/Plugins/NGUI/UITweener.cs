// Stand-in for NGUI's UITweener (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// Runs a factor from 0 to 1 (or back) over duration seconds of frame time, after delay, and
/// hands each step to OnUpdate. A finished tween disables itself and calls onFinished and
/// eventReceiver.callWhenFinished.
/// </summary>
public abstract class UITweener : IgnoreTimeScale
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay = 0f;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished = "";
	public OnFinished onFinished;
	public GameObject applyTarget;
	public bool doNotAutoRegister = false;

	protected float mStartTime = 0f;
	bool mStarted = false;
	float mFactor = 0f;
	int mDirection = 1;

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += (duration > 0f ? delta / duration : 1f) * mDirection;

		bool finished = false;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 2f - mFactor;
				mDirection = -1;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mDirection = 1;
			}
		}
		else if ((mDirection > 0 && mFactor >= 1f) || (mDirection < 0 && mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}

		Sample(mFactor, finished);

		if (finished)
		{
			// Disabled before the callbacks, so a callback may play the tween again.
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	/// <summary>
	/// Back to the start of the current direction; the delay applies again.
	/// </summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0 ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>
	/// Jumps to the end of the current direction without calling the finish callbacks.
	/// </summary>
	public void ResetToLast()
	{
		mStarted = false;
		mFactor = mDirection < 0 ? 0f : 1f;
		Sample(mFactor, true);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Finds or adds a T on go and starts it forward over duration seconds, once.
	/// </summary>
	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		UITweener tw = comp;
		tw.mStarted = false;
		tw.mFactor = 0f;
		tw.mDirection = 1;
		tw.duration = duration;
		tw.style = Style.Once;
		tw.enabled = true;
		return comp;
	}
}
