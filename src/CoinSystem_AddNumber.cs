/*
 * Floating delta label used by CoinSystem: Active shows a signed amount at a given position, and
 * OnEnd hides the label and reports back. While the label is still visible, further Active calls
 * add to the shown amount instead of replacing it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CoinSystem_AddNumber : MonoBehaviour
{
    public GameObject MyGameObject;
    public RectTransform MyRect;
    public Text MyText;

    private int _number;
    private Action _aend;

    /// <summary>
    /// Positive totals get a plus sign and green text; zero or negative totals get red. The newest
    /// end callback replaces any earlier one, and the label moves to pos on every call.
    /// </summary>
    public void Active(int num, RectTransform pos, Action end = null)
    {
        if (MyGameObject.activeSelf)
        {
            _number += num;
        }
        else
        {
            _number = num;
        }
        _aend = end;
        MyRect.position = pos.position;
        if (_number > 0)
        {
            MyText.text = "+" + MathHelper.GetStringWithComma(_number);
            MyText.color = Color.green;
        }
        else
        {
            MyText.text = MathHelper.GetStringWithComma(_number);
            MyText.color = Color.red;
        }
        MyGameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the label first, so GetFree can hand it out again, then runs the stored callback.
    /// </summary>
    public void OnEnd()
    {
        MyGameObject.SetActive(false);
        if (_aend != null)
            _aend();
    }

}
