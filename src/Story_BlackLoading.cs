using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Black cover of the story scene with a loading line; Show covers the screen and calls back after
/// the delay, Hide uncovers it and calls back.
/// </summary>
public class Story_BlackLoading : MonoBehaviour
{
    public GameObject MyGameObject;
    public Text LoadingText;

    public void Show(string text, Action end, float delay = 1f)
    {
        MyGameObject.SetActive(true);
        LoadingText.text = text;
        StartCoroutine(_callAfter(delay, end));
    }

    public void Hide(Action end)
    {
        MyGameObject.SetActive(false);
        if (end != null)
            end();
    }

    IEnumerator _callAfter(float delay, Action end)
    {
        yield return new WaitForSeconds(delay);
        if (end != null)
            end();
    }
}
