/*
 * Drives game components that no game class calls yet through their public members, and the
 * occasional private one, the way their callers would. Each test builds its objects through the
 * TestWorld helpers Make and Host.Build, steps time with Host.Frame, Run and RunUntil, and checks
 * the results on transforms, animator parameters, component fields and the captured Host.Log. A
 * few tests destroy an object and make a new one to check that values saved by the first are read
 * back by the second. The booster test resets a static field of UserData when it ends so that its
 * state does not leak into other tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanguageTools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>G1-G3: the public surfaces no game class calls yet, used as their callers would.</summary>
public class SurfaceTests : TestWorld
{
    /// <summary>Fills a serialized private field, as the inspector does.</summary>
    static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    /// <summary>
    /// Each call makes a fresh GameObject with a RectTransform, so its position starts at the
    /// origin; the curve test relies on this for its start point.
    /// </summary>
    static RectTransform Ui(string name) => new GameObject(name).AddComponent<RectTransform>();

    [Fact]
    public void BoostersAreCountedPerPlayerAndSpentOneAtATime()
    {
        // These constants are read before any user is loaded, so they must not depend on per-user
        // data.
        Assert.Equal(90, Info.Instance.GameTime);
        Assert.Equal(100, Info.Instance.WinCoin);
        var db = BoosterDB.Instance;
        Assert.Equal(3, db.Boosters.Length);

        // Booster counts belong to the loaded user: ali's DoubleCoin goes 1 → 0, and a second use
        // on zero returns false rather than going negative.
        UserData.LoadUser("ali");
        db.GetBooster(BoosterDB.BoosterType.DoubleCoin).Count = 1;
        Assert.True(db.UseBooster(BoosterDB.BoosterType.DoubleCoin));
        Assert.False(db.UseBooster(BoosterDB.BoosterType.DoubleCoin));
        Assert.Equal(0, db.GetBooster(BoosterDB.BoosterType.DoubleCoin).Count);
        db.GetBooster(BoosterDB.BoosterType.ExtraPatience).Count = 2;

        UserData.LoadUser("sara");
        // sara never received ExtraPatience, so the 2 given to ali must not show up here;
        // switching back to ali finds 2, and one use leaves 1.
        Assert.False(db.UseBooster(BoosterDB.BoosterType.ExtraPatience));
        UserData.LoadUser("ali");
        Assert.True(db.UseBooster(BoosterDB.BoosterType.ExtraPatience));
        Assert.Equal(1, db.GetBooster(BoosterDB.BoosterType.ExtraPatience).Count);
        // LoadUser leaves its state in this static field. Setting it back to an empty string keeps
        // ali's data from affecting tests that run later.
        typeof(UserData).GetField("_prefix", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
    }

    [Fact]
    public void EasyListKeepsAddedTeamsForTheNextLaunch()
    {
        // AdditionalTeams is only the team list set up on the component; AddTeam is the call under
        // test.
        var list = Make<EasyList>("EasyList", l => l.AdditionalTeams = new List<string> { "Esteghlal" });
        Host.Frame();
        int added = 0;
        list.OnAddTeam += () => added++;
        // The event must fire once for each added team, and teams from both sources must count as
        // easy.
        list.AddTeam("Sepahan");
        Assert.Equal(1, added);
        Assert.True(list.IsEasy("Sepahan") && list.IsEasy("Esteghlal"));
        Assert.False(list.IsEasy("Persepolis"));

        // Destroying the component and making a new one stands in for the next launch, so Sepahan
        // can only come back if it was stored.
        Object.Destroy(list.gameObject);
        Host.Frame();
        var next = Make<EasyList>("EasyList", l => l.AdditionalTeams = new List<string> { "Esteghlal" });
        Host.Frame();
        next.AddTeam("Foolad");
        // The expected order is stored additions in the order they were added, then the newly
        // added team, then the configured AdditionalTeams last.
        Assert.Equal(new[] { "Sepahan", "Foolad", "Esteghlal" }, next.Teams);
        // The singleton must point at the newest component, not at the destroyed one.
        Assert.Same(next, EasyList.Instance);
    }

    [Fact]
    public void StringTableAndLanguagesTranslateTags()
    {
        var table = StringTable.Instance;
        // The language order fa, en is part of the expected data, not just the set of languages.
        Assert.Equal(new[] { "fa", "en" }, table.MyLanguage.Select(l => l.AbbreviationName));
        Assert.Contains(table.WordEntity, w => w.WordTag == "Coin" && w.Category == CategoryType.UI);
        table.AddWordEntity(new WordEntity("Play", CategoryType.Conversation));
        Assert.Contains(StringTable.Instance.WordEntity, w => w.WordTag == "Play");

        var persian = ScriptableObject.CreateInstance<Language>();
        persian.Words = new List<Language.Word> { new Language.Word { WordTag = "Coin", Translation = "سکه" } };
        // A missing tag returns null rather than throwing, and also writes the logged error
        // checked below; the expected text is matched exactly, spelling included.
        Assert.Equal("سکه", persian.GetTranslation("Coin"));
        Assert.Null(persian.GetTranslation("Gem"));
        Assert.Contains("Error: In languege not find word - Gem", Host.Log);

        var system = Make<LanguageSystem>("Languages");
        Host.Frame();
        // The language system is expected to pick up the same StringTable singleton instead of
        // making its own.
        Assert.Same(table, system.MyStringTable);
    }

    [Fact]
    public void EpisodesDoneAndMainManagerRecordsAreSaved()
    {
        var story = Make<Story_Database>("Story", s => s.Episodes = new[]
        {
            new Story_Database.Episode { Name = "E01", Scene = SceneEnum.Story_City, IsAvailble = true },
            new Story_Database.Episode { Name = "E02", Scene = SceneEnum.Story_City },
        });
        // Only Episodes[1] ends up done, so the argument is a zero-based index. The values 2 and
        // -1 lie outside the array and must be ignored without throwing.
        story.DoneEpisode(1);
        story.DoneEpisode(2);
        story.DoneEpisode(-1);
        Assert.False(story.Episodes[0].Done);
        Assert.True(story.Episodes[1].Done);

        // Every MainManager here gets an AudioMixer before it starts; both instances are set up
        // the same way.
        var main = Make<MainManager>("Main", m => m.BaseAudioMixer = new UnityEngine.Audio.AudioMixer());
        main.TutorialPlayed = true;
        main.IsShowIntro = true;
        main.MarketPlayingCount = 3;
        main.AutoWorkerTest(true);
        // Javad purchases at 0 and 2 make GetLastJavad return 2, the highest index bought. With no
        // Farid purchase GetLastFarid returns -1.
        main.SetJavadBuyDone(0, true);
        main.SetJavadBuyDone(2, true);
        Assert.Equal(2, main.GetLastJavad());
        Assert.Equal(-1, main.GetLastFarid());
        main.SetFaridBuyDone(1, true);

        // The values set on the first manager must be saved, so the second one reads them back:
        // flags that were set are true, flags never touched are false, and index 1 of Javad stays
        // unbought.
        Object.Destroy(main.gameObject);
        Host.Frame();
        var next = Make<MainManager>("Main", m => m.BaseAudioMixer = new UnityEngine.Audio.AudioMixer());
        Assert.True(next.TutorialPlayed && next.IsShowIntro && next.AutoWorker());
        Assert.False(next.IsFaramarzEnded || next.IsTutorialFlyPlayed);
        Assert.Equal(3, next.MarketPlayingCount);
        Assert.Equal(1, next.GetLastFarid());
        Assert.False(next.GetJavadBuyDone(1));
    }

    /// <summary>
    /// Types the keys one by one through Validate, sharing the text and caret between calls, as an
    /// input field would.
    /// </summary>
    static string Type(TMP_InputValidator validator, string keys, out int pos)
    {
        string text = "";
        pos = 0;
        foreach (char c in keys) validator.Validate(ref text, ref pos, c);
        return text;
    }

    [Fact]
    public void ValidatorsShapeTypedTextAndDropdownSampleShowsTheSelection()
    {
        var digits = ScriptableObject.CreateInstance<TMP_DigitValidator>();
        // Only digits are kept, so "09a1-2" becomes "0912" with the caret after the fourth
        // character.
        Assert.Equal("0912", Type(digits, "09a1-2", out int pos));
        Assert.Equal(4, pos);

        var phone = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
        // The letter x is dropped, ten digits fill "(555) 123-4567", and the eleventh digit, 8,
        // has no slot and is also dropped; the caret ends at 14, the full length.
        Assert.Equal("(555) 123-4567", Type(phone, "555x12345678", out pos));
        Assert.Equal(14, pos);
        string text = "(55";
        // A rejected character returns (char)0 and leaves the text as it was.
        Assert.Equal((char)0, phone.Validate(ref text, ref pos, '#'));
        Assert.Equal("(55", text);

        TMP_Dropdown plain = null, withPlaceholder = null;
        var sample = Make<DropdownSample>("Dropdowns", d =>
        {
            Set(d, "text", d.gameObject.AddComponent<TextMeshProUGUI>());
            Set(d, "dropdownWithoutPlaceholder", plain = new GameObject("A").AddComponent<TMP_Dropdown>());
            Set(d, "dropdownWithPlaceholder", withPlaceholder = new GameObject("B").AddComponent<TMP_Dropdown>());
        });
        var label = sample.GetComponent<TextMeshProUGUI>();
        plain.value = 2;
        // A value of -1 on the dropdown with a placeholder means nothing is chosen, so the sample
        // shows an error instead of the values.
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", label.text);
        withPlaceholder.value = 0;
        sample.OnButtonClick();
        // The label lists the plain dropdown's value, then the placeholder dropdown's, joined by "
        // - ".
        Assert.Equal("Selected values:\n2 - 0", label.text);
    }

    [Fact]
    public void PatrolWalksItsActorToThePlaceAndOnAfterTheWait()
    {
        var shop = new GameObject("Shop").transform;
        shop.position = new Vector3(10, 0, 0);
        var actor = Make<Actor>("Passer", a =>
        {
            Set(a, "_transform", a.transform);
            Set(a, "_speed", 4f);
            Set(a, "_animator", a.gameObject.AddComponent<Animator>());
        });
        var walk = actor.GetComponent<Animator>();
        Make<Patrol>("Patrol", p =>
        {
            Set(p, "_actor", actor);
            // One state: walk to the shop at x = 10, then wait 0.5 s.
            Set(p, "States", new[] { new Patrol.State { CurrentType = Patrol.State.Type.Loc, Loc = shop, WaitTime = 0.5f } });
        });
        Host.Frame();
        // After the first frame the actor is walking and faces right, since the shop lies at a
        // greater x.
        Assert.True(walk.GetBool("Walk"));
        Assert.True(actor.transform.localScale.x > 0);
        Assert.True(Host.RunUntil(() => !walk.GetBool("Walk"), 5));
        // The stop point is checked within a range rather than exactly, because the actor moves by
        // its speed of 4 times each frame's delta.
        Assert.InRange(actor.transform.position.x, 8, 11);
        // Once the 0.5 s wait is over, the patrol must start walking again within a second.
        Assert.True(Host.RunUntil(() => walk.GetBool("Walk"), 1));

        actor.MoveTo(-10);
        // A target at a lower x flips localScale.x negative so the actor faces left.
        Assert.True(actor.transform.localScale.x < 0);
        Assert.True(Host.RunUntil(() => !walk.GetBool("Walk"), 10));
        Assert.InRange(actor.transform.position.x, -12, -9);
    }

    [Fact]
    public void ParallaxLayersMoveAgainstTheTargetWithinTheirLimits()
    {
        var target = new GameObject("Camera").transform;
        var hills = Make<PerspectiveObj>("Hills", p => { p.Target = target; p.MyTransform = p.transform; p.Ratio = 0.5f; });
        var sky = Make<PerspectiveObj_Fix>("Sky", p =>
        {
            p.Target = target; p.MyTransform = p.transform; p.Ratio = 0.5f; p.MinX = 2; p.MaxX = 8;
            p.transform.position = new Vector3(5, 0, 0);
        });
        var layer = new GameObject("Layer").transform;
        layer.position = new Vector3(100, 0, 0);
        var trees = Make<PerspectiveObj_FixLocal>("Trees", p =>
        {
            p.transform.SetParent(layer, false);
            p.Target = target; p.MyTransform = p.transform; p.Ratio = 0.5f; p.MinX = -3; p.MaxX = 3;
        });
        Host.Frame();
        // Sky starts at 7.5 with the target at 0. Each unit the target moves shifts a layer by
        // -Ratio = -0.5.
        Assert.Equal(7.5f, sky.transform.position.x, 3);

        target.position = new Vector3(2, 0, 0);
        Host.Frame();
        // Target at 2: hills at -0.5 × 2 = -1, sky at 7.5 - 1 = 6.5, and trees at local -1 under
        // the layer at 100, so 99 in world space.
        Assert.Equal(-1, hills.transform.position.x, 3);
        Assert.Equal(6.5f, sky.transform.position.x, 3);
        Assert.Equal(99, trees.transform.position.x, 3);

        target.position = new Vector3(13, 0, 0);
        Host.Frame();
        // Target at 13: hills go freely to -6.5, sky would reach 1 but is held at MinX 2, and
        // trees would reach local -6.5 but are held at -3, so 97.
        Assert.Equal(-6.5f, hills.transform.position.x, 3);
        Assert.Equal(2, sky.transform.position.x, 3);
        Assert.Equal(97, trees.transform.position.x, 3);
    }

    [Fact]
    public void CamerasFollowWithinBoundsAndLookAtThePlayerInside()
    {
        var player = new GameObject("Player") { tag = "Player" }.AddComponent<BoxCollider2D>();
        var follow = Make<CameraFollow>("Camera", c =>
        {
            c.gameObject.AddComponent<Camera>();
            Set(c, "player", player.transform); Set(c, "offset", new Vector3(0, 1, 0)); Set(c, "minX", 0f); Set(c, "maxX", 100f);
        });
        var cam = follow.GetComponent<Camera>();
        // Half the visible width of the orthographic camera; the edge clamps below are measured
        // from the view's edges.
        float half = cam.orthographicSize * cam.aspect;
        player.transform.position = new Vector3(50, 2, 0);
        Host.Run(3);
        Assert.Equal(50, follow.transform.position.x, 2);
        // The offset adds 1 to the player's y of 2, and z is expected to be -10.
        Assert.Equal(3, follow.transform.position.y, 2);
        Assert.Equal(-10, follow.transform.position.z, 2);
        player.transform.position = new Vector3(-20, 2, 0);
        Host.Run(3);
        // With the player at -20 the view's left edge stops at minX 0, so the centre sits at half;
        // at 200 the right edge stops at maxX 100.
        Assert.Equal(half, follow.transform.position.x, 2);
        player.transform.position = new Vector3(200, 2, 0);
        Host.Run(3);
        Assert.Equal(100 - half, follow.transform.position.x, 2);

        var head = new GameObject("Head").transform;
        var light = new GameObject("Light").AddComponent<Animator>();
        var look = Make<CCam>("SecurityCam", c =>
        {
            Set(c, "_cam", head); Set(c, "_fake", new GameObject("Fake").transform);
            Set(c, "_org", new GameObject("Org").transform); Set(c, "_light", light);
        });
        player.transform.position = new Vector3(10, 0, 10);
        // A collider without the Player tag must not turn the light on or move the head.
        look.SendMessage("OnTriggerEnter2D", new GameObject("Dog").AddComponent<BoxCollider2D>());
        Host.Run(1);
        Assert.False(light.GetBool("Active"));
        Assert.Equal(0, head.forward.x, 3);
        look.SendMessage("OnTriggerEnter2D", player);
        Host.Run(3);
        Assert.True(light.GetBool("Active"));
        // The player at (10, 0, 10) lies at 45° from the head at the origin, so its forward x
        // becomes about 0.707. On exit the head turns back to forward x 0.
        Assert.Equal(0.707f, head.forward.x, 2);
        look.SendMessage("OnTriggerExit2D", player);
        Host.Run(3);
        Assert.False(light.GetBool("Active"));
        Assert.Equal(0, head.forward.x, 2);
    }

    [Fact]
    public void RotatorsTurnOnEnableAndImageEffectNeedsASupportedMaterial()
    {
        var dirt = Make<DirtRandomRotator>("Dirt", d => { Set(d, "minRot", 10f); Set(d, "maxRot", 20f); });
        // The upper bound has 0.01 of slack for float error at the edge of the range.
        Assert.InRange(dirt.transform.eulerAngles.z, 10, 20.01f);

        var circle = Make<CoinCircleRotator>("CoinCircle", c => c.transform.rotation = Quaternion.Euler(0, 0, 90));
        // Enabling resets the 90° starting rotation to 0. Each 0.1 s step then adds 44.5°, so four
        // steps reach 178°.
        Assert.Equal(0, circle.transform.eulerAngles.z, 2);
        Host.Frame(0.1f);
        Assert.Equal(44.5f, circle.transform.eulerAngles.z, 2);
        Host.Run(0.3f, 0.1f);
        Assert.Equal(178, circle.transform.eulerAngles.z, 2);

        var none = Make<AddImageEffectToCamera>("CamA");
        var noShader = Make<AddImageEffectToCamera>("CamB", e => e.material = new Material { shader = null });
        var good = Make<AddImageEffectToCamera>("CamC", e => e.material = new Material());
        Host.Frame();
        Assert.NotNull(good.GetComponent<Camera>());
        // Without a material, or with a material whose shader is null, the effect turns itself
        // off; a material with a shader keeps it on.
        Assert.False(none.enabled || noShader.enabled);
        Assert.True(good.enabled);
    }

    [Fact]
    public void CoinTestKeysFlyCoinsAndTogglePanelAndDesignHelperLogsItsTable()
    {
        // The objects that CoinSystem, CoinVisualizer and TestCoin expect are all created inside
        // Build, so they exist before any of them starts.
        Host.Build(() =>
        {
            new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("Server").AddComponent<ServerSystem>();
            new GameObject("Events").AddComponent<EventCollector>();
            var coins = new GameObject("CoinSystem").AddComponent<CoinSystem>();
            coins.CoinPos = Ui("CoinPos"); coins.CoinBoardTransform = Ui("CoinBoard"); coins.GemBoardTransform = Ui("GemBoard");
            coins.CoinBoardEndTransform = Ui("CoinEnd");
            coins.CoinText = coins.gameObject.AddComponent<Text>(); coins.GemText = new GameObject("Gem").AddComponent<Text>();
            coins.BaseAnimator = coins.gameObject.AddComponent<Animator>(); coins.Sfx = coins.gameObject.AddComponent<AudioSource>();
            coins.DiscountBoard = new GameObject("Discount"); coins.Lerps = new List<CoinSystem.lerpClass>();
            coins.AddNumbers = new CoinSystem_AddNumber[0];
            var visual = new GameObject("CoinVisualizer").AddComponent<CoinVisualizer>();
            visual.MyCanvas = new GameObject("Canvas").AddComponent<Canvas>();
            visual.MyCanvas.gameObject.AddComponent<RectTransform>();
            var coin = new GameObject("Coin").AddComponent<CoinVisualizer_Coin>();
            coin.MyGameObject = coin.gameObject; coin.MyRectTransform = coin.gameObject.AddComponent<RectTransform>();
            coin.MyAudio = coin.gameObject.AddComponent<AudioSource>(); coin.gameObject.SetActive(false);
            visual.Coins = new[] { coin }; visual.SpawnDelay = 0.05f; visual.MoveDuration = 0.3f;
            new GameObject("TestCoin").AddComponent<TestCoin>().TestPoint = Ui("TestPoint");
        });
        Host.Frame();
        var system = CoinSystem.Instance;

        // Z shows the coin panel and X hides it; M starts a coin fly, and the animated coin must
        // become active.
        Press(KeyCode.Z);
        Assert.True(system.IsVisible());
        Press(KeyCode.M);
        Assert.True(Host.RunUntil(() => CoinVisualizer.Instance.Coins[0].gameObject.activeSelf, 1));
        Assert.Equal(1000, system.Coin);
        // Coin is still 1000 when the flying coin appears, and only reaches 1025 later, after the
        // coin has arrived.
        Assert.True(Host.RunUntil(() => system.Coin == 1025, 1));
        Host.Run(1.2f);
        // The extra 1.2 s lets the counting text finish; the expected text uses a thousands
        // separator.
        Assert.Equal("1,025", system.CoinText.text);
        Press(KeyCode.X);
        Assert.False(system.IsVisible());

        // Only the lines logged after this point belong to the table: 73 entries, starting with
        // "6" and ending with "121".
        int before = Host.Log.Count;
        Make<DesignHelper>("Design").SendMessage("Make");
        var table = Host.Log.Skip(before).ToList();
        Assert.Equal(73, table.Count);
        Assert.Equal("6", table[0]);
        Assert.Equal("121", table[72]);
    }

    [Fact]
    public void CoinTestBowsItsCurveSidewaysOffTheLine()
    {
        var test = Make<TestCoin>("TestCoin", t => { t.StartPos = Ui("Start"); t.EndPos = Ui("End"); t.Point = Ui("Point"); t.Width = 10; t.Flow = 0.25f; });
        test.EndPos.position = new Vector3(100, 0, 0);
        test.SendMessage("OnValidate");
        // Start is at the origin and End at x = 100, so a Flow of 0.25 puts the point at x = 25.
        // Width 10 bends it about 1.875 below the line.
        Assert.InRange(test.Point.position.x, 24.99f, 25.01f);
        Assert.InRange(test.Point.position.y, -1.876f, -1.874f);
    }

    /// <summary>
    /// The key is held for one frame and released on the next, so it counts as a single press.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Frame();
        Input.SetKey(key, false);
        Host.Frame();
    }
}
