/*
 * Moves a story NPC through an ordered list of x positions as story events are recorded. On
 * enable, a deferred scan places it at the last listed position whose event already exists. After
 * that, each newly added event lets it walk one step to the next position, if that position's
 * event exists. On arrival it takes the entry's facing and records the entry's EndEvent once.
 */
using System.Collections.Generic;
using UnityEngine;
using GameEvents;

public class Story_NPC_Move2 : MonoBehaviour
{
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private float m_speed;


    public List<Position> Positions;
    private int currentPosition;
    private bool isInited;

    /// <summary>
    /// OnEnable runs before Start, so while enabled this call finds isInited already set and
    /// returns.
    /// </summary>
    private void Start()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
        EventManager.Instance.OnAddNewTriggerEvent += Instance_OnAddNewTriggerEvent;
        EventManager.Instance.OnUpdateTriggerEvent += Instance_OnUpdateTriggerEvent;
        EventManager.Instance.OnStartTriggerEvent += Instance_OnStartTriggerEvent;
    }

    private void OnDisable()
    {
        // Cleared so the next OnEnable recomputes the position from the stored events; the
        // handlers are removed so re-enabling does not double them.
        isInited = false;
        EventManager.Instance.OnAddNewTriggerEvent -= Instance_OnAddNewTriggerEvent;
        EventManager.Instance.OnUpdateTriggerEvent -= Instance_OnUpdateTriggerEvent;
        EventManager.Instance.OnStartTriggerEvent -= Instance_OnStartTriggerEvent;
    }

    private void OnDestroy()
    {
        // Removing a handler that is not attached does nothing, so removing again after OnDisable
        // is harmless.
        EventManager.Instance.OnAddNewTriggerEvent -= Instance_OnAddNewTriggerEvent;
        EventManager.Instance.OnUpdateTriggerEvent -= Instance_OnUpdateTriggerEvent;
        EventManager.Instance.OnStartTriggerEvent -= Instance_OnStartTriggerEvent;
    }

    private void Instance_OnStartTriggerEvent(string eventName, bool isAuto)
    {
    }

    private void Instance_OnUpdateTriggerEvent(string eventName, bool isAuto)
    {
    }

    /// <summary>
    /// Only additions drive movement; the start and update handlers are empty.
    /// </summary>
    private void Instance_OnAddNewTriggerEvent(string eventName, bool isAuto)
    {
        refresh();
    }

    private void refresh()
    {
        Init();

        Debug.Log("Npc move: " + currentPosition.ToString());

        // The last entry has no next step. When currentPosition is -1, the first entry is checked.
        if (currentPosition < Positions.Count - 1)
        {
            Debug.Log(Positions[currentPosition + 1].Event + ":" + EventManager.Instance.IsExistEvent(Positions[currentPosition + 1].Event).ToString());
            if (EventManager.Instance.IsExistEvent(Positions[currentPosition + 1].Event))
            {
                goLerp(Positions[currentPosition + 1].X, Positions[currentPosition + 1].FrontIsRight);
                // Advanced after the walk starts, so Update's arrival code reads the destination
                // entry's EndEvent.
                currentPosition++;
            }
        }
    }

    /// <summary>
    /// Runs the scan once per enable, 0.1 s later. Until then, refresh reads currentPosition as it
    /// was left.
    /// </summary>
    private void Init()
    {
        if (isInited)
            return;

        isInited = true;

        Invoke("_init", 0.1f);
    }

    /// <summary>
    /// The last matching entry wins. With events for entries 0 and 2 but not 1, the NPC is placed
    /// at entry 2 and currentPosition becomes 2. With no matches it stays -1 and the NPC is not
    /// moved.
    /// </summary>
    private void _init()
    {
        currentPosition = -1;
        for (int i = 0; i < Positions.Count; i++)
        {
            if (EventManager.Instance.IsExistEvent(Positions[i].Event))
            {
                // setFront follows setPos because setPos turns the sprite toward x.
                setPos(Positions[i].X);
                setFront(Positions[i].FrontIsRight);
                currentPosition = i;
            }
        }
    }

    private void setFront(bool isRight)
    {
        if (isRight)
        {
            m_transform.localScale = new Vector3(Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }
        else
        {
            m_transform.localScale = new Vector3(-Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }
    }

    /// <summary>
    /// Also turns the sprite toward x before moving, except during a walk, which keeps goLerp's
    /// facing until the last step; callers that need a fixed facing call setFront afterwards.
    /// </summary>
    private void setPos(float x)
    {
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

    private bool lerpFrontIsRight;
    /// <summary>
    /// Walk duration is distance times m_speed, so m_speed is seconds per unit. Moving toward
    /// smaller x gives a positive x scale, the reverse of setPos's rule, and setPos keeps that
    /// scale until the walk ends.
    /// </summary>
    private void goLerp(float x, bool frontIsRight)
    {
        lerpFrontIsRight = frontIsRight;

        Debug.Log("Lerp");
        lerpT = 0;
        startX = m_transform.position.x;
        endX = x;
        Debug.Log(startX.ToString() + ":" + endX.ToString());

        if (startX > endX)
        {
            m_transform.localScale = new Vector3(Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }
        else
        {
            m_transform.localScale = new Vector3(-Mathf.Abs(m_transform.localScale.x), m_transform.localScale.y, m_transform.localScale.z);
        }

        // Example: walking from x 2 to x -4 at m_speed 0.5 takes 6 * 0.5 = 3 seconds. Equal x
        // gives 0, and the walk ends on the next frame.
        lerpD = Mathf.Abs(startX - endX) * m_speed;
        isLerp = true;
        if (m_animator != null)
        {
            Debug.Log("Walk");
            m_animator.SetBool("Walk", true);
        }
    }

    private Vector3 setPos_temp;
    private bool isLerp;
    private float startX, endX;
    private float lerpT, lerpD, lerpF;
    private void Update()
    {
        if (isLerp)
        {
            lerpT += Time.deltaTime;
            lerpF = lerpT / lerpD;
            // On arrival the NPC snaps to endX, then the entry's facing overrides setPos's turn.
            if (lerpF >= 1)
            {
                setPos(endX);
                setFront(lerpFrontIsRight);
                isLerp = false;
                if (m_animator != null)
                {
                    Debug.Log("Walk false");
                    m_animator.SetBool("Walk", false);
                }

                // Skipped when EndEvent is empty or already recorded, so it is added at most once.
                if (!string.IsNullOrEmpty(Positions[currentPosition].EndEvent) && !EventManager.Instance.IsExistEvent(Positions[currentPosition].EndEvent))
                {
                    EventManager.Instance.AddEvent(Positions[currentPosition].EndEvent, false);
                }
            }
            else
            {
                // Restores the walk flag if it was cleared while the walk is still running.
                if (m_animator != null && !m_animator.GetBool("Walk"))
                    m_animator.SetBool("Walk", true);

                setPos(Mathf.Lerp(startX, endX, lerpF));
            }
        }
    }

    /// <summary>
    /// One stop: X to stand at, Event that unlocks it, facing afterwards, and EndEvent, which is
    /// recorded only when the stop is reached by walking, not by the startup scan.
    /// </summary>
    [System.Serializable]
    public class Position
    {
        public float X;
        public string Event;
        public string EndEvent;
        public bool FrontIsRight;
    }
}
