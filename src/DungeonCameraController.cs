/*
 * Keeps the dungeon camera at its target plus the axisPosition offset every frame. Coroutines
 * change that view for a while: a field-of-view zoom in and back out, a gate close-up that shakes
 * and then returns to the player, and two shake styles. Awake caches the starting field of view,
 * which OnEnable and the zoom restore. ShakeCameraKpro and CameraShake share isFreezed, so
 * ShakeCameraKpro starts no new circular shake while one is running.
 */
using UnityEngine;
using System.Collections;

public class DungeonCameraController : IgnoreTimeScale 
{
	[HideInInspector]
	public Transform cachedTransform;

	public Transform currentTarget;

	public float moveSpeed = 0.1f;

	public float limitPosX = 11f;

	public float zoomSpeed = 2f;

	public DungeonSystem dungeonSystem;

	public void SetTarget(Transform t)
	{
		currentTarget = t;
	}
	
	public Vector3 axisPosition = new Vector3();

	float zoomValue = 1.0f;
	
	float zoomStayTimer = 0;
	
	protected float currentFOV;

	void Awake()
	{
		currentFOV = camera.fieldOfView;
		cachedTransform = transform;
	}

	void Update()
	{
		// While a target is set, this overwrites the position every frame, so offsets from Move or
		// tweenShake last only until the next Update.
		if(currentTarget)
		{
			// 카메라 위치(boss or player) + 오프셋(axisPosition) 적용
			cachedTransform.position = new Vector3(axisPosition.x + currentTarget.position.x , axisPosition.y + currentTarget.position.y,axisPosition.z + currentTarget.position.z);
		}
	}

	public void OnEnable()
	{
		camera.fieldOfView = currentFOV;
	}
	
	public IEnumerator ZoomInAndOut(float zoom, float speed, float stopTime) 
	{
		camera.fieldOfView = currentFOV;
		
		//zoom in
		while (Mathf.Round(camera.fieldOfView) > Mathf.Round(zoom)) 
		{
			// Each frame covers a fraction deltaTime * speed of the remaining gap, so it slows
			// near the goal. For example, 60 toward 40 with speed 5 at 0.02-second steps goes 60,
			// 58, 56.2. Comparing rounded values lets the loop end once it is within rounding of
			// zoom, and it is skipped if zoom is not below the start.
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, zoom, Time.deltaTime * speed);
			
			yield return null;
		}
		
		////stay
		yield return new WaitForSeconds(stopTime);
		
		////zoom out
		while (Mathf.Round(camera.fieldOfView) < Mathf.Round(currentFOV)) 
		{
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, currentFOV, Time.deltaTime * speed);
			
			yield return null;
		}

		// Snaps to the exact cached value, which the rounded comparison stops short of.
		camera.fieldOfView = currentFOV;
	}
	
	//문턱 클로즈 업되는 효과와 함께 Camrea를 변경시킴
	public IEnumerator ChangeViewGateBlock(Transform door)
	{
		// Points the camera at the door for 1.8 seconds with a light shake, then targets the
		// player actor again; isFocusingGate is true for that span.
		isFocusingGate = true;
		
		Transform playTarget = currentTarget;
		currentTarget = door;
		
		ShakeCamera(1.8f, 0.1f);

		yield return new WaitForSeconds(1.8f);

		currentTarget = dungeonSystem.PlayerActor.transform;
		isFocusingGate = false;
	}

	//의도되지 않은 카메라 타겟 변경을 방지하기 위함.
	public void RestoreTargetByActor()
	{
        currentTarget = dungeonSystem.PlayerActor.transform;
	}

	public bool isFreezed = false;
    public bool isFocusingGate = false;

	public void ZoomIn()
	{
	}

	public void ZoomOut()
	{
	}

	public void Move(float value)
	{
		Vector3 pos = cachedTransform.position;
		// Shifts x by value times moveSpeed and keeps it within ±limitPosX; for example, 10.9 plus
		// 0.5 is clamped to 11.
		pos.x = Mathf.Clamp(pos.x + (value * moveSpeed), -limitPosX, limitPosX);
		cachedTransform.position = pos;
	}

	public void ShakeCamera()
	{
		StartCoroutine(tweenShake(1.0f, 1f));
	}

	public void ShakeCamera(float duration)
	{
		StartCoroutine(tweenShake(duration, 1f));
	}

	public void ShakeCamera(float duration, float strength)
	{
		StartCoroutine(tweenShake(duration, strength));
	}

	protected IEnumerator tweenShake(float duration, float strength)
	{
		Vector3 shakeMagnitude = Vector3.one * strength;
		float curTime = 0.0f;
		
		while ( curTime < duration )
		{
			Vector3 newVector;
			if (curTime > 0.0f)
			{
				newVector.x = Random.Range(-shakeMagnitude.x, shakeMagnitude.x);
				newVector.y = Random.Range(-shakeMagnitude.y, shakeMagnitude.y);
				newVector.z = Random.Range(-shakeMagnitude.z, shakeMagnitude.z);
			}
			else
			{
				// The first frame pushes the full strength on every axis. Later frames add a
				// random offset within the current magnitude.
				newVector = shakeMagnitude;
			}
			
			transform.position += newVector;
			yield return 0;
			
			curTime += Time.deltaTime;
			// Magnitude falls linearly to zero after one second regardless of duration, and stays
			// zero if duration is longer.
			shakeMagnitude = Vector3.one * Mathf.Max(0f, strength - (curTime * strength));
		}
	}

	public void ShakeCameraKpro(float startingShakeDistance, float decreasePercentage, float shakeSpeed, int numberOfShakes)
	{
		if(isFreezed == true)
		{
			Debug.LogWarning("Camera freezed.");
			return;
		}

		StartCoroutine(CameraShake(startingShakeDistance, decreasePercentage, shakeSpeed, numberOfShakes));
	}
	
	public IEnumerator CameraShake(float startingShakeDistance, float decreasePercentage, float shakeSpeed, int numberOfShakes)
	{
		Debug.LogError("333");
		// Held true until the shake ends, so ShakeCameraKpro refuses new shakes meanwhile; calling
		// CameraShake directly skips that check.
		isFreezed = true;
		float hitTime = Time.time;
		Vector3 originalPosition = transform.localPosition;
		int shake = numberOfShakes;
		float shakeDistance = startingShakeDistance;

		
		while(shake > 0)
		{
			// The offset traces a circle of radius shakeDistance in x and y. Once timer passes 2π
			// one circle is done, the clock restarts and the radius is scaled by
			// decreasePercentage. With shakeSpeed 2π each circle takes one second. A
			// numberOfShakes of zero or less skips the loop.
			float timer = (Time.time - hitTime) * shakeSpeed;
			float shakeS = (Mathf.Sin(timer) * shakeDistance);
			float shakeC = (Mathf.Cos(timer) * shakeDistance);
			
			transform.localPosition = new Vector3(originalPosition.x + shakeS, originalPosition.y + shakeC, transform.localPosition.z);
			
			if (timer > (Mathf.PI * 2))
			{
				hitTime = Time.time;
				shakeDistance = shakeDistance * decreasePercentage;
				shake--;
			}
			yield return null;
		}
		transform.localPosition = originalPosition;

		isFreezed = false;
	}
}
