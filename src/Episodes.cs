/*
 * Tracks story progress as an episode and checkpoint pair. The pair is saved in UserData under
 * SaveName, or taken from inspector values when IsDebug is set, and is matched against the
 * GameEpisodes table. On Start, FirstInit marks the first episode as done once progress has
 * reached the second episode's unlock point. GetCurrentEpisode tells the menu whether to start a
 * new episode or continue, and StartNewEpisode sets the checkpoint back to 0 before playing.
 */
using UnityEngine;

public class Episodes : MonoBehaviour
{
    static Episodes _refrence;
    public static Episodes Instance { get { return _refrence; } }

    public string SaveName;
    public bool IsDebug;
    public int CurrentEpisodeD;
    public int CurrentCheckPointD;
    public Episode[] GameEpisodes;

    private void Awake()
    {
        _refrence = this;
    }

    private void Start()
    {
        FirstInit();
    }

    /// <summary>
    /// In debug mode the getters ignore saved data, but the setters still write to UserData.
    /// </summary>
    public int CurrentEpisode
    {
        get
        {
            if (IsDebug) return CurrentEpisodeD;
            else return UserData.GetInt(SaveName + "_Story_CurrentEpisode");
        }

        set { UserData.SetInt(SaveName + "_Story_CurrentEpisode", value); }
    }

    public int CurrentCheckPoint
    {
        get
        {
            if (IsDebug) return CurrentCheckPointD;
            else return UserData.GetInt(SaveName + "_Story_CurrentCheckPoint");
        }

        set { UserData.SetInt(SaveName + "_Story_CurrentCheckPoint", value); }
    }

    /// <summary>
    /// This key does not include SaveName, so it is shared across all save names. FirstInit sets it
    /// but never reads it.
    /// </summary>
    public bool IsFirstInited { get { return UserData.GetBool("Episodes-IsFirstInited", false); } set { UserData.SetBool("Episodes-IsFirstInited", value); } }

    private void FirstInit()
    {
        int currentS = CurrentEpisode;
        int currentC = CurrentCheckPoint;
        // GameEpisodes needs at least two entries here; the unlock point of entry 1 decides
        // whether entry 0 counts as done.
        int needEpisodeS = GameEpisodes[1].UnlockEpisodeIndex;
        int needCheckpointC = GameEpisodes[1].UnlockCheckpointIndex;

        // Entry 0 is marked done when progress equals the unlock point exactly or is in a later
        // episode. For example, with an unlock point of (2,3), progress (2,3) or (3,0) marks it
        // done, but (2,5) does not.
        if( needEpisodeS == currentS)
        {
            if(needCheckpointC == currentC)
            {
                GameEpisodes[0].IsDone = true;
                Debug.Log("Episode 1 is unlocked...");
            }
        }

        if(needEpisodeS < currentS)
        {
            GameEpisodes[0].IsDone = true;
        }

        IsFirstInited = true;
    }

    public struct EpisodeState
    {
        public int episodeIndex;
        public bool IsNew;
        public string FarsiName;
        public bool IsLastEpisode;
    }

    public EpisodeState GetCurrentEpisode()
    {
        EpisodeState s = new EpisodeState();

        for (int i = 0; i < GameEpisodes.Length; i++)
        {
            // Returns at the first episode whose unlock point equals current progress exactly,
            // with IsNew true and IsLastEpisode false.
            if(GameEpisodes[i].UnlockEpisodeIndex == CurrentEpisode && GameEpisodes[i].UnlockCheckpointIndex == CurrentCheckPoint)
            {
                s.IsNew = true;
                s.episodeIndex = i;
                s.FarsiName = GameEpisodes[i].FarsiName;
                return s;
            }
        }

        Debug.Log("CurrentEpisode: " + CurrentEpisode); Debug.Log("CurrentCheckPoint: " + CurrentCheckPoint); Debug.Log("IsNew: " + s.IsNew);


        if (s.IsNew == false)
        {
            if (GameEpisodes[GameEpisodes.Length-1].EndEpisodeIndex == CurrentEpisode && GameEpisodes[GameEpisodes.Length - 1].EndCheckpointIndex == CurrentCheckPoint )
            {
                s.IsLastEpisode = true;
            }
        }
        Debug.Log("IsLastEpisode: " + s.IsLastEpisode);

        s.IsNew = false;
        s.episodeIndex = CurrentEpisode;
        // CurrentEpisode is used here as an index into GameEpisodes, so it must be less than
        // GameEpisodes.Length.
        s.FarsiName = GameEpisodes[CurrentEpisode].FarsiName;
        return s;
    }

    public void OnContuneGameClick()
    {
        MainManager.Instance.PlayStory();
    }
    public void StartNewEpisode(int index)
    {
        CurrentEpisode = index;
        CurrentCheckPoint = 0;
        MainManager.Instance.PlayStory();
    }

    [System.Serializable]
    public class Episode
    {
        public string Name;
        public string FarsiName;

        public int UnlockEpisodeIndex;
        public int UnlockCheckpointIndex;

        public int PlayEpisodeIndex;
        public int PlayCheckpointIndex;

        public int EndEpisodeIndex;
        public int EndCheckpointIndex;

        public bool IsDone
        {
            get { return UserData.GetBool("Episodes-" + Name + "IsDone", false); }
            set { UserData.SetBool("Episodes-" + Name + "IsDone", value); }
        }
    }
}
