// Stand-in for NGUI's UICamera (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// Marks the camera that handles UI events and keeps the event state handlers read. No input
/// is polled: whoever sends the events sets currentTouch and lastTouchPosition.
/// </summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public bool longTapStarted;
	}

	static public Camera currentCamera;
	static public MouseOrTouch currentTouch = new MouseOrTouch();
	static public Vector2 lastTouchPosition = Vector2.zero;

	void OnEnable()
	{
		currentCamera = GetComponent<Camera>();
	}

	void OnDisable()
	{
		if (currentCamera != null && currentCamera == GetComponent<Camera>()) currentCamera = null;
	}
}
