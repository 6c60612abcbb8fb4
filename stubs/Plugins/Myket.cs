// Stand-in for the Myket in-app billing plugin (MyketPlugin: MyketIAB, IABEventManager, MyketPurchase):
// every purchase answers unpaid (purchaseFailedEvent) on a later frame. MyketIAB.Store is the store's
// answer, the one seam a test may replace.
using System;
using System.Collections.Generic;
using UnityEngine;
using PluginStandIns;

namespace MyketPlugin
{
    public class MyketPurchase
    {
        public string ProductId;
        public string PurchaseToken;
    }

    public static class IABEventManager
    {
        public static event Action<MyketPurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent, consumePurchaseFailedEvent;

        internal static void Purchased(MyketPurchase p, string error)
        {
            if (p == null) purchaseFailedEvent?.Invoke(error); else purchaseSucceededEvent?.Invoke(p);
        }

        internal static void Consumed(MyketPurchase p, string error)
        {
            if (p == null) consumePurchaseFailedEvent?.Invoke(error); else consumePurchaseSucceededEvent?.Invoke(p);
        }
    }

    public static class MyketIAB
    {
        /// <summary>The store's answer to a purchase: product id → purchase token, null when not paid.</summary>
        public static Func<string, string> Store = productId => null;
        static readonly Dictionary<string, MyketPurchase> owned = new Dictionary<string, MyketPurchase>();

        public static void init(string publicKey) { Debug.Log("MyketIAB: init"); }

        public static void purchaseProduct(string productId)
        {
            Later.Run(() =>
            {
                string token = Store(productId);
                MyketPurchase p = token == null ? null : owned[productId] = new MyketPurchase { ProductId = productId, PurchaseToken = token };
                IABEventManager.Purchased(p, "Purchase of " + productId + " was not paid");
            });
        }

        public static void consumeProduct(string productId)
        {
            Later.Run(() =>
            {
                MyketPurchase p;
                owned.Remove(productId, out p);
                IABEventManager.Consumed(p, "Item not owned: " + productId);
            });
        }
    }
}
