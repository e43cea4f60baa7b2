/*
 * Copies a target's position every frame but scales its x by weight, so weight 0.5 moves half as
 * far horizontally.
 */
using UnityEngine;

public class FollowWeightTargetX : MonoBehaviour 
{
[HideInInspector]
	public Transform cachedTransform;

	public Transform targetTranform;
	
	public float weight;
	
	void Awake()
	{
		cachedTransform = transform;
	}
	
	void Update()
	{
		if (targetTranform != null)
		{
			cachedTransform.position = new Vector3(targetTranform.position.x * weight, targetTranform.position.y, targetTranform.position.z);	
		}
	}
}
