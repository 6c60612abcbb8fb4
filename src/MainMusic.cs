/*
 * Plays background music with volume fades, plus a separate click sound, through a single
 * Instance. Play starts the source if needed and fades up to MaxVolume over FadeTime. Stop fades
 * down to 0 and stops the source when the fade ends. Update advances whichever fade was started
 * last.
 */
using UnityEngine;

public class MainMusic : MonoBehaviour
{
    private static MainMusic _refrence;
    public static MainMusic Instance
    {
        get
        {
            return _refrence;
        }
    }

    public AudioSource MyAudioSource;
    public AudioSource ClickAudioSource;

    public float MaxVolume;
    public float FadeTime;

    bool isLerping;
    float target;
    float startValue;
    float t;
    float f;
    float d;

    private void Awake()
    {
        _refrence = this;
        // Music starts silent and stopped, so the first Play fades in from 0.
        MyAudioSource.volume = 0;
        MyAudioSource.Stop();
    }

    public void Click()
    {
        ClickAudioSource.Play();
    }

    public bool IsPlaying
    {
        get
        {
            return MyAudioSource.isPlaying;
        }
    }

    public void Mute()
    {
        MyAudioSource.mute = true;
    }
    public void UnMute()
    {
        MyAudioSource.mute = false;
    }

    public void Play()
    {
        if (MyAudioSource.isPlaying == false)
        {
            MyAudioSource.mute = false;
            MyAudioSource.Play();
        }

        // Each fade starts from the current volume, so calling Play during a fade-out reverses it
        // without a jump.
        startValue = MyAudioSource.volume;
        target = MaxVolume;
        t = 0;
        d = FadeTime;
        isLerping = true;
    }

    public void Stop()
    {

        // Stopping a source that is not playing does nothing.
        if (MyAudioSource.isPlaying == false)
        {
            return;
        }

        startValue = MyAudioSource.volume;
        target = 0;
        t = 0;
        d = FadeTime;
        isLerping = true;
    }

    void Update()
    {
        if (isLerping)
        {
            t += Time.deltaTime;
            // f is fade progress, reaching 1 at the end. For example, FadeTime 2 and t 0.5 give f
            // 0.25, a quarter of the way from the start volume to the target.
            f = t / d;

            if (f >= 1)
            {
                MyAudioSource.volume = target;
                if (target == 0)
                {
                    MyAudioSource.Stop();
                }
                return;
            }

            MyAudioSource.volume = Mathf.Lerp(startValue, target, f);
        }
    }
}
