/*
 * Records EndEvent and a story checkpoint when the player returns from the market game with
 * StartEvent already recorded. The button handler arms that return before launching the game.
 */
using UnityEngine;
using GameEvents;

using Conversation;

public class E01_StartMessage : MonoBehaviour
{
    public string StartEvent;
    public string EndEvent;

    private void Start()
    {
        if (EventManager.Instance.IsExistEvent(StartEvent) && !EventManager.Instance.IsExistEvent(EndEvent) && MainManager.Instance.MarketGamePlayed)
        {
            MainManager.Instance.MarketGamePlayed = false;
            EventManager.Instance.AddEvent(EndEvent);
            StoryData.Instance.ReachCheckPoint();
        }
    }

    public void OnPlayMarketClick()
    {
        MainManager.Instance.SetEventForEndMarketGame();
        MainManager.Instance.PlayMarketGame();
    }

}
