using UnityEngine;

public class UIGameNotice : MonoBehaviour
{
    public static GameObject current;

    // Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    void OnDisable()
    {
        // Disabling this notice triggers the next queued one; no listener is required.
        Messenger.Broadcast("OnNextNotice", MessengerMode.DONT_REQUIRE_LISTENER);
    }
}
