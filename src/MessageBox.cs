/*
 * Shows a modal message through a static singleton, either as one centred line or as two lines.
 * ShowMessage shows only an OK button and calls an optional callback when it is pressed.
 * AskMeessage shows Yes and No buttons and passes the answer to its callback. Each button plays a
 * click, hides the box and then calls the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    private static MessageBox _refrence;

    public GameObject MyGameObject;

    public Text UpLineText;
    public Text CenterLineText;
    public Text DownLineText;

    public GameObject OkButtonObj;
    public GameObject YesButtonObj;
    public GameObject NoButtonObj;

    /// <summary>
    /// Each kind of message keeps its own callback. A new message replaces only the callback of its
    /// own kind.
    /// </summary>
    Action _ShowMessageEnd;
    Action<bool> _AskMessageEnd;

    public static MessageBox Instance
    {
        get
        {
            return _refrence;
        }
    }

    private void Awake()
    {
        _refrence = this;
    }

    void Start()
    {
        Deactive();
    }

    public void Deactive()
    {
        MyGameObject.SetActive(false);
    }

    public void ShowMessage(string line1, string line2, Action onEnd = null)
    {
        MainMusic.Instance.Click();
        MyGameObject.SetActive(true);
        _ShowMessageEnd = onEnd;

        // A null or empty second line puts line1 in the centre field and clears both outer lines.
        // Otherwise the centre is cleared and the two lines go above and below.
        if (string.IsNullOrEmpty(line2))
        {
            CenterLineText.text = line1;
            UpLineText.text = "";
            DownLineText.text = "";
        }
        else
        {
            CenterLineText.text = "";
            UpLineText.text = line1;
            DownLineText.text = line2;
        }

        OkButtonObj.SetActive(true);
        YesButtonObj.SetActive(false);
        NoButtonObj.SetActive(false);
    }

    public void AskMeessage(string line1, string line2, Action<bool> onResult)
    {
        MainMusic.Instance.Click();
        MyGameObject.SetActive(true);
        _AskMessageEnd = onResult;

        if (string.IsNullOrEmpty(line2))
        {
            CenterLineText.text = line1;
            UpLineText.text = "";
            DownLineText.text = "";
        }
        else
        {
            CenterLineText.text = "";
            UpLineText.text = line1;
            DownLineText.text = line2;
        }

        OkButtonObj.SetActive(false);
        YesButtonObj.SetActive(true);
        NoButtonObj.SetActive(true);
    }

    public void OnOkClick()
    {
        MainMusic.Instance.Click();
        // The box is hidden before the callback runs, so the callback can open another message
        // without it being closed straight away.
        Deactive();
        _ShowMessageEnd?.Invoke();
    }

    public void OnYesClick()
    {
        MainMusic.Instance.Click();
        Deactive();
        _AskMessageEnd?.Invoke(true);
    }

    public void OnNoClick()
    {
        MainMusic.Instance.Click();
        Deactive();
        _AskMessageEnd?.Invoke(false);
    }
}
