// The scenes of the start (Splash, Core, Menu), built as Unity loads them from the build: the objects
// each holds with their fields wired, a blank placeholder for every picture and sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using ZenteDor;

/// <summary>
/// Builds the start scenes from code: each scene method creates its root object and components and
/// sets the fixed values, then leaves the rest to Fill, which gives every still-unset serialized
/// field a placeholder. Add, Rect and Window make each part a child object with a RectTransform,
/// and the children made by Fill and Window are named after their fields.
/// </summary>
public static class GameScenes
{
    /// <summary>The PlayFab title the Core scene falls back to (ServerSystem.BackUpTitleID).</summary>
    public const string TitleId = "4E2A1";

    /// <summary>
    /// Core and Menu are void method groups, so the lambda lets Splash, which returns its
    /// component, fit the same callback; the returned SplashScene is dropped.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("Splash", () => Splash());
        Host.RegisterScene("Core", Core);
        Host.RegisterScene("Menu", Menu);
    }

    /// <summary>The first scene: its animation plays the sound, then ends by opening Core.</summary>
    public static SplashScene Splash()
    {
        var g = new GameObject("Splash");
        var splash = g.AddComponent<SplashScene>();
        // 1.5 s at 22050 Hz gives a clip of 33,075 samples.
        splash.MyAudioSource = Sound(g, "splash", 1.5f);
        splash.NextScene = "Core";
        var anim = g.AddComponent<Animator>();
        // The 1.5 s clip starts at 0.2 s and ends at 1.7 s, before the OnEnd event at 2 s moves on
        // to NextScene.
        anim.runtimeAnimatorController = new AnimatorController().On("Entry", "PlayAudio", 0.2f).On("Entry", "OnEnd", 2f);
        return splash;
    }

    /// <summary>Core and the systems kept under it for the whole game, and the promotion system.
    /// The promotion list is read from promo.txt in Application.persistentDataPath.</summary>
    public static void Core()
    {
        var root = new GameObject("Core");
        var core = root.AddComponent<global::Core>();
        core.MyScene = SceneEnum.Core;
        // The black page is a child of Core, and its BlackObject is the object the start waits on
        // to go inactive.
        core.BlackPageRefrence = BlackPage(root);

        var main = Add<MainManager>("MainManager", root);
        main._scenes = new[] { SceneEnum.GamePlay_1, SceneEnum.GamePlay_2, SceneEnum.GamePlay_3, SceneEnum.GamePlay_4, SceneEnum.GamePlay_5 };
        main.BaseAudioMixer = new AudioMixer();
        main.AdReward_Delay = 300;
        var music = Add<MainMusic>("MainMusic", root);
        // A 90 s clip is 1,984,500 samples; it repeats because loop is set on the next line.
        music.MyAudioSource = Sound(music.gameObject, "music", 90);
        music.MyAudioSource.loop = true;
        music.ClickAudioSource = Sound(music.gameObject, "click", 0.1f);
        // Chained assignment: FadeTime becomes 1, then MaxVolume takes the same 1.
        music.MaxVolume = music.FadeTime = 1;

        var server = Add<ServerSystem>("ServerSystem", root);
        server.MyServerTime = server.gameObject.AddComponent<ServerTime>();
        server.BackUpTitleID = TitleId;
        // With under null, the placeholders Fill adds become children of the ServerSystem object
        // itself.
        Fill(server, null);

        var coins = Add<CoinSystem>("CoinSystem", root);
        coins.BoardMinSize = 120; coins.BoardMaxSize = 400; coins.EechLetterSize = 30;
        coins.AddNumbers = new CoinSystem_AddNumber[4];
        for (int i = 0; i < 4; i++)
        {
            var n = coins.AddNumbers[i] = Rect("AddNumber", coins.gameObject).gameObject.AddComponent<CoinSystem_AddNumber>();
            // The cast holds because Rect gave this object a RectTransform in place of its
            // Transform.
            n.MyGameObject = n.gameObject; n.MyRect = (RectTransform)n.transform;
            n.MyText = n.gameObject.AddComponent<Text>();
            n.gameObject.AddComponent<Animator>().runtimeAnimatorController = new AnimatorController().On("Entry", "OnEnd", 1f);
            n.MyGameObject.SetActive(false);
        }
        // Fill skips fields that already hold a value, so the AddNumbers array set above survives
        // and only the other unset fields get placeholders under the CoinSystem object.
        Fill(coins, coins.gameObject);

        Shop(root);
        // Window makes a child named MyGameObject, stores it in that field and fills the
        // MessageBox's other fields under it.
        Window(Add<MessageBox>("MessageBox", root), "MyGameObject");
        var iap = Add<InAppPurchases>("InAppPurchases", root);
        iap.gameObject.AddComponent<CafeBazaarInAppHelper>().base64Key = "BAZAAR-KEY";
        iap.gameObject.AddComponent<MyketInAppHelper>().Key = "MYKET-KEY";
        var worker = Window(Add<OfflineWorker>("OfflineWorker", root), "BuyPage");
        // The three worker arrays each hold two entries, and their ids are the last two items of
        // InAppPurchases.items, both non-consumable.
        worker.InComeInHour = new[] { 120, 240 };
        worker.MaxInCome = new[] { 1000, 2400 };
        worker.StoreItemId = new[] { "worker_1", "worker_2" };
        Add<SytaVel.FetchGifts>("FetchGifts", root);
        Add<AdTiming>("AdTiming", root);
        var adivery = Add<NewAdiveryHelper>("Adivery", root);
        adivery.systemName = "Adivery"; adivery.AppId = "adivery-app"; adivery.RewardAd_ID = "reward"; adivery.Force_ID = "force";
        // The ad manager gets one system, the helper configured just above.
        Add<InterestialAdManager>("InterestialAdManager", root).adSystems = new InterestialAdSystemBase[] { adivery };
        Add<EventCollector>("EventCollector", root);
        Fill(Add<LanguageHandler>("LanguageHandler", root), null);
        var info = Add<NecessaryInfo>("NecessaryInfo", root);
        info.CafeBazaarLink = info.CafeBazaarRatePageUrl = "bazaar://details?id=com.example.game";
        info.MyketLink = info.MyketRatePageUrl = "myket://details?id=com.example.game";
        var episodes = Add<Episodes>("Episodes", root);
        episodes.SaveName = "Main";
        episodes.GameEpisodes = new Episodes.Episode[3];
        var story = Add<Story_Database>("Story_Database", root);
        story.Episodes = new Story_Database.Episode[3];
        for (int i = 0; i < 3; i++)
        {
            string name = "E0" + (i + 1);
            // For i = 2 the name is "E03" and the unlock, play and end episode indices are all 2;
            // both databases get the same names in the same order.
            episodes.GameEpisodes[i] = new Episodes.Episode { Name = name, FarsiName = name, UnlockEpisodeIndex = i, PlayEpisodeIndex = i, EndEpisodeIndex = i, EndCheckpointIndex = 9 };
            story.Episodes[i] = new Story_Database.Episode { Name = name, Scene = SceneEnum.Story_City, IsAvailble = true };
        }

        // Not parented to Core: this object starts as a root object of its own.
        var promo = new GameObject("PromoteSystem").AddComponent<PromoteSystem>();
        promo._market = PromoteSystem.Market.Cafe;
        promo.fileUrl = "file://" + Path.Combine(Application.persistentDataPath, "promo.txt");
        promo.bundleID = "com.example.game";
        // Each bridge gets its own window child and its own slot prefab, one named Portrait and
        // one Landscape.
        promo._portraitBridge = Bridge("Portrait", promo.gameObject);
        promo._landscapeBridge = Bridge("Landscape", promo.gameObject);
    }

    /// <summary>The menu: title room, options, credits, episodes, gift and ad buttons.</summary>
    public static void Menu()
    {
        var g = new GameObject("Menu");
        var menu = g.AddComponent<global::Menu>();
        menu.MyScene = SceneEnum.Menu;
        // Set writes through reflection, which also reaches non-public fields; Window has already
        // given the options their _obj child.
        Set(menu, "_options", Window(Add<Menu_Options>("Options", g), "_obj"));
        var credits = Add<CreditsWindow>("Credits", g);
        credits.myGameObject = credits.gameObject;
        Fill(credits, credits.gameObject);
        credits.startY = -600; credits.endY = 1200; credits.speed = 60;
        // Hidden only after all its fields are wired, taking its placeholder children with it.
        credits.gameObject.SetActive(false);
        Set(menu, "_credits", credits);
        // Window must run first, because the buttons below are parented under the _obj child it
        // creates, read back with Get.
        var select = Window(Add<Menu_SelectEpisode>("SelectEpisode", g), "_obj");
        var buttons = new Menu_SelectEpisode_Button[3];
        for (int i = 0; i < 3; i++)
            Fill(buttons[i] = Add<Menu_SelectEpisode_Button>("Episode" + (i + 1), (GameObject)Get(select, "_obj")), null);
        Set(select, "_buttons", buttons);
        Set(menu, "_selectEpisode", select);
        // Fill comes after the three Set calls, so it skips _options, _credits and _selectEpisode
        // and fills only what is left.
        Fill(menu, g);
        Fill(Add<Nowruz>("Nowruz", g), null);
        var ad = Add<AdiveryMainMenu>("NativeAd", g);
        ad.HamsanAdID = "native"; ad.LetterSize = 24;
        Fill(ad, null);
    }

    static BlackPage BlackPage(GameObject parent)
    {
        var page = Add<BlackPage>("BlackPage", parent);
        var fader = Rect("Fader", page.gameObject).gameObject;
        page.BlackObject = Rect("Black", fader).gameObject;
        page.MyAnimator = fader.AddComponent<Animator>();
        page.MyAnimator.runtimeAnimatorController = new AnimatorController()
            .On("Show", "OnShowAnimationEnd", 0.5f, true).On("Show", "OnHideAnimationEnd", 0.5f, false);
        // The handler sits on the same object as the Animator, where Unity delivers animation
        // events, and holds a reference back to the page.
        fader.AddComponent<BlackPageAnimatorHandler>().BlackParent = page;
        return page;
    }

    static void Shop(GameObject parent)
    {
        var shop = Add<CurrencyShop>("CurrencyShop", parent);
        // The window object is both the shop's MyGameObject and the parent of every tab and button
        // below.
        var win = shop.MyGameObject = Rect("Window", shop.gameObject).gameObject;
        var free = Add<CurrencyShop_FreeTab>("FreeTab", win);
        Fill(free, null);
        // FreeTab is set before Fill, so Fill does not make a second FreeTab child.
        shop.FreeTab = free.gameObject;
        // This Fill gives CoinTab, GemTab and ChestTab their children under the window, which the
        // discount boards and item lists below need; arrays it leaves empty are replaced
        // afterwards.
        Fill(shop, win);
        // 24 * 60 * 60 = 86,400, the number of seconds in a day.
        shop.WellcomeOfferValidateTime = 24 * 60 * 60;
        // One tab button per value of the Tab enum, in declared order, each named after its value
        // followed by Button.
        var tabs = (CurrencyShop.Tab[])Enum.GetValues(typeof(CurrencyShop.Tab));
        shop.TabButtons = Array.ConvertAll(tabs, t =>
        {
            var b = Add<CurrencyShop_TabButton>(t + "Button", win);
            b.MyTab = t; b.MyRect = (RectTransform)b.transform; b.MyImage = b.gameObject.AddComponent<Image>();
            b.NormalColor = Color.white; b.SelectedColor = Color.green;
            return b;
        });
        // Two boards, one Discount child each for the coin and gem tabs; the Text array below
        // follows the same order.
        shop.DiscountBoard = new[] { shop.CoinTab, shop.GemTab }.Select(t => Rect("Discount", t).gameObject);
        shop.DiscountBoardText = shop.DiscountBoard.Select(d => d.AddComponent<Text>());
        // Item counts follow the pack arrays of CurrencyDB, so its Instance must already exist
        // when Core is built.
        shop.CoinTab_ItemButtons = Items(shop.CoinTab, CurrencyDB.Instance.CoinPacks.Length);
        shop.GemTab_ItemButtons = Items(shop.GemTab, CurrencyDB.Instance.GemPacks.Length);
        shop.ChestTab_ItemButtons = Items(shop.ChestTab, CurrencyDB.Instance.Chests.Length);
    }

    static UI_CurrencyShop_Item[] Items(GameObject tab, int count)
    {
        // A count of zero leaves an empty array and creates no children.
        var items = new UI_CurrencyShop_Item[count];
        for (int i = 0; i < count; i++)
            Fill(items[i] = Add<UI_CurrencyShop_Item>("Item" + (i + 1), tab), null);
        return items;
    }

    static PromoteBridge Bridge(string name, GameObject parent)
    {
        var bridge = Window(Add<PromoteBridge>(name, parent), "MyGameObject");
        // The callback adds the slot parts to the object g it receives, and the PromoteGameSlot
        // taken from the result becomes SlotPrefab.
        bridge.SlotPrefab = Host.Prefab("Slot", g =>
        {
            var slot = g.AddComponent<RectTransform>().gameObject.AddComponent<PromoteGameSlot>();
            // The cast holds because the line above gave g a RectTransform.
            slot.MyRectTransform = (RectTransform)g.transform;
            Fill(slot, null);
        }).GetComponent<PromoteGameSlot>();
        return bridge;
    }

    /// <summary>
    /// Every component made this way gets its own new child object.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component => Rect(name, parent).gameObject.AddComponent<T>();

    static RectTransform Rect(string name, GameObject parent)
    {
        var r = new GameObject(name).AddComponent<RectTransform>();
        // A null parent leaves the object at the scene root.
        if (parent != null) r.SetParent(parent.transform);
        return r;
    }

    static AudioSource Sound(GameObject g, string clip, float seconds)
    {
        var s = g.AddComponent<AudioSource>();
        // Mono at 22050 Hz: the sample count is seconds times 22050, truncated, so 0.1 s gives
        // 2,205 samples.
        s.clip = AudioClip.Create(clip, (int)(seconds * 22050), 1, 22050, false);
        return s;
    }

    /// <summary>
    /// Keeps the length and order of the source array.
    /// </summary>
    static T[] Select<S, T>(this S[] a, Func<S, T> f) => Array.ConvertAll(a, x => f(x));

    /// <summary>
    /// Without DeclaredOnly, GetFields also returns public fields inherited from base classes, but
    /// not private fields declared in a base class.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// A field name that is not found makes GetField return null, and GetValue or SetValue then
    /// throws.
    /// </summary>
    static object Get(object o, string field) => o.GetType().GetField(field, Fields).GetValue(o);
    static void Set(object o, string field, object value) => o.GetType().GetField(field, Fields).SetValue(o, value);

    /// <summary>Sets the field to a new child object and fills the rest of the component under it.</summary>
    static T Window<T>(T c, string field) where T : Component
    {
        // The child is stored before Fill runs, so Fill sees the field set and does not add a
        // second object for it.
        var w = Rect(field, c.gameObject).gameObject;
        Set(c, field, w);
        Fill(c, w);
        return c;
    }

    /// <summary>What the scene file gives the component's unset serialized fields: a child object (with
    /// the text, image, toggle, animator or sound asked for), a blank picture or clip, an empty string, list or array.</summary>
    static void Fill(Component c, GameObject under)
    {
        foreach (var f in c.GetType().GetFields(Fields))
        {
            Type t = f.FieldType;
            // Value-type fields are boxed and never null, so ints, floats and enums are skipped;
            // so are private fields without SerializeField and any field already set.
            if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
            // Strings get an empty string, textures a 64 × 64 blank, and sprites one covering that
            // whole texture with its pivot at the lower-left corner.
            object v = t == typeof(string) ? "" : t == typeof(Texture2D) ? new Texture2D(64, 64)
                : t == typeof(Sprite) ? Sprite.Create(new Texture2D(64, 64), new UnityEngine.Rect(0, 0, 64, 64), Vector2.zero) : null;
            // Children go under the given object, or under the component's own object when under
            // is null.
            if (t == typeof(GameObject) || t == typeof(RectTransform))
                v = Rect(f.Name, under ?? c.gameObject);
            if (t == typeof(Text) || t == typeof(Image) || t == typeof(Toggle) || t == typeof(Animator) || t == typeof(AudioSource))
                v = Rect(f.Name, under ?? c.gameObject).gameObject.AddComponent(t);
            // Arrays become empty arrays of their element type, and lists become empty lists.
            if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
            // A sound child gets a one-second clip: 22050 samples at 22050 Hz.
            if (v is AudioSource s) s.clip = AudioClip.Create(f.Name, 22050, 1, 22050, false);
            // A GameObject field takes the object of the RectTransform made above.
            if (v is RectTransform r && t == typeof(GameObject)) v = r.gameObject;
            // Any other field type leaves v null and the field unset.
            if (v != null) f.SetValue(c, v);
        }
    }
}
