using UnityEngine;

/// <summary>
/// Keeps the particle system on this object running on real time: each frame it advances the
/// system by the real time the time scale held back, so effects still play during a slow-down
/// or a full stop.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class IgnoreTimeScaleParticle : MonoBehaviour
{
	private ParticleSystem ps;
	private float lastRealTime;

	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}

	void OnEnable()
	{
		lastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float realDelta = now - lastRealTime;
		lastRealTime = now;

		// Scaled time already moved the system by deltaTime; only the rest is added.
		float missing = realDelta - Time.deltaTime;
		if (ps != null && missing > 0f)
		{
			ps.Simulate(missing, true, false);
		}
	}
}
