/*
 * Base for objects reached by BattleCameraController's tap raycast; Touch does nothing here.
 */
using UnityEngine;

public class Touchable : MonoBehaviour 
{
	public virtual void Touch (Vector3 screenPoint)
	{
	}
}
