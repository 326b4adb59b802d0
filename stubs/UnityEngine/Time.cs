// Plain stand-in for Unity's Time, written from the game's calls. The host's EngineLoop advances it.
using System;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static float s_time, s_deltaTime, s_unscaledTime, s_unscaledDelta, s_fixedTime, s_levelLoadTime, s_smoothDelta;
		internal static float s_frameTime;   // Time.time of the frame (restored after FixedUpdate steps)
		internal static int s_frameCount = 1;
		internal static float s_fixedDeltaTime = 0.02f;
		internal static float s_timeScale = 1f;
		internal static bool s_inFixed;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float realtimeSinceStartup { get { return s_unscaledTime; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = Math.Max(value, 0.0001f); }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = Math.Max(0f, value); }
		}

		internal static void Reset()
		{
			s_time = s_deltaTime = s_unscaledTime = s_unscaledDelta = s_fixedTime = s_levelLoadTime = s_smoothDelta = s_frameTime = 0f;
			s_frameCount = 1;
			s_fixedDeltaTime = 0.02f;
			s_timeScale = 1f;
			s_inFixed = false;
		}
	}
}
