using UnityEngine;

/// <summary>
/// Ambient loop of the story scene; PlayOther switches to the clip of the given type.
/// </summary>
public class Story_AmbientSfx : MonoBehaviour
{
    public enum OtherType { Street }

    public AudioSource MyAudioSource;
    /// <summary>
    /// One clip per OtherType, in the enum's order.
    /// </summary>
    public AudioClip[] OtherClips;

    public void PlayOther(OtherType type)
    {
        AudioClip clip = OtherClips[(int)type];
        // The same clip already playing goes on without restarting.
        if (MyAudioSource.clip == clip && MyAudioSource.isPlaying) return;

        MyAudioSource.clip = clip;
        MyAudioSource.loop = true;
        MyAudioSource.Play();
    }
}
