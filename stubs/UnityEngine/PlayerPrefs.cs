// Stand-in for Unity's PlayerPrefs: int and string values kept in <Application.persistentDataPath>/PlayerPrefs.json,
// written on every change, re-read whenever persistentDataPath changes.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> Int { get; set; } = new(); public Dictionary<string, string> String { get; set; } = new(); }
        static Store store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store S
        {
            get
            {
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)) : new Store();
                }
                return store;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // Unity keeps changes in memory until PlayerPrefs.Save or quit, but this stub writes
            // the whole file on each set and on DeleteAll.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
        }

        public static int GetInt(string key, int defaultValue = 0) => S.Int.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.String.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { S.String.Remove(key); S.Int[key] = value; Save(); }
        public static void SetString(string key, string value) { S.Int.Remove(key); S.String[key] = value; Save(); }
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
    }
}
