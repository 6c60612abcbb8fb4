/*
 * Promotes another game. A panel and its opening item start hidden, and the item appears after two
 * seconds. Download opens the link for the active store; for any other store it does nothing.
 */
using UnityEngine.UI;
using UnityEngine;

public class AnotherGameAd : MonoBehaviour
{

    [SerializeField]
    private GameObject _obj, _item;

    [SerializeField]
    private string MyketLink, CafeLink;
    // Start is called before the first frame update
    void Start()
    {
        _obj.SetActive(false);
        _item.SetActive(false);
        // activeItem is called by name, so its name must match this string.
        Invoke("activeItem", 2f);
    }

    void activeItem()
    {
        _item.SetActive(true);
    }

    public void Active()
    {
        _obj.SetActive(true);
    }

    public void Download()
    {
        switch (InAppPurchases.Instance.Store)
        {
            case InAppPurchases.Stores.CafeBazaar:
                Application.OpenURL(CafeLink);
                break;
            case InAppPurchases.Stores.Myket:
                Application.OpenURL(MyketLink);
                break;
        }
    }

    public void Deactive()
    {
        _obj.SetActive(false);
    }
}
