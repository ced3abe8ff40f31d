// Stand-in for UnityEngine.Time: simulated clocks advanced by Engine.Step at a fixed 60 frames per
// second; scaled time follows timeScale, unscaled and "real" time always run.
namespace UnityEngine {
    public static class Time {
        public const float FrameLength = 1f / 60f;
        public static float deltaTime { get; private set; } = FrameLength;
        public static float unscaledDeltaTime { get; private set; } = FrameLength;

        public static float time { get; private set; }

        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;


        internal static void Advance() {
            unscaledDeltaTime = FrameLength;
            deltaTime = FrameLength * timeScale;
            time += deltaTime;

            realtimeSinceStartup += FrameLength;
            frameCount++;
        }

        internal static void Reset() {
            deltaTime = unscaledDeltaTime = FrameLength;
            time = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
