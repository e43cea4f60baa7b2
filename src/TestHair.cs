/*
 * Parents this object under the object tagged BoneHead and copies only its world position, not
 * rotation, every frame.
 */
using UnityEngine;

public class TestHair : MonoBehaviour {

	protected GameObject bone;
	protected GameObject hair;
	
	void Start () {
		bone = GameObject.FindGameObjectWithTag("BoneHead");
		gameObject.transform.parent = bone.transform;
	}
	
	void Update () {
		if (bone != null)
			gameObject.transform.position = bone.transform.position;
	}
}
