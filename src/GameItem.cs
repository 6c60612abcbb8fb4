/*
 * Holds an item's type and coin value for gameplay code and puts the object back at a position set
 * in the Inspector when it is disabled.
 */
using UnityEngine;

public class GameItem : MonoBehaviour
{
    /// <summary>
    /// Position the object is moved back to on every OnDisable, so a disabled item is already in
    /// place when it is used again.
    /// </summary>
    [SerializeField] Vector3 firstPos;

    /// <summary>
    /// Starts as ItemType.none until a game script assigns a type.
    /// </summary>
    ItemType type = ItemType.none;
    int coinAmount;

    public ItemType Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }
    public int CoinAmount
    {
        get
        {
            return coinAmount;
        }
        set
        {
            coinAmount = value;
        }
    }
    protected void OnDisable()
    {
        transform.position = firstPos;
    }
}
