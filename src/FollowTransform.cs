/*
 * Copies a target's world position onto this object every frame, one axis at a time, and keeps its
 * own value on each ignored axis. With onGround set, it follows only the target's x and z at
 * height 0, and the ignore flags do not apply. With lobby set, an ignored y is rounded up to two
 * decimals every frame.
 */
using UnityEngine;

/// <summary>
/// Class that represents FollowTransform.
/// </summary>
public class FollowTransform : MonoBehaviour {

	[HideInInspector]
	public Transform cachedTransform = null;

	public Transform target = null;
	public bool onGround = false;
	public bool ignoreX = false;
	public bool ignoreY = false;
	public bool ignoreZ = false;
	
	public bool lobby = false;
	
	private void Awake() {
		// The transform is cached once in Awake; Update reads and writes it every frame.
		this.cachedTransform = transform;
	}
	
	private void Update() {
		if(this.target != null) {
			if(this.onGround == false) {
				if(lobby == false) {
					this.cachedTransform.position = new Vector3(ignoreX == false ? this.target.position.x : this.cachedTransform.position.x,
						ignoreY == false ? this.target.position.y : this.cachedTransform.position.y,
						ignoreZ == false ? this.target.position.z : this.cachedTransform.position.z);
				} else {
					Vector3 pos = this.cachedTransform.position;
					// Ceil of y times 100, divided by 100, rounds y up to the next hundredth:
					// 1.234 becomes 1.24, and -1.239 becomes -1.23.
					float centiPos = (float)(Mathf.Ceil(pos.y * 100) / 100);
					this.cachedTransform.position = new Vector3(ignoreX == false ? this.target.position.x : this.cachedTransform.position.x,
						ignoreY == false ? this.target.position.y : centiPos,
						ignoreZ == false ? this.target.position.z : this.cachedTransform.position.z);
				}
			} else {
				this.cachedTransform.position = new Vector3(this.target.position.x, 0.0f, this.target.position.z);
			}
		}
	}
}
