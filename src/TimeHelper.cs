using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Server clock and time texts. The server time is kept as the time received minus the seconds
/// since start, so the current server time is that plus Time.realtimeSinceStartup. Daily resets
/// happen at an hour the server names in its extra infos ("times", key), so a reset day begins at
/// that hour, not at midnight.
/// </summary>
public class TimeHelper
{
	public const int SEC_IN_MINUTE = 60;
	public const int SEC_IN_HOUR = 60 * SEC_IN_MINUTE;

	/// <summary>
	/// Multiplies the real-time steps of things that ignore Time.timeScale (battle speed-up).
	/// </summary>
	public static float timeScaleForIgnore = 1f;

	/// <summary>
	/// Local clock at the moment the chat server's time arrived.
	/// </summary>
	public static DateTime localStartTimeForChatServer = DateTime.Now;

	public static DateTime GetServerCurrentTime()
	{
		return NetworkManager.Instance.ServerProperty.ServerTime.AddSeconds(Time.realtimeSinceStartup);
	}

	public static DateTime GetChatServerCurrentTime()
	{
		return NetworkManager.Instance.ServerProperty.ChatServerTime.Add(DateTime.Now - localStartTimeForChatServer);
	}

	/// <summary>
	/// Time passed since the given moment (negative when it lies ahead).
	/// </summary>
	public static TimeSpan GetDiffTimeFromCurrentTime(DateTime time)
	{
		return GetServerCurrentTime() - time;
	}

	/// <summary>
	/// Time passed since the given moment in its largest whole unit: "3 days", "5 hours", "2
	/// minutes", else seconds.
	/// </summary>
	public static string GetDiffTimeFromCurrentTimeAndGetString(DateTime time)
	{
		return GetLargestUnitString(GetDiffTimeFromCurrentTime(time));
	}

	/// <summary>
	/// Time left until the given moment in its largest whole unit; a moment already past shows 0
	/// seconds.
	/// </summary>
	public static string GetDiffTimeToCurrentTimeAnGetString(DateTime time)
	{
		return GetLargestUnitString(time - GetServerCurrentTime());
	}

	/// <summary>
	/// Time left until the given moment with every non-zero unit down to minutes ("1 day 3 hours
	/// 20 minutes"); under a minute shows the seconds.
	/// </summary>
	public static string GetDiffTimeToCurrentTimeAnGetFullString(DateTime time)
	{
		TimeSpan span = time - GetServerCurrentTime();
		if (span.Ticks < 0)
		{
			span = TimeSpan.Zero;
		}

		string text = string.Empty;
		if (span.Days > 0)
		{
			text += string.Format(Localization.instance.Get("MSG_TIME_DAY"), span.Days);
		}
		if (span.Hours > 0)
		{
			text += (text.Length > 0 ? " " : string.Empty) + string.Format(Localization.instance.Get("MSG_TIME_HOUR"), span.Hours);
		}
		if (span.Minutes > 0)
		{
			text += (text.Length > 0 ? " " : string.Empty) + string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), span.Minutes);
		}
		if (text.Length == 0)
		{
			text = string.Format(Localization.instance.Get("MSG_TIME_SECOND"), span.Seconds);
		}
		return text;
	}

	private static string GetLargestUnitString(TimeSpan span)
	{
		if (span.Ticks < 0)
		{
			span = TimeSpan.Zero;
		}

		if (span.Days > 0)
		{
			return string.Format(Localization.instance.Get("MSG_TIME_DAY"), span.Days);
		}
		if (span.Hours > 0)
		{
			return string.Format(Localization.instance.Get("MSG_TIME_HOUR"), span.Hours);
		}
		if (span.Minutes > 0)
		{
			return string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), span.Minutes);
		}
		return string.Format(Localization.instance.Get("MSG_TIME_SECOND"), span.Seconds);
	}

	private static int GetResetHour(string resetHourKey)
	{
		return NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", resetHourKey);
	}

	/// <summary>
	/// The server time moved back by the reset hour, so its date and weekday are those of the
	/// current reset day (at 03:00 with a 05 reset hour it is still the day before).
	/// </summary>
	public static DateTime GetServerResetTime(string resetHourKey)
	{
		return GetServerCurrentTime().AddHours(-GetResetHour(resetHourKey));
	}

	/// <summary>
	/// English weekday name of the current reset day ("Monday").
	/// </summary>
	public static string DayOfWeek(string resetHourKey)
	{
		return GetServerResetTime(resetHourKey).DayOfWeek.ToString();
	}

	/// <summary>
	/// Whether a reset day has begun since the given moment; with no key the day turns at
	/// midnight server time.
	/// </summary>
	public static bool IsChangeDay(DateTime time, string resetHourKey = null)
	{
		int resetHour = string.IsNullOrEmpty(resetHourKey) ? 0 : GetResetHour(resetHourKey);
		DateTime now = GetServerCurrentTime().AddHours(-resetHour);
		return now.Date > time.AddHours(-resetHour).Date;
	}

	/// <summary>
	/// Time left until the next time the server clock reaches the given hour, as
	/// GetDiffTimeToCurrentTimeAnGetFullString shows it.
	/// </summary>
	public static string GetTimeStringFromCurrentTimeByHour(int hour)
	{
		DateTime now = GetServerCurrentTime();
		DateTime next = now.Date.AddHours(hour);
		if (next <= now)
		{
			next = next.AddDays(1);
		}
		return GetDiffTimeToCurrentTimeAnGetFullString(next);
	}

	/// <summary>
	/// Waits the given seconds of real time, whatever Time.timeScale is.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < seconds)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Back to normal speed: the game clock and the real-time multiplier both at 1.
	/// </summary>
	public static void ResetDefaultTimeScale()
	{
		Time.timeScale = 1f;
		timeScaleForIgnore = 1f;
	}
}
