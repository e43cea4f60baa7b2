/*
 * Drives the battle camera rig. It hands a chosen actor or focus point to FollowTargetX for
 * horizontal tracking, pushes a shared 0..1 zoom value to the back, front and ground sub-cameras,
 * and starts or stops ShakeCamera, also in answer to the "ShakeBattleCamera" message. Zoom
 * requests only set a state, and Update advances that state each frame with real-time deltas,
 * easing toward a target and handing off to the next state. Manual horizontal moves stay within
 * limitPosX of centerX.
 */
using UnityEngine;

/// <summary>
/// Awake fetches FollowTargetX and the class uses it without null checks, so this attribute makes
/// sure the component exists.
/// </summary>
[RequireComponent(typeof(FollowTargetX))]
public class BattleCamera : IgnoreTimeScale
{
	[HideInInspector]
	public Transform cachedTransform;
	
	public PerspectiveCamera backCamera;
	public PerspectiveCamera frontCamera;
	public OrthographicCamera groundCamera;
	public OrthographicCamera skillOnCamera;
	public ShakeCamera shakeCamera;
	public XSUIState shakeCameraState;
	
	public float centerX = 0;
	public float moveSpeed = 0.1f;	
	public float limitPosX = 11f;	
		
	public float zoomSpeed = 2f;
	
	/// <summary>
	/// Local position captured in Awake; OnToCenter puts the rig back here.
	/// </summary>
	Vector3 savedCenterPos = new Vector3(0,0,0);
	
	private BattleActor currentTarget;
	private FollowTargetX followTarget;
	
	private State state;
	/// <summary>
	/// Zooming in drives this toward 0 and zooming out toward 1; Zoom clamps it to that range.
	/// </summary>
	private float zoomValue = 0f;
	private float zoomStayTimer = 0f;
	
	public FollowTargetX GetFollowTargetX()
	{
		return followTarget;
	
	}
	
	void Awake()
	{
		cachedTransform = transform;
		followTarget = GetComponent<FollowTargetX>();
		if (shakeCamera != null)
			shakeCamera.Stop();
			
			
		savedCenterPos = cachedTransform.localPosition;			
	}
		
	void OnEnable()
	{
		// The listener is added on enable and removed on disable, so a disabled camera leaves no
		// listener behind.
		Messenger<float, float>.AddListener("ShakeBattleCamera", PlayShake);
	}
	
	void OnDisable()
	{
		Messenger<float, float>.RemoveListener("ShakeBattleCamera", PlayShake);
	}
	
	enum State
	{
		Normal,
		ZoomInStay,
		ZoomIn,
		ZoomStay,
		ZoomOut
	}
	
	void Update()
	{
		float deltaTime = UpdateRealTimeDelta();
		
		switch(state)
		{
			case State.ZoomInStay:
				// Eases toward 0 and never leaves this state on its own; ZoomOut or another state
				// change ends it.
				zoomValue = Mathf.Lerp(zoomValue, 0f, deltaTime * zoomSpeed);
				
				SetZoomValue(zoomValue);
				break;
				
			case State.ZoomIn:
				// Aims at -0.1 rather than 0 so the ease crosses 0 in finite time; with zoomSpeed
				// 2 at 60 fps, t is about 0.033, which moves 1 to about 0.964 on the first frame.
				zoomValue = Mathf.Lerp(zoomValue, -0.1f, deltaTime * zoomSpeed);
				
				if (zoomValue < 0f)
				{
					zoomValue = 0f;
					zoomStayTimer = 0f;
					state = State.ZoomStay;
				}
				
				SetZoomValue(zoomValue);
				break;
				
			case State.ZoomStay:
				zoomStayTimer += deltaTime;
				
				// Holds the zoom for half a second of real time before easing back out.
				if (zoomStayTimer > 0.5f)
					state = State.ZoomOut;
				
				break;
				
			case State.ZoomOut:
				// Aims past 1 for the same reason, then clamps to 1 and returns to Normal.
				zoomValue = Mathf.Lerp(zoomValue, 1.1f, deltaTime * zoomSpeed);
				
				if (zoomValue > 1f)
				{
					zoomValue = 1f;
					state = State.Normal;
				}
				
				SetZoomValue(zoomValue);
				break;
		}
	}
	
	public void OnToCenter()
	{
		cachedTransform.localPosition = savedCenterPos;
		StopShake();
	}

	public void OnEnableFollowTarget(bool enable)
	{
		followTarget.enabled = enable;
	}
	
	/// <summary>
	/// A null target restores the saved X limits and either stops following or falls back to the
	/// focus point; an actor widens the limits so it can be followed anywhere.
	/// </summary>
	public void FollowTarget(BattleActor target)
	{
		backCamera.target = target;
		frontCamera.target = target;
		groundCamera.target = target;
		
		if (target == null)
		{
			followTarget.LockLimitX();
			
			if (followTarget.useFocusPoint == false)
			{
				followTarget.target = null;
				OnEnableFollowTarget(false);
			}
			else
			{
				OnEnableFollowTarget(true);
				followTarget.target = followTarget.focusPoint.transform;
			}
		}
		else
		{
			followTarget.UnlockLimitX();
			OnEnableFollowTarget(true);
			followTarget.target = target.cachedTransform;
		}
	}
	
	public void FollowTransformTarget(Transform target)
	{
	}
	
	public void PlayShake(float intensity = 0.2f, float decay = 2f)
	{
		shakeCamera.defaultIntensity = intensity;
		shakeCamera.shakeDecay = decay;
		shakeCamera.Play();
	}
	
	public void StopShake()
	{
		shakeCamera.shakeIntensity = 0f;
		shakeCamera.Stop();
	}
	
	public void ZoomIn()
	{
		state = State.ZoomInStay;
	}
	
	public void ZoomOut()
	{
		state = State.ZoomOut;
	}
	
	public void Zoom(float delta)
	{
		zoomValue += delta;
		if (zoomValue < 0f)
			zoomValue = 0f;
		if (zoomValue > 1f)
			zoomValue = 1f;
		SetZoomValue(zoomValue);
	}
	// PVP 때 좌우 움직이는것
	public void Move(float value)
	{		
		Vector3 pos = cachedTransform.localPosition;
		// Example: centerX 0, limitPosX 11, x 10, value 30 and moveSpeed 0.1 give 13, which is
		// clamped to 11.
		pos.x = Mathf.Clamp(pos.x + (value * moveSpeed), centerX + -limitPosX, centerX + limitPosX);
		cachedTransform.localPosition = pos;
		Debug.LogError("Move L: +" + value);
	}
	
	public void Refresh(float centerX)
	{
		this.centerX = centerX;
		
		// Starts from half of centerX in world space; for example, centerX 4 gives x 2, which lies
		// inside 4±11.
		Vector3 pos = new Vector3(centerX / 2,cachedTransform.position.y, cachedTransform.position.z);
		
		pos.x = Mathf.Clamp(pos.x, centerX + -limitPosX, centerX + limitPosX);
		cachedTransform.position = pos;
		Debug.LogError("cneter L: +" + centerX);
	}
	
	/// <summary>
	/// Each sub-camera maps the value between its own min and max settings.
	/// </summary>
	void SetZoomValue(float value)
	{
		backCamera.Zoom(zoomValue);
		frontCamera.Zoom(zoomValue);
		groundCamera.Zoom(zoomValue);
	}
}
