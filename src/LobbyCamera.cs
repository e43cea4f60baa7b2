/*
 * Moves the lobby camera rig along x within ±limitPosX and drives one zoom value, kept between 0
 * and 1, onto three cameras. Zoom comes either from user deltas through Zoom or from a one-shot
 * animation: PlayZoomInOut eases to 0, holds for 0.5 s, then eases back to 1.
 */
using UnityEngine;

public class LobbyCamera : MonoBehaviour
{
	//=============================================
	#region
	enum State
	{
		Normal,
		ZoomIn,
		ZoomStay,
		ZoomOut
	}

	/// <summary>
	/// Set in Awake; LobbyCameraController moves the rig through it.
	/// </summary>
	[HideInInspector]
	public Transform	cachedTransform;
	
	public PerspectiveCamera		backCamera;
	public PerspectiveCamera		frontCamera;
	public OrthographicCamera		groundCamera;
	
	public float		moveSpeed			= 0.1f;
	
	public float		limitPosX			= 11.0f;

	public float		zoomSpeed			= 2.0f;

	public float		cameraSizeMin		= 2.0f;
	public float		cameraSizeMax		= 3.0f;
	
	State				state;

	float				zoomValue;

	float				zoomStayTimer;
	#endregion
	//=============================================

	//=============================================
	#region
	void Awake()
	{
		cachedTransform = transform;
	}

	void Update()
	{
		switch (state)
		{
		case State.ZoomIn :
			// The Lerp target lies past the bound, at -0.1 here and 1.1 below, so the value
			// crosses the bound in finite time and is snapped, instead of only approaching it.
			zoomValue = Mathf.Lerp(zoomValue, -0.1f, Time.deltaTime * zoomSpeed);	
			if (zoomValue < 0.0f)
			{
				zoomValue = 0.0f;
				zoomStayTimer = 0.0f;

				state = State.ZoomStay;
			}

			SetZoomValue(zoomValue);
			break;
		case State.ZoomStay :
			zoomStayTimer += Time.deltaTime;
			// The hold uses accumulated frame time; past 0.5 s the zoom-out starts.
			if (zoomStayTimer > 0.5f)
			{
				state = State.ZoomOut;
			}
			break;
		case State.ZoomOut :
			zoomValue = Mathf.Lerp(zoomValue, 1.1f, Time.deltaTime * zoomSpeed);	
			if (zoomValue > 1.0f)
			{
				zoomValue = 1.0f;

				state = State.Normal;
			}

			SetZoomValue(zoomValue);
			break;
		}
	}

	public void PlayZoomInOut()
	{
		// A request made while an animation is running is ignored.
		if (state == State.Normal)
		{
			state = State.ZoomIn;
		}
	}

	void SetZoomValue(float value)
	{
		backCamera.Zoom(zoomValue);
		frontCamera.Zoom(zoomValue);	
		groundCamera.Zoom(zoomValue);	
	}

	/// <summary>
	/// Clamps to 0..1; e.g. 0.95 plus a delta of 0.1 gives 1.0.
	/// </summary>
	public void Zoom(float delta)
	{
		zoomValue += delta;
		if (zoomValue < 0.0f)
			zoomValue = 0.0f;

		if (zoomValue > 1.0f)
			zoomValue = 1.0f;

		SetZoomValue(zoomValue);
	}

	public void Move(float value)
	{
		Vector3	pos = cachedTransform.position;
		// E.g. moveSpeed 0.1 and a value of 5 shift x by 0.5, and x never leaves -11..11 with the
		// default limit.
		pos.x = Mathf.Clamp(pos.x + value * moveSpeed, -limitPosX, limitPosX);
		cachedTransform.position = pos;
	}
	#endregion
	//=============================================
}
