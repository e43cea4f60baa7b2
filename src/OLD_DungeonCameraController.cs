/*
 * Drives a dungeon camera that, while the dungeon is playable, lets touch drags and pinches move
 * it, and otherwise eases it back to the current camera mode's offset from a target. Touch start
 * and end flip isReturnTargeting and reset the shared speed and time counters. Update then uses
 * those counters to ease both position and orthographic size. ZoomInAndOut briefly narrows the
 * field of view and restores the value captured in Initialize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OLD_DungeonCameraController : CameraController
{
	private const float DEF_ZOOM_SIZE = 4.0f;
	private const float MAX_ZOOM_SIZE = 10.0f;
	private const float ZOOM_ACCERATION = 0.1f;

	// 던전 시스템 ( config를 읽기 위해 가져옴 )
	public DungeonSystem dungeonSystem;
	// 메인 카메라 기본 위치로 돌아가기
	protected bool isReturnTargeting = false;
	protected float currentZoomSize = 0;
	protected float currentZoomSpeed = 0;
	protected float currentReturnTime = 0;
	// 이벤트 중 줌을 원복시키기 위한 변수
	protected float currentFOV = 0;

	protected override void Initialize()
	{
		base.Initialize();

		// fieldOfView 보정
		float[] curDist = camera.layerCullDistances;
		// currentFOV is the value ZoomInAndOut returns to after its pause.
		currentFOV = camera.fieldOfView;
		camera.layerCullDistances = curDist;

		// 카메라 박스
		cameraBoundary.x = -1000.0f;
		cameraBoundary.y = -1000.0f;
		cameraBoundary.width = 1000.0f;
		cameraBoundary.height = 1000.0f;
		currentCameraIndex = 0;

		currentZoomSize = DEF_ZOOM_SIZE;
		currentZoomSpeed = 0.0f;
		isReturnTargeting = true;
		currentReturnTime = 0.0f;
	}
	
	/// <summary>
	/// Mode index 0 uses the base zoom; other modes move along the forward vector flattened onto
	/// the ground. It reads touches 0 and 1, so it must only run while two touches are down.
	/// </summary>
	protected override void CamZoomming ()
	{		
		// 확대 / 축소
		if(isZoomInput == false)
			return;

		if(currentCameraIndex == 0)
		{
			base.CamZoomming();
			return;
		}
		
		// 우측 전방 값을 구한다.
		// 전진 값이 위, 아래로 가진 값을 zero화 시켜준다.
		Vector3 camRight = transform.forward;
		camRight.y = 0.0f;
		
		// 가속 종료 시
		lastFingerID = -1;
		
		float zoommingValue;
		
		Touch curPinchLeft = Input.GetTouch(0);
		Touch curPinchRight = Input.GetTouch(1);
		
		Vector2 preDistance = (curPinchLeft.position - curPinchRight.position);
		// currDistance is built from last frame's positions (position minus deltaPosition). The
		// subtraction below is then positive when fingers spread: 200 apart now against 180 before
		// gives +20, scaled by zoomDeltaCorrection.
		Vector2 currDistance = (curPinchLeft.position - curPinchLeft.deltaPosition) - (curPinchRight.position - curPinchRight.deltaPosition);
		zoommingValue = (preDistance.magnitude - currDistance.magnitude) * zoomDeltaCorrection;
			
		currentAcceleration += camRight.normalized * zoommingValue * zoommingAmplifier; 
		transform.Translate(currentAcceleration * Time.deltaTime, Space.World);

		CheckBoundary ();
	}
	
	protected override void CamPanning ()
	{
		// 드래그
        base.CamPanning();
	}
	
	public void MoveDefaultPosition()
	{
		Debug.Log("MoveDefaultPosition()");
		if(currentCameraIndex < 0)
			return;
		transform.position = cameraMode[currentCameraIndex].position;
	}
	
	/// <summary>
	/// Dragging only stops the return while the dungeon is playable; resetting the counters makes
	/// the zoom-out in Update start from rest.
	/// </summary>
	public override void OnTouchDragStart()
	{
		if(dungeonSystem != null && dungeonSystem.IsPlayable())
		{
			isReturnTargeting = false;
			currentReturnTime = 0.0f;
			currentZoomSpeed = 0.0f;
		}
	}
	
	public override void OnTourchEnd()
	{
		isReturnTargeting = true;
		currentReturnTime = 0.0f;
		currentZoomSpeed = 0.0f;
	}
	
	/// <summary>
	/// Zooms the in and out.
	/// </summary>
	/// <returns>The in and out.</returns>
	/// <param name="zoom">Zoom.</param>
	/// <param name="stopTime">Stop time.</param>
	/// <param name="speed">Speed.</param>
	public IEnumerator ZoomInAndOut(float zoom, float speed, float stopTime)
	{
		// Stops only copies that were started by name. The first loop does nothing when zoom is
		// not below the current field of view. Lerp with deltaTime*speed slows as it nears its
		// goal, so each loop ends once the rounded values meet.
		StopCoroutine("ZoomInAndOut");
		
		while(Mathf.Round(camera.fieldOfView) > Mathf.Round(zoom))
		{
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, zoom, Time.deltaTime * speed);
			yield return null;
		}
		
		yield return new WaitForSeconds(stopTime);
		while(Mathf.Round(camera.fieldOfView) < Mathf.Round(currentFOV))
		{
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, currentFOV, Time.deltaTime * speed);
			yield return null;
		}
	}
	
	public void SetTarget(Transform target)
	{
		if(currentCameraIndex < 0)
			return;
		
		Debug.Log("currentCameraIndex : " + currentCameraIndex.ToString());
		cameraMode[currentCameraIndex].target = target;
		
		this.target = target;
	}
	
	protected override void Update ()
	{
		InputProcess();
		
		// Outside play the return flag is forced on every frame, so the camera always heads back
		// to its target.
		if(dungeonSystem != null && dungeonSystem.IsPlayable())
		{
			// 이동
			AccelerationMoving();
			// 줌밍
			AccelerationZooming();
			// 속도 감소
			AccelerationDamping();
		}
		else
		{
			// 타게팅 리턴 무조건 켜기.
			isReturnTargeting = true;
		}
		
		if(currentCameraIndex >= 0 && target != null)
		{
			if(isReturnTargeting == true)
			{
				// 초기 줌인 상태에서 타겟이 가까워지면 줌인을 한다.
				Vector3 tempPosition;
				Vector3 tempTargetPosition;
				
				Vector3 temp = transform.localPosition;
				// The start point keeps the current x and z but already sits at the target height,
				// so only x and z ease.
				tempPosition = new Vector3(temp.x, cameraMode[currentCameraIndex].position.y + target.transform.position.y, transform.localPosition.z);
				tempTargetPosition = new Vector3(cameraMode[currentCameraIndex].position.x + target.transform.position.x,
					cameraMode[currentCameraIndex].position.y + target.transform.position.y, cameraMode[currentCameraIndex].position.z + target.transform.position.z);
				
				// Speed grows by 0.1 per second and is added to the blend each frame, so the blend
				// rises quadratically. At 60 fps it reaches the 1.0 clamp after about 34 frames,
				// roughly 0.6 s.
				currentZoomSpeed += ZOOM_ACCERATION * Time.deltaTime;
				currentReturnTime += currentZoomSpeed;
				currentReturnTime = Mathf.Clamp(currentReturnTime, 0.0f, 1.0f);
				transform.localPosition = Vector3.Lerp (tempPosition, tempTargetPosition, currentReturnTime);
				
				currentZoomSize = Mathf.Lerp(currentZoomSize, DEF_ZOOM_SIZE, currentReturnTime);
				camera.orthographicSize = currentZoomSize;
			}
			else
			{
				currentZoomSpeed += ZOOM_ACCERATION * Time.deltaTime;
				currentReturnTime += currentZoomSpeed;
				// currentReturnTime is not clamped here, but Mathf.Lerp clamps t, so the size
				// settles at MAX_ZOOM_SIZE.
				currentZoomSize = Mathf.Lerp(currentZoomSize , MAX_ZOOM_SIZE, currentReturnTime);
				camera.orthographicSize = currentZoomSize;
			}
		}
	}
}
