/*
 * Shakes this transform within a sphere after Play, decaying intensity with real-time deltas so it
 * still runs when the time scale is zero.
 */
using UnityEngine;

public class ShakeTransform : IgnoreTimeScale 
{
	[HideInInspector]
	public Transform cachedTransform;
	
	float shakeIntensity = 0;
	
	public float shakeDecay = 2f;
	
	void Awake()
	{
		cachedTransform = transform;
	}

	void LateUpdate() 
	{
		// Resetting first makes each frame's offset replace the previous one.
		cachedTransform.localPosition = Vector3.zero;
		
		if (shakeIntensity > 0)
		{
			float deltaTime = UpdateRealTimeDelta();
			
			cachedTransform.localPosition = cachedTransform.localPosition + (Random.insideUnitSphere * shakeIntensity);
			
			shakeIntensity -= shakeDecay * deltaTime;
		}
	}
	
	public void Play(float shakeIntensity)
	{
		this.shakeIntensity = shakeIntensity;
	}
}
