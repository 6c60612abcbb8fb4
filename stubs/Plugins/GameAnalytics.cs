// Stand-in for the GameAnalytics Unity SDK: records the events the game sends (and logs them);
// remote config values come from a store the host or a test fills, ready a frame after Initialize.
using System.Collections.Generic;
using UnityEngine;
using PluginStandIns;

namespace GameAnalyticsSDK
{
    public enum GAAdAction { Undefined = 0, FailedShow = 3, RewardReceived = 4, Request = 5 }

    public enum GAAdType { Undefined, RewardedVideo, Interstitial }

    public enum GAProgressionStatus { Undefined, Start, Fail }

    public enum GAResourceFlowType { Undefined, Source, Sink }

    public static class GameAnalytics
    {
        /// <summary>Every event sent, as "Kind part:part:... [value]" (host/test-facing).</summary>
        public static readonly List<string> Events = new List<string>();
        /// <summary>The remote configs the server holds (host/test-facing).</summary>
        public static readonly Dictionary<string, string> RemoteConfigs = new Dictionary<string, string>();
        static bool remoteConfigsReady;

        public static void Initialize()
        {
            // Reads no game key or secret key. The real SDK starts its session with the keys from
            // its settings asset. Here the only effect is that remote configs become readable a
            // frame later.
            Debug.Log("GameAnalytics: initialize");
            Later.Run(() => remoteConfigsReady = true);
        }

        public static string GetRemoteConfigsValueAsString(string key, string defaultValue = null)
        {
            string value;
            return remoteConfigsReady && RemoteConfigs.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void NewAdEvent(GAAdAction adAction, GAAdType adType, string adSdkName, string adPlacement)
        {
            Record("Ad", null, adAction.ToString(), adType.ToString(), adSdkName, adPlacement);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Record("Progression", null, progressionStatus.ToString(), progression01, progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Record("Progression", null, progressionStatus.ToString(), progression01, progression02, progression03);
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("Design", null, eventName);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("Resource", amount.ToString(), flowType.ToString(), currency, itemType, itemId);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Record("Business", amount.ToString(), currency, itemType, itemId, cartType);
        }

        static void Record(string kind, string value, params string[] parts)
        {
            // Events are only kept in Events and logged, and nothing is sent. The real SDK
            // delivers them to the GameAnalytics servers.
            string e = kind + " " + string.Join(":", parts) + (value == null ? "" : " " + value);
            Events.Add(e);
            Debug.Log("GameAnalytics: " + e);
        }
    }
}
