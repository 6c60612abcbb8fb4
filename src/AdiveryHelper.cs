/*
 * Wraps the Adivery SDK as one ad system for the ad manager, using two RewardedAd placements: one
 * for forced requests and one for ordinary requests. Start configures the SDK, subscribes to both
 * placements' events and requests their first loads. The availability getters poll the SDK and
 * request a reload whenever a placement is not ready, so reading them has side effects. ShowAd
 * stores the caller's callback in _done. The first close or show-failed handler to fire reports
 * the result and then clears the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AdiveryUnity;
using UnityEngine.Events;

public class AdiveryHelper : InterestialAdSystemBase
{
    public string AppId;
    public string RewardAd_ID;
    public string Force_ID;


    /// <summary>
    /// Readiness flags. The loaded events or getter polling set them, and ShowAd clears them just
    /// before showing, so the same loaded ad is not offered twice.
    /// </summary>
    bool isAvailble_reward;
    bool isAvailble_force;

    /// <summary>
    /// A RewardedAd built from Force_ID, used by ShowAd's isForce path.
    /// </summary>
    RewardedAd interstitial;
    RewardedAd rewarded;

    /// <summary>
    /// Set by the rewarded event and reset by ShowAd before each show. OnRewardedAdClosed reads it
    /// to tell a watched ad from a skipped one.
    /// </summary>
    bool isRewardGet;

    /// <summary>
    /// The forced placement's counterpart of isRewardGet, read by OnInterstitialAdClosed.
    /// </summary>
    bool isInterstitialRewardGet;

    /// <summary>
    /// Callback for the show in progress; null when nothing is waiting.
    /// </summary>
    Action<AdShowResult,string> _done;
    
    /// <summary>
    /// Considers only the ordinary placement. If the flag is false and IsLoaded is false, LoadAd is
    /// requested and false is returned on this read; a later read can return true once the ad has
    /// loaded.
    /// </summary>
    public override bool IsRewardAdAvailable
    {
        get
        {
            if (!isAvailble_reward && rewarded != null)
            {
                if (rewarded.IsLoaded())
                    isAvailble_reward = true;
                else
                    rewarded.LoadAd();
            }

            return isAvailble_reward;
        }
    }

    /// <summary>
    /// True if either placement is ready, after refreshing both flags the same way as
    /// IsRewardAdAvailable. ShowAd relies on this refresh before it checks the flag for the
    /// placement it needs.
    /// </summary>
    public override bool IsAdAvailable
    {
        get
        {
            if (!isAvailble_reward && rewarded != null)
            {
                if (rewarded.IsLoaded())
                    isAvailble_reward = true;
                else
                    rewarded.LoadAd();
            }

            if (!isAvailble_force && interstitial != null)
            {
                if (interstitial.IsLoaded())
                    isAvailble_force = true;
                else
                    interstitial.LoadAd();
            }

            return isAvailble_force || isAvailble_reward;
        }
    }
    
    /// <summary>
    /// Each placement is created and loaded once here; any later loads come only from the
    /// availability getters.
    /// </summary>
    private void Start()
    {
        // Configure SDK
        Adivery.Configure(AppId);
        
        //interstitial
        interstitial = new RewardedAd(Force_ID);
        interstitial.OnAdLoaded += OnInterstitialAdLoaded;
        interstitial.OnAdClosed += OnInterstitialAdClosed;
        interstitial.OnAdRewarded += Interstitial_OnAdRewarded;
        interstitial.OnAdShowFailed += Interstitial_OnAdShowFailed;
        interstitial.LoadAd();
        
        //rewarded
        rewarded = new RewardedAd(RewardAd_ID);
        rewarded.OnAdLoaded += OnRewardedAdLoaded;
        rewarded.OnAdRewarded += OnRewardedAdRewarded;
        rewarded.OnAdClosed += OnRewardedAdClosed;
        rewarded.OnAdShowFailed += Rewarded_OnAdShowFailed;
        rewarded.LoadAd();
    }

    private void Rewarded_OnAdShowFailed(object sender, int e)
    {
        if (_done != null)
        {
            _done(AdShowResult.Failed,"");
            _done = null;
        }
    }

    /// <summary>
    /// Reports Showed only if the rewarded event came before the close; otherwise it reports
    /// CancelledByUser.
    /// </summary>
    private void OnRewardedAdClosed(object sender, EventArgs e)
    {
        if (_done != null)
        {
            if (isRewardGet)
                _done(AdShowResult.Showed, "");
            else
                _done(AdShowResult.CancelledByUser, "");
            
            _done = null;
        }
    }

    private void OnRewardedAdRewarded(object sender, EventArgs e)
    {
        isRewardGet = true;
    }
    
    private void OnRewardedAdLoaded(object sender, EventArgs e)
    {
        isAvailble_reward = true;
    }
    
    private void Interstitial_OnAdRewarded(object sender, EventArgs e)
    {
        isInterstitialRewardGet = true;
    }
    
    private void OnInterstitialAdClosed(object sender, EventArgs e)
    {
        if (_done != null)
        {
            if (isInterstitialRewardGet)
                _done(AdShowResult.Showed, "");
            else
                _done(AdShowResult.CancelledByUser, "");
            
            _done = null;
        }
    }
    
    private void Interstitial_OnAdShowFailed(object sender, int e)
    {
        if (_done != null)
        {
            _done(AdShowResult.Failed,"");
            _done = null;
        }
    }
    
    private void OnInterstitialAdLoaded(object sender, EventArgs e)
    {
        isAvailble_force = true;
    }

    /// <summary>
    /// IsAdAvailable can pass because only the other placement is ready, so the specific flag is
    /// checked again. Example: isForce is true, the ordinary ad is ready and the forced one is not,
    /// so Failed is reported at once and nothing is shown.
    /// </summary>
    public override void ShowAd(Action<AdShowResult,string> done,bool isForce = false)
    {
        if(IsAdAvailable)
        {
            isRewardGet = false;
            isInterstitialRewardGet = false;
            _done = done;
            if(isForce)
            {
                if (isAvailble_force)
                {
                    // Cleared before Show so a second request cannot reuse this ad; the getters
                    // will poll and reload it later.
                    isAvailble_force = false;
                    interstitial.Show();
                }
                else
                {
                    if (_done != null)
                        _done(AdShowResult.Failed,"");
                    _done = null;
                }
            }
            else
            {
                if(isAvailble_reward)
                {
                    isAvailble_reward = false;
                    rewarded.Show();
                }
                else
                {
                    if (_done != null)
                        _done(AdShowResult.Failed,"");
                    _done = null;
                }
            }
        }
        else
        {
            if (done != null)
                done(AdShowResult.Failed,"");
            done = null;
        }
    }
}
