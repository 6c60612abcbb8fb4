/*
 * Starts hidden. When activated, it shows a hint object for five seconds, then records the end
 * event once and hides it.
 */
using UnityEngine;
using GameEvents;

public class RunHint : MonoBehaviour
{
    [SerializeField]
    GameObject _obj;
    [SerializeField]
    string _endEvent;
    void Start()
    {
        _obj.SetActive(false);
    }

    public void Active()
    {
        _obj.SetActive(true);
        Invoke("End", 5);
    }
    /// <summary>
    /// Public, so it can run early; the pending Invoke still calls it again afterwards.
    /// </summary>
    public void End()
    {
        if (!EventManager.Instance.IsExistEvent(_endEvent))
        {
            EventManager.Instance.AddEvent(_endEvent);
        }
        _obj.SetActive(false);
    }
}
