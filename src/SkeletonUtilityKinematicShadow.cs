/*
 * Moves a skeleton's physics onto a hidden clone. Start copies the object, leaves joints,
 * rigidbodies and colliders only on the clone, and pairs each clone bone with the source bone of
 * the same bone name. FixedUpdate then moves the clone's root rigidbody to the source pose and
 * copies each simulated clone bone's local pose back onto its source bone.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// This is an example of creating a shadow that is fully kinematic, but mimics the state of the partent object which is animating the bone structure.
/// This requires the bone hierarchy to be duplicated
/// </summary>
public class SkeletonUtilityKinematicShadow : MonoBehaviour {
	/// <summary>
	/// Optional parent for the clone; when null, the clone goes under this object's root.
	/// </summary>
	public Transform parent;
	Dictionary<Transform, Transform> shadowTable;
	GameObject shadowRoot;
	public bool hideShadow = true;

	void Start () {
		shadowRoot = (GameObject)Instantiate(gameObject);
		if (hideShadow) {
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		}
		
		if (parent == null) {
			shadowRoot.transform.parent = transform.root;
		} else {
			shadowRoot.transform.parent = parent;
		}
		
		shadowTable = new Dictionary<Transform, Transform>();
		// Removes the copied script from the clone so that the clone does not repeat this setup.
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());
		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;

		Vector3 offsetTransform = transform.TransformPoint(Vector3.right);
		// The world length of one local unit along x: for example, 2 when the object is scaled by
		// two, so joint anchors on the clone double after its local scale is reset to one.
		float scale = Vector3.Distance(transform.position, offsetTransform);
		
		shadowRoot.transform.localScale = Vector3.one;
		Joint[] shadowJoints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach(Joint j in shadowJoints){
			j.connectedAnchor *= scale;
		}
		
		//kill all physics components.
		Joint[] joints = GetComponentsInChildren<Joint>();
		foreach(Joint j in joints) Destroy (j);
		Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();;
		foreach(Rigidbody r in bodies) Destroy (r);
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders) Destroy (c);
		
		
		SkeletonUtilityBone[] shadowBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] sourceBones = GetComponentsInChildren<SkeletonUtilityBone>();
		foreach(SkeletonUtilityBone sourceBone in sourceBones) {
			if(sourceBone.gameObject == gameObject) continue;
			foreach(SkeletonUtilityBone shadowBone in shadowBones) {
				// Only clone bones that carry a rigidbody are paired, and a clone bone matched
				// twice makes Add throw.
				if(shadowBone.GetComponent<Rigidbody>() == null) continue;
				if(shadowBone.boneName == sourceBone.boneName) {
					shadowTable.Add(shadowBone.transform, sourceBone.transform);
					break;
				}
			}
		}

		foreach(SkeletonUtilityBone shadowBone in shadowBones) {
			Destroy(shadowBone);
		}
	}
	
	void FixedUpdate() {
		// The clone root must have a Rigidbody, or this line throws on every physics step.
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);
		foreach(KeyValuePair<Transform, Transform> p in shadowTable) {
			p.Value.localPosition = p.Key.localPosition;
			p.Value.localRotation = p.Key.localRotation;
		}
	}
}
