/*
 * Implements another Adivery ad system using the SDK's global listener API instead of ad objects.
 * Start configures the SDK, registers one listener for both placements and prepares each. Loaded
 * events raise the flags. Close events report the result, clear the flag and prepare the placement
 * again. Errors clear the matching flag and report Failed. ShowAd confirms the placement with
 * IsLoaded and keeps the callback in _done until a close or error event.
 */
using System;
using AdiveryUnity;
using UnityEngine;
using UnityEngine.UI;

public class NewAdiveryHelper : InterestialAdSystemBase
{
    public string AppId;

    public string RewardAd_ID;
    public string Force_ID;

    bool isAvailble_reward, isAvailble_force;

    AdiveryListener listenerInterstitial;
    Action<AdShowResult, string> _done;

    void Start()
    {
        Debug.Log("adivery base start...");
        // Configure the SDK
        Adivery.Configure(AppId);

        // Add Listener
        listenerInterstitial = new AdiveryListener();
        listenerInterstitial.OnError += OnError;
        listenerInterstitial.OnInterstitialAdLoaded += OnInterstitialAdLoaded;
        
        listenerInterstitial.OnInterstitialAdClosed += ListenerInterstitial_OnInterstitialAdClosed;
        listenerInterstitial.OnRewardedAdLoaded += OnRewardedLoaded;
        listenerInterstitial.OnRewardedAdClosed += OnRewardedClosed;
        
        // Add Listener
        Adivery.AddListener(listenerInterstitial);
        
        // Both placements are requested here first, and again after each close.
        Adivery.PrepareRewardedAd(RewardAd_ID);
        Adivery.PrepareInterstitialAd(Force_ID);
    }

    void ListenerInterstitial_OnInterstitialAdClosed(object sender, string e)
    {
        // An interstitial close always reports Showed, since this event carries no reward
        // information.
        _done?.Invoke(AdShowResult.Showed, "");
        _done = null;
        isAvailble_force = false;
        Adivery.PrepareInterstitialAd(Force_ID);
    }

    public void OnInterstitialAdLoaded(object caller, string placementId)
    {
        isAvailble_force = true;
    }

    public void OnError(object caller, AdiveryError error)
    {
        // The placement ID decides which flag to clear. Any error, even for a placement that is
        // not being shown, reports Failed and clears the pending callback.
        if (error.PlacementId == RewardAd_ID)
        {
            isAvailble_reward = false;
        }
        else if (error.PlacementId == Force_ID)
        {
            isAvailble_force = false;
        }
        Debug.Log("placement: " + error.PlacementId + " error: " + error.Reason);
        _done?.Invoke(AdShowResult.Failed, "");
        _done = null;
    }


    public void OnRewardedLoaded(object caller, string placementId)
    {
        isAvailble_reward = true;
    }

    public void OnRewardedClosed(object caller, AdiveryReward reward)
    {
        if (reward.IsRewarded)
        {
            _done?.Invoke(AdShowResult.Showed, "");
        }
        else
        {
            _done?.Invoke(AdShowResult.CancelledByUser, "");
        }

        _done = null;
        isAvailble_reward = false;
        // The flag stays false after re-preparing until OnRewardedLoaded fires again.
        Adivery.PrepareRewardedAd(RewardAd_ID);
    }

    public override bool IsRewardAdAvailable
    {
        get
        {
            return isAvailble_reward;
        }
    }

    public override bool IsAdAvailable
    {
        get
        {
            // Reads only the cached flags and never polls the SDK; ShowAd confirms with IsLoaded.
            return isAvailble_force || isAvailble_reward;
        }
    }

    /// <summary>
    /// Flags are not cleared here; only close and error events clear them. Example: isForce is true
    /// and only the rewarded placement is loaded. IsAdAvailable passes, IsLoaded(Force_ID) is
    /// false, and done receives Failed at once while _done is left unchanged.
    /// </summary>
    public override void ShowAd(Action<AdShowResult, string> done, bool isForce = false)
    {
        if (IsAdAvailable)
        {
            if (isForce)
            {
                if (Adivery.IsLoaded(Force_ID))
                {
                    _done = done;
                    Adivery.Show(Force_ID);
                }
                else
                {
                    if (done != null)
                        done(AdShowResult.Failed, "");
                }
            }
            else
            {
                if (Adivery.IsLoaded(RewardAd_ID))
                {
                    _done = done;
                    Adivery.Show(RewardAd_ID);
                }
                else
                {
                    if(done != null)
                        done(AdShowResult.Failed, "");
                }
                
            }
        }
        else
        {
            if(done != null)
                done(AdShowResult.Failed, "");
        }
    }
}
