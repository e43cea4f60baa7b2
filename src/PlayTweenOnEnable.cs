using UnityEngine;

/// <summary>
/// Replays the tweens on this object from their start every time it is enabled.
/// </summary>
public class PlayTweenOnEnable : MonoBehaviour
{
	void OnEnable()
	{
		Reset();
		UITweener[] tweens = GetComponents<UITweener>();
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].Play(true);
		}
	}

	/// <summary>
	/// Puts every tween on this object back to its start without playing it.
	/// </summary>
	public void Reset()
	{
		UITweener[] tweens = GetComponents<UITweener>();
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].Reset();
		}
	}
}
