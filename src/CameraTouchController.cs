/*
 * Pans and pinch-zooms a camera using a pivot that Start creates at the origin with the camera's
 * yaw and makes the camera's parent. One-finger drags translate the pivot in its own space;
 * two-finger pinches change desiredDistance. Each LateUpdate first glides the pivot by decaying
 * momentum and eases the camera's distance behind it, then reads touches.
 */
using UnityEngine;

public class CameraTouchController : MonoBehaviour {
	public new Camera camera;
	public bool isFreezed = false;
	
	protected Transform target;
	protected float currentDistance, desiredDistance, orgDistance;
	protected Vector3 moveDelta, moveMomentum, position;
	protected System.Action OnDrag, OnZoom;
	protected Rect cameraBoundary = new Rect(-15, -15, 15, 15);

	// Controller attributes
	protected float moveSpeed = 1f;
	protected float moveFriction = 0.9f;
	protected float curDistance = 75f;
	protected float maxDistance = 125f;
	protected float minDistance = 30f;
	protected float zoomRate = 0.2f;
	protected float zoomDampening = 10.0f;
	protected int currentZoomRatio = 100; // 0 ~ 100(max)%

	/// <summary>
	/// Clamps the pivot, not the camera. The Rect holds min and max: x and width for world x, y and
	/// height for world z, -15 to 15 by default.
	/// </summary>
	protected virtual void CheckBoundary() {
		Vector3 pos = target.position;
		if(pos.x < cameraBoundary.x) {
			pos.x = cameraBoundary.x;
		} else if(pos.x > cameraBoundary.width) {
			pos.x = cameraBoundary.width;
		}
		
		if(pos.z < cameraBoundary.y) {
			pos.z = cameraBoundary.y;
		} else if(pos.z > cameraBoundary.height) {
			pos.z = cameraBoundary.height;
		}
		target.position = pos;
	}

	// mouse movement (accelerator, zooming, )
	// touch movement (accelerator, zooming, )

	protected virtual void CamZoommingTouch() {
		moveMomentum = Vector3.zero;

		Touch touchZero = Input.GetTouch(0);
		Touch touchOne = Input.GetTouch(1);
		
		Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
		Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
		
		float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
		float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
		
		float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;
		
		// The change scales with distance: spreading 50 pixels at distance 100 gives 50 * 0.2 *
		// 100 * 0.01 = 10, bringing it to 90, within 30 to 125.
		desiredDistance -= deltaMagnitudeDiff * zoomRate * Mathf.Abs(desiredDistance) * 0.01f;
		desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);
	}

	protected virtual void CamPanningTouch() {
		moveMomentum = Vector3.zero;
		
		// Negating the finger delta makes the scene follow the finger, and translating the yawed
		// pivot makes drags follow the camera heading.
		moveDelta = new Vector3(-Input.GetTouch (0).deltaPosition.x, 0.0f, -Input.GetTouch (0).deltaPosition.y);
		moveMomentum = moveDelta * moveSpeed * 0.01f;
		// Translates only when the raw squared delta exceeds 500, about 22 pixels in one frame;
		// the momentum is kept either way.
		if(moveDelta.sqrMagnitude > 500) {
			target.Translate(moveMomentum);
			CheckBoundary();
		}
	}

	protected virtual void CamPanningMouse() {
		if(Input.GetMouseButton(0)) {
			moveMomentum = Vector3.zero;
			
			moveDelta = new Vector3(-Input.GetAxis("Mouse X"), 0.0f, -Input.GetAxis("Mouse Y"));
			moveMomentum = moveDelta * moveSpeed * 0.3f;
			if(moveDelta.sqrMagnitude > 0.2f) {
				target.Translate(moveMomentum);
				CheckBoundary();
			}
		}
	}

	protected virtual void CamZoommingMouse() {
		moveMomentum = Vector3.zero;
		
		float diff = Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime;
		desiredDistance -= diff * zoomRate * 200 * Mathf.Abs(desiredDistance);
		desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);
	}

	public virtual void SetNormalMode() {
		OnDrag = CamPanningTouch;
		OnZoom = CamZoommingTouch;
	}
	
	public virtual void Initialize() {
		SetNormalMode();
	}

	public virtual void CameraUpdate() {
		if(moveMomentum.sqrMagnitude > 0.2f) {
			// Each frame keeps moveFriction times the zoom percentage, so at ratio 48 the momentum
			// shrinks to 0.9 * 0.48 = 0.432 of itself.
			moveMomentum *= moveFriction * currentZoomRatio * 0.01f;
			target.Translate(moveMomentum);
			CheckBoundary();
		} else {
			moveMomentum = Vector3.zero;
		}
		
		if(Mathf.Abs(desiredDistance - currentDistance) > 0.1f) {
			currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * zoomDampening);
			position = target.position - (transform.forward * currentDistance);
			transform.position = position;
			// Maps distance to 1 to 101: with limits 30 and 125, distance 75 gives (45 / 95) * 100
			// = 47, plus 1 = 48.
			currentZoomRatio = ((int)((currentDistance - minDistance) / (maxDistance - minDistance) * 100)) + 1;
		}
	}

	// can use update (touch)
	public virtual void InputProcessing() {
		if(camera.enabled && !isFreezed) {
			switch(Input.touchCount) {
			case 1:
				if(OnDrag != null)
					OnDrag();
				break;
			case 2:
				if(OnZoom != null)
					OnZoom();
				break;
			}
		}
	}

	public virtual void Start() {
		Initialize();

		GameObject camControlObject = new GameObject("CameraControlObject");
		camControlObject.transform.position = Vector3.zero;
		camControlObject.transform.rotation = Quaternion.Euler(0, this.transform.rotation.eulerAngles.y, 0);
		target = camControlObject.transform;

		this.transform.parent = target;

		// define camera distance from 'target'
		this.transform.position = target.position - (transform.forward * curDistance);

		camera = this.GetComponent<Camera>();

		position = this.transform.position;
		// The pivot sits at the origin, so the magnitude equals curDistance, 75.
		currentDistance = desiredDistance = position.magnitude;
	}

	public virtual void LateUpdate() {
		CameraUpdate();
		InputProcessing();
	}
}
