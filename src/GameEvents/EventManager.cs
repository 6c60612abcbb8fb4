/*
 * Holds the scene's list of story event names and tells listeners when one is added or repeated.
 * The single instance is published in Awake, so components such as EventTrigger can reach it from
 * their Start. Names handed to listeners are trimmed and lowercased, and lookups compare the same
 * way, while AddEvent matches stored names exactly.
 */
using System.Collections.Generic;
using Story;
using UnityEngine;

namespace GameEvents {

public class EventManager : MonoBehaviour 
{
    private static EventManager _refrence;
    public static EventManager Instance
{
    get { return _refrence; }
}

public List<string> ShowEvents;

public delegate void TriggerEventDelegate(string eventName, bool isAuto);

public event TriggerEventDelegate OnAddNewTriggerEvent;
public event TriggerEventDelegate OnUpdateTriggerEvent;
    public event TriggerEventDelegate OnStartTriggerEvent;
        public List<string> Events;

private void Awake() 
{
    _refrence = this;
}

public string GetEvent(string name)
{
    for (var i = 0; i < Events.Count; i++)
    {
        if (Events[i].ToLower().Trim() == name.ToLower().Trim())
        {
            return Events[i];
        }
    }
    return null;
}

public bool IsExistEvent(string name)
{
    // Null or empty names never count as recorded.
    if (string.IsNullOrEmpty(name))
    {
        return false;
    }

    for (var i = 0; i < Events.Count; i++)
    {
        if (Events[i].ToLower().Trim() == name.ToLower().Trim())
        {
            return true;
        }
    }
    return false;
}

/// <summary>
/// An exact repeat raises the update event. A new name is also sent to StoryData, then raises the
/// start event if isAuto is set, otherwise the add event.
/// </summary>
public void AddEvent(string eventName, bool isAuto = false)
{
    for (var i = 0; i < Events.Count; i++)
    {
        if (Events[i] == eventName)
        {
            Events[i] = eventName;
            if (OnUpdateTriggerEvent != null)
            {
                OnUpdateTriggerEvent(Events[i].Trim().ToLower(), isAuto);
            }
            return;
        }
    }
    Events.Add(eventName);
    StoryData.Instance.AddEvent(eventName);
    if (!isAuto)
    {
        if (OnAddNewTriggerEvent != null)
        {
            OnAddNewTriggerEvent(Events[Events.Count - 1].Trim().ToLower(), isAuto);
        }
    }
    else
    {
        if (OnStartTriggerEvent != null)
        {
            OnStartTriggerEvent(Events[Events.Count - 1].Trim().ToLower(), isAuto);
        }
    }
}



private void Update() 
{
    // Debug builds only: pressing A copies Events into ShowEvents.
    if (!Debug.isDebugBuild)
    {
        return;
    }

    if (Input.GetKeyDown(KeyCode.A))
    {
        ShowEvents = new List<string>();
        for (var i = 0; i < Events.Count; i++)
        {
            ShowEvents.Add(Events[i]);
        }
    }

}
}
}
