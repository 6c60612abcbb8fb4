/*
 * Holds store links, rating page URLs and free-coin reward amounts set in the inspector, exposed
 * through one instance registered in Awake. The free-coin tab reads the three reward amounts.
 */
using UnityEngine;

public class NecessaryInfo : MonoBehaviour
{
    private static NecessaryInfo _refrence;
    public static NecessaryInfo Instance
    {
        get
        {
            return _refrence;
        }
    }

    [Header("General")]
    public string CafeBazaarLink;
    public string MyketLink;

    [Header("Information")]
    public string CafeBazaarRatePageUrl;
    public string MyketRatePageUrl;
    public int FreeCoin_Telegram = 100;
    public int FreeCoin_Instagram = 100;
    public int FreeCoin_Share = 100;

    private void Awake()
    {
        _refrence = this;
    }
}
