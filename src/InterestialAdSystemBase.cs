using UnityEngine;
using System;

/// <summary>
/// Base for one ad network. A system is used only while both the inspector switch and the saved
/// disable flag allow it.
/// </summary>
public abstract class InterestialAdSystemBase : MonoBehaviour {

    public string systemName;

    public bool ManualEnabled = true;

    [HideInInspector]
    public bool systemEnabled = true;

    bool isAvailable = false;

    public abstract bool IsAdAvailable {
        get;
    }

    public abstract bool IsRewardAdAvailable {
        get;
    }


    public abstract void ShowAd (Action<AdShowResult, string> done, bool isForce = false);

    public bool IsEnabled {
        get {
            return ManualEnabled && systemEnabled;
        }
    }

}

/// <summary>
/// Outcome passed to show callbacks.
/// </summary>
public enum AdShowResult {
    /// <summary>
    /// An error has occurred.
    /// </summary>
    Failed,
    /// <summary>
    /// The user clicked the application download button (only in market ads).
    /// </summary>
    Installed,
    /// <summary>
    /// The user skipped the ad.
    /// </summary>
    CancelledByUser,
    /// <summary>
    /// Ad showed to the end.
    /// </summary>
    Showed,

    /// <summary>
    /// Returned when AdTiming blocks the show.
    /// </summary>
    ReachLimit
}
