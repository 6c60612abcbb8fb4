/*
 * When OnEnter is called, plays the assigned audio and adds the play event to EventManager if it
 * is not already present.
 */
using GameEvents;
using UnityEngine;

public class C21 : MonoBehaviour
{
    [SerializeField]
    AudioSource _audio;
    
    [SerializeField]
    string _playEvent;

    public void OnEnter()
    {
        _audio.Play();
        if(!EventManager.Instance.IsExistEvent(_playEvent))
            EventManager.Instance.AddEvent(_playEvent);
    }
}
