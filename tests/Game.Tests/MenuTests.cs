// B1-B5: the main menu from its scene's start, with the Core singletons it reaches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GameAnalyticsSDK;
using PlayFab;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenteDor;

/// <summary>
/// Builds the Core, Menu and Story_City scenes from code through Host.RegisterScene, then drives
/// the menu by calling its handlers directly. It asserts on component state, on the Host log and on
/// the paths requested from a local HTTP listener. The fields store, market and promoUrl are read
/// by BuildCore only when Core loads, so a test must set them before it calls StartMenu.
/// </summary>
public class MenuTests : TestWorld
{
    InAppPurchases.Stores store = InAppPurchases.Stores.CafeBazaar;
    PromoteSystem.Market market = PromoteSystem.Market.Cafe;
    string promoUrl = "file:///nowhere/promo.txt";
    Core core; AudioMixer mixer; MessageBox box;
    Menu menu; Animator rooms; Menu_Options options; Toggle musicToggle, dialogueToggle; Text versionText;
    CreditsWindow credits; RectTransform creditsContent; Menu_SelectEpisode select; Text startText;
    Menu_SelectEpisode_Button[] buttons; GameObject workerButton, glimButton; AnotherGameAd another;
    E01_End e01; E02_End e02; E03_C15 e03;
    /// <summary>
    /// Holds the name of the last scene reported by Scenes.OnLoadSceneEvent; Loaded clears it and
    /// then waits for it to match.
    /// </summary>
    string shown;

    public MenuTests()
    {
        // The "MENU" entry matches server.BackUpTitleID in BuildCore. The gift tests add a "Gifts"
        // value to this dictionary before the menu starts.
        PlayFabServer.Reset();
        GameAnalytics.RemoteConfigs.Clear();
        PlayFabServer.Titles["MENU"] = new Dictionary<string, string>();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Screen.width = 1920; Screen.height = 1080;
        // The scene is stored as a string so Loaded can compare it with names such as
        // "Story_City".
        Scenes.OnLoadSceneEvent += s => shown = s.ToString();
    }

