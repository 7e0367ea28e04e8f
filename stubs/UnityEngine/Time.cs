// Stand-in for Unity's Time and Screen: game time advanced by EngineHost per frame, a settable screen size.
namespace UnityEngine
{
    public static partial class Time
    {
        internal static double t, unscaled;

        public static float time => (float)t;
        /// <summary>
        /// Sums unscaledDeltaTime at each Advance instead of reading a real clock as Unity does, so
        /// it stays fixed within a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaled;
        public static float deltaTime => EngineHost.DeltaTime * timeScale;
        public static float unscaledDeltaTime => EngineHost.DeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance() { frameCount++; t += deltaTime; unscaled += unscaledDeltaTime; }
        internal static void ResetClock() { t = unscaled = 0; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }
}
