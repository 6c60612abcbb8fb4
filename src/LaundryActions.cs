/*
 * Asset listing laundry action kinds, each with an icon, a spawn rate, and a minimum and maximum
 * coin amount.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "LaundryActions",fileName = "LaundryActions")]
public class LaundryActions : ScriptableObject
{
    public ActionProperties[] actionProperties;
    [System.Serializable]
    public class  ActionProperties{
        public Sprite actionIcon;
        public LaundryActionType actionType;
        public int spawnRate;
        public int minCoinAmount;
        public int maxCoinAmount;
    }
}
