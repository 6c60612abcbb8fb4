/*
 * Marks the second episode done and returns to the episode selection menu.
 */
using UnityEngine;
using Conversation;

public class E02_End : MonoBehaviour
{
    public void OnEnd()
    {
        Episodes.Instance.GameEpisodes[1].IsDone = true;
        MainManager.Instance.GoToMenu_SelectEpisode();
    }
}
