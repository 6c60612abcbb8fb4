/*
 * Freezes the character and disables the interaction point while the audio plays, then records
 * Event once and unfreezes.
 */
using UnityEngine;
using GameEvents;

public class E02_C33 : MonoBehaviour
{
    public AudioSource Audio;
    public InteractivePoint Point;
    public string Event;

    public  void OnPlay()
    {
        Story_GamePlay.Instance.FreezeCharacter();
        Point.enabled = false;
        Audio.Play();
        // The wait equals the clip length, so end runs as the sound finishes.
        Invoke("end", Audio.clip.length);
    }

    private void end()
    {
        if (!EventManager.Instance.IsExistEvent(Event))
        {
            EventManager.Instance.AddEvent(Event);
        }
        Story_GamePlay.Instance.UnFreeze();
    }
}
