/*
 * Covers the start of the game. Loading Market directly, without Core, must end back in Market
 * with Core present, 30 fps, vSync off and the fade hidden. Loading the splash must play its sound
 * and reach the Menu with music playing and no exception logged. BlackPageObject builds the fade
 * page the Core builder needs, with an animator that binds its Show parameter to the show-end and
 * hide-end callbacks after 0.5 seconds.
 */
using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A1: the splash opens the game; a scene started without Core goes through Core and comes back.</summary>
public class StartTests : TestWorld
{
    static BlackPage BlackPageObject()
    {
        var page = new GameObject("BlackPage").AddComponent<BlackPage>();
        page.BlackObject = new GameObject("Black");
        page.BlackObject.transform.SetParent(page.transform);
        page.MyAnimator = page.BlackObject.AddComponent<Animator>();
        page.MyAnimator.runtimeAnimatorController = new AnimatorController()
            .On("Show", "OnShowAnimationEnd", 0.5f, true).On("Show", "OnHideAnimationEnd", 0.5f, false);
        // The handler sits on the animated object and points back to the page, so the animator's
        // end callbacks reach BlackPage.
        page.BlackObject.AddComponent<BlackPageAnimatorHandler>().BlackParent = page;
        return page;
    }

    [Fact]
    public void SceneWithoutCoreGoesThroughCoreAndComesBack()
    {
        // Core is registered only as a scene to build on demand; nothing loads it, so the game has
        // to load it on its own when Market starts.
        Host.RegisterScene("Core", () => { var core = new GameObject("Core").AddComponent<Core>(); core.MyScene = SceneEnum.Core; core.BlackPageRefrence = BlackPageObject(); core.BlackPageRefrence.transform.SetParent(core.transform); });
        Host.RegisterScene("Market", () => new GameObject("Controller").AddComponent<SceneController>().MyScene = SceneEnum.Market);
        SceneEnum loaded = SceneEnum.Core;
        Scenes.OnLoadSceneEvent += s => loaded = s;

        SceneManager.LoadScene("Market");
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.Market, 10));

        Assert.Equal("Market", SceneManager.GetActiveScene().name);
        Assert.True(Core.Instance);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.False(Core.Instance.BlackPageRefrence.BlackObject.activeSelf);
    }

    [Fact]
    public void SplashPlaysItsSoundThenTheGameReachesTheMenu()
    {
        PlayFabServer.Reset();
        // A title with DiscountPrice "1" is registered under GameScenes.TitleId so the server can
        // connect during the splash-to-menu run.
        PlayFabServer.Titles[GameScenes.TitleId] = new Dictionary<string, string> { ["DiscountPrice"] = "1" };
        Scenes.SetCatchScene(SceneEnum.Menu);
        GameScenes.Register();
        SplashScene splash = null;
        Host.RegisterScene("Splash", () => splash = GameScenes.Splash());
        SceneManager.LoadScene("Splash");
        // The splash's audio must be playing within the first second.
        Assert.True(Host.RunUntil(() => splash && splash.MyAudioSource.isPlaying, 1));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && MainMusic.Instance.IsPlaying
            && !Core.Instance.BlackPageRefrence.BlackObject.activeSelf, 10));
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
        Host.Run(3);
        Menu.Instance.ShowCredits();
        // _credits is private on Menu and is read through reflection to reach the credits window
        // opened by ShowCredits.
        var credits = (CreditsWindow)typeof(Menu).GetField("_credits", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Menu.Instance);
        Assert.Equal(-600, credits.contentTransform.anchoredPosition.y); // the credits open at their top
    }
}
