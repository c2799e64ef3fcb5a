// Stand-in for Unity's Time (the simulated clock that EngineLoop advances).
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        internal static int _frameCount;

        public static float time => (float)_time;
        public static float deltaTime => EngineLoop.FrameTime;
    }
}
