/*
 * Keeps one player's progress in static members. The event count, checkpoint and episode are read
 * and written straight through UserData keys. The list of event names is held in memory, and Load
 * and Save copy it to and from numbered keys. LoadPlayer must run first, since it opens that
 * player's UserData and creates the flag cache that GetBool and SetBool read. Load must run before
 * Save, which reads Events. ResetCacthes empties the count, the cache and the list, and leaves
 * other saved keys as they are.
 */
using GameEvents;
using System.Collections.Generic;
using UnityEngine;

namespace DataTools {

    public static class PlayerGameData {

        public static string PlayerName;
        public static List<string> Events;
        public static List<string> InventoryItems;

        /// <summary>
        /// SetBool writes only to this list, and GetBool checks it before falling back to the
        /// stored value.
        /// </summary>
        public static List<BoolCatch> catchBools;

        public static void LoadPlayer (string playerName) {
            catchBools = new List<BoolCatch>();
            PlayerName = playerName;
            UserData.LoadUser(playerName);
        }

        public static int EventsCount {
            get { return UserData.GetInt("EventsCount", 0); }
            set { UserData.SetInt("EventsCount", value); }
        }

        public static int CurrentCheckPoint {
            get { return UserData.GetInt("CurrentCheckPoint", 0); }
            set { UserData.SetInt("CurrentCheckPoint", value); }
        }

        public static int CurrentEpisode {
            get { return UserData.GetInt("CurrentEpisode", 0); }
            set { UserData.SetInt("CurrentEpisode", value); }
        }

        public static void Load () {
            Events = new List<string>();
            for (var i = 0; i < EventsCount; i++) {
                Events.Add(UserData.GetString("EventSystem_E" + i + "_Name", ""));
            }
        }

        /// <summary>
        /// Writes the count first, then one key per name. For example, Events ["a", "b"] sets
        /// EventsCount to 2 and writes keys EventSystem_E0_Name and EventSystem_E1_Name. Load reads
        /// back only the first EventsCount keys, so keys left over from a longer earlier list are
        /// ignored.
        /// </summary>
        public static void Save () {
            Debug.Log(EventsCount);
            Debug.Log(Events);
            Debug.Log(Events.Count);
            EventsCount = Events.Count;
            for (var i = 0; i < Events.Count; i++) {
                UserData.SetString("EventSystem_E" + i + "_Name", Events[i]);
            }
        }

        public static bool GetBool(string name) {
            for (var i = 0; i < catchBools.Count; i++) {
                if (name == catchBools[i].Name) {
                    return catchBools[i].Bool;
                }
            }
            return UserData.GetBool(name, false);
        }

        public static void SetBool (string name, bool value) {
            for (var i = 0; i < catchBools.Count; i++) {
                if (name == catchBools[i].Name) {
                    catchBools[i].Bool = value;
                    return;
                }
            }
            var b = new BoolCatch();
            b.Name = name;
            b.Bool = value;
            catchBools.Add(b);
        }

        public static void ResetCacthes() {
            EventsCount = 0;
            catchBools = new List<BoolCatch>();
            Events = new List<string>();
        }

        public class BoolCatch {
            public string Name;
            public bool Bool;
        }
    }
}
