// Stand-in for UnityEngine.Time (Unity engine): scaled and unscaled time that only Host.Frame advances.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time, s_Unscaled, s_Realtime, s_FixedTime;
		static float s_Delta, s_UnscaledDelta, s_TimeScale = 1f, s_FixedDelta = 0.02f;
		static int s_Frame;

		// Inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity.
		public static float time
		{
			get { return (float)(EngineLoop.InFixedStep ? s_FixedTime : s_Time); }
		}

		public static float deltaTime
		{
			get { return EngineLoop.InFixedStep ? s_FixedDelta : s_Delta; }
		}

		public static float unscaledTime
		{
			get { return (float)s_Unscaled; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDelta; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_Realtime; }
		}

		public static float fixedTime
		{
			get { return (float)s_FixedTime; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDelta; }
			set { s_FixedDelta = value; }
		}

		public static int frameCount
		{
			get { return s_Frame; }
		}

		public static int captureFramerate { get; set; }

		// With a capture frame rate, game time steps 1/captureFramerate a frame, whatever the frame really took.
		internal static void Advance(float dt)
		{
			s_Frame++;
			s_Realtime += dt;
			dt = captureFramerate > 0 ? 1f / captureFramerate : dt;
			s_UnscaledDelta = dt;
			s_Delta = dt * s_TimeScale;
			s_Time += s_Delta;
			s_Unscaled += dt;
		}

		// One more fixed step fits into the time passed; a zero step runs none.
		internal static bool NextFixedStep()
		{
			if (s_FixedDelta <= 0f)
			{
				s_FixedTime = s_Time;
				return false;
			}
			if (s_FixedTime + s_FixedDelta > s_Time + 1e-6)
			{
				return false;
			}
			s_FixedTime += s_FixedDelta;
			return true;
		}

		internal static void Reset()
		{
			s_Time = s_Unscaled = s_Realtime = s_FixedTime = 0;
			s_Delta = s_UnscaledDelta = 0f;
			s_TimeScale = 1f;
			s_FixedDelta = 0.02f;
			s_Frame = 0;
			captureFramerate = 0;
		}
	}
}
