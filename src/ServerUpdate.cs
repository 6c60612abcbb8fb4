/*
 * Decides from GameAnalytics remote config whether an update is forced, optional or absent, and
 * reports the answer as (haveUpdate, force). The forced version is cached in UserData, so it still
 * applies when remote config gives none.
 */
using System;
using UnityEngine;

public class ServerUpdate
{
    public static string LastForce
    {
        get { return UserData.GetString("GameLastForceVersion", ""); }
        set { UserData.SetString("GameLastForceVersion", value); }
    }

    public static void CheckUpdates(Action<bool, bool> result)
    {
        string forceVersion = GameAnalyticsSDK.GameAnalytics.GetRemoteConfigsValueAsString("ForceUV");
        if (!string.IsNullOrEmpty(forceVersion))
            LastForce = forceVersion;

        string AvailabelV = GameAnalyticsSDK.GameAnalytics.GetRemoteConfigsValueAsString("AvailableUV");
        


        // A forced update wins over an optional one; each check compares the app version with the
        // configured one.
        if (!string.IsNullOrEmpty(LastForce) && NewIsHigher(Application.version, LastForce))
        {
            if (result != null)
                result(true, true);
        }
        else
        if (!string.IsNullOrEmpty(AvailabelV) && NewIsHigher(Application.version, AvailabelV))
        {
            if (result != null)
                result(true, false);
        }
        else
        {
            if (result != null)
                result(false, false);
        }

    }

    /// <summary>
    /// Returns true if the server version is higher than the current version
    /// </summary>
    /// <param name="currentV"></param>
    /// <param name="serverV"></param>
    /// <returns></returns>
    public static bool NewIsHigher(string currentV, string serverV)
    {
        int[] curNumber = GetNumbers(currentV);
        int[] serNumber = GetNumbers(serverV);

        // Compares part by part up to the server version's length, treating missing current parts
        // as 0. Current 1.2 against server 1.3.0 is true; current 1.2.5 against server 1.2 is
        // false.
        for (int i = 0; i < serNumber.Length; i++)
        {
            int cur = i < curNumber.Length ? curNumber[i] : 0;
            if (serNumber[i] > cur)
                return true;
            if (serNumber[i] < cur)
                return false;
        }
        return false;
    }

    private static int[] GetNumbers(string version)
    {
        string[] splitValue = version.Split('.');

        int[] values = new int[splitValue.Length];
        for (int i = 0; i < splitValue.Length; i++)
        {
            // Each dot-separated part must be an integer, or int.Parse throws.
            values[i] = int.Parse(splitValue[i]);
        }

        return values;
    }
}
