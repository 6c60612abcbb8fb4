/*
 * Acts as a persistent scene controller. Awake publishes the instance, and Start keeps it across
 * scene loads, turns vsync off so the 30 fps targetFrameRate takes effect, and loads the start
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Core:SceneController
{
    public BlackPage BlackPageRefrence;
    private static Core _refrence;
    public static Core Instance
    {
        get
        {
            return _refrence;
        }
    }

    void Awake()
    {
        _refrence = this;
    }


    protected override void Start()
    {
        DontDestroyOnLoad(gameObject);

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
        Scenes.LoadStartScene();

    }
}
