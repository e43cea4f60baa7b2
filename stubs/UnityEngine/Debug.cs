// Stand-in for Unity's Debug: the log goes to the console (the engine is not available here).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always true here; Unity gives false outside development builds.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return true; }
		}

		private static void Write(string level, object message)
		{
			Console.Out.WriteLine("[" + level + "] " + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message)
		{
			Write("Log", message);
		}

		public static void Log(object message, Object context)
		{
			Write("Log", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		public static void LogError(object message, Object context)
		{
			Write("Error", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception", exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write("Exception", exception);
		}

		/// <summary>
		/// These DrawLine overloads draw nothing, unlike Unity, which shows the line in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}
	}
}
