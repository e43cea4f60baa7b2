using UnityEngine;
using System.Collections;

/// <summary>
/// Full-screen fade. While the component is enabled the fade widget covers the screen; turning
/// the component off uncovers it. StartFadeIn uncovers the screen over fadeTime and disables the
/// component, StartFadeOut covers it and leaves the component enabled. Both run on real time and
/// can be yielded from a coroutine.
/// </summary>
public class FadeInOut : MonoBehaviour
{
	public UIWidget fadeWidget;
	public float fadeTime = 0.5f;

	void OnEnable()
	{
		SetAlpha(1f);
	}

	void OnDisable()
	{
		if (fadeWidget != null)
			fadeWidget.gameObject.SetActive(false);
	}

	public Coroutine StartFadeIn()
	{
		enabled = true;
		return StartCoroutine(Fade(1f, 0f, false));
	}

	public Coroutine StartFadeOut()
	{
		enabled = true;
		return StartCoroutine(Fade(0f, 1f, true));
	}

	IEnumerator Fade(float from, float to, bool keepEnabled)
	{
		float start = Time.realtimeSinceStartup;
		float ratio = 0f;
		while (ratio < 1f)
		{
			ratio = fadeTime > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - start) / fadeTime) : 1f;
			SetAlpha(Mathf.Lerp(from, to, ratio));
			yield return null;
		}
		enabled = keepEnabled;
	}

	void SetAlpha(float alpha)
	{
		if (fadeWidget == null)
			return;
		fadeWidget.gameObject.SetActive(true);
		Color c = fadeWidget.color;
		c.a = alpha;
		fadeWidget.color = c;
	}
}
