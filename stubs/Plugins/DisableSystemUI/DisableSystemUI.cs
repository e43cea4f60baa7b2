// Stand-in for the Android plugin that hides the system navigation bar (no device here).
using UnityEngine;

/// <summary>
/// Hides the navigation bar again after an SDK screen showed it; there is no bar to hide here.
/// </summary>
public class DisableSystemUI : MonoBehaviour
{
	public void DisableNavUI()
	{
	}
}
