/*
 * Maps a 0..1 zoom value onto orthographic size and local y for a battle camera. It can also
 * restore a saved position and size when the component is enabled or disabled.
 */
using UnityEngine;

public class OrthographicCamera : MonoBehaviour 
{
	[HideInInspector]
	public Transform cachedTransform;
	[HideInInspector]	
	private Camera cachedCamera;
	[HideInInspector]
	public BattleActor target;	
    public float defaultY = 0;
	public float zoomMinY = 0;	
	public float zoomMaxY;
	public float zoomMinSize;	
	public float zoomMaxSize;	
	public bool resetApply = false;
	public bool resetEnable = false;
	public Vector3 resetPosition;	
	public float resetSize;

	void Awake()
	{
		cachedTransform = transform;
		cachedCamera = camera;
	}
	
	void OnEnable()
	{
		// With resetApply set, resetEnable chooses whether the saved state is applied on enable
		// (true) or on disable (false).
		if (resetApply && resetEnable && cachedCamera != null)
		{
			transform.localPosition = resetPosition;
			cachedCamera.orthographicSize = resetSize;
		}
	}
	
	void OnDisable()
	{
		if (resetApply && !resetEnable && cachedCamera != null)
		{
			transform.localPosition = resetPosition;
			cachedCamera.orthographicSize = resetSize;
		}
	}
	
	public void Zoom(float value)
	{
		// A value of 0 gives the min size and 1 the max; 0.5 gives their midpoint.
		cachedCamera.orthographicSize = Mathf.Lerp(zoomMinSize, zoomMaxSize, value);

		Vector3 pos = cachedTransform.localPosition;
		pos.y = Mathf.Lerp(zoomMinY, zoomMaxY, value);
		cachedTransform.localPosition = pos;
	}
}
