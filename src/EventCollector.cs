/*
 * Thin wrapper that turns game events into GameAnalytics calls: ad requests and results, level
 * progression, try-agains, soft-currency flows and real-money purchases. Callers reach it through
 * the static Instance, which is set in Awake. It is null before that runs and points at the last
 * instance to wake.
 */
using GameAnalyticsSDK;
using PlayFab.ClientModels;
using System;
using UnityEngine;

public class EventCollector : MonoBehaviour
{

    /// <summary>
    /// The enum names become the item type string of resource events, e.g. Car is sent as "Car".
    /// </summary>
    public enum ResourceItem : int
    {//Id of items
        TryAgain,
        Car,
        Sticker,
        Hood,
        Spoiler,
        CarColor,
        Music,
        Horn,
        SpecialItem,
        Driver,
        StartGamePowerUp,
        Reward,
        Consumable,
        SkipQuest,
        TrafficPenalty,
        LootBoxSlut,
        LootBoxChest,
        Purchase
    }

    #region Singelton
    private static EventCollector _refrence;
    public static EventCollector Instance
    {
        get
        {
            return _refrence;
        }
    }
    #endregion

    private void Awake()
    {
        _refrence = this;
    }

    #region Advertise
    public void RequestForWatchAd(string companyName, string place, bool WithReward)
    {
        GAAdType adType = GAAdType.Undefined;

        // The reward flag alone picks the ad type: true is rewarded video, false is interstitial.
        adType = (WithReward) ? GAAdType.RewardedVideo : GAAdType.Interstitial;

        GameAnalytics.NewAdEvent(GAAdAction.Request, adType, companyName, place);
    }

    public void WatchedAd(string companyName, string place, bool WithReward, AdShowResult resul)
    {
        // Failed and cancelled both count as a failed show, and Showed and Installed count as a
        // received reward whatever the ad type. Any other result stays Undefined.
        GAAdAction action = GAAdAction.Undefined;
        switch (resul)
        {//convert result to action
            case AdShowResult.Failed:
                action = GAAdAction.FailedShow;
                break;
            case AdShowResult.CancelledByUser:
                action = GAAdAction.FailedShow;
                break;
            case AdShowResult.Showed:
            case AdShowResult.Installed:
                action = GAAdAction.RewardReceived;
                break;
        }

        GAAdType adType = GAAdType.Undefined;

        adType = (WithReward) ? GAAdType.RewardedVideo : GAAdType.Interstitial;

        GameAnalytics.NewAdEvent(action, adType, companyName, place);
    }
    #endregion

    #region Level
    public void StartLevel(string levelName, string weather, string carName)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, levelName, weather, carName);
    }

    public void TryAgain(string typeOfTryAgain)//Iran-Increase Attempting
    {
        // The type is appended to a fixed prefix, so "Coin" becomes the design event
        // "TryAgain:Coin".
        GameAnalytics.NewDesignEvent("TryAgain:" + typeOfTryAgain);
    }

    public void EndLevel(string exitType,int gameTime,int coin)//Iran-Level Passing Efficiency
    {
        // Exit type, play time and coins are sent as the three progression levels, the numbers as
        // decimal strings.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, exitType, gameTime.ToString(), coin.ToString());
    }

    public void ReachCheckPoint(int episode, int checkpoint)
    {
        // For episode 2 and checkpoint 5 this sends a progression with levels "2" and "5".
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, episode.ToString(), checkpoint.ToString());
    }
    #endregion

    #region Currency
    public void AddCurrency(CurrencyDB.CurrencyType type, ResourceItem cuz, int value, string cuzItemID = "none")
    {
        // Only Coin and Gem are tracked, and other currency types send nothing. Gains are a
        // Source flow; spending in UseCurrency is a Sink.
        if (type == CurrencyDB.CurrencyType.Coin || type == CurrencyDB.CurrencyType.Gem)
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, type.ToString(), value, cuz.ToString(), cuzItemID);
    }

    public void UseCurrency(CurrencyDB.CurrencyType type, ResourceItem cuz, int value, string cuzItemID = "none")
    {
        if (type != CurrencyDB.CurrencyType.Coin && type != CurrencyDB.CurrencyType.Gem)
            return;

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, type.ToString(), value, cuz.ToString(), cuzItemID);
    }
    #endregion

    #region OtherBuys
    public void SpendCash(string itemName, string cartType, int price, string itemID)
    {
        // The price is reported in IRR, the ISO 4217 code for the Iranian rial.
        GameAnalytics.NewBusinessEvent("IRR", price, itemName, itemID, cartType);
    }
    #endregion
}
