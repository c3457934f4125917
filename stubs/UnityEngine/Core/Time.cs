// Stands in for UnityEngine.Time. The frame loop advances it by a fixed step of 1/60 s a frame, scaled by timeScale
// (the unscaled and real-time clocks by 1/60 s unscaled), so that runs repeat. Inside FixedUpdate, time and deltaTime
// are the fixed clock's.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameStep = 1f / 60f;

		internal static double s_Time;
		internal static double s_FixedTime;
		internal static int s_FixedStepCount;
		internal static bool s_InFixedStep;
		static double s_UnscaledTime;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;
		static int s_FrameCount;
		static double s_LevelLoadTime;

		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : FrameStep * s_TimeScale; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return FrameStep; } }
		public static float smoothDeltaTime { get { return FrameStep * s_TimeScale; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)((s_InFixedStep ? s_FixedTime : s_Time) - s_LevelLoadTime); } }

		// The clock a frame is at; waits compare against it with a small tolerance for rounding.
		internal static double UnscaledNow { get { return s_UnscaledTime; } }
		internal static double Now { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
		internal const double Tolerance = 1e-6;

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			s_FrameCount++;
			s_Time += (double)s_TimeScale / 60.0;
			s_UnscaledTime = s_FrameCount / 60.0;
		}

		internal static void LevelLoaded()
		{
			s_LevelLoadTime = s_Time;
		}

		internal static void ResetAll()
		{
			s_Time = 0;
			s_FixedTime = 0;
			s_FixedStepCount = 0;
			s_InFixedStep = false;
			s_UnscaledTime = 0;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_FrameCount = 0;
			s_LevelLoadTime = 0;
		}
	}
}
