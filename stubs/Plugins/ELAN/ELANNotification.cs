// Stand-in for the ELAN local notification plugin's ELANNotification and ELANManager (not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One local notification; send schedules it under its ID (replacing one with the same ID), cancel
/// removes it. Nothing is shown: the schedule is kept by ELANManager.
/// </summary>
public class ELANNotification : MonoBehaviour
{
	public int ID;
	public string title;
	public string message;
	/// <summary>
	/// Seconds from now.
	/// </summary>
	public int delay;
	/// <summary>
	/// Seconds between repeats; 0 shows it once.
	/// </summary>
	public int repetition;

	public void send()
	{
		ELANManager.Schedule(this);
	}

	public void cancel()
	{
		ELANManager.Cancel(ID);
	}
}

public static class ELANManager
{
	/// <summary>
	/// The scheduled notifications: ID to seconds between repeats.
	/// </summary>
	private static Dictionary<int, int> scheduled = new Dictionary<int, int>();

	internal static void Schedule(ELANNotification notification)
	{
		scheduled[notification.ID] = notification.repetition;
		Debug.Log("ELAN notification " + notification.ID + " at " + DateTime.Now.AddSeconds(notification.delay) + ": " + notification.title + ": " + notification.message);
	}

	internal static void Cancel(int id)
	{
		scheduled.Remove(id);
	}

	public static void CancelAllNotifications()
	{
		scheduled.Clear();
	}

	public static void CancelRepeatingNotification()
	{
		foreach (int id in new List<int>(scheduled.Keys))
		{
			if (scheduled[id] > 0)
			{
				scheduled.Remove(id);
			}
		}
	}
}
