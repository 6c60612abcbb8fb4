/*
 * Two EventArgs payloads, each pairing a placement id with either a failure reason or a reward
 * flag.
 */
using System;
using UnityEngine;

namespace AdiveryUnity
{
    public class AdiveryError : EventArgs
    {
        public string PlacementId;
        public string Reason;
    }

    public class AdiveryReward : EventArgs
    {
        public string PlacementId;
        public bool IsRewarded;
    }
}
