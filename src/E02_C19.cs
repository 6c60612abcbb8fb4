/*
 * Freezes the character, plays the optional sound and the dust, hides the door and disables the
 * interaction point. Two seconds later it records EndEvent once and unfreezes.
 */
using UnityEngine;
using UnityEngine.Video;
using Conversation;
using GameEvents;

public class E02_C19 : MonoBehaviour
{
    public VideoClip Clip;
    public string EndEvent;
    public ParticleSystem Dust;
    public GameObject Door;
    public InteractivePoint IP;
    public AudioSource Sfx;

    public void Play()
    {
        Sfx?.Play();
        Story_GamePlay.Instance.FreezeCharacter();
        Dust.Play();
        Door.SetActive(false);
        IP.enabled = false;
        // Invoke finds the method by its name string, so endEvent must keep this name.
        Invoke("endEvent", 2);
    }

    private void endEvent()
    {
        if (!EventManager.Instance.IsExistEvent(EndEvent))
        {
            EventManager.Instance.AddEvent(EndEvent);
        }
        Story_GamePlay.Instance.UnFreeze();
    }
}
