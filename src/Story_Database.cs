/*
 * Lists story episodes and stores each episode's done flag in PlayerPrefs, under the episode's
 * Name plus a fixed suffix.
 */
using UnityEngine;

public class Story_Database : MonoBehaviour
{
    [System.Serializable]
    public class Episode
    {
        public string Name;
        public SceneEnum Scene;
        public bool IsAvailble;

        public bool Done
        {
            get
            {
                // A missing key reads as 0, so an episode never marked reads as not done.
                return PlayerPrefs.GetInt(Name + "_story_episode_done") == 1;
            }
            set
            {
                PlayerPrefs.SetInt(Name + "_story_episode_done", value ? 1 : 0);
            }
        }
    }

    static Story_Database _refrence;
    public Story_Database.Episode[] Episodes;
    public static Story_Database Instance { get { return _refrence; } }

    void Awake()
    {
        _refrence = this;
    }

    public void DoneEpisode(int index)
    {
        // Indexes outside the array are ignored.
        if (index >= 0 && index < Episodes.Length)
        {
            Episodes[index].Done = true;
        }
    }
}
