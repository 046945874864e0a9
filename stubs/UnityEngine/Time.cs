// Stand-in for the Unity engine: simulated time, one fixed step per frame, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        static float s_step = 0.02f;
        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return s_step; } }
        // Setting it changes the length of every following frame.
        public static float fixedDeltaTime { get { return s_step; } set { if (value > 0f) s_step = value; } }
        public static float realtimeSinceStartup { get { return (float)s_time; } }
        public static int frameCount { get { return EngineLoop.frameCount; } }
        internal static void Advance() { s_time += s_step; }
        internal static void Reset() { s_time = 0; s_step = 0.02f; }
    }
}
