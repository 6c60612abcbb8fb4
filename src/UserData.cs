using UnityEngine;

/// <summary>
/// Saved values of the loaded player, kept in PlayerPrefs under keys prefixed with the player's
/// name; before LoadUser the keys are unprefixed.
/// </summary>
public static class UserData
{
    static string _prefix = "";

    public static void LoadUser(string name)
    {
        _prefix = name + "_";
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(_prefix + key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(_prefix + key, value);
    }

    /// <summary>
    /// Stored as 1 or 0.
    /// </summary>
    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(_prefix + key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(_prefix + key, value ? 1 : 0);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(_prefix + key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(_prefix + key, value);
    }
}
