/*
 * Applies the inspector's transparency sort mode to the attached camera once, in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Renvanix/Util/CameraSetting")]
public class CameraSetting : MonoBehaviour {
	public TransparencySortMode sortMode;
	// Use this for initialization
	void Awake () {
		Camera cam = gameObject.GetComponent<Camera>();

		cam.transparencySortMode = sortMode;
	}
}
