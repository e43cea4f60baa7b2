// Stand-in for spine-unity's SkeletonAnimation component (not available here).
using Spine;
using UnityEngine;

public delegate void UpdateBonesDelegate(SkeletonAnimation skeletonAnimation);

/// <summary>
/// Draws nothing; keeps the skeleton, the animation on track 0 with its loop flag, the skin and the
/// time scale, and advances the animation state by frame time.
/// </summary>
public class SkeletonAnimation : MonoBehaviour
{
	/// <summary>
	/// The skeleton's data; none where the art is missing (the skeleton is then empty).
	/// </summary>
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public bool loop;
	public float timeScale = 1;

	public Skeleton skeleton;
	public Spine.AnimationState state;

	private string animationName;

	/// <summary>
	/// Setting a name plays it on track 0 with the current loop flag; an empty name clears the track.
	/// </summary>
	public string AnimationName
	{
		get
		{
			return animationName;
		}
		set
		{
			if (animationName == value)
			{
				return;
			}
			animationName = value;
			if (state == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(value))
			{
				state.ClearTrack(0);
			}
			else
			{
				state.SetAnimation(0, value, loop);
			}
		}
	}

	void Awake()
	{
		Reset();
	}

	/// <summary>
	/// Rebuilds the skeleton and state from the data, then applies the initial skin and the
	/// animation name.
	/// </summary>
	public void Reset()
	{
		SkeletonData skeletonData = skeletonDataAsset != null ? skeletonDataAsset.skeletonData : new SkeletonData();
		skeleton = new Skeleton(skeletonData);
		state = new Spine.AnimationState(skeletonData);
		if (!string.IsNullOrEmpty(initialSkinName))
		{
			skeleton.SetSkin(initialSkinName);
		}
		if (!string.IsNullOrEmpty(animationName))
		{
			state.SetAnimation(0, animationName, loop);
		}
	}

	void Update()
	{
		if (state != null)
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
