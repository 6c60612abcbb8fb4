/*
 * Item catalogue asset. Each entry gives an item type its icon, spawn weight and coin range, which
 * the pickers scale by five.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items", fileName = "GameItems")]
public class Items : ScriptableObject
{
    public ItemProperties[] itemProperties;
    [System.Serializable]
    public class ItemProperties
    {
        public Sprite itemIcon;
        public ItemType type;
        public int spawnRate;
        public int minCoinAmount;
        public int maxCoinAmount;
    }
}
