// Stand-in for the engine's Time (UnityEngine): simulated game time, advanced only by Host.RunFrame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_deltaTime;
        internal static float s_unscaledDeltaTime;
        // Scaled game time, for coroutine waits and delayed destroys.
        internal static float s_time;
        internal static float s_unscaledTime;
        internal static int s_frameCount;
        // Inside a fixed step deltaTime reads as fixedDeltaTime, as in the engine.
        internal static bool s_inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        public static float unscaledTime { get { return s_unscaledTime; } }

        internal static void Reset()
        {
            s_deltaTime = 0f;
            s_unscaledDeltaTime = 0f;
            s_time = 0f;
            s_unscaledTime = 0f;
            s_frameCount = 0;
            s_inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
