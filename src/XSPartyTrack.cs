using UnityEngine;

/// <summary>
/// Tracking wrapper for the marketing events the game reports (start, new account, level-up).
/// Here the events are only written to the log; nothing is sent anywhere.
/// </summary>
public static class XSPartyTrack
{
	public static void Start()
	{
		Debug.Log("[XSPartyTrack] Start");
	}

	public static void SendEvent_CreateUser()
	{
		SendEvent("CreateUser");
	}

	public static void SendEvent_UserLevelUp(int prevLevel, int level)
	{
		// The caller reports every level set, including the first one at login (prevLevel 0) and
		// unchanged levels; only a real rise is an event.
		if (prevLevel <= 0 || level <= prevLevel)
			return;
		SendEvent("UserLevelUp_" + level);
	}

	static void SendEvent(string name)
	{
		Debug.Log("[XSPartyTrack] Event " + name);
	}
}
