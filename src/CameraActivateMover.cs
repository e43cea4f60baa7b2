using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Renvanix/Camera/CameraActivateMover")]
public class CameraActivateMover : MonoBehaviour {
	public GameObject target;
	public string functionName;
	public bool includeChildren = false;
	public bool isEnableMessage = false;
	public Rect startViewport;
	public Rect destViewport;
	/// <summary>
	/// Set in Start so the OnEnable that fires before Start does not play with a null camera.
	/// </summary>
	private bool mStarted = false;
	private bool playing = false;
	private new Camera camera;
	public float speed = 5F;

	// Use this for initialization
	void Start () {
		mStarted = true;
		camera = gameObject.GetComponent<Camera>();
	}

	/// <summary>
	/// isEnableMessage picks which transition plays: true animates on enable; false, as Update does
	/// not run while disabled, jumps to the destination and sends on disable.
	/// </summary>
	void OnEnable() {
		if(mStarted && isEnableMessage) {
			Play ();
		}
	}

	void OnDisable() {
		if(mStarted && !isEnableMessage) {
			// Update does not run while disabled, so the transition completes at once.
			playing = false;
			camera.rect = destViewport;
			Send ();
		}
	}

	void Play() {
		playing = true;
		camera.rect = startViewport;
	}

	void Send() {
		// With no function name the transition still ends, but nothing is notified.
		if(string.IsNullOrEmpty(functionName)) return;

		if(target == null) {
			// Falls back to this object and keeps it as the target for later sends.
			target = gameObject;
		}

		if(includeChildren) {
			foreach(Transform t in target.GetComponentsInChildren<Transform>()) {
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		} else {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void Update() {
		if(playing) {
			Vector2 vp = new Vector2(camera.rect.x, camera.rect.y), d = new Vector2(destViewport.x, destViewport.y);
			vp = Vector2.Lerp(vp, d, Time.deltaTime * speed);
			Vector2 vs = new Vector2(camera.rect.width, camera.rect.height), ds = new Vector2(destViewport.width, destViewport.height);
			vs = Vector2.Lerp(vs, ds, Time.deltaTime * speed);
			camera.rect = new Rect(vp.x, vp.y, vs.x, vs.y);
			// Lerp by a fraction only approaches the destination; Vector2 == holds within 1e-5,
			// which it reaches in a couple of seconds at speed 5, or at once when
			// Time.deltaTime * speed is at least 1.
			if(vp - d == Vector2.zero && vs - ds == Vector2.zero) {
				Send ();
				playing = false;
			}
		}
	}
}
