using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a timed sequence when enabled: each entry turns its target on or off after its delay.
/// After the last entry the object turns itself off when DisableAtFinish is set, and then sends
/// finishedFuncName with this object to listenerFinished.
/// </summary>
public class Script_ObjectActiveSet : MonoBehaviour
{
	[System.Serializable]
	public class ActiveSet
	{
		public GameObject target;
		public bool active = true;
		public float delay = 0f;
	}

	public ActiveSet[] sets = new ActiveSet[0];
	public bool ignoreTimeScale = false;
	/// <summary>
	/// Extra time after the last entry before the sequence counts as finished.
	/// </summary>
	public float finishDelay = 0f;
	public bool DisableAtFinish = false;
	public GameObject listenerFinished;
	public string finishedFuncName = string.Empty;

	void OnEnable()
	{
		StartCoroutine(Play());
	}

	IEnumerator Play()
	{
		// Entries are applied in delay order, each measured from the enable.
		ActiveSet[] ordered = (ActiveSet[])sets.Clone();
		System.Array.Sort(ordered, (a, b) => a.delay.CompareTo(b.delay));

		float elapsed = 0f;
		foreach (ActiveSet set in ordered)
		{
			if (set.delay > elapsed)
			{
				yield return Wait(set.delay - elapsed);
				elapsed = set.delay;
			}
			if (set.target != null)
				set.target.SetActive(set.active);
		}

		if (finishDelay > 0f)
			yield return Wait(finishDelay);

		// Turned off before the listener hears of it, so the listener sees the object as finished.
		if (DisableAtFinish)
			gameObject.SetActive(false);

		if (listenerFinished != null && !string.IsNullOrEmpty(finishedFuncName))
			listenerFinished.SendMessage(finishedFuncName, gameObject, SendMessageOptions.DontRequireReceiver);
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
