// Stand-in for the CafeBazaar billing bridge (AndroidBridge): every purchase answers unpaid on a later
// frame through CafeBazaarInAppHelper.InAppPurchaseFailed. AndroidBridge.Store is the store's answer,
// the one seam a test may replace.
using System;
using UnityEngine;
using PluginStandIns;

public class AndroidBridge
{
    public static readonly AndroidBridge Instance = new AndroidBridge();

    /// <summary>The store's answer to a purchase: product id → purchase token, null when not paid.</summary>
    public static Func<string, string> Store = productId => null;

    public void SetBase64Key(string key) { Debug.Log("AndroidBridge: key set"); }

    public void DoPurchase(string productId, bool isConsumable)
    {
        Later.Run(() =>
        {
            string token = Store(productId);
            if (token == null)
                CafeBazaarInAppHelper.Instance.InAppPurchaseFailed("Purchase of " + productId + " was not paid");
            else
                CafeBazaarInAppHelper.Instance.InAppPurchaseDone(productId, token);
        });
    }
}
