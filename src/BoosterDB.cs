/*
 * Holds the booster definitions in a Unity asset that is loaded lazily from Resources. Each
 * booster's owned count is kept in UserData under a key built from its Name. OnValidate copies
 * each Type into Name, so the save key follows the type. GetBooster finds a definition by type,
 * and UseBooster spends one unit of that count.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "DataBase/Booster")]
public class BoosterDB : ScriptableObject
{
    static BoosterDB _refrence;
    public static BoosterDB Instance
    {
        get
        {
            // The asset is loaded on first access and cached. If no asset exists at this path, the
            // field stays null and the load is tried again on every access.
            if (_refrence == null)
                _refrence = Resources.Load<BoosterDB>("DataBases/BoosterDB");
            return _refrence;
        }
    }

    public Booster[] Boosters;

    void OnValidate() {
        for (int i = 0; i < Boosters.Length; i++) {
            Boosters[i].Name = Boosters[i].Type.ToString();
        }
    }

    [System.Serializable]
    public class Booster {
        [HideInInspector]
        public string Name;
        public BoosterType Type;
        public int Value;
        public bool ShowValue;

        public Sprite Icon;
        public string InfoLine1; public string InfoLine2;

        public int Count {
            get {
                // The count's key is built from Name, so changing a booster's Type moves its count
                // to a different key; for example, DoubleCoin reads "Booster-DoubleCoin-Count".
                return UserData.GetInt("Booster-" + Name + "-Count", 0);
            }
            set {
                UserData.SetInt("Booster-" + Name + "-Count", value);
            }
        }
    }

    public enum BoosterType { DoubleCoin, ExtraPatience, ShowItemsInfo }

    [ContextMenu("Add test boosters")]
    void AddTestBoosters() {
        for (int i = 0; i < Boosters.Length; i++) {
            Boosters[i].Count += 5;
        }
    }

    public Booster GetBooster(BoosterType type) {
        for (int i = 0; i < Boosters.Length; i++) {
            if (Boosters[i].Type == type) return Boosters[i];
        }
        return null;
    }

    public bool UseBooster(BoosterType type) {
        Booster b = GetBooster(type);
        if (b != null) {
            // A booster is spent only when at least one is owned. A count of 0 returns false and
            // leaves the count as it is, and an unknown type also returns false.
            if (b.Count - 1 >= 0) {
                b.Count--; return true;

            }
            else return false;
        }
        return false;
    }
}
