/*
 * Runs an ordered list of jobs for one point in the level: a conversation, a yes/no prompt that
 * starts the market minigame, a shop purchase, an immediate custom step, or an additive scene. A
 * point is selected in one of two ways. Trigger points are selected when an object tagged Player
 * enters them. Other points are selected by a click passed up from their on-screen marker, which
 * they get by registering with Story_IPManager while enabled. Either way the point goes to
 * Story_GamePlay.SetCurrentZone. DoYourJob(i) runs job i, and each job finishes through DoneJob,
 * which starts the next until the list ends. The last job's flags then decide the checkpoint and
 * environment refresh before Story_GamePlay and OnEnd subscribers are told the run is over.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Conversation;
using GameEvents;

public class InteractivePoint : MonoBehaviour
{

    /// <summary>
    /// One step of the point. EndTrigger is the event name recorded through EventManager when the
    /// step succeeds. ReachCheckPoint and RefreshEnvAfterEndTrigger are only read on the last job
    /// of the list.
    /// </summary>
    [Serializable]
    public class Job
    {
        public string Name;
        public JobType Type;
        public string EndTrigger;
        public bool RefreshEnvAfterEndTrigger;
        public bool ReachCheckPoint;
        public ConversationData Conversation;
        public Story_NPC Npc;
        public BuyItem Item;
        /// <summary>
        /// Invoked right after EndTrigger is recorded, so it too fires only on a job's success
        /// path.
        /// </summary>
        public UnityEvent SuccesfullEndEvent;
        /// <summary>
        /// Used only by ShowAdditive jobs, together with the two loading texts passed to
        /// PlayAdditive.
        /// </summary>
        public string AdditiveScene;
        public string BlackLoadingStartCustomText;
        public string BlackLoadingEndCustomText;
    }

    /// <summary>
    /// Shop offer for Buy jobs. SuccessConversation plays when the shop reports success;
    /// FailConversation, with Npc turned toward the driver, plays when it reports failure.
    /// </summary>
    [Serializable]
    public class BuyItem
    {
        public string Name;
        public Sprite Icon;
        public string FarsiName;
        public int CoinPrice;
        public ConversationData StartConversation;
        public ConversationData SuccessConversation;
        public ConversationData FailConversation;
        public Story_NPC Npc;
    }

    public BoxCollider2D ZoneCollider;
    /// <summary>
    /// Only the absolute x is used, as the farthest horizontal distance GetNearPos lets a position
    /// keep from this point.
    /// </summary>
    public Vector3 NearPos = new UnityEngine.Vector3(1, 0, 0);
    /// <summary>
    /// True points start when an object tagged Player enters their collider and never get a marker;
    /// false points register with Story_IPManager for a clickable marker.
    /// </summary>
    public bool IsTrigger;
    public bool ForceToWalkNear;
    public bool IsSelected;
    public bool DontStopWhenEnterTrigger;

    public Transform MyTransform;

    public List<Job> Jobs;
    public Story_IPVisual Visual;

    public enum JobType
    {
        Conversation,
        GoMarketGamePlay,
        Buy,
        Custom,
        ShowAdditive,
    }

    /// <summary>
    /// Editor helper that fills each job's EndTrigger from its content. A conversation job gets its
    /// asset name plus _End, a Buy job gets Buy_ plus the item name, and other types keep what they
    /// have.
    /// </summary>
    [ContextMenu("addNameToEvent")]
    void addNameToEvent()
    {
        for (int i = 0; i < Jobs.Count; i++)
        {
            switch (Jobs[i].Type)
            {
                case JobType.Conversation:
                    if (Jobs[i].Conversation != null)
                        Jobs[i].EndTrigger = Jobs[i].Conversation.name + "_End";
                    break;
                case JobType.Buy:
                    Jobs[i].EndTrigger = "Buy_" + Jobs[i].Item.Name;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Editor helper that adds or reuses an EventTriggerBetween on this object and resets its
    /// settings. They target this object with GoActive on, keyed to the first job's EndTrigger;
    /// with no jobs, EndName is left unset.
    /// </summary>
    [ContextMenu("addActiveEventBetween")]
    void addActiveEventBetween()
    {
        EventTriggerBetween e = gameObject.GetComponent<EventTriggerBetween>();
        if (e == null)
            e = gameObject.AddComponent<EventTriggerBetween>();

        e.Event = new GameEvents.EventTriggerBetween.EventClass();
        if (Jobs.Count > 0)
            e.Event.EndName = Jobs[0].EndTrigger;
        e.Event.Objects = new GameObject[] { gameObject };
        e.Event.GoActive = true;
    }
    /// <summary>
    /// Editor helper that replaces any entries of this object's EventTrigger with a single entry
    /// named after the first job's EndTrigger, targeting this object.
    /// </summary>
    [ContextMenu("addActiveEvent")]
    void addActiveEvent()
    {
        EventTrigger e = gameObject.GetComponent<EventTrigger>();
        if (e == null)
            e = gameObject.AddComponent<EventTrigger>();
        e.Events = new EventTrigger.EventClass[1];
        e.Events[0] = new EventTrigger.EventClass();
        if (Jobs.Count > 0)
            e.Events[0].Name = Jobs[0].EndTrigger;
        e.Events[0].EvenInUpdate = true;
        e.Events[0].Objects = new GameObject[] { gameObject };
        e.Events[0].GoActive = false;
    }

    public event Action OnStart;
    /// <summary>
    /// Raised once per run, after the last job and any environment refresh.
    /// </summary>
    public event Action OnEnd;
    /// <summary>
    /// Index of the job currently running; DoneJob advances it to chain the list.
    /// </summary>
    private int counter;

    /// <summary>
    /// Starts job index and, through DoneJob, every later job in turn. Each branch must end in
    /// exactly one DoneJob call or the chain stalls.
    /// </summary>
    public void DoYourJob(int index)
    {
        counter = index;
        switch (Jobs[index].Type)
        {
            case JobType.Conversation:
                if (Jobs[index].Npc != null)
                    Jobs[index].Npc.LookAtPlayer(Story_GamePlay.Instance.MyCharacter.MyDriver.MyTransform.position.x);

                // EndTrigger and SuccesfullEndEvent fire only when the conversation reports true.
                // Otherwise the chain moves on without them, and the NPC is not turned back.
                ConversationSystem.Instance.PlayConversation(Jobs[index].Conversation, (end) =>
                {
                    if (end)
                    {
                        addEndEvent(index, () =>
                        {
                            Debug.Log("addEndEvent");
                            if (Jobs[index].Npc != null)
                                Jobs[index].Npc.LookNormal();
                            DoneJob(index);
                        });

                    }
                    else
                    {
                        DoneJob(index);
                    }
                });
                break;

            case JobType.GoMarketGamePlay:
                // On yes the market game is started and the end trigger is recorded right after
                // PlayMarketGame returns. On no the job ends without the trigger.
                MessageBox.Instance.AskMeessage("؟ﺭﺎﮐﺮﺳ ىﺮﺑ ىﺍﻮﺨﯿﻣ", "", (r) =>
                {
                    if (r)
                    {
                        MainManager.Instance.PlayMarketGame();
                        addEndEvent(index, () =>
                        {
                            DoneJob(index);
                        });
                    }
                    else
                    {
                        DoneJob(index);
                    }
                });
                break;

            case JobType.Buy:
                // The shop callback's flag picks the path. Success optionally plays
                // SuccessConversation, then records the trigger and finishes with missionComplete
                // true. Failure records no trigger and finishes with false, which blocks the
                // checkpoint if this is the last job.
                Story_GamePlay.Instance.ShowShop(Jobs[index].Item, (r) =>
                {
                    if (r)
                    {
                        if (Jobs[index].Item.SuccessConversation != null)
                            ConversationSystem.Instance.PlayConversation(Jobs[index].Item.SuccessConversation, (r2) =>
                            {
                                addEndEvent(index, () =>
                                {
                                    DoneJob(index, r);
                                });
                            });
                        else
                            addEndEvent(index, () =>
                            {
                                DoneJob(index, r);
                            });
                    }
                    else
                    {
                        if (Jobs[index].Item.FailConversation != null)
                        {
                            if (Jobs[index].Item.Npc != null)
                                Jobs[index].Item.Npc.LookAtPlayer(Story_GamePlay.Instance.MyCharacter.MyDriver.MyTransform.position.x);
                            // The NPC is turned back before DoneJob, which may start the next job.
                            ConversationSystem.Instance.PlayConversation(Jobs[index].Item.FailConversation, (end) =>
                             {
                                 if (Jobs[index].Item.Npc != null)
                                     Jobs[index].Item.Npc.LookNormal();
                                 DoneJob(index, false);
                             });
                        }
                        else
                        {
                            DoneJob(index, false);
                        }
                    }
                });
                break;

            case JobType.Custom:
                // Custom jobs do no work of their own: they record the trigger, invoke
                // SuccesfullEndEvent and finish at once.
                addEndEvent(index, () =>
                {
                    DoneJob(index);
                });
                break;
            case JobType.ShowAdditive:
                // Additive jobs finish on PlayAdditive's callback and never record EndTrigger or
                // invoke SuccesfullEndEvent.
                Story_GamePlay.Instance.PlayAdditive(Jobs[index].AdditiveScene, Jobs[index].BlackLoadingStartCustomText, Jobs[index].BlackLoadingEndCustomText, () =>
                {
                    DoneJob(index);
                });
                break;
        }
    }
    /// <summary>
    /// The trigger is recorded and SuccesfullEndEvent invoked before done runs, so both happen
    /// before the next job starts.
    /// </summary>
    private void addEndEvent(int index, Action done)
    {
        if (!string.IsNullOrEmpty(Jobs[index].EndTrigger))
            EventManager.Instance.AddEvent(Jobs[index].EndTrigger, false);

        if (Jobs[index].SuccesfullEndEvent != null)
            Jobs[index].SuccesfullEndEvent.Invoke();

        if (done != null)
            done();
    }

    private void playConversation(ConversationData data, Action onEnd)
    {
        if (data == null)
        {
            if (OnEnd != null)
                OnEnd();
            return;
        }

        ConversationSystem.Instance.PlayConversation(data, (r) =>
        {
            if (OnEnd != null)
                OnEnd();
        });
    }
    /// <summary>
    /// Advances the chain. Example with three jobs started at 0: job 0 ends, counter becomes 1 and
    /// job 1 starts; after job 2, counter is 3, equal to Count, so _doneJobStaff(2) runs. Only the
    /// last job's missionComplete reaches the checkpoint check, and an earlier failed Buy still
    /// lets later jobs run.
    /// </summary>
    public void DoneJob(int index, bool missionComplete = true)
    {
        Debug.Log("Done Job:" + Jobs[index]?.ToString());

        counter++;
        if (counter < Jobs.Count)
        {
            DoYourJob(counter);
            return;
        }


        _doneJobStaff(index, missionComplete);
    }
    /// <summary>
    /// Finishing work for the whole list, driven by the flags of the job at index, which is the
    /// last one.
    /// </summary>
    private void _doneJobStaff(int index, bool missionComplete = true)
    {
        Debug.Log("_doneJobStaff  missionComplete:" + missionComplete + ", Jobs[index].ReachCheckPoint: " + Jobs[index].ReachCheckPoint);


        //check point
        if (missionComplete && Jobs[index].ReachCheckPoint)
        {
            StoryData.Instance.ReachCheckPoint();
            Debug.Log("Reach");
        }
        // With RefreshEnvAfterEndTrigger set, the environment is rebuilt behind the black loading
        // screen. Story_GamePlay and OnEnd are told only after the screen hides again.
        if (Jobs[index].RefreshEnvAfterEndTrigger)
        {
            Story_GamePlay.Instance.BlackLoading.Show("", () =>
            {
                Story_GamePlay.Instance.RefreshEnv();

                Story_GamePlay.Instance.BlackLoading.Hide(() =>
                {
                    Story_GamePlay.Instance.ActiveZoneJobIsDone(this, index);
                    if (OnEnd != null)
                        OnEnd();
                });
            }, 0f);
        }
        else
        {
            Story_GamePlay.Instance.ActiveZoneJobIsDone(this, index);
            if (OnEnd != null)
                OnEnd();
        }
    }


    public Vector3 GetPos()
    {
        return MyTransform.position;
    }

    /// <summary>
    /// Clamps only x to within |NearPos.x| of this point, keeping y and z of pos. Example with the
    /// point at x 5 and NearPos.x 1: pos.x 9 becomes 6, 2 becomes 4, and 5.5 stays.
    /// </summary>
    public Vector3 GetNearPos(Vector3 pos)
    {
        Debug.Log("pos: " + pos);
        Vector3 toReturn = pos;
        if (pos.x > MyTransform.position.x)
        {
            if (pos.x > MyTransform.position.x + Mathf.Abs(NearPos.x))
                toReturn.x = MyTransform.position.x + Mathf.Abs(NearPos.x);
        }
        else
        {
            if (pos.x < MyTransform.position.x - Mathf.Abs(NearPos.x))
                toReturn.x = MyTransform.position.x - Mathf.Abs(NearPos.x);
        }
        Debug.Log("result pos: " + toReturn);

        return toReturn;
    }

    public void OnEnable()
    {

        if (name == "er")
        {
            Debug.Log("OnEnable: " + name + " , " + Story_IPManager.Instance + " , " + !IsTrigger);
        }


        // Registers only when the manager already exists, so a point enabled before the manager's
        // Awake gets no marker.
        if (!IsTrigger && Story_IPManager.Instance)
        {
            Story_IPManager.Instance.OnEnableIP(this);
        }
    }
    /// <summary>
    /// Removes this point's marker; trigger points never had one.
    /// </summary>
    public void OnDisable()
    {
        if (!IsTrigger && Story_IPManager.Instance)
        {
            Story_IPManager.Instance.OnDisableIP(this);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("TAG: " + collision.tag);
        // Only objects tagged Player start trigger points; non-trigger points start through
        // OnClick.
        if (collision.tag == "Player" && IsTrigger)
        {
            Story_GamePlay.Instance.SetCurrentZone(this, IsTrigger);

        }
    }
    /// <summary>
    /// Called by the point's Story_IPVisual after that marker's own click checks.
    /// </summary>
    public void OnClick()
    {
        Story_GamePlay.Instance.SetCurrentZone(this, IsTrigger);
    }
}
