// Stand-in for Unity's AudioSource: nothing is heard; isPlaying is true for the clip's length (or while looping),
// counted in unscaled game time, as audio is not slowed by Time.timeScale.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool mute;

        bool playing;
        float startedAt, oneShotsEndAt = -1;

        public bool isPlaying => (playing && clip != null && (loop || Time.unscaledTime - startedAt < clip.length)) || Time.unscaledTime < oneShotsEndAt;

        public void Play() { playing = true; startedAt = Time.unscaledTime; }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotsEndAt = Mathf.Max(oneShotsEndAt, Time.unscaledTime + clip.length);
        }
        public void Stop() { playing = false; oneShotsEndAt = -1; }
    }
}
