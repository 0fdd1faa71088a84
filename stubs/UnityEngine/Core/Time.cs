// Stand-in for Unity's engine (UnityEngine.Time), written from this game's calls.
namespace UnityEngine
{
    /// <summary>The frame's times, set by EngineLoop.RunFrame.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame(float frameDeltaTime)
        {
            frameCount++;
            unscaledDeltaTime = frameDeltaTime;
            deltaTime = frameDeltaTime * timeScale;
            unscaledTime += frameDeltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
