// Stand-in for Unity's video playback (UnityEngine.Video): nothing is shown; a clip plays for its length
// in unscaled game time, then the player stops and raises loopPointReached. A host makes a clip with
// new VideoClip { name = ..., length = seconds }.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; set; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public VideoClip clip;
        public bool isPlaying { get; private set; }
        float startedAt;

        public void Play() { isPlaying = true; startedAt = Time.unscaledTime; }
        public void Stop() { isPlaying = false; }

        void Update()
        {
            if (!isPlaying || clip == null || Time.unscaledTime - startedAt < clip.length) return;
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
