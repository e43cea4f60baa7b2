// Stand-in for NGUI's UISpriteAnimation (the UI kit is not available here).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steps the sprite on this object through the atlas sprites named namePrefix..., in name
/// order, framesPerSecond times per second of game (or real) time.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	public bool ignoreTimeScale = false;

	UISprite mSprite;
	List<string> mNames = new List<string>();
	float mDelta = 0f;
	float mLastRealTime = 0f;
	int mIndex = 0;

	void Start()
	{
		mSprite = GetComponent<UISprite>();
		mNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			foreach (UIAtlas.Sprite sp in mSprite.atlas.spriteList)
			{
				if (sp != null && sp.name.StartsWith(namePrefix)) mNames.Add(sp.name);
			}
			mNames.Sort(string.CompareOrdinal);
		}
		mLastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = ignoreTimeScale ? now - mLastRealTime : Time.deltaTime;
		mLastRealTime = now;
		if (mSprite == null || mNames.Count < 2 || framesPerSecond <= 0) return;

		mDelta += delta;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mNames.Count)
			{
				if (!loop)
				{
					enabled = false;
					return;
				}
				mIndex = 0;
			}
			mSprite.spriteName = mNames[mIndex];
		}
	}
}
