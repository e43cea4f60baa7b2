// Stand-in for Unity's Screen, SystemInfo, Handheld, GUIUtility and RenderSettings: plain settings (the engine is not available here).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed defaults that anyone can set here; in Unity these are read-only and report the
		/// real window size.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "local-" + ((uint)Environment.MachineName.GetHashCode()).ToString("x8");
		public static string deviceModel { get; set; } = "PC";
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
		}
	}

	public class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	public sealed class RenderSettings : Object
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}

	// Draws nothing: there is no editor view.
	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}
	}
}
