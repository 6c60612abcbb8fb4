/*
 * Plays a two-part cutscene. Play freezes the character, shows the black page and plays the first
 * additive scene; when that scene ends, the second is scheduled 0.1 s later. When the second ends,
 * the black page is hidden and the camera object is shown for 20 s, then endCutscene unfreezes the
 * character. Each of the three event names is added to EventManager only if it is not already
 * there.
 */
using System;
using GameEvents;
using UnityEngine;

public class  C00 : MonoBehaviour
{
    [Serializable]
    public class Cutscene
    {
        public string Name;
        public string StartMessage;
        public string EndMessage;
    }
    
    public string StartEvent;
    public Cutscene First;
    public Cutscene Second;
    public string EndEvent;
    public string EndEvent2;
    public GameObject BlackPage;
    public GameObject Cam;

    void Start()
    {
        Cam.SetActive(false);
    }
    
    public void Play()
    {
        Cam.SetActive(false);
        Story_GamePlay.Instance.FreezeCharacter();
        BlackPage.SetActive(true);
        
        if(!EventManager.Instance.IsExistEvent(StartEvent))
            EventManager.Instance.AddEvent(StartEvent);
        
        Story_GamePlay.Instance.PlayAdditive(First.Name,First.StartMessage,First.EndMessage,
            ()=>
            {
                // Invoke finds the method by its string name, so renaming waitForNext or
                // endCutscene breaks these calls without any compile error.
                Invoke("waitForNext",0.1f);
            });

    }

    void waitForNext()
    {
        Story_GamePlay.Instance.PlayAdditive(Second.Name,Second.StartMessage,Second.EndMessage,
            ()=>
            {
                
                if(!EventManager.Instance.IsExistEvent(EndEvent))
                    EventManager.Instance.AddEvent(EndEvent);
                
                BlackPage.SetActive(false);
                Cam.SetActive(true);
                Invoke("endCutscene",20);
            });

    }

    void endCutscene()
    {
        Cam.SetActive(false);
        Story_GamePlay.Instance.UnFreeze();
        
        if(!EventManager.Instance.IsExistEvent(EndEvent2))
            EventManager.Instance.AddEvent(EndEvent2);
    }
}
