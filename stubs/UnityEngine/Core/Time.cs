// Stand-in for Unity's engine (UnityEngine.Time), written from this game's calls.
namespace UnityEngine
{
    /// <summary>The frame's times, set by EngineLoop.RunFrame.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static int frameCount { get; private set; }

        internal static void BeginFrame(float frameDeltaTime)
        {
            frameCount++;
            deltaTime = frameDeltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = time = 0f;
            frameCount = 0;
        }
    }
}
