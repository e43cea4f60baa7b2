/*
 * Places a perspective sub-camera by interpolating its local position between zoomMin and zoomMax.
 */
using UnityEngine;

public class PerspectiveCamera : MonoBehaviour 
{
	[HideInInspector]
	public Transform cachedTransform;
	[HideInInspector]	
	public BattleActor target;	
	
	public Vector3 zoomMin;
	public Vector3 zoomMax;
	
	void Awake()
	{
		cachedTransform = transform;
	}
	
	public void Zoom(float value)
	{
		// Caches the transform here too in case Zoom runs before Awake.
		if (cachedTransform == null) cachedTransform = transform; 
		
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Lerp(zoomMin.x, zoomMax.x, value);
		pos.y = Mathf.Lerp(zoomMin.y, zoomMax.y, value);
		pos.z = Mathf.Lerp(zoomMin.z, zoomMax.z, value);
		cachedTransform.localPosition = pos;		
	}
}
