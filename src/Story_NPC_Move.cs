/*
 * Moves an NPC along a list of x positions, each tied to a named event in GameEvents.EventManager.
 * After a 0.1 s delay, _init snaps the NPC to the last position whose event already exists. After
 * that, each newly added trigger event makes refresh walk the NPC to the next position if that
 * position's event now exists. The walk is a timed lerp in Update that sets the Walk animator flag
 * and moves the NPC through setPos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Story_NPC_Move : MonoBehaviour
{
    [Serializable]
    public class Position
    {
        /// <summary>
        /// X is the world x to stand at; Event is the event name whose existence allows that
        /// position.
        /// </summary>
        public float X;
        public string Event;
    }


    [SerializeField]
    Transform m_transform;
    [SerializeField]
    Animator m_animator;
    [SerializeField]
    float m_speed;
    public List<Position> Positions;

    /// <summary>
    /// Index of the position reached; it stays -1 when _init finds no matching event.
    /// </summary>
    int currentPosition;

    bool isInited;
    Vector3 setPos_temp;



    bool isLerp;
    float startX;
    float endX;
    float lerpT;
    float lerpD;
    /// <summary>
    /// Walk state: lerpT is elapsed seconds, lerpD the total duration and lerpF their ratio.
    /// </summary>
    float lerpF;

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// OnEnable and Start both call Init, and the guard makes the setup run once per enable.
    /// </summary>
    private void OnEnable()
    {
        Init();
        // Subscriptions are added on every enable and removed on disable, so re-enabling does not
        // double the handlers.
        GameEvents.EventManager.Instance.OnAddNewTriggerEvent += Instance_OnAddNewTriggerEvent;
        GameEvents.EventManager.Instance.OnUpdateTriggerEvent += Instance_OnUpdateTriggerEvent;
        GameEvents.EventManager.Instance.OnStartTriggerEvent += Instance_OnStartTriggerEvent;
    }

    private void OnDisable()
    {
        // Cleared so the next OnEnable recomputes the position from the events stored meanwhile.
        isInited = false;
        GameEvents.EventManager.Instance.OnAddNewTriggerEvent -= Instance_OnAddNewTriggerEvent;
        GameEvents.EventManager.Instance.OnUpdateTriggerEvent -= Instance_OnUpdateTriggerEvent;
        GameEvents.EventManager.Instance.OnStartTriggerEvent -= Instance_OnStartTriggerEvent;
    }

    private void OnDestroy()
    {
        GameEvents.EventManager.Instance.OnAddNewTriggerEvent -= Instance_OnAddNewTriggerEvent;
        GameEvents.EventManager.Instance.OnUpdateTriggerEvent -= Instance_OnUpdateTriggerEvent;
        GameEvents.EventManager.Instance.OnStartTriggerEvent -= Instance_OnStartTriggerEvent;
    }

    private void Instance_OnStartTriggerEvent(string eventName, bool isAuto)
    {
    }

    private void Instance_OnUpdateTriggerEvent(string eventName, bool isAuto)
    {
    }

    /// <summary>
    /// Only added events move the NPC; the start and update handlers do nothing.
    /// </summary>
    private void Instance_OnAddNewTriggerEvent(string eventName, bool isAuto)
    {
        refresh();
    }

    void refresh()
    {
        Init();
        Debug.Log("Npc move: " + currentPosition);
        // Only the next position is checked, so one added event advances at most one step even
        // when events for later positions also exist.
        if (currentPosition < Positions.Count - 1)
        {
            Debug.Log(Positions[currentPosition + 1].Event + ":" + GameEvents.EventManager.Instance.IsExistEvent(Positions[currentPosition + 1].Event));
            if (GameEvents.EventManager.Instance.IsExistEvent(Positions[currentPosition + 1].Event))
            {
                goLerp(Positions[currentPosition + 1].X);
                currentPosition++;
            }
        }
    }

    void Init()
    {
        Debug.Log("Init: " + isInited);
        if (isInited)
            return;


        isInited = true;
        StartCoroutine(_init());
    }
    IEnumerator _init()
    {
        yield return new WaitForSeconds(0.1f);
        currentPosition = -1;
        // Later matches overwrite earlier ones, so with events for positions 0 and 2 the NPC
        // starts at position 2's x and currentPosition is 2.
        for (int i = 0; i < Positions.Count; i++)
        {
            Debug.Log("Pos : " + i + " , " + GameEvents.EventManager.Instance.IsExistEvent(Positions[i].Event));
            if (GameEvents.EventManager.Instance.IsExistEvent(Positions[i].Event))
            {
                setPos(Positions[i].X);
                currentPosition = i;
                Debug.Log("setPos: " + currentPosition);
            }
        }
    }

    void setPos(float x)
    {
        Debug.Log("Set pos: " + x);
        // Faces the direction of travel before moving; setting the same x keeps the left-facing
        // branch. During a walk goLerp's facing is kept until the last step.
        if (!isLerp || lerpF >= 1)
        {
            if (x > m_transform.position.x)
            {
                m_transform.localScale = new Vector3(Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
            }
            else
            {
                m_transform.localScale = new Vector3(-Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
            }
        }

        setPos_temp = m_transform.position;
        setPos_temp.x = x;
        m_transform.position = setPos_temp;
    }

    void goLerp(float x)
    {
        Debug.Log("Lerp");
        lerpT = 0;
        startX = m_transform.position.x;
        endX = x;

        Debug.Log(startX + ":" + endX);
        // Walking left (startX > endX) gives a positive localScale.x, and walking right a negative
        // one.
        if (startX > endX)
        {
            m_transform.localScale = new Vector3(Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }
        else
        {
            m_transform.localScale = new Vector3(-Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }

        // m_speed is seconds per unit: from 2 to 5 with m_speed 0.5, lerpD is 1.5 s. With equal
        // ends lerpD is 0, so the first frame gives an infinite lerpF and snaps to endX.
        lerpD = Mathf.Abs(startX - endX) * m_speed;
        isLerp = true;
        m_animator.SetBool("Walk", true);
    }

    private void Update()
    {
        if (isLerp)
        {
            lerpT += Time.deltaTime;
            lerpF = lerpT / lerpD;
            // The last step snaps exactly to endX and turns the Walk animation off.
            if (lerpF >= 1)
            {
                setPos(endX);
                isLerp = false;
                m_animator.SetBool("Walk", false);
            }
            else
            {
                setPos(Mathf.Lerp(startX, endX, lerpF));
            }

        }
    }

}