    /// <summary>
    /// A null parent leaves the object at the scene root, which is how BuildStory places its end
    /// handlers.
    /// </summary>
    static GameObject Obj(string name, Transform parent) { var g = new GameObject(name); g.transform.SetParent(parent); return g; }
    static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();
    static Text Txt(Transform parent) => Add<Text>("Text", parent);
    static RectTransform Rect(Transform parent) => Obj("Rect", parent).AddComponent<RectTransform>();
    /// <summary>
    /// Sets public or non-public instance fields from alternating name/value pairs. For example,
    /// Set(select, "_obj", page, "_buttons", buttons) handles index 0 and then index 2. An unknown
    /// name makes GetField return null and throw. An odd-length array throws on index i + 1.
    /// </summary>
    static void Set(object o, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
            o.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, fieldsAndValues[i + 1]);
    }
    /// <summary>
    /// Only non-public instance fields are searched, and the value is cast to GameObject. This
    /// suits _lockObj, _tickObj and _item.
    /// </summary>
    static GameObject Get(object o, string field) => (GameObject)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    /// <summary>
    /// Every episode ends at checkpoint 9, the checkpoint the free-play theory case saves.
    /// FarsiName simply repeats Name.
    /// </summary>
    static Episodes.Episode Ep(string name, int unlockEpisode, int endEpisode) =>
        new Episodes.Episode { Name = name, FarsiName = name, UnlockEpisodeIndex = unlockEpisode, EndEpisodeIndex = endEpisode, EndCheckpointIndex = 9 };

    /// <summary>
    /// Creates each Core singleton the menu reaches and wires their references by hand. It runs as
    /// the Core scene's builder, so it reads the test's store, market and promoUrl at load time.
    /// </summary>
    void BuildCore()
    {
        core = new GameObject("Core").AddComponent<Core>();
        core.MyScene = SceneEnum.Core;
        var t = core.transform;
        var page = core.BlackPageRefrence = Add<BlackPage>("BlackPage", t);
        var fader = page.MyAnimator = Add<Animator>("Fader", page.transform);
        // The "Show" state raises OnShowAnimationEnd and OnHideAnimationEnd 0.5 s in, with the
        // last argument differing between the two. These are the black page's fade ends, which
        // Loaded waits on.
        fader.runtimeAnimatorController = new AnimatorController()
            .On("Show", "OnShowAnimationEnd", 0.5f, true).On("Show", "OnHideAnimationEnd", 0.5f, false);
        fader.gameObject.AddComponent<BlackPageAnimatorHandler>().BlackParent = page;
        page.BlackObject = Obj("Black", fader.transform);
        var music = Add<MainMusic>("Music", t);
        music.MyAudioSource = music.gameObject.AddComponent<AudioSource>();
        music.ClickAudioSource = music.gameObject.AddComponent<AudioSource>();
        // The mixer is kept so B1 can read back the "Music" and "Dialogue" volumes.
        Add<MainManager>("MainManager", t).BaseAudioMixer = mixer = new AudioMixer();
        Add<Story_Database>("StoryDatabase", t).Episodes = new[] { new Story_Database.Episode { Name = "City", Scene = SceneEnum.Story_City } };
        var episodes = Add<Episodes>("Episodes", t);
        // The save keys the tests write, "Main_Story_CurrentEpisode" and
        // "Main_Story_CurrentCheckPoint", use this prefix.
        episodes.SaveName = "Main";
        // The unlock indexes are 0, 1 and 2. With saved episode 1, B2 expects E1 ticked, E2 open
        // and E3 locked.
        episodes.GameEpisodes = new[] { Ep("E1", 0, 0), Ep("E2", 1, 1), Ep("E3", 2, 2) };
        box = Add<MessageBox>("MessageBox", t);
        box.MyGameObject = Obj("Box", box.transform);
        box.UpLineText = Txt(box.MyGameObject.transform); box.CenterLineText = Txt(box.MyGameObject.transform); box.DownLineText = Txt(box.MyGameObject.transform);
        box.OkButtonObj = Obj("Ok", box.MyGameObject.transform); box.YesButtonObj = Obj("Yes", box.MyGameObject.transform); box.NoButtonObj = Obj("No", box.MyGameObject.transform);
        var server = Add<ServerSystem>("Server", t);
        server.BackUpTitleID = "MENU";
        server.MyServerTime = server.gameObject.AddComponent<ServerTime>();
        Add<EventCollector>("EventCollector", t);
        var coins = Add<CoinSystem>("Coins", t);
        coins.CoinText = Txt(coins.transform); coins.GemText = Txt(coins.transform);
        coins.CoinBoardTransform = Rect(coins.transform); coins.GemBoardTransform = Rect(coins.transform);
        coins.DiscountBoard = Obj("Discount", coins.transform); coins.DiscountBoardText = Txt(coins.transform);
        coins.BaseAnimator = coins.gameObject.AddComponent<Animator>(); coins.Sfx = coins.gameObject.AddComponent<AudioSource>();
        coins.AddNumbers = new CoinSystem_AddNumber[0]; coins.Lerps = new List<CoinSystem.lerpClass>();
        coins.BoardMaxSize = 400; coins.EechLetterSize = 20;
        var worker = Add<OfflineWorker>("OfflineWorker", t);
        // There are two worker levels, indexes 0 and 1. B4 expects WorkerIndex 1 after its gift,
        // and the second gift test expects 0.
        worker.InComeInHour = new[] { 120, 240 }; worker.MaxInCome = new[] { 1000, 2000 };
        worker.StoreItemId = new[] { "worker_1", "worker_2" }; worker.BuyPage = Obj("BuyPage", worker.transform);
        // Set per test; B5 switches it to check that each link opens the matching store.
        Add<InAppPurchases>("InAppPurchases", t).Store = store;
        Add<CafeBazaarInAppHelper>("CafeBazaar", t).base64Key = "key";
        Add<MyketInAppHelper>("Myket", t).Key = "key";
        var info = Add<NecessaryInfo>("NecessaryInfo", t);
        // B5 expects GetStoreURL to return the store site plus "app/com.menu.game". It also
        // expects the rate page to open directly for Myket, but through a logged Android intent
        // for CafeBazaar.
        info.CafeBazaarLink = "https://cafebazaar.ir/app/com.menu.game"; info.MyketLink = "https://myket.ir/app/com.menu.game";
        info.CafeBazaarRatePageUrl = "bazaar://details?id=com.menu.game"; info.MyketRatePageUrl = "myket://comment?id=com.menu.game";
        Add<SytaVel.FetchGifts>("FetchGifts", t);
        var promote = Add<PromoteSystem>("PromoteSystem", t);
        // The default fileUrl points at a path no test serves. Promotion tests replace promoUrl
        // with their listener's URL. B3 expects the game whose id equals bundleID to be left out
        // of the store page.
        promote.fileUrl = promoUrl; promote._market = market; promote.bundleID = "com.menu.game";
        // The constructor sets a 1920x1080 screen. Tests read only the landscape bridge, and B3
        // expects port.png never to be requested.
        promote._landscapeBridge = Bridge("Landscape", t); promote._portraitBridge = Bridge("Portrait", t);
    }

    /// <summary>
    /// Builds one promotion page with a banner half and a store half. The slot prefab is registered
    /// through Host.Prefab; its slots are later found under SlotsParent as PromoteGameSlot
    /// components.
    /// </summary>
    static PromoteBridge Bridge(string name, Transform parent)
    {
        var b = Add<PromoteBridge>(name, parent);
        b.MyGameObject = Obj("Page", b.transform);
        var p = b.MyGameObject.transform;
        b.BannerPageObj = Obj("Banner", p);
        b.BannerImage = Add<Image>("Image", b.BannerPageObj.transform);
        b.BannerTitleText = Txt(b.BannerPageObj.transform); b.BannerDescText = Txt(b.BannerPageObj.transform); b.BannerButtonText = Txt(b.BannerPageObj.transform);
        b.StorePageObj = Obj("Store", p);
        b.StoreTopImage = Add<Image>("Top", b.StorePageObj.transform);
        b.SlotsParent = Rect(b.StorePageObj.transform);
        Host.Prefab("Slot", g =>
        {
            var s = b.SlotPrefab = g.AddComponent<PromoteGameSlot>();
            s.MyRectTransform = g.AddComponent<RectTransform>();
            s.PosterImage = Add<Image>("Poster", g.transform);
            s.TitleText = Txt(g.transform); s.ButtonText = Txt(g.transform);
            s.NewBadgeObj = Obj("New", g.transform);
        });
        return b;
    }

    void BuildMenu()
    {
        menu = new GameObject("Menu").AddComponent<Menu>();
        menu.MyScene = SceneEnum.Menu;
        var t = menu.transform;
        rooms = Add<Animator>("Rooms", t);
        options = Add<Menu_Options>("Options", t);
        musicToggle = Add<Toggle>("Music", options.transform); dialogueToggle = Add<Toggle>("Dialogue", options.transform);
        // These listeners let B1 drive the option handlers just by setting isOn.
        musicToggle.onValueChanged.AddListener(on => options.OnMusicToggleClick());
        dialogueToggle.onValueChanged.AddListener(on => options.OnDialoguesToggleClick());
        Set(options, "_obj", Obj("Page", options.transform), "_versionText", versionText = Txt(options.transform), "_musicToggle", musicToggle, "_dialogueToggle", dialogueToggle);
        credits = Add<CreditsWindow>("Credits", t);
        credits.myGameObject = credits.gameObject;
        credits.contentTransform = creditsContent = Rect(credits.transform);
        // After 1 s, B1 expects a y near -300 + 100 × 1 = -200. It expects no movement while
        // dragging. After 5.5 s more it expects a y between -300 and -200. That fits a restart
        // from startY: -200 + 500 reaches 300 at 5 s, and 0.5 s more gives -250.
        credits.startY = -300; credits.endY = 300; credits.speed = 100;
        select = Add<Menu_SelectEpisode>("SelectEpisode", t);
        buttons = new Menu_SelectEpisode_Button[3];
        // Each button gets its own lock and tick objects, and Locks and Ticks read these in button
        // order.
        for (int i = 0; i < 3; i++)
            Set(buttons[i] = Add<Menu_SelectEpisode_Button>("Episode" + i, select.transform), "_lockObj", Obj("Lock", select.transform), "_tickObj", Obj("Tick", select.transform));
        // The "*" in the two templates is filled with the episode name. Saved episode 1 gives "New
        // E2", and episode 0 at checkpoint 4 gives "Continue E1".
        Set(select, "_startButtonText", startText = Txt(select.transform), "newEpisodeText", "New *", "contuneEpisodeText", "Continue *",
            "freePlayText", "Free play", "_obj", Obj("Page", select.transform), "_buttons", buttons);
        // Each link is stored once per store. B5 expects the link that matches the build's store
        // to open.
        Set(menu, "_options", options, "_credits", credits, "baseAnimator", rooms, "_offlineWorkerButton", workerButton = Obj("Worker", t),
            "_odButton", Obj("OD", t), "_selectEpisode", select, "_glimAdButtonObj", glimButton = Obj("Glim", t),
            "_taxi3_link_cafe", "https://cafebazaar.ir/app/taxi3", "_taxi3_link_myket", "https://myket.ir/app/taxi3",
            "_manDozdNistam_link_cafe", "https://cafebazaar.ir/app/mdn", "_manDozdNistam_link_myket", "https://myket.ir/app/mdn");
        another = Add<AnotherGameAd>("AnotherGame", t);
        Set(another, "_obj", Obj("Page", another.transform), "_item", Obj("Item", another.transform), "CafeLink", "https://cafebazaar.ir/app/another", "MyketLink", "https://myket.ir/app/another");
    }

    void BuildStory()
    {
        new GameObject("Story").AddComponent<SceneController>().MyScene = SceneEnum.Story_City;
        // A null parent puts the three end handlers at the root of the story scene.
        e01 = Add<E01_End>("E01_End", null); e02 = Add<E02_End>("E02_End", null); e03 = Add<E03_C15>("E03_C15", null);
    }

    /// <summary>
    /// Registers the three builders, sets Menu as the catch scene and loads Core. The test expects
    /// Menu to follow within Loaded's 10 s wait.
    /// </summary>
    void StartMenu()
    {
        Host.RegisterScene("Core", BuildCore);
        Host.RegisterScene("Menu", BuildMenu);
        Host.RegisterScene("Story_City", BuildStory);
        Scenes.SetCatchScene(SceneEnum.Menu);
        SceneManager.LoadScene("Core");
        Assert.True(Loaded("Menu"));
    }

    /// <summary>
    /// Used after an episode ends. It expects the menu to skip its first screen, keep GoToEpisodes
    /// false and go on into Story_City.
    /// </summary>
    void SkipsToStory()
    {
        Assert.True(Host.RunUntil(() => menu && rooms.GetBool("Go"), 5));
        Assert.True(CoinSystem.Instance.IsVisible() && !MainManager.Instance.GoToEpisodes);
        Assert.True(Loaded("Story_City"));
    }

    // the scene is up once its fade-in ends
    bool Loaded(string scene)
    {
        // Clearing first stops an earlier report of the same scene from ending the wait.
        shown = null;
        return Host.RunUntil(() => shown == scene, 10);
    }
    /// <summary>
    /// Matches the exact line logged for Application.OpenURL, so a prefix of the URL does not
    /// count.
    /// </summary>
    static bool Opened(string url) => Host.Log.Contains("Application.OpenURL: " + url);
    /// <summary>
    /// Waits up to 10 s for the server state to become Online. B1 needs this because the version
    /// text includes the PlayfabID.
    /// </summary>
    void Online() => Assert.True(Host.RunUntil(() => ServerSystem.Instance.CurrentState == ServerSystem.State.Online, 10));
    bool[] Locks => buttons.Select(b => Get(b, "_lockObj").activeSelf).ToArray();
    bool[] Ticks => buttons.Select(b => Get(b, "_tickObj").activeSelf).ToArray();

    [Fact]
    public void B1_MenuRoomsOptionsCreditsAndPlay()
    {
        StartMenu();
        Assert.False(rooms.GetBool("Go"));
        Assert.False(CoinSystem.Instance.IsVisible());
        Assert.False(credits.gameObject.activeSelf);
        // Before the click, Go and the coin board are off. The click turns both on.
        menu.OnFirstScreenClick();
        Assert.True(rooms.GetBool("Go"));
        Assert.True(CoinSystem.Instance.IsVisible());

        Online();
        menu.OnOptionClick();
        // The expected text is Application.version followed by the fixed tag and the PlayFab id,
        // which is known only once the server is Online.
        Assert.Equal("Version: " + Application.version + " - MENUER3" + ServerSystem.Instance.PlayfabID, versionText.text);
        Assert.True(musicToggle.isOn && dialogueToggle.isOn);
        // Muting music sets its mixer value to -80 and leaves dialogue at 0.
        musicToggle.isOn = false;
        Assert.True(mixer.GetFloat("Music", out float music) && music == -80);
        Assert.True(mixer.GetFloat("Dialogue", out float dialogue) && dialogue == 0);
        // Dialogue is muted before music is restored, so the end state is (0, -80) with the
        // dialogue-mute flag set.
        dialogueToggle.isOn = false; musicToggle.isOn = true;
        mixer.GetFloat("Music", out music); mixer.GetFloat("Dialogue", out dialogue);
        Assert.Equal((0f, -80f), (music, dialogue));
        Assert.True(MainManager.Instance.AudioVolume_Dialogues_Mute);

        options.OnCreditsClick();
        Assert.True(credits.gameObject.activeSelf);
        // One second at speed 100 moves the content from -300 to about -200.
        Host.Run(1);
        Assert.InRange(creditsContent.anchoredPosition.y, -210, -190);
        // While a drag is in progress, the next second leaves y where it was.
        credits.DragStarted();
        Host.Run(1);
        Assert.InRange(creditsContent.anchoredPosition.y, -210, -190);
        credits.DragEnded();
        Host.Run(5.5f);
        Assert.InRange(creditsContent.anchoredPosition.y, -300, -200);

        // Leaving the first screen hides the coin board again; Play then loads the story.
        menu.OnBackToFirstScreenClick();
        Assert.False(CoinSystem.Instance.IsVisible());
        menu.OnPlayClick();
        Assert.True(Loaded("Story_City"));
    }

    [Fact]
    public void B2_EpisodeStartedFromTheMenuAndItsEndComesBackOnce()
    {
        // Only the episode is saved, so the checkpoint starts from its default. The Continue
        // button then opens at (1, 0).
        UserData.SetInt("Main_Story_CurrentEpisode", 1);
        StartMenu();
        menu.OnFirstScreenClick();
        select.Active();
        Assert.Equal("New E2", startText.text);
        Assert.Equal(new[] { false, false, true }, Locks);
        Assert.Equal(new[] { true, false, false }, Ticks);
        select.OnClickContune();
        Assert.True(Loaded("Story_City"));
        Assert.Equal((1, 0), (Episodes.Instance.CurrentEpisode, Episodes.Instance.CurrentCheckPoint));

        // Ending E2 marks it done and returns through the menu straight into the story.
        e02.OnEnd();
        Assert.True(Episodes.Instance.GameEpisodes[1].IsDone);
        SkipsToStory();

        // Ending the last episode also shows the message box, which must be dismissed with Ok
        // before the skip happens.
        e03.OnEnd();
        Assert.True(Episodes.Instance.GameEpisodes[2].IsDone && box.MyGameObject.activeSelf);
        box.OnOkClick();
        SkipsToStory();
        // A plain return to Menu shows the first screen again (Go false), so the skip applies only
        // to the return after an episode end.
        Scenes.Load(SceneEnum.Menu);
        Assert.True(Loaded("Menu"));
        Assert.False(rooms.GetBool("Go"));
    }

    [Theory]
    [InlineData(0, 4, "Continue E1")]
    [InlineData(2, 9, "Free play")]
    public void SavedPlaceGivesContinueOrFreePlay(int episode, int checkpoint, string text)
    {
        // In the (0, 4) case, E1 is mid-way and shows "Continue E1". In the (2, 9) case,
        // checkpoint 9 equals EndCheckpointIndex and shows "Free play". Both load at the saved
        // place.
        UserData.SetInt("Main_Story_CurrentEpisode", episode);
        UserData.SetInt("Main_Story_CurrentCheckPoint", checkpoint);
        StartMenu();
        select.Active();
        Assert.Equal(text, startText.text);
        select.OnClickContune();
        Assert.True(Loaded("Story_City"));
        Assert.Equal((episode, checkpoint), (Episodes.Instance.CurrentEpisode, Episodes.Instance.CurrentCheckPoint));
    }

    [Fact]
    public void LockedEpisodeTellsWhyAndRestartAsksFirst()
    {
        // With episode 0 at checkpoint 3, E1 is not ticked, and E2 and E3 are locked.
        UserData.SetInt("Main_Story_CurrentCheckPoint", 3);
        StartMenu();
        select.Active();
        Assert.False(Ticks[0]);
        Assert.Equal(new[] { false, true, true }, Locks);
        // A locked episode shows a one-line box with only Ok.
        buttons[1].OnClick();
        Assert.Equal("ﺖﻤﺴﻗ ﻦﯾﺍ ﻥﺩﺮﻛ ىﺯﺎﺑ ىﺍﺮﺑ", box.UpLineText.text);
        Assert.True(box.OkButtonObj.activeSelf);
        box.OnOkClick();
        // A started episode asks with Yes and No. No keeps the Menu scene and checkpoint 3 after 2
        // s; Yes restarts at (0, 0).
        buttons[0].OnClick();
        Assert.True(box.YesButtonObj.activeSelf && box.NoButtonObj.activeSelf);
        box.OnNoClick();
        Host.Run(2);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(3, Episodes.Instance.CurrentCheckPoint);
        buttons[0].OnClick();
        box.OnYesClick();
        Assert.True(Loaded("Story_City"));
        Assert.Equal((0, 0), (Episodes.Instance.CurrentEpisode, Episodes.Instance.CurrentCheckPoint));

        // Ending E1 marks it done and shows the message box.
        e01.OnEnd();
        Assert.True(Episodes.Instance.GameEpisodes[0].IsDone && box.MyGameObject.activeSelf);
    }

    // A stand-in web server on 127.0.0.1 for the promo file and posters; Hits lists the paths asked.
    sealed class Web : IDisposable
    {
        /// <summary>
        /// The listener serves Url, a loopback prefix on a port found free in the constructor.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<string> Hits = new List<string>();
        /// <summary>
        /// Starts set. Reset holds each accepted request in Serve until Set is called, which lets a
        /// test delay the promotion.
        /// </summary>
        public readonly System.Threading.ManualResetEventSlim Gate = new System.Threading.ManualResetEventSlim(true);
        public readonly string Url;

        public Web()
        {
            // Binding to port 0 lets the OS pick a free port. The probe is then stopped so
            // HttpListener can use that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Serve();
        }

        /// <summary>
        /// Handles one request at a time, because the next GetContextAsync is awaited only after
        /// the response closes. Dispose closes the listener, the pending wait throws, and the empty
        /// catch ends the loop.
        /// </summary>
        async void Serve()
        {
            try
            {
                while (true)
                {
                    var c = await listener.GetContextAsync();
                    Gate.Wait();
                    // Paths are stored without the leading slash, so "promo.txt" and "land.png"
                    // match the Files keys.
                    string path = c.Request.Url.AbsolutePath.TrimStart('/');
                    // The lock is needed because continuations of GetContextAsync can run on pool
                    // threads.
                    lock (Hits) Hits.Add(path);
                    if (Files.TryGetValue(path, out var body)) c.Response.OutputStream.Write(body);
                    else c.Response.StatusCode = 404;
                    c.Response.Close();
                }
            }
            catch (Exception) { }
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>
    /// Encodes a blank texture; the width alone tells which file was loaded.
    /// </summary>
    static byte[] Png(int w, int h) => new Texture2D(w, h).EncodeToPNG();

    // The promo file: a banner (type 0 promote, 1 coming soon, 2 free coins), then the games.
    static Web Promo(string bannerBundle, int type, int repeat, int repeatTime)
    {
        var web = new Web();
        string u = web.Url;
        var lines = new List<string> { "Taxi 3", bannerBundle, type.ToString(), repeat.ToString(), repeatTime.ToString(), "A new ride", "Get it",
            u + "land.png", u + "port.png", u + "top.png", "https://cafebazaar.ir/app/taxi3", "https://myket.ir/app/taxi3", "https://taxi3.example", "500", "taxi3-coins", "*" };
        // The com.menu.game entry matches bundleID, and com.soon is marked "0".
        foreach (var (id, available) in new[] { ("com.taxi3", "1"), ("com.menu.game", "1"), ("com.soon", "0") })
            lines.AddRange(new[] { "Game " + id, id, "1", u + id + ".png", "https://cafebazaar.ir/app/" + id, "https://myket.ir/app/" + id, available, "Play", "*" });
        web.Files["promo.txt"] = Encoding.UTF8.GetBytes(string.Join("\n", lines));
        // land.png is 16 wide and all others 8, so asserts on texture width tell the banner and
        // store images apart.
        foreach (var name in new[] { "land", "port", "top", "com.taxi3", "com.menu.game", "com.soon" })
            web.Files[name + ".png"] = Png(name == "land" ? 16 : 8, 4);
        return web;
    }

    /// <summary>
    /// Reads the current PromoteSystem instance each time, so it stays correct after Host.Reset
    /// rebuilds the scenes.
    /// </summary>
    PromoteBridge Bridge() => PromoteSystem.Instance._landscapeBridge;
    void PromoteReady() => Assert.True(Host.RunUntil(() => PromoteSystem.Instance.IsReady, 10));

    [Theory]
    [InlineData(PromoteSystem.Market.Cafe, "https://cafebazaar.ir/app/taxi3", "https://cafebazaar.ir/app/com.taxi3")]
    [InlineData(PromoteSystem.Market.Myket, "https://myket.ir/app/taxi3", "https://myket.ir/app/com.taxi3")]
    [InlineData(PromoteSystem.Market.Other, "https://taxi3.example", "https://cafebazaar.ir/app/com.taxi3")]
    public void B3_PromotionFromItsUrlShowsBannerAndStoreOfTheMarket(PromoteSystem.Market m, string bannerLink, string gameLink)
    {
        using var web = Promo("com.taxi3", 0, 0, 0);
        // With Market.Other, the banner opens its third link, while game slots fall back to their
        // first link.
        promoUrl = web.Url + "promo.txt"; market = m;
        StartMenu();
        PromoteReady();
        Assert.True(glimButton.activeSelf);
        var bridge = Bridge();
        Assert.True(bridge.MyGameObject.activeSelf && bridge.BannerPageObj.activeSelf);
        Assert.Equal(("Taxi 3", "A new ride", "Get it"), (bridge.BannerTitleText.text, bridge.BannerDescText.text, bridge.BannerButtonText.text));
        Assert.Equal(16, bridge.BannerImage.sprite.texture.width);
        // Posters are expected to be saved under DataPath: the banner images in one folder and the
        // game posters in another.
        Assert.True(File.Exists(Path.Combine(DataPath, "TelveRioAdsPoster", "land.png")));
        Assert.True(File.Exists(Path.Combine(DataPath, "TelveRioAds", "com.taxi3.png")));
        Assert.DoesNotContain("port.png", web.Hits);
        bridge.OnBannerClick();
        Assert.True(Opened(bannerLink));

        menu.OnGlimAdClick();
        Assert.True(bridge.StorePageObj.activeSelf && !bridge.BannerPageObj.activeSelf);
        Assert.Equal(8, bridge.StoreTopImage.sprite.texture.width);
        var slots = bridge.SlotsParent.GetComponentsInChildren<PromoteGameSlot>();
        // The slot for bundleID is left out, and com.soon is still listed though marked
        // unavailable.
        Assert.Equal(new[] { "Game com.taxi3", "Game com.soon" }, slots.Select(s => s.TitleText.text));
        slots[0].OnClick();
        Assert.True(Opened(gameLink));
        // Clicking the unavailable slot must leave the count of opened URLs unchanged.
        int opened = Host.Log.Count(l => l.StartsWith("Application.OpenURL"));
        slots[1].OnClick();
        Assert.Equal(opened, Host.Log.Count(l => l.StartsWith("Application.OpenURL")));
    }

    [Theory]
    [InlineData("missing")]
    [InlineData("garbage")]
    public void PromoFileMissingOrUnreadableShowsNothing(string kind)
    {
        using var web = Promo("com.taxi3", 0, 0, 0);
        // In this file "many" stands where a number is read, so the garbage case expects a
        // FormatException in the log. The missing case gets a 404 and a read error.
        web.Files["garbage.txt"] = Encoding.UTF8.GetBytes("Taxi 3\ncom.taxi3\n0\nmany\n");
        promoUrl = web.Url + kind + ".txt";
        StartMenu();
        Host.Run(3);
        Assert.False(PromoteSystem.Instance.IsReady);
        Assert.Contains(Host.Log, l => l.StartsWith(kind == "garbage" ? "Exception: System.FormatException" : "Error: Reading file error:"));
        // Neither the glim button nor ShowBanner shows anything when the promotion never became
        // ready, and no poster is requested.
        menu.OnGlimAdClick();
        PromoteSystem.Instance.ShowBanner();
        Assert.False(glimButton.activeSelf || Bridge().MyGameObject.activeSelf);
        Assert.DoesNotContain(web.Hits, h => h.EndsWith(".png"));
    }

    [Fact]
    public void BannerShownTooOftenWaitsThenStopsAndPostersComeFromDisk()
    {
        // Sets repeat 2 and repeatTime 60. The banner is shown at start, is hidden after 30 s,
        // shows again at 61 s, and stays hidden after a further 61 s once both showings are used.
        using var web = Promo("com.taxi3", 0, 2, 60);
        promoUrl = web.Url + "promo.txt";
        StartMenu();
        PromoteReady();
        var bridge = Bridge();
        Assert.True(bridge.MyGameObject.activeSelf);
        bridge.OnCloseClick();
        Host.Run(30, 1);
        PromoteSystem.Instance.ShowBanner();
        Assert.False(bridge.MyGameObject.activeSelf);
        Host.Run(31, 1);
        PromoteSystem.Instance.ShowBanner();
        Assert.True(bridge.MyGameObject.activeSelf);
        bridge.OnCloseClick();
        Host.Run(61, 1);
        PromoteSystem.Instance.ShowBanner();
        Assert.False(bridge.MyGameObject.activeSelf);

        // After Host.Reset the banner stays hidden. The count of .png requests stays the same, so
        // posters must come from the files saved on disk, still 8 wide.
        int posters = web.Hits.Count(h => h.EndsWith(".png"));
        Host.Reset();
        StartMenu();
        PromoteReady();
        Assert.False(Bridge().MyGameObject.activeSelf);
        Assert.Equal(posters, web.Hits.Count(h => h.EndsWith(".png")));
        menu.OnGlimAdClick();
        Assert.Equal(8, Bridge().StoreTopImage.sprite.texture.width);
        Assert.Equal(8, Bridge().SlotsParent.GetComponentsInChildren<PromoteGameSlot>()[0].PosterImage.sprite.texture.width);
    }

    [Fact]
    public void FreeCoinBannerPaysOnceThroughTheMenu()
    {
        // Type 2 with repeat 1: closing the first banner without a click still lets it show again
        // on the next Menu.
        using var web = Promo("com.taxi3", 2, 1, 0);
        promoUrl = web.Url + "promo.txt";
        StartMenu();
        PromoteReady();
        var bridge = Bridge();
        int coins = CoinSystem.Instance.Coin;
        bridge.OnCloseClick();
        menu.OnPlayClick();
        Assert.True(Loaded("Story_City"));
        Scenes.Load(SceneEnum.Menu);
        Assert.True(Loaded("Menu"));
        Assert.True(bridge.MyGameObject.activeSelf);
        // A second click must not pay again, so the total rises by 500 once and no URL is opened.
        bridge.OnBannerClick();
        bridge.OnBannerClick();
        Assert.Equal(coins + 500, CoinSystem.Instance.Coin);
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Application.OpenURL"));
        bridge.OnCloseClick();
        PromoteSystem.Instance.ShowBanner();
        Assert.False(bridge.MyGameObject.activeSelf);
    }

    [Fact]
    public void MenuLeftBeforeThePromotionIsReadyLeavesItsBannerToTheNextMenu()
    {
        using var web = Promo("com.taxi3", 0, 0, 0);
        promoUrl = web.Url + "promo.txt";
        // Holds the promo request until the menu has been left for the story.
        web.Gate.Reset();
        StartMenu();
        menu.OnPlayClick();
        Assert.True(Loaded("Story_City"));
        web.Gate.Set();
        PromoteReady();
        // The promotion is ready while the story runs, but the banner waits for the next Menu,
        // where the glim button and banner appear.
        Assert.False(Bridge().MyGameObject.activeSelf);
        Scenes.Load(SceneEnum.Menu);
        Assert.True(Loaded("Menu"));
        Assert.True(glimButton.activeSelf && Bridge().MyGameObject.activeSelf);
    }

    [Fact]
    public void B4_PhoneGiftsGiveCoinsAndWorker()
    {
        // B4 expects 500 coins and one gift from these two entries.
        PlayFabServer.Titles["MENU"]["Gifts"] = "g1:-1:500, g2:703:0";
        StartMenu();
        Online();
        menu.OnFirstScreenClick();
        Assert.True(workerButton.activeSelf);
        menu.OnPhoneClick();
        Assert.True(Host.RunUntil(() => box.MyGameObject.activeSelf, 5));
        Assert.Equal(PersianLang.Instance.GetText("هدیه رسید!"), box.UpLineText.text);
        Assert.Equal(PersianLang.Instance.GetText("500 سکه و 1 هدیه"), box.DownLineText.text);
        // The coin text reads "1,500" only after 1.5 s, from a start of 1000. The worker is bought
        // at index 1 and its menu button hides.
        Host.Run(1.5f);
        Assert.Equal("1,500", CoinSystem.Instance.CoinText.text);
        Assert.True(OfflineWorker.Instance.IsPurchased);
        Assert.Equal(1, OfflineWorker.Instance.WorkerIndex);
        Assert.False(workerButton.activeSelf);
    }

    [Fact]
    public void GiftAlreadyCollectedOrServerDownGivesNothing()
    {
        // Only the g1 entry is expected to pay; "junk" and "g3:x:1" add nothing.
        PlayFabServer.Titles["MENU"]["Gifts"] = "g1:-1:500,junk,g3:x:1";
        StartMenu();
        Online();
        string noGift = PersianLang.Instance.GetText("فعلا هدیه جدیدی نداری.");
        // The first gift request fails with ServiceUnavailable, so the box shows the connection
        // text and coins stay at 1000. The next request pays 500, and the third finds nothing new.
        PlayFabServer.FailNext.Enqueue(new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable });
        menu.OnPhoneClick();
        Assert.True(Host.RunUntil(() => box.MyGameObject.activeSelf, 5));
        Assert.Equal(PersianLang.Instance.GetText("اتصال به سرور برقرار نشد."), box.CenterLineText.text);
        Assert.Equal(1000, CoinSystem.Instance.Coin);
        box.OnOkClick();
        menu.OnPhoneClick();
        Assert.True(Host.RunUntil(() => box.MyGameObject.activeSelf, 5));
        Assert.Equal(1500, CoinSystem.Instance.Coin);
        box.OnOkClick();
        menu.OnPhoneClick();
        Assert.True(Host.RunUntil(() => box.MyGameObject.activeSelf, 5));
        Assert.Equal(noGift, box.CenterLineText.text);

        // After Host.Reset, g1 was already collected, so coins stay at 1500. The down line counts
        // only the g2 gift, and WorkerIndex is 0 with the worker button hidden.
        PlayFabServer.Titles["MENU"]["Gifts"] = "g1:-1:500,g2:702:0";
        Host.Reset();
        StartMenu();
        Online();
        menu.OnPhoneClick();
        Assert.True(Host.RunUntil(() => box.MyGameObject.activeSelf, 5));
        Assert.Equal(1500, CoinSystem.Instance.Coin);
        Assert.Equal(PersianLang.Instance.GetText("1 هدیه"), box.DownLineText.text);
        Assert.Equal(0, OfflineWorker.Instance.WorkerIndex);
        Assert.False(workerButton.activeSelf);
    }

    [Theory]
    [InlineData(InAppPurchases.Stores.CafeBazaar, "https://cafebazaar.ir/")]
    [InlineData(InAppPurchases.Stores.Myket, "https://myket.ir/")]
    public void B5_LinksOpenTheStoreOfTheBuild(InAppPurchases.Stores s, string site)
    {
        store = s;
        StartMenu();
        menu.OnTaxi3Click();
        menu.OnManDozdNistamClick();
        Assert.True(Opened(site + "app/taxi3") && Opened(site + "app/mdn"));
        var item = Get(another, "_item");
        Assert.False(item.activeSelf);
        // The other-game item starts hidden and is expected to turn on within 3 s.
        Assert.True(Host.RunUntil(() => item.activeSelf, 3));
        another.Active();
        another.Download();
        Assert.True(Opened(site + "app/another"));
        Assert.Equal(site + "app/com.menu.game", MainManager.Instance.GetStoreURL());
        MainManager.Instance.OpenRateWindow();
        // The rate window opens the Myket page as a URL. For CafeBazaar it is expected to go
        // through an Android intent, seen only in the log.
        if (s == InAppPurchases.Stores.Myket)
            Assert.True(Opened("myket://comment?id=com.menu.game"));
        else
        {
            Assert.Contains("AndroidJavaClass android.net.Uri.parse(bazaar://details?id=com.menu.game)", Host.Log);
            Assert.Contains(Host.Log, l => l.EndsWith("currentActivity.startActivity(android.content.Intent)"));
        }
    }
}
