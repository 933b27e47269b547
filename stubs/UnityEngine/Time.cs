// Stand-in for UnityEngine.Time: simulated clocks advanced by EngineHost.RunFrame (no engine here).
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f, dt, udt;
        internal static double now, unow, fixedNow, levelStart;   // kept in double so long runs stay exact
        internal static bool inFixedStep;

        public static float time => (float)now;
        public static float unscaledTime => (float)unow;
        /// <summary>
        /// This advances only once per simulated frame, whereas Unity's realtimeSinceStartup reads
        /// the real clock and can change within a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)unow;
        public static float timeSinceLevelLoad => (float)(now - levelStart);
        public static int frameCount { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get => scale;
            set => scale = value < 0 ? 0 : value;
        }

        internal static void BeginFrame(float delta)
        {
            frameCount++;
            udt = delta;
            dt = delta * scale;
            unow += udt;
            now += dt;
        }
        internal static void LevelLoaded() => levelStart = now;
        internal static void Reset()
        {
            scale = 1f; dt = udt = 0f; now = unow = fixedNow = levelStart = 0;
            frameCount = 0; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }
}
