/*
 * Singleton that hands out on-screen markers from a fixed pool to clickable points while they are
 * enabled and takes them back on disable. A point enabled while every marker is taken gets none.
 * It also answers whether clicks should be accepted, from Story_GamePlay.CanMove.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Story_IPManager : MonoBehaviour
{
    private static Story_IPManager _refrence;
    public Story_IPVisual[] Visuals;
    public List<Story_IPVisual> ActiveVisuals;
    public static Story_IPManager Instance
    {
        get
        {
            return _refrence;
        }
    }

    List<InteractivePoint> _reserveList;

    /// <summary>
    /// Returns the first pool entry not in ActiveVisuals, or null when all are in use.
    /// </summary>
    public Story_IPVisual GetFreeVisual()
    {
        for (int i = 0; i < Visuals.Length; i++)
        {
            if (ActiveVisuals.IndexOf(Visuals[i]) == -1)
            {
                return Visuals[i];
            }
        }
        return null;
    }
    void Awake()
    {
        _refrence = this;
        _reserveList = new List<InteractivePoint>();
    }

    private void OnDestroy()
    {
        _refrence = null;
    }

    public int EnableCount;
    public int DisableCount;



    public void OnEnableIP(InteractivePoint ip)
    {
        EnableCount++;

        if (ip.name == "er")
        {
            Debug.Log("OnEnableIP");
        }
        Story_IPVisual visual = GetFreeVisual();
        if (visual != null)
        {
            visual.Active(ip.GetPos(), ip);
            ActiveVisuals.Add(visual);
        }
    }

    private IEnumerator waitForActive(InteractivePoint ip)
    {
        yield return new WaitForSeconds(0.5f);
        OnEnableIP(ip);
    }

    /// <summary>
    /// Releases every marker pointing at ip. i is stepped back after RemoveAt so the element that
    /// shifted into slot i is still checked.
    /// </summary>
    public void OnDisableIP(InteractivePoint ip)
    {
        for (int i = 0; i < ActiveVisuals.Count; i++)
        {
            if (ActiveVisuals[i].MyPoint == ip)
            {
                ActiveVisuals[i].Deactive();
                ActiveVisuals.RemoveAt(i);
                i--;
            }
        }
    }

    public bool CanClick()
    {
        return Story_GamePlay.Instance.CanMove;
    }
}
