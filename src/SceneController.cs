/*
 * Base for every scene's controller. On Start it either sends the game through the Core scene
 * first or registers this scene with Scenes and lifts the fade.
 */
using UnityEngine;

public class SceneController : MonoBehaviour
{
    public SceneEnum MyScene;
    public bool ManualBlackPageHiding = false;

    protected virtual void Start()
    {
        if (!Core.Instance)
        {
            Scenes.SetCatchScene(MyScene);
            Scenes.Load(SceneEnum.Core);
            return;
        }

        Scenes.SceneLoaded(MyScene);

        if (!ManualBlackPageHiding)
            HideBlackPage();
    }

    public virtual void HideBlackPage()
    {
        Scenes.HideBlackPage();
    }

    
}
