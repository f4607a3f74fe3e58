// Stand-in for Unity's Time: simulated time, 0.02 s a frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
    }
}
