/*
 * Eases this transform's x toward the target's x each frame using real-time deltas, or back to the
 * x it had at Awake when there is no target. BattleCamera widens the X limits and later restores
 * them through UnlockLimitX and LockLimitX.
 */
using UnityEngine;

public class FollowTargetX : IgnoreTimeScale
{
	[HideInInspector]
	public Transform cachedTransform;
	
	public Transform target;
	public GameObject focusPoint;
	public float speed = 2.0f;
	public float limitMinX = -10.0f;	
	public float limitMaxX = 10.0f;	
	public bool useFocusPoint = false;
	public float orgX = 0;
	
	/// <summary>
	/// Saved limits that LockLimitX restores after UnlockLimitX has replaced them with ±9999.
	/// </summary>
	protected float tempLimitMinX = 0;
	protected float tempLimitMaxX = 0;
	
	void Awake()
	{
		cachedTransform = transform;
		orgX = transform.position.x;
		if (useFocusPoint)
			target = focusPoint.transform;
		
		tempLimitMinX = limitMinX;
		tempLimitMaxX = limitMaxX;
	}
	
	public void UnlockLimitX()
	{
		tempLimitMinX = limitMinX;
		tempLimitMaxX = limitMaxX;
		limitMinX = -9999f;
		limitMaxX = 9999f;
	}
	
	public void LockLimitX()
	{
		limitMinX = tempLimitMinX;
		limitMaxX = tempLimitMaxX;
	}
	
	void Update()
	{
		float deltaTime = UpdateRealTimeDelta();
		
		if (target != null)
		{
			// Each frame closes speed times delta of the remaining gap; 2 × 0.016 closes 3.2
			// percent.
			Vector3 pos = Vector3.Lerp(cachedTransform.position, new Vector3(target.position.x, cachedTransform.position.y, cachedTransform.position.z), deltaTime * speed);
			cachedTransform.position = new Vector3(pos.x, pos.y, pos.z);
		}
		else
		{
			cachedTransform.position = Vector3.Lerp(cachedTransform.position, new Vector3(orgX, cachedTransform.position.y, cachedTransform.position.z), deltaTime * speed);			
		}
	}
}
