/*
 * Shows and hides the pause panel. Continue resumes through Story_GamePlay, and menu loads the
 * Menu scene.
 */
using UnityEngine;

public class Story_Pause : MonoBehaviour
{
    public GameObject _gameObject;
    public void Active()
    {
        _gameObject.SetActive(true);
    }

    public void Deactive()
    {
        _gameObject.SetActive(false);
    }


    public void OnContinueClick()
    {
        Story_GamePlay.Instance.UnPause();
    }

    public void OnMenuClick()
    {
        Scenes.Load(SceneEnum.Menu);
    }
}
