/*
 * Drives scene changes through Scenes and checks when they happen. StartAtMenu boots the game from
 * Core and waits for the Menu. It registers small scenes built in code, whose builders store the
 * created objects in the gameplay and overlay fields. OnLoaded and a sceneLoaded hook record into
 * shared fields which scene arrived, when, and whether the fade page was black at that moment.
 * Tests then poll those fields with Host.RunUntil.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A2: scene changes behind the black fade, loads by name, the Gameplay scene controller.</summary>
public class SceneTests : TestWorld, System.IDisposable
{
    /// <summary>
    /// Starts at Core so that any wait for Menu, Market or GamePlay_2 stays false until Scenes
    /// raises its event; the last test resets it to Core before a reload for the same reason.
    /// </summary>
    SceneEnum loaded = SceneEnum.Core;
    bool blackAtEvent;
    /// <summary>
    /// eventTime is set by Scenes' event and loadTime by Unity's own sceneLoaded callback, so their
    /// difference shows how long after Unity finished loading the game announced the scene.
    /// </summary>
    float eventTime, loadTime;
    /// <summary>
    /// Both are reassigned by the scene builders each time their scene is built, which lets a test
    /// keep the old instance and compare it with the one a reload creates.
    /// </summary>
    Gameplay gameplay;
    GameObject overlay;

    /// <summary>The game started from Core (GameScenes of the example) up to its menu, plus a few scenes of controllers.</summary>
    void StartAtMenu()
    {
        // The scene given here is the one the final wait expects to arrive after Core has loaded.
        Scenes.SetCatchScene(SceneEnum.Menu);
        GameScenes.Register();
        Host.RegisterScene("Market", () => new GameObject("Market").AddComponent<SceneController>().MyScene = SceneEnum.Market);
        Host.RegisterScene("Story_City", () => new GameObject("Story").AddComponent<SceneController>().MyScene = SceneEnum.Story_City);
        // The builder both stores the new Gameplay in the field and sets its scene, so the later
        // reload check has a fresh object to compare.
        Host.RegisterScene("GamePlay_2", () => (gameplay = new GameObject("GamePlay").AddComponent<Gameplay>()).MyScene = SceneEnum.GamePlay_2);
        Host.RegisterScene("Overlay", () => overlay = new GameObject("Overlay"));
        Scenes.OnLoadSceneEvent += OnLoaded;
        // This hook only records the time, for the half-second gap asserted in the first test.
        SceneManager.sceneLoaded += (s, m) => loadTime = Time.time;
        SceneManager.LoadScene("Core");
        // Boot is given up to 10 seconds of simulated time to reach the Menu.
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.Menu, 10));
    }

    /// <summary>
    /// IsBlack is read at the moment of the event, so blackAtEvent shows whether the fade had
    /// already lifted when listeners were told.
    /// </summary>
    void OnLoaded(SceneEnum s) { loaded = s; eventTime = Time.time; blackAtEvent = Core.Instance.BlackPageRefrence.IsBlack; }

    /// <summary>
    /// Because the class lists System.IDisposable again, the interface maps to this new method and
    /// xUnit calls it. Scenes.OnLoadSceneEvent is static, so without the removal a finished test's
    /// handler would keep writing into an old instance.
    /// </summary>
    public new void Dispose() { Scenes.OnLoadSceneEvent -= OnLoaded; base.Dispose(); }

    static GameObject Black => Core.Instance.BlackPageRefrence.BlackObject;

    [Fact]
    public void LoadFadesOutLoadsAtTheFadesEndSetsTheMusicAndFadesIn()
    {
        StartAtMenu();
        Assert.True(MainMusic.Instance.IsPlaying);

        Scenes.Load(SceneEnum.Market);
        // The black object turns on in the same call as Load, before any frame runs.
        Assert.True(Black.activeSelf);
        Host.Run(0.4f);
        // After 0.4 seconds the old scene is still active, because the switch waits for the fade
        // out.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Market", 1));
        // Market is already active, but the event has not fired yet, so loaded still reads Menu.
        Assert.Equal(SceneEnum.Menu, loaded);

        Assert.True(Host.RunUntil(() => loaded == SceneEnum.Market, 2));
        Assert.False(blackAtEvent);
        // The event comes at least half a second after Unity's load and after the page is no
        // longer black, so listeners see the scene once the fade has lifted.
        Assert.True(eventTime - loadTime >= 0.5f);
        Assert.Equal(SceneEnum.Menu, Scenes.LastScene);
        Host.Run(1.1f);
        Assert.False(Black.activeSelf);
        // The menu music is stopped in Market; the next steps show it starting again on the way
        // back to Menu.
        Assert.False(MainMusic.Instance.IsPlaying);

        Scenes.Load(SceneEnum.Menu);
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.Menu, 3));
        Assert.True(MainMusic.Instance.IsPlaying);
    }

    [Fact]
    public void LoadWithoutTheFadeSwitchesAtOnce()
    {
        StartAtMenu();
        // Passing false skips the fade: the scene is active after one frame and announced after
        // the next, and the black object is never turned on.
        Scenes.Load(SceneEnum.Market, false);
        Host.Frame();
        Assert.Equal("Market", SceneManager.GetActiveScene().name);
        Host.Frame();
        Assert.Equal(SceneEnum.Market, loaded);
        Assert.False(Black.activeSelf);
    }

    [Fact]
    public void AdditiveLoadKeepsTheOpenScenesAndSingleLoadReplacesThemButCore()
    {
        StartAtMenu();
        Scenes.LoadAdditive("Overlay");
        Host.Frame();
        var first = overlay;
        Assert.True(first && Menu.Instance);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        // A single load of the scene that was opened additively destroys that first copy and the
        // Menu. It keeps the Core objects (Core and MainManager) and makes the new Overlay the
        // active scene.
        Scenes.LoadScene("Overlay");
        Host.Frame();
        Assert.False(first);
        Assert.Null(Menu.Instance);
        Assert.True(overlay && Core.Instance && MainManager.Instance);
        Assert.Equal("Overlay", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameplayGoesBackToStoryReloadsAndLoadsALevelByIndex()
    {
        StartAtMenu();
        // The flag is armed before the GamePlay_2 load, and MarketGamePlayed is checked right
        // after that load is announced.
        MainManager.Instance.SetEventForEndMarketGame();
        Scenes.Load(SceneEnum.GamePlay_2);
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.GamePlay_2, 3));
        Assert.True(MainManager.Instance.MarketGamePlayed);
        Host.Run(1.1f);
        Assert.False(MainMusic.Instance.IsPlaying);

        var first = gameplay;
        // LoadCurrentScene reloads GamePlay_2; loaded is reset so the wait can only pass on the
        // new announcement, and a different Gameplay instance must result.
        first.LoadCurrentScene();
        loaded = SceneEnum.Core;
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.GamePlay_2, 3));
        Assert.True(gameplay && gameplay != first);

        // LoadMainMenu from this Gameplay ends in Story_City, as the two assertions below require.
        gameplay.LoadMainMenu();
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.Story_City, 3));
        Assert.Equal("Story_City", SceneManager.GetActiveScene().name);

        Scenes.Load(SceneEnum.GamePlay_2);
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.GamePlay_2, 3));
        // LoadLevel(2) is checked to end in the Menu scene.
        gameplay.LoadLevel(2);
        Assert.True(Host.RunUntil(() => loaded == SceneEnum.Menu, 3));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }
}
