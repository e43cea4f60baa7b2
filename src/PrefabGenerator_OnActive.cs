using UnityEngine;
using System.Collections;

/// <summary>
/// Creates copies of prefab under this object when it is enabled: count copies, interval seconds
/// apart, after delay. With ignoreTimeScale the waits run on real time, so effects spawned during
/// a time stop still appear.
/// </summary>
public class PrefabGenerator_OnActive : MonoBehaviour
{
	public GameObject prefab;
	public int count = 1;
	public float delay = 0f;
	public float interval = 0f;
	public bool ignoreTimeScale = false;

	void OnEnable()
	{
		StartCoroutine(Generate());
	}

	IEnumerator Generate()
	{
		if (prefab == null)
			yield break;

		if (delay > 0f)
			yield return Wait(delay);

		for (int i = 0; i < count; i++)
		{
			if (i > 0 && interval > 0f)
				yield return Wait(interval);

			GameObject go = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
			go.transform.parent = transform;
			go.transform.localScale = prefab.transform.localScale;
			go.SetActive(true);
		}
	}

	object Wait(float seconds)
	{
		if (ignoreTimeScale)
			return StartCoroutine(WaitForRealSeconds(seconds));
		return new WaitForSeconds(seconds);
	}

	/// <summary>
	/// Real time, so the wait ends even while the time scale is 0.
	/// </summary>
	IEnumerator WaitForRealSeconds(float seconds)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < seconds)
		{
			yield return null;
		}
	}
}
