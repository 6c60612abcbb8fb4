/*
 * Passes purchases to the helper of the store picked in Store: Start initialises that helper, Buy
 * turns the product id into its position in items and asks the helper for it, and the result comes
 * back through InAppPurchaseDone or InAppPurchaseFailed. Buy and those answers share one pending
 * callback and one index, so only one purchase waits at a time, and each answer clears the
 * callback before running it.
 */
using System;
using UnityEngine;

/// <summary>
/// Sells the store's items through the chosen store's helper. Buy keeps the caller's callback
/// until the store answers, paid or failed; only a paid answer reports success.
/// </summary>
public class InAppPurchases : MonoBehaviour
{
    private static InAppPurchases _refrence;
    public static InAppPurchases Instance { get { return _refrence; } }

    public enum Stores { CafeBazaar, Myket }

    public Stores Store;

    [Serializable]
    public class Item
    {
        public string id;
        public bool isConsumable;
    }

    /// <summary>
    /// A product's position here is the index the helpers receive; worker_1, for example, is index
    /// 11.
    /// </summary>
    public Item[] items =
    {
        new Item { id = "coin_1", isConsumable = true },
        new Item { id = "coin_2", isConsumable = true },
        new Item { id = "coin_3", isConsumable = true },
        new Item { id = "coin_4", isConsumable = true },
        new Item { id = "gem_1", isConsumable = true },
        new Item { id = "gem_2", isConsumable = true },
        new Item { id = "gem_3", isConsumable = true },
        new Item { id = "gem_4", isConsumable = true },
        new Item { id = "special_1", isConsumable = false },
        new Item { id = "special_2", isConsumable = false },
        new Item { id = "wellcome_offer", isConsumable = false },
        new Item { id = "worker_1", isConsumable = false },
        new Item { id = "worker_2", isConsumable = false },
    };

    /// <summary>
    /// -1 until the first Buy, and unchanged by the answers.
    /// </summary>
    int _index = -1;
    CafeBazaarInAppHelper.inAppPurchaseDoneDelegate _doneMethod;

    void Awake()
    {
        _refrence = this;
    }

    void Start()
    {
        switch (Store)
        {
            case Stores.CafeBazaar:
                CafeBazaarInAppHelper.Instance.Init();
                break;
            case Stores.Myket:
                MyketInAppHelper.Instance.Init();
                break;
        }
    }

    public void Buy(string id, CafeBazaarInAppHelper.inAppPurchaseDoneDelegate doneMethod)
    {
        // An id not in items gives -1, and that index is passed on unchanged.
        int index = Array.FindIndex(items, i => i.id == id);
        _index = index;
        // A second Buy before the answer replaces the pending callback and index.
        _doneMethod = doneMethod;
        switch (Store)
        {
            case Stores.CafeBazaar:
                CafeBazaarInAppHelper.Instance.BuyProduct(index);
                break;
            case Stores.Myket:
                MyketInAppHelper.Instance.BuyProduct(index);
                break;
        }
    }

    /// <summary>
    /// A paid answer; it reaches the pending callback.
    /// </summary>
    public bool InAppPurchaseDone(int index, string token)
    {
        if (_doneMethod == null)
            return false;

        // Cleared before the call, so a callback that starts another Buy keeps its new callback,
        // and a repeated answer returns false.
        var doneMethod = _doneMethod;
        _doneMethod = null;
        doneMethod(index, true, token);
        return true;
    }

    /// <summary>
    /// False for an id not in items.
    /// </summary>
    public bool InAppPurchaseDone(string productId, string token)
    {
        int index = Array.FindIndex(items, i => i.id == productId);
        // The && stops at -1, so an unknown id never reaches the pending callback.
        return index >= 0 && InAppPurchaseDone(index, token);
    }

    public void InAppPurchaseFailed(string message)
    {
        var doneMethod = _doneMethod;
        _doneMethod = null;
        // With nothing pending, no callback runs; a failure reports the index saved by the last
        // Buy.
        doneMethod?.Invoke(_index, false, message);
    }
}
