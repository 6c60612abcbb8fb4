/*
 * Controls the gameplay scene. On Start it reports the played game to MainManager. LoadMainMenu
 * and LoadPrisonScene both return to the story, LoadCurrentScene reloads this scene, and LoadLevel
 * loads a scene by build index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Gameplay : SceneController
{
    protected override void Start()
    {
        base.Start();

        MainManager.Instance.OnPlayedMarketGame();
    }

    public void LoadMainMenu()
    {
        MainManager.Instance.PlayStory();
    }

    public void LoadCurrentScene()
    {
        Scenes.Load(MyScene);
    }

    public void LoadPrisonScene()
    {
        MainManager.Instance.PlayStory();
    }

    public void LoadLevel(int levelIndex)
    {
        SceneManager.LoadScene(levelIndex);
    }
}
