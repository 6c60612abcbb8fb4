// E1-E3: the story scene from its start, interactive points, story events and checkpoints.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Conversation;
using DataTools;
using GameEvents;
using GameAnalyticsSDK;
using StoryAdditive;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Job = InteractivePoint.Job;
using JobType = InteractivePoint.JobType;

public class StoryTests : TestWorld, System.IDisposable
{
    /// <summary>
    /// The object is created active and only deactivated when asked; markers and arrows are made
    /// inactive so they stay hidden until the managers show them.
    /// </summary>
    static GameObject Go(string name, Component parent = null, bool active = true) { var g = new GameObject(name); if (parent) g.transform.SetParent(parent.transform); g.SetActive(active); return g; }
    static T Add<T>(string name, Component parent = null) where T : Component => Go(name, parent).AddComponent<T>();
    /// <summary>
    /// Sets fields by name from name/value pairs, private ones included. A name with no such field
    /// gives a null FieldInfo and throws, and an odd number of arguments throws on the missing
    /// value.
    /// </summary>
    static T Set<T>(T o, params object[] f) { for (int i = 0; i < f.Length; i += 2) o.GetType().GetField((string)f[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, f[i + 1]); return o; }
    static Text Txt(Component c) => Add<Text>("Text", c);
    /// <summary>
    /// 1000 mono samples at 1000 Hz, so each clip lasts one second.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 1000, 1, 1000, false);
    static Animator Anim(Component c, string param = null, string fn = null)
    {
        var a = c.gameObject.AddComponent<Animator>();
        // With a parameter, the controller calls fn 0.5 seconds after it is set; without one, the
        // animator has no controller.
        if (param != null) a.runtimeAnimatorController = new AnimatorController().On(param, fn, 0.5f);
        return a;
    }
    /// <summary>
    /// The press and the release each get their own frame, so input read once per frame sees both.
    /// </summary>
    static void Tap() { Input.SetMouse(Vector3.zero, true); Host.Frame(); Input.SetMouse(Vector3.zero, false); Host.Frame(); }
    /// <summary>
    /// Follows Unity's rule that an inactive or non-interactable button ignores clicks, so clicking
    /// a disabled marker does nothing.
    /// </summary>
    static void Click(Button b) { if (b.interactable && b.gameObject.activeInHierarchy) b.onClick.Invoke(); }
    static void Key(KeyCode k, bool held) { Input.SetKey(k, held); Host.Frame(); }
    static UnityEvent Calls(UnityAction a) { var e = new UnityEvent(); e.AddListener(a); return e; }

    static Story_GamePlay G => Story_GamePlay.Instance;
    static Transform Player => G.MyCharacter.MyDriver.MyTransform;
    static List<string> Events => EventManager.Instance.Events;
    static ConversationSystem Talks => ConversationSystem.Instance;
    /// <summary>
    /// Null while the conversation box is hidden, which is how tests check that a talk has closed.
    /// </summary>
    static string Line => Talks.BaseGameObject.activeSelf ? Talks.RightVision.DialogueText.text : null;
    /// <summary>
    /// Both must agree: the input not hidden and the controls animator's Hide flag false.
    /// </summary>
    static bool ControlsShown => !G._input.IsHide && !G._input.ControlsAnimator.GetBool("Hide");
    /// <summary>
    /// Static so the scene builders, which run inside Host, can hand the objects they create to the
    /// test body; StoryScene reassigns them each time it builds.
    /// </summary>
    static InteractivePoint Baker, Far, Door;
    static Story_NPC BakerNpc;
    static GameObject Sign, Lamp, Crowd;
    static Story_NPC_Move2 Walker;
    static AdditiveBase Basement;
    static Story_TaskBoard Board;
    /// <summary>
    /// Null when the point has no active marker (the trigger Door gets none); SingleOrDefault
    /// throws if two markers share a point.
    /// </summary>
    static Story_IPVisual MarkerOf(InteractivePoint p) => Story_IPManager.Instance.ActiveVisuals.SingleOrDefault(v => v.MyPoint == p);
    static MessageBox Box => MessageBox.Instance;

    static ConversationData Talk(string line)
    {
        ConversationAvatar a = null;
        // The avatar is taken from the Baker prefab's setup callback and becomes the
        // conversation's only avatar.
        Host.Prefab("Baker", g => { a = g.AddComponent<ConversationAvatar>(); a.CharacterName = "Baker"; a.MyGameObject = g; a.MyRect = g.AddComponent<RectTransform>(); });
        var d = ScriptableObject.CreateInstance<ConversationData>();
        d.Avatars = new List<ConversationAvatar> { a };
        // The id is the English line itself, and Line compares against it, so "Fresh bread today?"
        // must appear unchanged in the text box.
        d.Dialogues = new List<ConversationData.Dialogue> { new ConversationData.Dialogue { DialogueID = line, Vision = VisionAlign.Right } };
        return d;
    }

    static ConversationVision Vision(GameObject box, VisionAlign side)
    {
        var v = Add<ConversationVision>(side + "Vision", box.transform);
        v.MyVision = side; v.MyGameObject = v.gameObject; v.AvatarParent = Add<RectTransform>("Avatar", v);
        v.DialogueText = Txt(v); v.MyAudioSource = v.gameObject.AddComponent<AudioSource>();
        return v;
    }

    /// <summary>The Core scene: the fade, music, main manager, analytics, server, message box, coins and shop, kept over loads.</summary>
    static void CoreScene()
    {
        // Built from code with the same parts as the game's Core; it is the Core scene that the
        // story tests load on the way into Story_City.
        var core = Add<Core>("Core"); core.MyScene = SceneEnum.Core;
        var page = core.BlackPageRefrence = Add<BlackPage>("BlackPage", core);
        page.BlackObject = Go("Black", page);
        page.MyAnimator = page.BlackObject.AddComponent<Animator>();
        page.MyAnimator.runtimeAnimatorController = new AnimatorController()
            .On("Show", "OnShowAnimationEnd", 0.5f, true).On("Show", "OnHideAnimationEnd", 0.5f, false);
        page.BlackObject.AddComponent<BlackPageAnimatorHandler>().BlackParent = page;
        var music = Add<MainMusic>("Music", core);
        music.MyAudioSource = Add<AudioSource>("Song", music); music.ClickAudioSource = Add<AudioSource>("Click", music);
        // GamePlay_1 is the only scene listed, and E2 ends in GamePlay_1 after the shelf's market
        // job.
        var main = Add<MainManager>("Main", core); main.BaseAudioMixer = new AudioMixer(); main._scenes = new[] { SceneEnum.GamePlay_1 };
        Add<EventCollector>("Analytics", core); Add<ServerSystem>("Server", core);
        var box = Add<MessageBox>("MessageBox", core);
        box.MyGameObject = box.gameObject; box.UpLineText = Txt(box); box.CenterLineText = Txt(box); box.DownLineText = Txt(box);
        box.OkButtonObj = Go("Ok", box); box.YesButtonObj = Go("Yes", box); box.NoButtonObj = Go("No", box);
        var cs = Add<CoinSystem>("Coins", core);
        // A single RectTransform serves as the coin position and every board end, since these
        // tests only need the references to exist.
        cs.CoinPos = cs.CoinBoardTransform = cs.GemBoardTransform = cs.CoinBoardEndTransform = cs.GemBoardEndTransform = Add<RectTransform>("Board", cs);
        cs.BoardMinSize = 80; cs.BoardMaxSize = 200; cs.EechLetterSize = 20; cs.Sfx = Add<AudioSource>("Sfx", cs);
        cs.CoinText = Txt(cs); cs.GemText = Txt(cs); cs.DiscountBoard = Go("Discount", cs); cs.DiscountBoardText = Txt(cs);
        cs.BaseAnimator = Anim(cs); cs.Lerps = new List<CoinSystem.lerpClass>(); cs.AddNumbers = new CoinSystem_AddNumber[0];
        var shop = Add<CurrencyShop>("Shop", core);
        shop.MyGameObject = Go("Page", shop); shop.SpecialOfferAlertObj = Go("Alert", shop);
        shop.CoinTab = Go("CoinTab", shop); shop.GemTab = Go("GemTab", shop); shop.SpecialOfferTab = Go("OfferTab", shop); shop.ChestTab = Go("ChestTab", shop); shop.FreeTab = Go("FreeTab", shop);
        shop.TabButtons = new CurrencyShop_TabButton[0]; shop.CoinTab_ItemButtons = new UI_CurrencyShop_Item[0];
        shop.DiscountBoard = new GameObject[0]; shop.DiscountBoardText = new Text[0];
    }

    /// <summary>
    /// NaN means no custom spawn position. For example, Cp("Go to work", 0, 3) spawns in area 0 at
    /// x 3, which E1 reads back as (3, -2).
    /// </summary>
    static StoryData.Episode.CheckPoint Cp(string task, int env, float x = float.NaN) =>
        new StoryData.Episode.CheckPoint { Name = task, InGameTask = task, EnvironmentIndex = env, SpawnCustomPos = !float.IsNaN(x), CustomX = x };

    static StoryData.Episode Ep(string name, params StoryData.Episode.CheckPoint[] cps)
    {
        var data = ScriptableObject.CreateInstance<CheckPointData>();
        // Recording is on so the events raised at each checkpoint are stored in Datas, which E2
        // and E3 read back.
        data.Name = name; data.Recording = true; data.Datas = new List<CheckPointData.CPD>();
        return new StoryData.Episode { Name = name, CheckPoints = cps.ToList(), Data = data };
    }

    /// <summary>Episodes of the story; a test may record events in them before the scene starts.</summary>
    static StoryData.Episode[] Episodes;
    /// <summary>
    /// Two episodes of two checkpoints each. Checkpoint 1 of episode 0 is the Bakery's "Buy bread",
    /// and the next episode starts with "Night shift", the task texts E3 expects on the board.
    /// </summary>
    static void NewStory() => Episodes = new[] { Ep("E01", Cp("Go to work", 0, 3), Cp("Buy bread", 1)), Ep("E02", Cp("Night shift", 0), Cp("Home", 0)) };

    static Story_Env Limits(GameObject env, float cam, float player)
    {
        var l = env.AddComponent<Story_Env>();
        // The limits are symmetric around 0: Street allows the camera ±20 and the player ±18,
        // Bakery ±10 and ±8.
        l.LeftLimit = -cam; l.RightLimit = cam; l.PlayerLeftLimit = -player; l.PlayerRightLimit = player;
        return l;
    }

    /// <summary>
    /// The spawn point says where the player appears when arriving from area `from`. Street is
    /// entered from area 1 at x 12, and the Bakery from area 0 at x -6, which is E2's (-6, -2).
    /// </summary>
    static Story_EnvManager.Env Area(string name, GameObject obj, Story_Env limit, int avatar, int from, float x) => new Story_EnvManager.Env
    {
        Name = name, Obj = obj, Limit = limit, DefaultPos = new Vector3(0, -2), AvatarIndex = avatar,
        Points = new[] { new Story_EnvManager.Env.SpawnPoint { EnvIndex = from, Pos = new Vector3(x, -2) } }
    };

    static InteractivePoint Point(string name, GameObject env, float x, bool trigger, params Job[] jobs)
    {
        var p = Add<InteractivePoint>(name, env.transform);
        // Points sit at y -1 in their area; trigger points fire on entering, and the others are
        // chosen through their marker.
        p.MyTransform = p.transform; p.transform.position = new Vector3(x, -1); p.IsTrigger = trigger; p.Jobs = jobs.ToList();
        p.ZoneCollider = p.gameObject.AddComponent<BoxCollider2D>();
        return p;
    }

    static Story_IPVisual Marker(Component parent)
    {
        var v = Go("Marker", parent, false).AddComponent<Story_IPVisual>();
        v.MyGameObject = v.gameObject; v.MyRect = v.gameObject.AddComponent<RectTransform>();
        // The click is wired to the marker's own OnClick, and Deactive ends with
        // DeactivatingAnimationEnd after 0.5 seconds. Markers take NormalColor or GamePlayColor:
        // E2 sees white for the Baker and red for the Shelf's market job.
        v.Button = v.gameObject.AddComponent<Button>(); v.Button.onClick.AddListener(v.OnClick);
        v.MyAnimator = Anim(v, "Deactive", "DeactivatingAnimationEnd");
        v.Images = new[] { v.gameObject.AddComponent<Image>() }; v.NormalColor = Color.white; v.GamePlayColor = Color.red;
        return v;
    }

    static Story_ItemArrow Arrow(Component parent)
    {
        var a = Go("Arrow", parent, false).AddComponent<Story_ItemArrow>();
        // All fields are private, so they are set by name through Set; maxDistance is 20.
        return Set(a, "_gameObject", a.gameObject, "_transform", a.transform, "_myRect", a.gameObject.AddComponent<RectTransform>(),
            "_visualRect", Add<RectTransform>("Visual", a), "maxDistance", 20f, "_images", new[] { a.gameObject.AddComponent<Image>() },
            "NormalColor", Color.white, "GamePlayColor", Color.red);
    }

    /// <summary>The Story_City scene as it is saved: events, story, conversation box, camera, markers, areas with their points, player, UI.</summary>
    static void StoryScene(System.Func<Job[]> bakerJobs)
    {
        // Components are added in this order, and Story_GamePlay comes last, after everything it
        // links to exists.
        Add<EventManager>("Events").Events = new List<string>();
        var story = Add<StoryData>("Story"); story.SaveName = "City"; story.Episodes = Episodes;
        Add<LanguageHandler>("Language").CurrentLanguage = LanguageHandler.Language.English;
        var talk = Add<ConversationSystem>("Conversation");
        talk.BaseGameObject = Go("Box", talk); talk.RightVision = Vision(talk.BaseGameObject, VisionAlign.Right); talk.LeftVision = Vision(talk.BaseGameObject, VisionAlign.Left);
        talk.EnglishTextLineSize = talk.EnglishTextLineSizeWithoutAvatar = 40; talk.AudioSource = talk.gameObject.AddComponent<AudioSource>();
        var cam = Add<Story_Camera>("Camera");
        cam.Camera = cam.transform; cam.MyCamera = cam.gameObject.AddComponent<Camera>(); cam.FollowSpeed = 5; cam.ZoomSpeed = 2;
        cam.Profiles = new[] { new Story_Camera.Profile { Offset = new Vector3(0, 1, -10), Zoom = 5 } };
        cam.SkyPos = Go("SkyPos").transform; cam.SkyPos.position = new Vector3(0, 30);
        var arrows = Add<Story_ItemArrows>("Arrows");
        // Two arrows let E2 check that only one turns on when one marked point is out of view.
        Set(arrows, "_canvasGroup", arrows.gameObject.AddComponent<CanvasGroup>(), "_arrows", new List<Story_ItemArrow> { Arrow(arrows), Arrow(arrows) });
        var ipm = Add<Story_IPManager>("Markers");
        ipm.ActiveVisuals = new List<Story_IPVisual>(); ipm.Visuals = new[] { Marker(ipm), Marker(ipm), Marker(ipm), Marker(ipm) };
        var envs = Add<Story_EnvManager>("Areas");
        envs.Blocks = new List<Story_EnvBlock>(); envs.Button = Add<MarketButton>("MarketButton");
        var street = Go("Street", envs); var bakery = Go("Bakery", envs);
        // The Street uses avatar 0 (Worker) and the Bakery avatar 1 (Apron), which E2 sees switch
        // when the chain moves the player into the Bakery.
        envs.Envs = new[] { Area("Street", street, Limits(street, 20, 18), 0, 1, 12), Area("Bakery", bakery, Limits(bakery, 10, 8), 1, 0, -6) };
        // The baker starts facing left (scale -1); E2 sees him turn to 1 during the talk and back
        // after it.
        BakerNpc = Add<Story_NPC>("BakerNpc", street.transform); BakerNpc.MyTransform = BakerNpc.transform; BakerNpc.transform.position = new Vector3(8.5f, -2); BakerNpc.transform.localScale = new Vector3(-1, 1, 1);
        // bakerJobs runs here, after BakerNpc is set, because BakerChain reads BakerNpc when it
        // builds its jobs. ForceToWalkNear makes the player walk up to the point first; in E2 the
        // player ends at x 9 facing left.
        Baker = Point("Baker", street, 8, false, bakerJobs == null ? new[] { new Job { Type = JobType.Custom } } : bakerJobs()); Baker.ForceToWalkNear = true;
        // Far, at -17, lies left of the opening view, which is why E2 expects the left-anchored
        // arrow; it is also the zone cleared in the zone-clearing test.
        Far = Point("Far", street, -17, false, new Job { Type = JobType.Custom });
        // A trigger point that asks through the message box; answering No must leave Door_Market
        // unrecorded.
        Door = Point("Door", street, 14, true, new Job { Type = JobType.GoMarketGamePlay, EndTrigger = "Door_Market" });
        Point("Shelf", bakery, 2, false, new Job { Type = JobType.GoMarketGamePlay, EndTrigger = "Went_To_Work" });

        // The Player tag and collider are what Door.SendMessage passes to the point's trigger
        // handler in E2.
        var move = Add<Story_CharacterMove>("Player"); move.tag = "Player"; move.gameObject.AddComponent<BoxCollider2D>();
        var d = move.MyDriver = move.gameObject.AddComponent<CharacterBase>();
        // Walking is 3 units a second and running 6. E1 goes from x 3 to 6 in one second, then
        // gains 6 per second after a quick second press.
        d.MyTransform = d.transform; d.MyGameObject = d.gameObject; d.StepValue = 3; d.RunStepValue = 6;
        d.Avatars = new[] { "Worker", "Apron" }.Select(n => new CharacterBase.Avatar { Obj = Go(n, d), Animator = null }).ToArray();
        // Each avatar gets its Animator after the array is built, since its object exists only
        // once Go has run inside the Select.
        foreach (var a in d.Avatars) a.Animator = a.Obj.AddComponent<Animator>();
        move._sfxSource = move.gameObject.AddComponent<AudioSource>(); move.FootStetpSfxs = new[] { Clip("Step") };

        var input = Add<Story_Input>("Controls"); input.ControlsAnimator = Anim(input);
        var pause = Add<Story_Pause>("Pause"); pause._gameObject = Go("PausePage", pause);
        var loading = Add<Story_BlackLoading>("Loading"); loading.MyGameObject = Go("Black", loading); loading.LoadingText = Txt(loading.MyGameObject.transform);
        Add<AdditiveSystem>("Additive").BlackLoading = loading;
        var sky = Add<Story_Sky>("Sky");
        sky.Clouds = new List<Transform> { Go("Cloud", sky).transform }; sky.LimitX = new Vector2(-20, 20); sky.LimitY = new Vector2(25, 35); sky.Speeds = new Vector2(1, 2); sky.SkyAnimator = Anim(sky);
        var shop = Add<Story_ShopPage>("ShopPage");
        shop._gameObject = Go("Page", shop); shop._iconImage = Add<Image>("Icon", shop); shop._textTitle = Txt(shop); shop._textPrice = Txt(shop);
        Set(shop, "sparklesTransform", new Transform[0]);
        var amb = Add<Story_AmbientSfx>("Ambient"); amb.MyAudioSource = amb.gameObject.AddComponent<AudioSource>(); amb.OtherClips = new[] { Clip("Street") };
        var board = Board = Add<Story_TaskBoard>("TaskBoard"); board._gradiantObj = Go("Gradient", board); board._taskText = Txt(board); board._baseAnimator = Anim(board, "Dance", "ChangeText");

        Sign = Go("Sign"); Lamp = Go("Lamp"); Crowd = Go("Crowd");
        // " Door_Open " keeps its spaces; the name-matching test shows it still matches "DOOR_OPEN
        // " once names are trimmed and lowercased. The second entry starts a conversation when
        // Walker_Arrived is raised.
        Add<EventTrigger>("SignTrigger").Events = new[] {
            new EventTrigger.EventClass { Name = " Door_Open ", Objects = new[] { Sign }, GoActive = true },
            new EventTrigger.EventClass { Name = "Walker_Arrived", Type = EventTypes.Conversation, Conversation = Talk("Morning, neighbour!") } };
        // The lamp is on from Door_Open until Shop_Closed.
        Add<EventTriggerBetween>("LampTrigger").Event = new EventTriggerBetween.EventClass { StartName = "Door_Open", EndName = "Shop_Closed", Objects = new[] { Lamp }, GoActive = true };
        // The crowd needs both Door_Open and Baker_Talk: E3 sees it off with only Door_Open
        // replayed and on after Baker_Talk.
        Add<EventTrigger_Multi>("CrowdTrigger").Event = new EventTrigger_Multi.EventClassMulti { StartName = new[] { "Door_Open", "Baker_Talk" }, EndName = new[] { "Shop_Closed" }, Objects = new[] { Crowd }, GoActive = true };
        Walker = Add<Story_NPC_Move2>("Walker");
        Set(Walker, "m_transform", Walker.transform, "m_animator", Anim(Walker), "m_speed", 0.5f);
        // Door_Open places the walker at -5; Baker_Talk sends it to 0. On arrival it faces right
        // and raises Walker_Arrived, which starts the neighbour talk.
        Walker.Positions = new List<Story_NPC_Move2.Position> {
            new Story_NPC_Move2.Position { X = -5, Event = "Door_Open" },
            new Story_NPC_Move2.Position { X = 0, Event = "Baker_Talk", EndEvent = "Walker_Arrived", FrontIsRight = true } };

        var g = Add<Story_GamePlay>("GamePlay");
        // ManualBlackPageHiding is set; Start still requires the fade to be gone once the scene is
        // announced.
        g.MyScene = SceneEnum.Story_City; g.ManualBlackPageHiding = true; g.MyCharacter = move; g.MyCamera = cam; g._input = input; g._pause = pause; g.BlackLoading = loading;
        g._sky = sky; g.ShopPage = shop; g.lastCharacterState = new List<Story_GamePlay.CharacterState>(); g.DefaultSpawnPos = new Vector3(0, -2);
        g.Ambient = amb; g.EnvironmentAudioMixer = new AudioMixer();
    }

    /// <summary>Opens the story scene as the game does (through Core when it is not up) and waits for the fade in.</summary>
    static void Start(System.Func<Job[]> bakerJobs = null)
    {
        // The story tests run offline, so the server does not try to connect while they play.
        Application.internetReachability = NetworkReachability.NotReachable;
        GameAnalytics.Events.Clear();
        // Episodes survive only when a test built and filled them before calling Start, as E3
        // does; the constructor clears them for every other test.
        if (Episodes == null) NewStory();
        Host.RegisterScene("Core", CoreScene);
        Host.RegisterScene("Story_City", () => StoryScene(bakerJobs));
        // Menu and GamePlay_1 are empty scenes, there only so tests can end in them.
        Host.RegisterScene("Menu", () => { });
        Host.RegisterScene("GamePlay_1", () => { });
        Host.RegisterScene("Basement", () => Basement = Add<AdditiveBase>("Basement"));
        bool up = false;
        // |= keeps up true once Story_City is announced, whatever scene is announced later.
        Scenes.OnLoadSceneDelegate loaded = s => up |= s == SceneEnum.Story_City;
        Scenes.OnLoadSceneEvent += loaded;
        SceneManager.LoadScene("Story_City");
        Assert.True(Host.RunUntil(() => up, 10));
        // The event is static, so the handler is removed once the scene is up.
        Scenes.OnLoadSceneEvent -= loaded;
        Assert.False(Core.Instance.BlackPageRefrence.BlackObject.activeSelf);
    }

    /// <summary>
    /// Episodes is static; clearing it for each new instance stops one test's recorded events
    /// reaching the next.
    /// </summary>
    public StoryTests() { Episodes = null; }
    /// <summary>
    /// Every story test also fails if anything logged contains "Exception" or "Error". The class
    /// lists IDisposable again, so this method is the one xUnit calls.
    /// </summary>
    public new void Dispose() { Assert.DoesNotContain(Host.Log, l => l.Contains("Exception") || l.Contains("Error")); base.Dispose(); }

    [Fact]
    public void E1_StorySceneSpawnsAtCheckpointAndTheWorkerWalksRunsPausesAndWatchesTheSky()
    {
        Start();

        Assert.Equal(new Vector3(3, -2), Player.position);
        Assert.True(G.MyCharacter.MyDriver.Avatars[0].Obj.activeSelf);
        Assert.False(G.MyCharacter.MyDriver.Avatars[1].Obj.activeSelf);
        Assert.True(Story_EnvManager.Instance.Button.gameObject.activeSelf);
        // The camera follows the player to x 3 to within one decimal.
        Assert.Equal(3, G.MyCamera.Camera.position.x, 1);
        Assert.False(G.BlackLoading.MyGameObject.activeSelf);
        Assert.Equal("Street", G.Ambient.MyAudioSource.clip.name);
        Assert.True(G.Ambient.MyAudioSource.isPlaying);
        Assert.True(ControlsShown);
        Assert.False(G._pause._gameObject.activeSelf);
        Assert.True(CoinSystem.Instance.IsVisible());

        Key(KeyCode.RightArrow, true);
        Host.Run(1);
        Assert.Equal(6, Player.position.x, 0);
        Assert.Equal(1, Player.localScale.x);
        Assert.True(G.MyCharacter.MyDriver.MyAnimator.GetBool("Walk"));
        Assert.True(G.MyCamera.Camera.position.x > 4);
        Key(KeyCode.RightArrow, false);
        Host.Run(0.1f);
        Key(KeyCode.RightArrow, true);
        float x = Player.position.x;
        Host.Run(1);
        // Releasing for only 0.1 seconds and pressing again makes the worker run, covering 6 units
        // in the next second.
        Assert.Equal(x + 6, Player.position.x, 0);
        Assert.True(G.MyCharacter.MyDriver.MyAnimator.GetBool("Run"));
        Host.Run(3);
        // The player stops at the Street's player limit of 18.
        Assert.InRange(Player.position.x, 17.7f, 18);
        Host.Run(2);
        // The camera stops at the right limit 20 less half the view width at zoom 5 and 16:9, that
        // is 5*16/9 ≈ 8.9, giving about 11.1.
        Assert.Equal(20 - 5 * 16f / 9, G.MyCamera.Camera.position.x, 1);
        Key(KeyCode.RightArrow, false);
        Host.Run(0.5f);
        Key(KeyCode.LeftArrow, true);
        Host.Run(1);
        Key(KeyCode.LeftArrow, false);
        Assert.Equal(-1, Player.localScale.x);
        // After a 0.5-second pause the left press walks instead of running, taking about 3 units
        // off 18 and leaving the worker facing left.
        Assert.InRange(Player.position.x, 14.7f, 15.1f);
        Assert.False(G.MyCharacter.MyDriver.MyAnimator.GetBool("Run"));

        G.Pause();
        Assert.True(G._pause._gameObject.activeSelf);
        // While paused, holding left moves nothing and the controls are hidden.
        Key(KeyCode.LeftArrow, true);
        Host.Run(1);
        Key(KeyCode.LeftArrow, false);
        Assert.False(ControlsShown);
        Assert.InRange(Player.position.x, 14.7f, 15.1f);
        G._pause.OnContinueClick();
        Assert.True(ControlsShown);
        Assert.False(G._pause._gameObject.activeSelf);

        // C turns the camera to the sky: within 2 seconds it is above y 20, toward SkyPos at y 30.
        // The controls return after 4.6 seconds, and 2 seconds later the camera is back below y 5.
        Key(KeyCode.C, true);
        Key(KeyCode.C, false);
        Assert.False(ControlsShown);
        Assert.True(G._sky.SkyAnimator.GetBool("Change"));
        Host.Run(2);
        Assert.True(G.MyCamera.Camera.position.y > 20);
        Host.Run(2.6f);
        Assert.True(ControlsShown);
        Host.Run(2);
        Assert.True(G.MyCamera.Camera.position.y < 5);

        G._pause.OnMenuClick();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 5));
        // G reads false once the story scene has been unloaded and its Story_GamePlay destroyed.
        Assert.False(G);
    }

    /// <summary>
    /// The four jobs run in order: the talk, buying bread for 300 coins, the Basement additive with
    /// its loading texts, and a custom job. The custom job records "bought", reaches the next
    /// checkpoint and refreshes the areas. The FarsiName holds a '$', which E2 sees shown as a line
    /// break in the shop title.
    /// </summary>
    static Job[] BakerChain(List<string> done) => new[] {
        new Job { Type = JobType.Conversation, Npc = BakerNpc, Conversation = Talk("Fresh bread today?"), EndTrigger = "Bread_Talk" },
        new Job { Type = JobType.Buy, EndTrigger = "Buy_Bread", Item = new InteractivePoint.BuyItem { Name = "Bread", FarsiName = "Bread$Loaf", CoinPrice = 300, Icon = new Sprite(),
            SuccessConversation = Talk("Enjoy it!"), FailConversation = Talk("Come back with coins."), Npc = BakerNpc } },
        new Job { Type = JobType.ShowAdditive, AdditiveScene = "Basement", BlackLoadingStartCustomText = "Going down", BlackLoadingEndCustomText = "Back up" },
        new Job { Type = JobType.Custom, EndTrigger = "Bread_Bought", SuccesfullEndEvent = Calls(() => done.Add("bought")), ReachCheckPoint = true, RefreshEnvAfterEndTrigger = true } };

    [Fact]
    public void E2_PointsShowMarkersAndRunTheirJobChainToTheNextCheckpoint()
    {
        var done = new List<string>();
        Start(() => BakerChain(done));
        var marker = MarkerOf(Baker);
        // The marker sits on the point's position and is white, because the Baker's jobs are not a
        // market job.
        Assert.Equal(Baker.transform.position, marker.MyRect.position);
        Assert.True(marker.MyGameObject.activeSelf && marker.Button.interactable);
        Assert.Equal(Color.white, marker.Images[0].color);
        Assert.Null(MarkerOf(Door));
        var arrows = (List<Story_ItemArrow>)typeof(Story_ItemArrows).GetField("_arrows", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Story_ItemArrows.Instance);
        // With the camera at x 3 the view spans about -5.9 to 11.9. Baker at 8 is visible and the
        // Door has no marker, so only Far at -17 gets an arrow, anchored at the left edge.
        Assert.Single(arrows, a => a.gameObject.activeSelf);
        Assert.Equal(0, arrows[0].GetComponent<RectTransform>().anchorMin.x);

        Key(KeyCode.RightArrow, true);
        Assert.True(Host.RunUntil(() => Player.position.x >= 13.5f, 5));
        // The trigger is fired by message with the player's collider, which opens the Yes/No box.
        Door.SendMessage("OnTriggerEnter2D", G.MyCharacter.GetComponent<Collider2D>());
        Assert.True(Box.MyGameObject.activeSelf && Box.YesButtonObj.activeSelf);
        float x = Player.position.x;
        Host.Run(0.5f);
        // While the box is open the player does not move, even with the key still held.
        Assert.Equal(x, Player.position.x);
        Key(KeyCode.RightArrow, false);
        Box.OnNoClick();
        Assert.DoesNotContain("Door_Market", Events);
        Assert.True(ControlsShown);

        // The marker click walks the player next to the baker, disables the marker and starts the
        // talk; the baker faces the player until the talk ends.
        Click(marker.Button);
        Assert.True(Host.RunUntil(() => !ControlsShown, 5));
        Assert.Equal(9, Player.position.x, 0);
        Assert.Equal(-1, Player.localScale.x);
        Assert.False(marker.Button.interactable);
        Assert.Equal("Fresh bread today?", Line);
        Assert.Equal(1, BakerNpc.transform.localScale.x);
        Tap();
        Assert.Contains("Bread_Talk", Events);
        Assert.Equal(-1, BakerNpc.transform.localScale.x);
        Assert.Null(Line);
        var shop = G.ShopPage;
        Assert.True(shop._gameObject.activeSelf);
        Assert.Equal("Bread" + System.Environment.NewLine + "Loaf", shop._textTitle.text);
        // The price text is StaticValues.Price with its '*' replaced by the coin price.
        Assert.Equal(StaticValues.Price.Replace("*", "300"), shop._textPrice.text);

        shop.OnBuyClick();
        // Coins go from the starting 1000 to 700 after the 300-coin purchase.
        Assert.Equal(700, CoinSystem.Instance.Coin);
        Assert.False(shop._gameObject.activeSelf);
        Assert.Equal("Enjoy it!", Line);
        Host.Frame();
        Tap();
        Assert.Contains("Buy_Bread", Events);
        // Buy_Bread leads straight into the ShowAdditive job: the black loading shows the start
        // text while Basement loads additively, then hides with the controls still hidden.
        Assert.True(G.BlackLoading.MyGameObject.activeSelf);
        Assert.Equal("Going down", G.BlackLoading.LoadingText.text);
        Assert.True(Host.RunUntil(() => Basement, 3));
        Host.Frame();
        Assert.False(G.BlackLoading.MyGameObject.activeSelf);
        Assert.False(ControlsShown);

        // Ending the additive shows the end text; once the loading hides, the Basement is unloaded
        // and the last job has run.
        Basement.End();
        Assert.Equal("Back up", G.BlackLoading.LoadingText.text);
        Assert.True(Host.RunUntil(() => !G.BlackLoading.MyGameObject.activeSelf, 3));
        Host.Frame();
        Assert.False(Basement);
        Assert.Equal(new[] { "bought" }, done);
        Assert.Equal(new[] { "Bread_Talk", "Buy_Bread", "Bread_Bought" }, Events);
        // The three events are stored under checkpoint 0 of the first episode, the checkpoint that
        // was active when they were raised.
        Assert.Equal(Events, StoryData.Instance.Episodes[0].Data.Datas.Single(d => d.CheckPointIndex == 0).Events);
        Assert.Equal(1, StoryData.Instance.CurrentCheckPoint);
        Assert.False(Baker.gameObject.activeInHierarchy);
        Assert.True(G.MyCharacter.MyDriver.Avatars[1].Obj.activeSelf);
        Assert.False(G.MyCharacter.MyDriver.Avatars[0].Obj.activeSelf);
        // Checkpoint 1 is in the Bakery, so the player reappears at the spawn point for arriving
        // from the Street. The camera sits at the left limit -10 plus half the view width, about
        // -1.1.
        Assert.Equal(new Vector3(-6, -2), Player.position);
        Assert.Equal(-10 + 5 * 16f / 9, G.MyCamera.Camera.position.x, 1);
        // The market button is hidden in the Bakery.
        Assert.False(Story_EnvManager.Instance.Button.gameObject.activeSelf);
        Assert.True(ControlsShown);
        Assert.True(G.CanMove);

        // After 2.5 seconds only the Shelf has a marker, and it is red because its job is a market
        // job.
        Host.Run(2.5f);
        var shelf = Story_IPManager.Instance.ActiveVisuals.Single();
        Assert.Equal("Shelf", shelf.MyPoint.name);
        Assert.Single(Story_IPManager.Instance.Visuals, v => v.MyGameObject.activeSelf);
        Assert.Equal(Color.red, shelf.Images[0].color);
        Click(shelf.Button);
        // Yes records Went_To_Work and ends in GamePlay_1.
        Box.OnYesClick();
        Assert.Contains("Went_To_Work", Events);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "GamePlay_1", 5));
    }

    [Fact]
    public void E3_EventsReplayAtTheCheckpointSwitchObjectsWalkNpcsAndAdvanceTheTaskBoard()
    {
        NewStory();
        // Events recorded at checkpoint 0 are replayed when the scene starts at checkpoint 1;
        // Not_Yet, recorded at checkpoint 1 itself, is not.
        Episodes[0].Data.AddEvent(0, "Door_Open");
        Episodes[0].Data.AddEvent(1, "Not_Yet");
        UserData.SetInt("City_Story_CurrentCheckPoint", 1);
        Start();

        Assert.Equal(new[] { "Door_Open" }, Events);
        Assert.True(Sign.activeSelf && Lamp.activeSelf);
        Assert.False(Crowd.activeSelf);
        // The walker is placed at -5 by the replayed Door_Open without walking there.
        Assert.Equal(-5, Walker.transform.position.x);
        Assert.Equal("Buy bread", Board._taskText.text);
        Assert.True(Board._gradiantObj.activeSelf);

        EventManager.Instance.AddEvent("Baker_Talk");
        Assert.True(Crowd.activeSelf);
        // A new event is added to the current checkpoint's record after the stored Not_Yet.
        Assert.Equal(new[] { "Not_Yet", "Baker_Talk" }, Episodes[0].Data.Datas.Single(d => d.CheckPointIndex == 1).Events);
        Host.Run(1);
        // One second into the walk from -5 toward 0 the walker is near -3.
        Assert.InRange(Walker.transform.position.x, -3.2f, -2.8f);
        Assert.True(Walker.GetComponent<Animator>().GetBool("Walk"));
        Host.Run(1.6f);
        Assert.Equal(0, Walker.transform.position.x);
        Assert.Equal(1, Walker.transform.localScale.x);
        Assert.Contains("Walker_Arrived", Events);
        // Walker_Arrived starts the conversation from the sign trigger, which hides the controls
        // until the tap closes it.
        Assert.Equal("Morning, neighbour!", Line);
        Assert.False(ControlsShown);
        Host.Frame();
        Tap();
        Assert.Null(Line);
        Assert.True(ControlsShown);

        EventManager.Instance.AddEvent("Shop_Closed");
        // Shop_Closed ends the lamp and the crowd; the sign has no end event and stays on.
        Assert.False(Lamp.activeSelf || Crowd.activeSelf);
        Assert.True(Sign.activeSelf);

        // Reaching a checkpoint from the last one of episode 0 moves to episode 1, checkpoint 0,
        // saves both and sends "Progression Start:1:0". The board shows the new task after its
        // 0.5-second animation.
        StoryData.Instance.ReachCheckPoint();
        Assert.Equal(1, UserData.GetInt("City_Story_CurrentEpisode"));
        Assert.Equal(0, UserData.GetInt("City_Story_CurrentCheckPoint"));
        Assert.Contains("Progression Start:1:0", GameAnalytics.Events);
        Host.Run(0.6f);
        Assert.Equal("Night shift", Board._taskText.text);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SetRainShowsAndHidesTheSidewalkRainWhicheverWakesFirst(bool sidewalkFirst)
    {
        Story_SideWalk walk = null; GameObject rain = null;
        // Builds a sidewalk whose rain object starts out inactive.
        void Sidewalk() => walk = Set(Add<Story_SideWalk>("SideWalk"), "_rainDrops", rain = Go("Rain"));
        // the baker's jobs are made while the scene is built, before GamePlay joins it
        Start(sidewalkFirst ? () => { Sidewalk(); return new[] { new Job { Type = JobType.Custom } }; } : null);
        // Without the sidewalk-first order, the sidewalk is built after the scene so that it joins
        // after GamePlay.
        if (!sidewalkFirst) Host.Build(Sidewalk);
        Host.Frame();
        Assert.False(rain.activeSelf);
        G.SetRain(true);
        Assert.True(rain.activeSelf);
        G.SetRain(false);
        Assert.False(rain.activeSelf);
        walk.gameObject.SetActive(false);
        G.SetRain(true);
        // A disabled sidewalk keeps its rain hidden even when rain is turned on.
        Assert.False(rain.activeSelf);
    }

    [Fact]
    public void FreezesNestAndBlocksLimitTheWalk()
    {
        Start();
        // Freezes are counted: two freezes and one UnFreeze still hold the player and hide the
        // controls until the second UnFreeze.
        G.FreezeCharacter(); G.FreezeCharacter(); G.UnFreeze();
        Key(KeyCode.RightArrow, true); Host.Run(1); Key(KeyCode.RightArrow, false);
        Assert.Equal(3, Player.position.x);
        Assert.False(ControlsShown);
        G.UnFreeze();
        Assert.True(ControlsShown);
        // A block at x 4 stops the walk between 3.8 and 4; disabling it lets the player pass 6
        // within the next second.
        var wall = Make<Story_EnvBlock>("Wall", b => b.Pos = 4);
        Key(KeyCode.RightArrow, true); Host.Run(1);
        Assert.InRange(Player.position.x, 3.8f, 4);
        wall.gameObject.SetActive(false);
        Host.Run(1);
        Assert.True(Player.position.x > 6);
    }

    [Fact]
    public void NpcsReenabledStepOncePerEventAndFaceTheirWalk()
    {
        Start();
        var porter = Add<Story_NPC_Move>("Porter");
        Set(porter, "m_transform", porter.transform, "m_animator", Anim(porter), "m_speed", 0.5f);
        porter.Positions = new List<Story_NPC_Move.Position> { new Story_NPC_Move.Position { X = -5, Event = "Door_Open" }, new Story_NPC_Move.Position { X = 0, Event = "Baker_Talk" } };
        var npcs = new Component[] { Walker, porter };
        // Both NPCs are disabled and re-enabled before the events, then get Baker_Talk and
        // Door_Open in that order. Each must face right after one second and end at -5,
        // Door_Open's position.
        foreach (var n in npcs) { n.gameObject.SetActive(false); n.gameObject.SetActive(true); }
        Host.Run(0.2f);
        EventManager.Instance.AddEvent("Baker_Talk");
        EventManager.Instance.AddEvent("Door_Open");
        Host.Run(1);
        Assert.All(npcs, n => Assert.Equal(1, n.transform.localScale.x));
        Host.Run(2);
        Assert.All(npcs, n => Assert.Equal(-5, n.transform.position.x));
    }

    [Fact]
    public void ClearingAnotherZoneKeepsTheChosenOneAndItsJob()
    {
        Start(() => new[] { new Job { Type = JobType.Conversation, Conversation = Talk("Hot bread!") } });
        Click(MarkerOf(Baker).Button);
        // Clearing Far's zone after the Baker was chosen must not stop the Baker's talk.
        G.SetNullCurrentZone(Far);
        Assert.True(Host.RunUntil(() => Line == "Hot bread!", 5));
    }

    [Fact]
    public void TheCameraClampsToTheViewOfItsProfilesZoom()
    {
        Start();
        G.MyCamera.Profiles[0].Zoom = 8;
        Player.position = new Vector3(17, -2);
        G.MyCamera.FixPos();
        // With zoom 8 the right stop is 20 - 8*16/9 ≈ 5.8, and a point at x 19 is still in view.
        Assert.Equal(20 - 8 * 16f / 9, G.MyCamera.Camera.position.x, 1);
        Assert.True(G.MyCamera.IsInCamera(new Vector3(19, 0)));
    }

    [Fact]
    public void AFailedBuyKeepsTheShopOpenThenPlaysTheFailTalkWithoutTriggerOrCheckpoint()
    {
        Start(() => new[] { new Job { Type = JobType.Buy, EndTrigger = "Buy_Oven", ReachCheckPoint = true,
            Item = new InteractivePoint.BuyItem { Name = "Oven", FarsiName = "Oven", CoinPrice = 5000, FailConversation = Talk("Come back with coins."), Npc = BakerNpc } } });
        Click(MarkerOf(Baker).Button);
        Assert.True(Host.RunUntil(() => G.ShopPage._gameObject.activeSelf, 5));
        // 5000 coins is more than the 1000 held: coins stay at 1000, the shop page stays open and
        // the currency shop's coin tab is shown.
        G.ShopPage.OnBuyClick();
        Assert.Equal(1000, CoinSystem.Instance.Coin);
        Assert.True(G.ShopPage._gameObject.activeSelf && CurrencyShop.Instance.CoinTab.activeInHierarchy);
        // Cancelling plays the fail talk. Neither Buy_Oven nor the checkpoint is reached, despite
        // ReachCheckPoint on the job.
        G.ShopPage.OnCancelClick();
        Assert.Equal("Come back with coins.", Line);
        Host.Frame(); Tap();
        Assert.Empty(Events);
        Assert.Equal(0, StoryData.Instance.CurrentCheckPoint);
        Assert.True(ControlsShown);
    }

    [Fact]
    public void EventNamesMatchTrimmedAndLowercased()
    {
        Start();
        Assert.False(Sign.activeSelf || Lamp.activeSelf);
        // "DOOR_OPEN " matches the triggers, and " door_open" is found, because names are trimmed
        // and lowercased before comparing.
        EventManager.Instance.AddEvent("DOOR_OPEN ");
        Assert.True(Sign.activeSelf && Lamp.activeSelf);
        Assert.True(EventManager.Instance.IsExistEvent(" door_open"));
        EventManager.Instance.AddEvent("door_open");
        // Adding the same event a second time stores it only once.
        Assert.Single(StoryData.Instance.Episodes[0].Data.Datas.Single().Events);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CheckpointsMoveIntoTheNextEpisodeAndStopAtTheLast(bool debug)
    {
        UserData.SetInt("City_Story_CurrentCheckPoint", 1);
        Start();
        var s = StoryData.Instance;
        s.IsDebug = debug;
        // Starting at the last checkpoint of episode 0, one step moves to (1, 0) and two more stay
        // at (1, 1), the last of the last episode. The end call sends "Progression Start:1:1"
        // again, so it appears twice, with or without IsDebug.
        s.ReachCheckPoint();
        Assert.Equal((1, 0), (s.CurrentEpisode, s.CurrentCheckPoint));
        s.ReachCheckPoint(); s.ReachCheckPoint();
        Assert.Equal((1, 1), (s.CurrentEpisode, s.CurrentCheckPoint));
        Assert.True(s.IsEnd());
        Assert.Equal(2, GameAnalytics.Events.Count(e => e == "Progression Start:1:1"));
    }

    [Fact]
    public void PlayerGameDataSavesEventsAndCachesFlags()
    {
        try
        {
            PlayerGameData.LoadPlayer("Sara"); PlayerGameData.Load();
            PlayerGameData.Events.Add("Door_Open"); PlayerGameData.Save();
            PlayerGameData.SetBool("Key", true);
            Assert.True(PlayerGameData.GetBool("Key"));
            // Loading the same player again reads back the saved event. The EventsCount key
            // checked next carries the player name as its prefix.
            PlayerGameData.LoadPlayer("Sara"); PlayerGameData.Load();
            Assert.Equal(new[] { "Door_Open" }, PlayerGameData.Events);
            Assert.Equal(1, PlayerPrefs.GetInt("Sara_EventsCount"));
        }
        finally { typeof(UserData).GetField("_prefix", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ""); }
    }
}
