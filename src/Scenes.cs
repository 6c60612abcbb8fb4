/*
 * Static scene router that holds the current and previous scene. When Core exists, Load fades to
 * black through Core's BlackPage and switches scenes once the fade ends. The new scene's
 * SceneController then calls SceneLoaded, which sets the music, and HideBlackPage, which fades
 * back in and only then raises OnLoadSceneEvent. A scene started without Core stores itself as the
 * catch scene, so LoadStartScene can reopen it later.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    /// <summary>
    /// Both hold default(SceneEnum) until SceneLoaded first runs.
    /// </summary>
    static SceneEnum _currentScene;
    static SceneEnum _lastScene;

    /// <summary>
    /// Set only by SetCatchScene; Menu is the target when no scene has been caught.
    /// </summary>
    static string CatchScene = "";
    static SceneEnum CatchSceneEnum = SceneEnum.Menu;

    public delegate void OnLoadSceneDelegate(SceneEnum currentScene);
    
    public static event OnLoadSceneDelegate OnLoadSceneEvent;

    #region __Get/Set
    public static SceneEnum CurrentScene { get { return _currentScene; } }

    public static SceneEnum LastScene { get { return _lastScene; } }
    #endregion

    public static void SetCatchScene(SceneEnum scene)
    {
        CatchScene = GetSceneName(scene);

        CatchSceneEnum = scene;
    }

    public static void LoadStartScene()
    {
        Load(CatchSceneEnum);
    }

    public static void SceneLoaded(SceneEnum scene)
    {
        // The old current scene moves into LastScene before it is overwritten.
        _lastScene = _currentScene;

        _currentScene = scene;

        // Core and Menu start the main music; Market, Story_City and all gameplay scenes stop it;
        // any other value leaves it as it is.
        switch (scene)
        {
            case SceneEnum.Core:
                //music
                if (MainMusic.Instance)
                    MainMusic.Instance.Play();
                break;
            case SceneEnum.Menu:
                //music
                if (MainMusic.Instance)
                    MainMusic.Instance.Play();
                break;
            case SceneEnum.Market:
                //music
                if (MainMusic.Instance)
                    MainMusic.Instance.Stop();
                break;
            case SceneEnum.Story_City:
                //music
                if (MainMusic.Instance)
                    MainMusic.Instance.Stop();
                break;
            case SceneEnum.GamePlay_1:
            case SceneEnum.GamePlay_2:
            case SceneEnum.GamePlay_3:
            case SceneEnum.GamePlay_4:
            case SceneEnum.GamePlay_5:
                if (MainMusic.Instance)
                    MainMusic.Instance.Stop();
                break;
            default:
                break;
        }
    }
    
    public static void HideBlackPage()
    {
        if(Core.Instance != null)
        {
            //normal Loading
            if (Core.Instance.BlackPageRefrence.IsBlack)
            {
                Core.Instance.BlackPageRefrence.Hide(() =>
                {
                    if (OnLoadSceneEvent != null)
                        OnLoadSceneEvent(CurrentScene);
                });
                return;
            }
        }
    
        //Quick Loading
        if (OnLoadSceneEvent != null)
            OnLoadSceneEvent(CurrentScene);
    }

    public static void Load(SceneEnum scene, bool withBlackPage = true)
    {
        // Without the fade the switch is immediate. With the fade and Core present, the scene
        // loads only when the fade-to-black animation reports its end; without Core there is
        // nothing to fade.
        if (!withBlackPage)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(GetSceneName(scene));
        }
        else if (Core.Instance)
            Core.Instance.BlackPageRefrence.Show(() =>
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(GetSceneName(scene));
            },true);
        else
            UnityEngine.SceneManagement.SceneManager.LoadScene(GetSceneName(scene));

        
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private static void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Additive loads keep every open scene and add the named one on top, while LoadScene below
    /// replaces them all.
    /// </summary>
    public static void LoadAdditive(string name)
    {
        SceneManager.LoadScene(name, LoadSceneMode.Additive);
    }

    public static void LoadRoom(int index)
    {
    }

    public static void LoadLevel(int index)
    {
    }

    public static void LoadMap(string mapName)
    {
        SceneManager.LoadScene(mapName, LoadSceneMode.Additive);
    }

    public static void LoadScene(string mapName)
    {
        SceneManager.LoadScene(mapName, LoadSceneMode.Single);
    }

    /// <summary>
    /// Maps each enum value to the name passed to SceneManager, so each name must match a scene
    /// added to the build.
    /// </summary>
    public static string GetSceneName(SceneEnum scene)
    {
        string sceneName = "";

        switch (scene)
        {
            case SceneEnum.Core:
                sceneName = "Core";
                break;
            case SceneEnum.Menu:
                sceneName = "Menu";
                break;
            case SceneEnum.Market:
                sceneName = "Market";
                break;
            case SceneEnum.Story_City:
                sceneName = "Story_City";
                break;
            case SceneEnum.GamePlay_1:
                sceneName = "GamePlay_1";
                break;
            case SceneEnum.GamePlay_2:
                sceneName = "GamePlay_2";
                break;
            case SceneEnum.GamePlay_3:
                sceneName = "GamePlay_3";
                break;
            case SceneEnum.GamePlay_4:
                sceneName = "GamePlay_4";
                break;
            case SceneEnum.GamePlay_5:
                sceneName = "GamePlay_5";
                break;
        }

        return sceneName;
    }

    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
    }
}
