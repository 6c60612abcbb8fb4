// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: the same keys kept in PlayerPrefs, not encrypted.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }

        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

        public static long GetLong(string key, long defaultValue)
        {
            long value;
            return long.TryParse(PlayerPrefs.GetString(key, null), out value) ? value : defaultValue;
        }

        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString()); }
    }
}
