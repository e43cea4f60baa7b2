/*
 * Jitters this transform within a circle each LateUpdate while shakeIntensity is positive,
 * decaying it with scaled time. Play restarts the shake from defaultIntensity, and Stop sets it to
 * zero.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
	[HideInInspector]
	public Transform cachedTransform;
	
	private float defaultY = 0;
	
	public float defaultIntensity = 0.2f;
	public float shakeDecay = 2f;
	public float shakeIntensity = 0.2f;

	void Awake()
	{
		cachedTransform = transform;
		cachedTransform.localPosition = Vector3.zero;
		defaultY = 0;
	}
	
	void LateUpdate()
	{
		// y is reset every frame so offsets do not build up.
		cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x
													 , defaultY
													 , cachedTransform.localPosition.z);
		if (shakeIntensity > 0)
		{
			Vector2 pos = (Vector2)cachedTransform.localPosition;
			pos += Random.insideUnitCircle * shakeIntensity;
			cachedTransform.localPosition = new Vector3(pos.x
													   ,pos.y
													   ,cachedTransform.localPosition.z);
			
			// Intensity 0.2 with decay 2 ends the shake after 0.1 s.
			shakeIntensity -= shakeDecay * Time.deltaTime;
		}
		else
		{
			cachedTransform.localPosition = Vector3.zero;
		}
	}
	
	public void Play()
	{
		// The decay uses scaled time, so shakes are skipped while time is nearly stopped.
		if (Time.timeScale <= 0.1f)
			return;
		
		shakeIntensity = defaultIntensity;
	}
	
	public void Stop()
	{
		shakeIntensity = 0;
		
		if (cachedTransform != null)
			cachedTransform.localPosition = Vector3.zero;
	}
}
