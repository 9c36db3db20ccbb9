// Stand-in for UnityEngine.Time: simulated clock advanced by Engine with a fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static bool inFixed;
        static float dt, unscaledDt, scale = 1f;
        public static float frameStep = 1f / 60f;
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => inFixed ? fixedUnscaledDeltaTime : unscaledDt;
        public static float smoothDeltaTime => dt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => scale == 0f ? fixedDeltaTime : fixedDeltaTime / scale;
        public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }
        public static float time { get; private set; }
        internal static float fixedTime;
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This follows the simulated clock, while Unity reads real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDt = frameStep;
            dt = System.Math.Min(frameStep, 1f / 3f) * scale;
            unscaledTime += unscaledDt;
            time += dt;
        }
    }
}
