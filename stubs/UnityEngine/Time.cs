// Stand-in for Unity's Time: a clock the frame loop advances (the engine is not available here).
namespace UnityEngine
{
	public static class Time
	{
		private static float m_TimeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return m_TimeScale; }
			set { m_TimeScale = value < 0f ? 0f : value; }
		}

		// Scaled time moves by the frame time times the time scale; real time by the frame time.
		internal static void BeginFrame(float frameTime)
		{
			frameCount++;
			realtimeSinceStartup += frameTime;
			unscaledDeltaTime = frameTime;
			deltaTime = frameTime * m_TimeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			m_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
