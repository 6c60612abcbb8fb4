/*
 * Holds the episodes and their checkpoints, and saves the player's episode and checkpoint as ints
 * through UserData keys. On Start, Play rebuilds GameEvents.EventManager's event list from events
 * recorded in earlier episodes and in earlier checkpoints of the current episode. During play,
 * AddEvent records new events into the current episode's CheckPointData. ReachCheckPoint advances
 * the checkpoint, moving into the next episode or stopping at the very last checkpoint. It then
 * notifies EventCollector and OnReachCheckPoint listeners. Instance is assigned in Awake, so
 * callers must not use it before then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StoryData : MonoBehaviour
{
    [Serializable]
    public class Episode
    {
        [Serializable]
        public class CheckPoint
        {
            /// <summary>
            /// Filled by OnValidate to label the checkpoint in the inspector.
            /// </summary>
            [HideInInspector]
            public string VisualName;
            public string Name;
            public string InGameTask;
            public bool SpawnCustomPos;
            public float CustomX;
            public int EnvironmentIndex;
        }

        public string Name;
        public List<CheckPoint> CheckPoints;
        public CheckPointData Data;

        public int currentCheckPoint
        {
            get
            {
                // Stored under the key episode Name + "currentCheckPoint", defaulting to 0.
                return UserData.GetInt(Name + "currentCheckPoint", 0);
            }
            set
            {
                UserData.SetInt(Name + "currentCheckPoint", value);
            }
        }

        /// <summary>
        /// Flattens every event recorded for this episode, in entry order, regardless of
        /// checkpoint.
        /// </summary>
        public List<string> GetAllEvents()
        {
            List<string> temp = new List<string>();
            for (int i = 0; i < Data.Datas.Count; i++)
            {
                for (int j = 0; j < Data.Datas[i].Events.Count; j++)
                {
                    temp.Add(Data.Datas[i].Events[j]);
                }
            }
            return temp;
        }
    }

    public string SaveName;

    static StoryData _refrence;
    public static StoryData Instance
    {
        get
        {
            return _refrence;
        }
    }

    public Episode[] Episodes;

    public bool IsDebug;
    public int CurrentEpisodeD;
    public int CurrentCheckPointD;

    public int CurrentEpisode
    {
        get
        {
            // With IsDebug the getter returns the inspector value; the setter writes both, so the
            // two stay in step.
            if (IsDebug)
            {
                return CurrentEpisodeD;
            }
            return UserData.GetInt(SaveName + "_Story_CurrentEpisode", 0);
        }
        set
        {
            UserData.SetInt(SaveName + "_Story_CurrentEpisode", value);
            CurrentEpisodeD = value;
        }
    }

    public int CurrentCheckPoint
    {
        get
        {
            if (IsDebug)
            {
                return CurrentCheckPointD;
            }
            return UserData.GetInt(SaveName + "_Story_CurrentCheckPoint", 0);
        }
        set
        {
            UserData.SetInt(SaveName + "_Story_CurrentCheckPoint", value);
            CurrentCheckPointD = value;
        }
    }

    public event Action<int, int> OnReachCheckPoint;

    private void Awake()
    {
        _refrence = this;
    }

    private void Start()
    {
        Play(CurrentEpisode, CurrentCheckPoint);
    }

    void OnValidate()
    {
        for (int i = 0; i < Episodes.Length; i++)
        {
            for (int j = 0; j < Episodes[i].CheckPoints.Count; j++)
            {
                // For example, checkpoint 2 named "Bridge" is shown as "2 : Bridge".
                Episodes[i].CheckPoints[j].VisualName = j.ToString() + " : " + Episodes[i].CheckPoints[j].Name;
            }
        }
    }

    
    /// <summary>
    /// Trace for episode 2, checkpoint 3: all events of episodes 0 and 1, plus events from
    /// checkpoints 0 to 2 of episode 2; later episodes are ignored.
    /// </summary>
    public List<string> GetEpisodeEvents(int episodeIndex, int checkpointIndex)
    {
        List<string> temp = new List<string>();
        for (int i = 0; i < Episodes.Length; i++)
        {
            if (i < episodeIndex)
            {
                List<string> _temp = Episodes[i].GetAllEvents();
                for (int j = 0; j < _temp.Count; j++)
                {
                    temp.Add(_temp[j]);
                }
            }
            else if(i == episodeIndex)
            {
                string[] _temp = Episodes[i].Data.GetEvents(checkpointIndex);
                for (int j = 0; j < _temp.Length; j++)
                {
                    temp.Add(_temp[j]);
                }
            }
        }
        return temp;
    }

    public void Play(int episode, int checkpoint)
    {
        string[] temp = GetEpisodeEvents(episode, checkpoint).ToArray();
        // The debug fields are kept in step with the saved values so both getter paths agree.
        CurrentEpisodeD = CurrentEpisode = episode;
        CurrentCheckPointD = CurrentCheckPoint = checkpoint;
        // The list is replaced before the replay so that events from a previous play do not carry
        // over.
        GameEvents.EventManager.Instance.Events = new List<string>();
        for (int i = 0; i < temp.Length; i++)
        {
            GameEvents.EventManager.Instance.AddEvent(temp[i], true);
        }
    }

    public float GetSpawnPos()
    {
        // Returns CustomX whether or not SpawnCustomPos is set.
        return Episodes[CurrentEpisode].CheckPoints[CurrentCheckPoint].CustomX;
    }

    public Episode.CheckPoint GetCurrentCheckpoint()
    {
        Debug.Log(Episodes.Length);
        Debug.Log(CurrentEpisode);
        Debug.Log(Episodes[CurrentEpisode].CheckPoints.Count);
        Debug.Log(CurrentCheckPoint);
        return Episodes[CurrentEpisode].CheckPoints[CurrentCheckPoint];
    }

    public void AddEvent(string e)
    {
        Episodes[CurrentEpisode].Data.AddEvent(CurrentCheckPoint, e);
    }

    public void ReachCheckPoint(bool loadNextCheckpoint = false)
    {
        Debug.Log("<> <> <> <> <> <> <>  Reach Check Point <> <> <> <> <> <> <> ");
        // Trace: in episode 0, with 3 checkpoints, at checkpoint 2, the count becomes 3, so the
        // episode moves to 1 and the checkpoint to 0. At the last checkpoint of the last episode,
        // the values are clamped back to that same checkpoint.
        CurrentCheckPoint++;
        if (Episodes[CurrentEpisode].CheckPoints.Count <= CurrentCheckPoint)
        {
            if (CurrentEpisode < Episodes.Length - 1)
            {
                CurrentEpisode++;
                CurrentCheckPoint = 0;
            }
            else
            {
                CurrentEpisode = Episodes.Length - 1;
                CurrentCheckPoint = Episodes[CurrentEpisode].CheckPoints.Count - 1;
            }
        }
        // EventCollector is notified before any replay, and OnReachCheckPoint fires last, after an
        // optional Play has rebuilt the events.
        EventCollector.Instance.ReachCheckPoint(CurrentEpisode, CurrentCheckPoint);
        CurrentEpisodeD = CurrentEpisode;
        CurrentCheckPointD = CurrentCheckPoint;

        if (loadNextCheckpoint)
        {
            Play(CurrentEpisode, CurrentCheckPoint);
        }

        OnReachCheckPoint?.Invoke(CurrentEpisode, CurrentCheckPoint);
    }

    public bool IsEnd()
    {
        // True only at the final checkpoint of the final episode, where ReachCheckPoint stops
        // advancing.
        if(CurrentEpisode == Episodes.Length-1 && CurrentCheckPoint == Episodes[CurrentEpisode].CheckPoints.Count-1)
        {
            return true;
        }
        return false;
    }
}
