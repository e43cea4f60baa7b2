/*
 * Reparents this object under the object tagged BoneBody, then copies that bone's world rotation
 * and position every frame.
 */
using UnityEngine;

public class TestBody : MonoBehaviour {

	protected GameObject bone;
	
	void Start () {
		bone = GameObject.FindGameObjectWithTag("BoneBody");
		gameObject.transform.parent = bone.transform;
	}
	
	void Update () {
		if (bone != null) {
			gameObject.transform.rotation = bone.transform.rotation;
			gameObject.transform.position = bone.transform.position;
		}
	}
}
