using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Daily ad limit: the count of ads played and its day are kept in PlayerPrefs, and a new day
/// starts again from zero.
/// </summary>
public class AdTiming : MonoBehaviour
{
    private static AdTiming _refrence;
    public static AdTiming Instance { get { return _refrence; } }

    public int MaxAdsPerDay = 10;

    void Awake()
    {
        _refrence = this;
    }

    static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); } }

    int TodayCount
    {
        get { return PlayerPrefs.GetString("AdTimingDay", "") == Today ? PlayerPrefs.GetInt("AdTimingCount", 0) : 0; }
    }

    public bool CanPlay()
    {
        return TodayCount < MaxAdsPerDay;
    }

    public void AdPlayed()
    {
        int count = TodayCount + 1;
        PlayerPrefs.SetString("AdTimingDay", Today);
        PlayerPrefs.SetInt("AdTimingCount", count);
    }
}
