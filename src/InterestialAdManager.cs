/*
 * Acts as the central entry point for ads. It picks the first enabled ad system in adSystems that
 * reports an ad, shows it, and routes the result through _AdDone to the caller and to
 * OnAdCompleted subscribers. AdTiming can refuse a show with ReachLimit. When TimingAd is on, a
 * TimeToShow cooldown follows each non-forced show. Disabled systems are stored as an int in
 * PlayerPrefs and applied at Start.
 */
using System;
using UnityEngine;

public class InterestialAdManager : MonoBehaviour
{
    private static InterestialAdManager _instance;

    public static InterestialAdManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    BitwiseFlag flags = new BitwiseFlag();

   
    public bool isTestMode;

    public InterestialAdSystemBase[] adSystems;

    Action<AdShowResult,string> doneMethod;

    bool inited = false;

    /// <summary>
    /// Cooldown in seconds after a non-forced show; it applies only when TimingAd is true.
    /// </summary>
    public int TimeToShow = 300;
    public bool TimingAd = false;
    float lastTime;

    public event Action<AdShowResult,string> OnAdCompleted;

    bool currentAdIsForce;
    string currentAdPlace;

    public bool IsRewardAdAvailable
    {
        get
        {
            // Example: with TimeToShow 300 and the last non-forced show at 100 s, both getters
            // return false until Time.time reaches 400. Forced requests are blocked too, because
            // ShowAd checks IsAdAvailable.
            if(TimingAd && lastTime + TimeToShow > Time.time)
            {
                return false;
            }

            for(int i = 0; i < adSystems.Length; i++)
            {
                if(adSystems[i].IsEnabled && adSystems[i].IsRewardAdAvailable)
                {
                    return true;
                }
            }

            return false;
        }
    }


    public bool IsAdAvailable
    {
        get
        {
            if(TimingAd && lastTime + TimeToShow > Time.time)
            {
                return false;
            }

            for(int i = 0; i < adSystems.Length; i++)
            {
                if(adSystems[i].IsEnabled && adSystems[i].IsAdAvailable)
                {
                    return true;
                }
            }

            return false;
        }
    }
    void Start()
    {
        // Starting at -TimeToShow means the cooldown has already passed at time zero.
        lastTime = -TimeToShow;

        int flag = PlayerPrefs.GetInt("adsdisbled", 0);

        _SetDisabledSystems(flag);
    }

    public void SetDisabledSystems(int number)
    {
        PlayerPrefs.SetInt("adsdisbled", number);

        _SetDisabledSystems(number);
    }

    /// <summary>
    /// adSystems[i] is turned off when flags[i] is set. A system must also have ManualEnabled set,
    /// as IsEnabled requires both.
    /// </summary>
    void _SetDisabledSystems(int number)
    {
        var flags = BitwiseFlag.FromInt(number);

        for(int i = 0; i < adSystems.Length; i++)
        {
            adSystems[i].systemEnabled = !flags[i];
        }
    }

    public bool IsAdOnRunning
    {
        get
        {
            return PlayerPrefs.GetInt("IAOR") == 1 ;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("IAOR", 1);
            else
                PlayerPrefs.SetInt("IAOR", 0);
        }
    }
    /// <summary>
    /// The AdTiming check runs before the availability check. Only non-forced shows restart the
    /// cooldown. A second call made before the first result arrives replaces the stored doneMethod.
    /// </summary>
    public void ShowAd (System.Action<AdShowResult,string> doneMethod,string place,bool isForce = false) {

        if(!AdTiming.Instance.CanPlay () )
        {
            if(doneMethod != null)
                doneMethod(AdShowResult.ReachLimit, "");

            return;
        }
        
        currentAdPlace = place;
        currentAdIsForce = isForce;

        if(IsAdAvailable)
        {
            for(int i = 0; i < adSystems.Length; i++)
            {
                if(adSystems[i].IsEnabled && adSystems[i].IsAdAvailable)
                {
                    if(!isForce)
                    {
                        lastTime = Time.time;
                    }

                    this.doneMethod = doneMethod;

                    IsAdOnRunning = true;

                    // Passes _AdDone rather than the caller's callback, so the shared bookkeeping
                    // runs for every result.
                    adSystems[i].ShowAd(_AdDone,isForce);
                    return;
                }
            }
        }
        else
        {
            Debug.Log("Ad not available");
            
            if(doneMethod != null)
                doneMethod(AdShowResult.Failed,"");
        }
    }

    /// <summary>
    /// Clears the running flag, then informs the caller and after that the event subscribers. Only
    /// Installed and Showed results are passed to AdTiming.AdPlayed.
    /// </summary>
    void _AdDone (AdShowResult result,string systemName)
    {
        IsAdOnRunning = false;
        

        if(doneMethod != null)
            doneMethod(result,systemName);

        if(OnAdCompleted != null)
            OnAdCompleted(result,systemName);

        if(result == AdShowResult.Installed || result == AdShowResult.Showed)
        {
            AdTiming.Instance.AdPlayed();
        }
    }
}
