// Stand-in for Unity's UnityEngine.Time: simulated time advanced by the player loop (no real clock).
using UnityEngine.Hosting;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_FixedTime;
        internal static double s_LevelLoadTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        /// <summary>Scaled time at the start of this frame (the fixed step's time inside FixedUpdate).</summary>
        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }

        public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }

        /// <summary>
        /// This stub returns the plain scaled frame time; Unity's smoothDeltaTime is smoothed over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }

        public static float unscaledTime { get { return (float)s_UnscaledTime; } }

        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value; }
        }

        internal static void BeginFrame(float frameTime)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = frameTime;
            // Nothing caps this delta here, unlike Unity, whose deltaTime is limited by
            // Time.maximumDeltaTime.
            s_DeltaTime = frameTime * s_TimeScale;
            s_UnscaledTime += frameTime;
            s_Time += s_DeltaTime;
        }

        internal static void ResetState()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0.0;
            s_FrameCount = 0;
            s_InFixed = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_DeltaTime = s_UnscaledDeltaTime = Engine.FrameTime;
        }

        static Time()
        {
            s_DeltaTime = s_UnscaledDeltaTime = Engine.FrameTime;
        }
    }
}
