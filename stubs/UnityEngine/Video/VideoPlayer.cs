// Stand-in for Unity's VideoPlayer: plays for `length` simulated seconds, then raises loopPointReached.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;

        /// <summary>
        /// Here length is a settable field that defaults to one second. In Unity it is read-only
        /// and comes from the clip or URL.
        /// </summary>
        public double length = 1.0;
        [System.NonSerialized] private int generation;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (isPlaying) return;
            isPlaying = true;
            int gen = ++generation;
            Engine.Schedule((float)length, () =>
            {
                if (gen != generation || Object.IsNull(this) || !isPlaying) return;
                isPlaying = false;
                loopPointReached?.Invoke(this);
            });
        }
    }
}
