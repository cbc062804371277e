// Engine stand-in (not the real engine): virtual time; each frame adds a fixed deltaTime.
namespace UnityEngine
{
	public static partial class Time
	{
		internal static double s_time, s_unscaled, s_levelLoad;
		internal static float s_delta = 1f / 30f;
		internal static int s_frame;
		static float s_timeScale = 1f;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_delta * s_timeScale; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledTime { get { return (float)s_unscaled; } }
		public static float unscaledDeltaTime { get { return s_delta; } }
		/// <summary>
		/// This is virtual unscaled time, not the wall clock that Unity reports.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoad); } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0 ? 0 : value; } }
		public static int frameCount { get { return s_frame; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// This equals time here, whereas Unity advances it in fixedDeltaTime steps.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int captureFramerate { get; set; }

		internal static void Advance() { s_frame++; s_time += s_delta * s_timeScale; s_unscaled += s_delta; }
		internal static void Reset() { s_time = s_unscaled = s_levelLoad = 0; s_frame = 0; s_timeScale = 1f; }
	}
}
