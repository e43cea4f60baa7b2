/*
 * Moves a camera over a ground plane from mouse or touch input, with inertia, pinch zoom, clamped
 * bounds, scripted moves, shakes and tweened switches between preset camera modes. Each Update
 * reads input to pan or pinch, applies any pending pan or MoveTo target, eases the zoom offset
 * along the view direction, then decays pan inertia, whose leftover becomes the next frame's pan
 * delta. CheckBoundary runs after each movement and clamps the un-zoomed position. isFreezed stops
 * input, and switches and CameraShake set it while they run.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Renvanix/Util/CameraController")]
public class CameraController : MonoBehaviour {
	public Transform target;

	protected const float speedCorrection = 0.05f;
	protected const float zoomSpeedCorrection = 10f;
	protected const float dampCorrection = 10f;
	protected const float zoomDeltaCorrection = 0.006f;
	protected const float accelerationDamp = 0.82f;
	protected const float draggingDamp = 0.65f;
	protected const float panningDeltaAmplifier = 7f;

	protected bool isSwitching = false;
	private IEnumerator switchRoutine;
	/// <summary>
	/// One preset mode: the pose and fov a switch tweens to, plus the target, input flags, boundary
	/// and callbacks applied around it.
	/// </summary>
	[System.Serializable]
	public class CameraInfo {
		public Transform target;
		public Vector3 position;
		public Vector3 rotation;
		public float fov;
		public Rect cameraBoundary;
		public bool isFreezed = false;
		public bool isMoveInput;
		public bool isZoomInput;
		public System.Action OnEnter = null;
		public System.Action OnLeave = null;
		
		public CameraInfo() {		}
		public CameraInfo(Vector3 _position, Vector3 _rotation, float? _fov, Transform _target, bool _isFreezed, bool _isMoveInput, bool _isZoomInput) {
			position = _position;
			rotation = _rotation;
			target = _target;
			isFreezed = _isFreezed;
			isMoveInput = _isMoveInput;
			isZoomInput = _isZoomInput;

			// A null fov means 60 degrees.
			fov = _fov == null ? 60f : _fov.Value;
		}

	}
	/// <summary>
	/// Initialize applies index 0 and tweenSwitch applies the others; currentCameraIndex stays -1
	/// when the array is null or empty.
	/// </summary>
	public CameraInfo[] cameraMode;
	public int currentCameraIndex = -1;
	protected int targetCameraIndex = -1;
	public float moveValue = 1f;
	public float zoomValue = 1f;
	public float accelerationValue = 20f;

	protected float moveSpeed = 0f;
	protected float zoommingSpeed = 0f;
	protected float accelerationSpeed = 0f;

	public float minZoomDistance = 55f;
	public float maxZoomDistance = 55f;
	/// <summary>
	/// Used as min and max corners, not position and size: x and width bound world x, y and height
	/// bound world z, so the default allows -1000 to 1000 on both.
	/// </summary>
	public Rect cameraBoundary = new Rect(-1000, -1000, 1000, 1000);
	protected Vector3 currentAcceleration, currentPanningDelta;
	protected float currentZoomDelta, targetZoomDistance, zoommingAmplifier = 80f;
	/// <summary>
	/// Offset along the view direction from the un-zoomed position; positive values have moved the
	/// camera forward.
	/// </summary>
	public float currentZoomDistance;

	/// <summary>
	/// Vector3.zero means no pending MoveTo, so a target at the world origin counts as none.
	/// </summary>
	protected Vector3 targetMovePosition = Vector3.zero;
	protected bool isForceMoveTo = false;

	public bool isFreezed = false;
	public bool isMoveInput = true;
	public bool isZoomInput = true;

	protected float currentZoomRatio = 0f;

	public bool bMouseDown = false;
	protected bool bMousePressed = false;
	public int lastFingerID = -1;
	public Vector2 mouseMoveDelta;
	public Vector2 currentMousePos, lastMousePos;
	private bool doDragThreshold;

	protected virtual void Initialize() {
		if(cameraMode != null && cameraMode.Length > 0) {
			currentCameraIndex = 0;
			target = cameraMode[currentCameraIndex].target;
			transform.position = cameraMode[currentCameraIndex].position;
			transform.rotation = Quaternion.Euler(cameraMode[currentCameraIndex].rotation);
			camera.fov = cameraMode[currentCameraIndex].fov;
			isFreezed = cameraMode[currentCameraIndex].isFreezed;
			isMoveInput = cameraMode[currentCameraIndex].isMoveInput;
			isZoomInput = cameraMode[currentCameraIndex].isZoomInput;
			if(cameraMode[currentCameraIndex].OnEnter != null)
				cameraMode[currentCameraIndex].OnEnter();
		}
		// With the defaults (moveValue 1, accelerationValue 20, zoomValue 1) these give 0.05, 1,
		// 10 and an amplifier of 80.
		moveSpeed = moveValue * speedCorrection;
		accelerationSpeed = accelerationValue * speedCorrection;
		zoommingSpeed = zoomValue * zoomSpeedCorrection;
		zoommingAmplifier *= zoomValue;
	}

	protected virtual void OnEnable() {
	}

	// Use this for initialization
	protected void Awake () {
	}

	protected void Start() {
		Initialize();
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		// Order matters: AccelerationMoving consumes the inertial delta that AccelerationDamping
		// left at the end of the previous frame.
		InputProcess();
		AccelerationMoving();
		AccelerationZooming();
		AccelerationDamping();
	}

	public virtual void OnTouchDragStart() {
	}

	public virtual void OnTouchDragging() {
	}

	public virtual void OnTouchStart() {
	}

	public virtual void OnTourchEnd() {
	}

	protected void CheckBoundary() {
		Vector3 pos =  transform.position;
		// Subtracting the zoom offset gives the position without zoom, so bounds hold at any zoom;
		// each clamp adds the offset back.
		Vector3 zoomDelta = transform.forward * currentZoomDistance;
		Vector3 destinationPos = pos - zoomDelta;
		if(destinationPos.x < cameraBoundary.x) {
			pos.x = cameraBoundary.x + zoomDelta.x;
		} else if (destinationPos.x > cameraBoundary.width) {
			pos.x = cameraBoundary.width + zoomDelta.x;
		}

		if(destinationPos.z < cameraBoundary.y) {
			pos.z = cameraBoundary.y + zoomDelta.z;
		} else if (destinationPos.z > cameraBoundary.height) {
			pos.z = cameraBoundary.height + zoomDelta.z;
		}
		transform.position = pos;
	}

	protected virtual void CamZoomming() {
		if(!isZoomInput) return;

		// Pinching cancels inertia and clears lastFingerID, so single-touch deltas are zeroed
		// while the first touch's fingerId differs from -1, until a new press records it.
		currentAcceleration = Vector3.zero;
		lastFingerID = -1;
		float deltaMagnitudeDiff;

		Touch touchZero = Input.GetTouch(0);
		Touch touchOne = Input.GetTouch(1);

		Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
		Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

		float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
		float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

		// Spreading the fingers makes this negative and raises targetZoomDistance: with zoomValue
		// 1, a 10 pixel spread gives -0.06 * 80, moving the target 4.8 forward.
		deltaMagnitudeDiff = (touchDeltaMag - prevTouchDeltaMag) * -zoomDeltaCorrection;

		targetZoomDistance -= deltaMagnitudeDiff * zoommingAmplifier;
		targetZoomDistance = Mathf.Clamp(targetZoomDistance, -minZoomDistance, maxZoomDistance);
	}

	protected virtual void CamPanning() {
		if(!isMoveInput) return;

		// Forward is flattened so drags move over the ground. Because InputProcess flips screen y,
		// dragging down moves forward, and x is negated so the scene follows the pointer.
		Vector3 forward = transform.forward;
		forward.y = 0f;
		currentPanningDelta = new Vector3(forward.normalized.x, 0f, forward.normalized.z) * mouseMoveDelta.y +
							  transform.right * -mouseMoveDelta.x;
		currentPanningDelta *= moveSpeed;
		// A drag starts only once one frame's scaled delta passes moveSpeed * 10. With moveValue
		// 1, a purely vertical drag needs dy² * 0.0025 > 0.5, over about 14 pixels. After that
		// every nonzero delta pans until the next press re-arms the threshold.
		if(currentPanningDelta.sqrMagnitude > moveSpeed * 10f && !doDragThreshold) {
			doDragThreshold = true;
			currentAcceleration += (currentPanningDelta) * panningDeltaAmplifier * currentZoomRatio;
			transform.Translate(currentPanningDelta, Space.World);
			CheckBoundary();
			OnTouchDragStart();
		} else if (doDragThreshold) {
			currentAcceleration += (currentPanningDelta) * panningDeltaAmplifier * currentZoomRatio;
			transform.Translate(currentPanningDelta, Space.World);
			CheckBoundary();
			OnTouchDragging();
		}
	}

	protected void AccelerationDamping() {
		// Inertia decays faster while pressed (0.65) than after release (0.82), and is zeroed once
		// its squared length drops below damp * 10, that is 6.5 or 8.2.
		float damp = !bMouseDown ? accelerationDamp : draggingDamp;
		if(currentAcceleration != Vector3.zero) {
			currentAcceleration *= damp;
			if(currentAcceleration.sqrMagnitude < damp * dampCorrection) {
				currentAcceleration = Vector3.zero;
			}
			// After release, the leftover acceleration becomes the next frame's pan delta, scaled
			// by frame time.
			if(!bMouseDown)
				currentPanningDelta = (currentAcceleration) * accelerationSpeed * Time.deltaTime;
		} else if(currentPanningDelta != Vector3.zero){
			currentPanningDelta = Vector3.zero;
		}
	}

	protected void AccelerationMoving() {
		// Inertial panning takes precedence; a MoveTo target advances only in frames without it.
		if(!bMouseDown && currentPanningDelta != Vector3.zero) {
			transform.Translate(currentPanningDelta, Space.World);
			currentPanningDelta = Vector3.zero;
		} else if(targetMovePosition != Vector3.zero && targetMovePosition != transform.position) {
			Vector3 d = targetMovePosition - transform.position;
			// Within about 0.32 units (squared distance 0.1), the camera snaps to the target and
			// the request is cleared.
			if(d.sqrMagnitude < 0.1f) {
				if(!isForceMoveTo) {
					targetMovePosition.y = transform.position.y;
				}
				transform.position = targetMovePosition;
				targetMovePosition = Vector3.zero;
				isForceMoveTo = false;
			} else {
				if(!isForceMoveTo) {
					targetMovePosition.y = transform.position.y;
				}
				// With accelerationValue 20, each step covers 10 * deltaTime of the remaining gap,
				// about one sixth per frame at 60 fps.
				transform.position = Vector3.Lerp(transform.position, targetMovePosition, Time.deltaTime * accelerationSpeed * 10f);
			}
		} else {
			return;
		}
		CheckBoundary();
	}

	protected void AccelerationZooming() {
		float of = currentZoomDistance;
		// Eases toward targetZoomDistance, then moves along forward by only this frame's change,
		// so currentZoomDistance keeps tracking the total offset.
		currentZoomDistance = Mathf.Lerp(currentZoomDistance, targetZoomDistance, Time.deltaTime * zoommingSpeed);
		currentZoomDelta = currentZoomDistance - of;
		transform.Translate(transform.forward * currentZoomDelta, Space.World);
		CheckBoundary();
	}

	public void ZoomTo(float zoomDistance) {
		// Uses the same range as pinching, -minZoomDistance to maxZoomDistance; both default to
		// 55.
		targetZoomDistance = Mathf.Clamp(zoomDistance, -minZoomDistance, maxZoomDistance);
	}

	public void MoveTo(Vector3 position) {
		targetMovePosition = position;
		// MoveTo keeps the camera's current height, while ForceMoveTo also moves to the given y.
		targetMovePosition.y = transform.position.y;
		isForceMoveTo = false;
	}

	public void ForceMoveTo(Vector3 position) {
		targetMovePosition = position;
		isForceMoveTo = true;
	}

	public void ShakeCamera() {
		StartCoroutine(tweenShake(1f, 1f));
	}

	public void ShakeCamera(float duration) {
		StartCoroutine(tweenShake(duration, 1f));
	}

	public void ShakeCamera(float duration, float strength) {
		StartCoroutine(tweenShake(duration, strength));
	}

	/// <summary>
	/// Strength falls off linearly with elapsed time and reaches zero at one second whatever the
	/// duration. Each offset replaces the previous one, and the last is removed at the end.
	/// </summary>
	protected IEnumerator tweenShake(float duration, float strength) {
		Vector3 shakeMagnitude = Vector3.one * strength;
		Vector3 lastOffset = Vector3.zero;
		float curTime = 0f;
		while(curTime < duration) {
			Vector3 newVector;
			if(curTime > 0f) {
				newVector.x = UnityEngine.Random.Range(-shakeMagnitude.x, shakeMagnitude.x);
				newVector.y = UnityEngine.Random.Range(-shakeMagnitude.y, shakeMagnitude.y);
				newVector.z = UnityEngine.Random.Range(-shakeMagnitude.z, shakeMagnitude.z);
			} else {
				newVector = shakeMagnitude;
			}
			// Only the change in offset is applied, so movement made elsewhere during the shake is
			// kept.
			transform.position += newVector - lastOffset;
			lastOffset = newVector;
			yield return 0;
			curTime += Time.deltaTime;
			shakeMagnitude = Vector3.one * Mathf.Max(0f, strength - curTime * strength);
		}
		transform.position -= lastOffset;
	}

	public void ShakeCameraKpro(float startingShakeDistance, float decreasePercentage, float shakeSpeed, int numberOfShakes) {
		if(isFreezed) {
			Debug.LogWarning("Camera freezed.");
			return;
		}
		StartCoroutine(CameraShake(startingShakeDistance, decreasePercentage, shakeSpeed, numberOfShakes));
	}

	public IEnumerator CameraShake(float startingShakeDistance, float decreasePercentage, float shakeSpeed, int numberOfShakes) {
		// isFreezed blocks input, and a second ShakeCameraKpro call, until the shake ends.
		isFreezed = true;
		float hitTime = Time.time;
		
		Vector3 originalPosition = transform.localPosition;
		int shake = numberOfShakes;
		float shakeDistance = startingShakeDistance;
		while(shake > 0) {
			float timer = (Time.time - hitTime) * shakeSpeed;
			float shakeS = Mathf.Sin(timer) * shakeDistance;
			float shakeC = Mathf.Cos(timer) * shakeDistance;
			
			transform.localPosition = new Vector3(originalPosition.x + shakeS, originalPosition.y + shakeC, transform.localPosition.z);
			// Each shake is one circle of radius shakeDistance in local x and y. When timer passes
			// 2π, the clock restarts and the radius is scaled by decreasePercentage. With
			// shakeSpeed 10, a circle lasts about 0.63 seconds.
			if(timer > Mathf.PI * 2f)
			{
				hitTime = Time.time;
				shakeDistance *= decreasePercentage; // shakeDistance 줄이기
				shake--;
			}
			yield return null;
			
		}
		/// for the final shake, make the transform shake pan stop in the neutral position
		transform.localPosition = originalPosition;
		isFreezed = false;
	}

	public void SwitchNextCamera() {
		// Wraps past the last mode to 0; from the initial -1 it also gives 0.
		int nextIndex = (int)Mathf.Repeat((currentCameraIndex + 1), cameraMode.Length);
		SwitchCamera(nextIndex, 0.7f);
	}
	/// <summary>
	/// Moves the camera to the camera mode at the given index.
	/// </summary>
	/// <param name="targetIndex">Target index.</param>
	/// <param name="duration">Duration.</param>
	public void SwitchCamera(int targetIndex, float duration) {
		// Ignores requests for the current mode or for the one already being tweened to.
		if(targetIndex == currentCameraIndex || targetIndex == targetCameraIndex) {
			return;
		}

		if(cameraMode.Length > targetIndex && cameraMode[targetIndex] != null) {
			if(isSwitching) {
				// The earlier switch is stopped through its IEnumerator before the new one starts.
				StopCoroutine(switchRoutine);
			} else {
				isSwitching = true;
			}
			targetCameraIndex = targetIndex;
			// The IEnumerator is kept so a later switch can stop this one; the new tween starts
			// from wherever the camera then is.
			switchRoutine = tweenSwitch(cameraMode[targetCameraIndex], duration);
			StartCoroutine(switchRoutine);
		}
	}

	protected IEnumerator tweenSwitch(CameraInfo target, float duration) {

		// camera switch initialize
		CameraInfo orgCamInfo = new CameraInfo(transform.position, transform.rotation.eulerAngles, 
		                                       camera.fov, null, isFreezed, isMoveInput, isZoomInput);
		// OnLeave and OnEnter both fire as the tween begins, not when it ends.
		if(cameraMode[currentCameraIndex].OnLeave != null)
			cameraMode[currentCameraIndex].OnLeave();
		if(target.OnEnter != null)
			target.OnEnter();
		// Input stays frozen for the whole tween; the target mode's isFreezed replaces it at the
		// end.
		isFreezed = true;
		
		for(float rate = 0f; rate < duration; rate += Time.deltaTime) {
			// Vector3.Slerp interpolates direction and length about the world origin, so the path
			// can arc instead of running straight.
			transform.position = Vector3.Slerp(orgCamInfo.position, target.position, rate / duration);
			// Rotations are slerped as quaternions, so the camera takes the shortest turn.
			transform.rotation = Quaternion.Slerp(Quaternion.Euler(orgCamInfo.rotation), Quaternion.Euler(target.rotation), rate / duration);
			camera.fov = Mathf.Lerp(orgCamInfo.fov, target.fov, rate / duration);
			yield return 0;
		}
		// The loop stops short of rate == duration, so the final pose is set exactly here.
		transform.position = target.position;
		transform.rotation = Quaternion.Euler(target.rotation);
		camera.fov = target.fov;

		// camera switch variables set
		isSwitching = false;
		currentCameraIndex = targetCameraIndex;
		this.target = target.target;
		isFreezed = target.isFreezed;
		isMoveInput = target.isMoveInput;
		isZoomInput = target.isZoomInput;
		cameraBoundary = target.cameraBoundary;
		// The new pose becomes the un-zoomed position, so both zoom values restart at 0.
		currentZoomDistance = targetZoomDistance = 0f;
	}

	protected void InputProcess () {
		if(isFreezed)
			return;
		
		currentMousePos = Input.mousePosition;
		// Screen y is flipped so it grows downward; the panning directions depend on this.
		currentMousePos.y = Screen.height - Input.mousePosition.y;

		mouseMoveDelta = Vector2.zero;
		
		if(!bMouseDown && Input.GetMouseButton(0)) {
			bMouseDown = true;
			lastMousePos = currentMousePos;
			// Remembering the first touch's finger id lets later frames ignore the delta when a
			// different finger has become touch 0.
			lastFingerID = (Input.touchCount > 0) ? Input.GetTouch (0).fingerId : -1;
			// A new press cancels inertia and re-arms the drag threshold.
			currentAcceleration = Vector3.zero;
			doDragThreshold = false;

			OnTouchStart();
		}

		if(bMouseDown) {
			if(Input.touchCount > 0) {
				mouseMoveDelta = lastFingerID != Input.GetTouch (0).fingerId ? Vector2.zero : (currentMousePos - lastMousePos);
			} else {
				mouseMoveDelta = currentMousePos - lastMousePos;
			}
		}
		
		// In the frame of release, releasing takes precedence over pinch and pan; two or more
		// touches zoom instead of panning.
		if(bMouseDown && !Input.GetMouseButton(0)) {
			bMouseDown = false;

			OnTourchEnd();
		} else if(Input.touchCount > 1) {
			CamZoomming();
		} else if (mouseMoveDelta.x != 0f || mouseMoveDelta.y != 0f) {
			CamPanning();
		}

		// Stored every frame, zoom frames included, so each delta covers one frame's movement.
		lastMousePos = currentMousePos;
	}
}
