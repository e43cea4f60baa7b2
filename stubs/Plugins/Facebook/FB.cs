// Stand-in for the Facebook SDK's FB (not available here).
using System;
using UnityEngine;

/// <summary>
/// Nothing leaves this machine: Init completes at once and no one is logged in.
/// </summary>
public static class FB
{
	private static bool initialized;

	public static bool IsLoggedIn
	{
		get
		{
			return false;
		}
	}

	public static void Init(Action onInitComplete, Action<bool> onHideUnity, string authResponse)
	{
		initialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	public static void ActivateApp()
	{
		Debug.Log("FB.ActivateApp" + (initialized ? string.Empty : " before FB.Init"));
	}
}
