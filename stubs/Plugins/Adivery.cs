// Stand-in for the Adivery Unity SDK (AdiveryUnity: Adivery, AdiveryListener, RewardedAd, NativeAd;
// AdiveryError and AdiveryReward are in src/AdiveryUnity/Adivery.cs). Loads fill on a later frame, a
// shown ad plays to its end and reports reward and close; Adivery.Outcome lets a host/test choose another.
using System;
using System.Collections.Generic;
using UnityEngine;
using PluginStandIns;

namespace AdiveryUnity
{
    public enum AdOutcome { Rewarded, NoFill, ShowError, ClosedWithoutReward }

    public static class Adivery
    {
        /// <summary>How the ad network answers loads and shows (host/test setting).</summary>
        public static AdOutcome Outcome = AdOutcome.Rewarded;
        /// <summary>The native ad the network serves (host/test setting).</summary>
        public static string NativeHeadline = "تبلیغ";
        public static Texture2D NativeIcon;

        static readonly List<AdiveryListener> listeners = new List<AdiveryListener>();
        static readonly Dictionary<string, bool> loaded = new Dictionary<string, bool>();

        /// <summary>Host/test: forgets listeners and loaded ads, back to the default outcome and native ad.</summary>
        public static void Reset()
        {
            listeners.Clear(); loaded.Clear();
            Outcome = AdOutcome.Rewarded; NativeHeadline = "تبلیغ"; NativeIcon = null;
        }

        /// <summary>
        /// Configure only logs the app id in this stub, while the Adivery SDK uses it to initialise
        /// the ad network before ads can load.
        /// </summary>
        public static void Configure(string appId) { Debug.Log("Adivery: configure " + appId); }

        public static void AddListener(AdiveryListener listener) { listeners.Add(listener); }

        public static void PrepareRewardedAd(string placementId) { Prepare(placementId, true); }

        public static void PrepareInterstitialAd(string placementId) { Prepare(placementId, false); }

        public static bool IsLoaded(string placementId) { return loaded.ContainsKey(placementId); }

        public static void Show(string placementId)
        {
            bool rewarded;
            AdOutcome outcome = Outcome;
            if (!loaded.Remove(placementId, out rewarded))
                outcome = AdOutcome.ShowError;
            Later.Run(() =>
            {
                foreach (var l in listeners.ToArray())
                    if (outcome == AdOutcome.ShowError || outcome == AdOutcome.NoFill)
                        l.Error(placementId, "Ad could not be shown");
                    else
                        l.Closed(placementId, rewarded, outcome == AdOutcome.Rewarded);
            });
        }

        static void Prepare(string placementId, bool rewarded)
        {
            Later.Run(() =>
            {
                if (Outcome == AdOutcome.NoFill)
                {
                    foreach (var l in listeners.ToArray()) l.Error(placementId, "No fill");
                    return;
                }
                loaded[placementId] = rewarded;
                foreach (var l in listeners.ToArray()) l.Loaded(placementId, rewarded);
            });
        }
    }

    public class AdiveryListener
    {
        public event EventHandler<string> OnInterstitialAdLoaded, OnInterstitialAdClosed, OnRewardedAdLoaded;
        public event EventHandler<AdiveryReward> OnRewardedAdClosed;
        public event EventHandler<AdiveryError> OnError;

        internal void Loaded(string placementId, bool rewarded)
        {
            (rewarded ? OnRewardedAdLoaded : OnInterstitialAdLoaded)?.Invoke(this, placementId);
        }

        internal void Closed(string placementId, bool rewarded, bool isRewarded)
        {
            if (rewarded)
                OnRewardedAdClosed?.Invoke(this, new AdiveryReward { PlacementId = placementId, IsRewarded = isRewarded });
            else
                OnInterstitialAdClosed?.Invoke(this, placementId);
        }

        internal void Error(string placementId, string reason)
        {
            OnError?.Invoke(this, new AdiveryError { PlacementId = placementId, Reason = reason });
        }
    }

    public class RewardedAd
    {
        public event EventHandler OnAdLoaded, OnAdRewarded, OnAdClosed;
        public event EventHandler<int> OnAdShowFailed;

        readonly string placementId;
        bool loaded, loading;

        public RewardedAd(string placementId) { this.placementId = placementId; }

        public void LoadAd()
        {
            if (loading || loaded) return;
            loading = true;
            Later.Run(() =>
            {
                loading = false;
                if (Adivery.Outcome == AdOutcome.NoFill) return;
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            AdOutcome outcome = loaded ? Adivery.Outcome : AdOutcome.ShowError;
            loaded = false;
            Later.Run(() =>
            {
                if (outcome == AdOutcome.ShowError || outcome == AdOutcome.NoFill)
                {
                    OnAdShowFailed?.Invoke(this, 1);
                    return;
                }
                if (outcome == AdOutcome.Rewarded)
                    OnAdRewarded?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class NativeAd
    {
        public event EventHandler<string> OnError;
        public event EventHandler OnAdLoaded;

        readonly string placementId;
        string headline;
        Texture2D icon;

        public NativeAd(string placementId) { this.placementId = placementId; }

        public void LoadAd()
        {
            Later.Run(() =>
            {
                if (Adivery.Outcome == AdOutcome.NoFill)
                {
                    OnError?.Invoke(this, "No fill");
                    return;
                }
                headline = Adivery.NativeHeadline;
                icon = Adivery.NativeIcon ?? new Texture2D(64, 64);
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public string GetHeadline() { return headline; }

        public Texture2D GetIconTexture2D() { return icon; }

        public void RecordClick() { Debug.Log("Adivery: native ad click " + placementId); }
    }
}
