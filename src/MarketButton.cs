/*
 * Shows its object only when the received environment index is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketButton : MonoBehaviour
{
    public Button Button;
    void Start()
    {
    }


    public void Instance_OnChangeEnv(int obj)
    {
        gameObject.SetActive(obj == 0);
    }
}
