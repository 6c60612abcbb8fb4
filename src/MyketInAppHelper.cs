/*
 * Connects MyketPlugin store events to InAppPurchases while the component is enabled. On Android,
 * BuyProduct starts a store purchase by item id; on other platforms it reports success by index
 * with an empty token. A successful purchase is forwarded by product id and token, and the product
 * is consumed only when InAppPurchaseDone returns true. A failed purchase forwards its error text.
 */
using UnityEngine;

public class MyketInAppHelper : MonoBehaviour
{
    static MyketInAppHelper _instance;
    public static MyketInAppHelper Instance { get { return _instance; } }

    private void Awake()
    {
        _instance = this;
    }

    public string Key;

    public void Init()
    {
        MyketPlugin.MyketIAB.init(Key);
    }

    void OnEnable()
    {
        // Handlers are added here and removed in OnDisable, so this component does not handle
        // events that arrive while it is disabled.
        MyketPlugin.IABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        MyketPlugin.IABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        MyketPlugin.IABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        MyketPlugin.IABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        // Remove all event handlers
        MyketPlugin.IABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        MyketPlugin.IABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        MyketPlugin.IABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        MyketPlugin.IABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    void consumePurchaseFailedEvent(string error)
    {
    }

    void consumePurchaseSucceededEvent(MyketPlugin.MyketPurchase purchase)
    {
    }

    void purchaseFailedEvent(string error)
    {
        InAppPurchases.Instance.InAppPurchaseFailed(error);
    }

    void purchaseSucceededEvent(MyketPlugin.MyketPurchase purchase)
    {
        if(InAppPurchases.Instance.InAppPurchaseDone(purchase.ProductId, purchase.PurchaseToken))
            MyketPlugin.MyketIAB.consumeProduct(purchase.ProductId);
    }

    public void BuyProduct(int index)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            MyketPlugin.MyketIAB.purchaseProduct(InAppPurchases.Instance.items[index].id);
        }
        else
        {
            InAppPurchases.Instance.InAppPurchaseDone(index,"");
        }
    }
}
