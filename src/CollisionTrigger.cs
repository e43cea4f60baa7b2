/*
 * Forwards Unity trigger enter and exit events to subscribed callbacks, passing the collider and
 * whether it entered.
 */
using UnityEngine;

public class CollisionTrigger : MonoBehaviour
{
	// Callback invoked. True when entering, false when exiting the collision.
	public delegate void CallbackTrigger(Collider c, bool isEnter);
	private CallbackTrigger callbackTrigger;
	public event CallbackTrigger CallbackTriggerEvent {add{callbackTrigger += value;} remove{callbackTrigger -= value;}}

	void OnTriggerEnter(Collider c) {
		// The null check skips the call when no handler has subscribed.
		if (callbackTrigger != null)
			callbackTrigger(c, true);
	}
	void OnTriggerExit(Collider c) {
		if (callbackTrigger != null)
			callbackTrigger(c, false);
	}
}
