using UnityEngine;

/// <summary>
/// Turns its object off a fixed time after it was enabled. Disabling the component stops the
/// count, so the object stays shown.
/// </summary>
public class AutoDeactiveTime : MonoBehaviour
{
	public float time = 1f;

	private float elapsedTime = 0f;

	void OnEnable()
	{
		elapsedTime = 0f;
	}

	void Update()
	{
		elapsedTime += Time.deltaTime;
		if (elapsedTime >= time)
		{
			elapsedTime = 0f;
			gameObject.SetActive(false);
		}
	}
}
