/*
 * Steers the LobbyCamera rig from outside it. Each frame it eases x toward a target object's x
 * plus an offset, or, after ReturnCameraToZero, toward 0 until within 0.1. Drag messages are
 * forwarded: horizontal drag moves the rig, vertical drag zooms it, and the mode becomes Free.
 */
using UnityEngine;


public class LobbyCameraController : MonoBehaviour
{
	//=============================================
	#region
	public enum EMode
	{
		Auto,
		Target,
		FindAutoTarget,
		Free
	}
	[HideInInspector]
	public EMode					cameraMode;
	
	GameObject						targetObject;
	float							offsetX;

	bool							returnZeroPositionMode;

	LobbyCamera						LobbyCamera;
	Camera							groundCamera;

	#endregion
	//=============================================
	
	//=============================================
	#region
	void Awake()
	{
		LobbyCamera = GetComponent<LobbyCamera>();
		// Requires a LobbyCamera on this object and a child named "Camera Ground".
		groundCamera = transform.Search("Camera Ground").GetComponent<Camera>();
	}

	void Update()
	{
		Vector3	pos;

		if (targetObject != null)
		{	
			pos = LobbyCamera.cachedTransform.transform.position;
			// Each frame covers a deltaTime * 2 fraction of the remaining gap, about 3.3% at 60
			// fps, giving an ease-out.
			pos.x = Mathf.Lerp(pos.x, targetObject.transform.position.x + offsetX, Time.deltaTime * 2);
			LobbyCamera.cachedTransform.transform.position = pos;
		}
		else
		{
			// Returning to zero runs only while no target is set, since the target branch takes
			// precedence.
			if (returnZeroPositionMode)
			{
				pos = LobbyCamera.cachedTransform.transform.position;
				pos.x = Mathf.Lerp(pos.x, 0.0f, Time.deltaTime * 2.5f);
				LobbyCamera.cachedTransform.transform.position = pos;
				if(Mathf.Abs(pos.x) < 0.1f)
				{
					returnZeroPositionMode = false;
				}
			}
		}
	}

	public void SetTargetObject(GameObject go, float offsetX)
	{
		targetObject = go;
		this.offsetX = offsetX;
	}

	public void ReturnCameraToZero()
	{
		// The target is cleared first because a set target would override the return to zero.
		SetTargetObject(null, 0.0f);
		returnZeroPositionMode = true;
	}

	public void SetPosition(Vector3 pos)
	{
		Vector3 cameraPos = LobbyCamera.cachedTransform.position;
		cameraPos.x = pos.x;
		LobbyCamera.cachedTransform.position = cameraPos;
	}

	void OnDrag(UIForwardEvents.ForwardMessage msg)
	{
		// msg.action must box a Vector2. The rig moves opposite to the horizontal drag, and
		// vertical drag is scaled by 0.01, so 50 units zoom by 0.5.
		Vector2 v2 = (Vector2)msg.action;
		cameraMode = EMode.Free;
		LobbyCamera.Move(-v2.x);
		LobbyCamera.Zoom(v2.y * 0.01f);
	}

	public void PlayZoomInOut()
	{
		LobbyCamera.PlayZoomInOut();
	}
	#endregion
	//=============================================
}
