// E4-E6: conversations, the multi-question menu, cutscenes and story pieces, language.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArabicSupport;
using Conversation;
using GameEvents;
using MultiQuestion;
using Spine.Unity;
using StoryAdditive;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// Each test builds story-scene objects by hand, wiring only the fields the code under test reads,
/// and then drives them with frames, taps and timed runs of the host.
/// </summary>
public class ConversationTests : TestWorld
{
    /// <summary>
    /// The clip is mono with 1000 samples per second, so the sample count equals the length in
    /// milliseconds. For example, Clip(3) has 3000 samples and plays for 3 s.
    /// </summary>
    static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);
    /// <summary>
    /// This sets a field of any visibility by name and returns the object so that calls can be
    /// nested, as the scene setups below do. A misspelt field name makes GetField return null, so
    /// SetValue throws.
    /// </summary>
    static T Set<T>(T o, string field, object value) { o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value); return o; }
    static GameObject Child(Component parent, string name) { var g = new GameObject(name); g.transform.SetParent(parent.transform); return g; }
    /// <summary>
    /// A tap is a press and a release at the origin, each held for one frame. Conversations advance
    /// on it.
    /// </summary>
    static void Tap() { Input.SetMouse(Vector3.zero, true); Host.Frame(); Input.SetMouse(Vector3.zero, false); Host.Frame(); }
    static UnityEvent Calls(UnityAction a) { var e = new UnityEvent(); e.AddListener(a); return e; }

    /// <summary>
    /// The prefab gets a neutral face named Idle and one Happy face. The conversation test checks
    /// the spine animation against these names.
    /// </summary>
    static ConversationAvatar Avatar(string name, Color color = default)
    {
        ConversationAvatar a = null;
        Host.Prefab(name, g =>
        {
            var rect = g.AddComponent<RectTransform>();
            a = g.AddComponent<ConversationAvatar>();
            a.CharacterName = name; a.MyGameObject = g; a.MyRect = rect; a.TextColor = color;
            a.AvatarSpineGraphic = g.AddComponent<SkeletonGraphic>();
            a.NormalFace = new ConversationAvatar.FaceClass { AnimName = "Idle" };
            a.Faces = new List<ConversationAvatar.FaceClass> { new ConversationAvatar.FaceClass { Mode = FaceMode.Happy, AnimName = "Happy" } };
        });
        return a;
    }

    /// <summary>
    /// FaceModeAnim names the face for a line, and an empty string keeps the neutral face.
    /// </summary>
    static ConversationData.Dialogue Line(int avatar, VisionAlign side, string id, string face = "", AudioClip voice = null) =>
        new ConversationData.Dialogue { AvatarIndex = avatar, Vision = side, DialogueID = id, FaceModeAnim = face, AudioClip = voice };

    static ConversationData Talk(ConversationAvatar[] avatars, params ConversationData.Dialogue[] lines)
    {
        var d = ScriptableObject.CreateInstance<ConversationData>();
        d.Avatars = avatars.ToList(); d.Dialogues = lines.ToList();
        return d;
    }
    /// <summary>
    /// This is a one-line talk spoken by Yavar on the right, and its text is the given ID.
    /// </summary>
    static ConversationData Talk(string id) => Talk(new[] { Avatar("Yavar") }, Line(0, VisionAlign.Right, id));

    static ConversationVision Vision(GameObject box, VisionAlign side)
    {
        var v = Child(box.transform, side + "Vision").AddComponent<ConversationVision>();
        v.MyVision = side; v.MyGameObject = v.gameObject;
        v.AvatarParent = Child(v, "Avatar").AddComponent<RectTransform>();
        v.DialogueText = v.gameObject.AddComponent<Text>();
        v.MyAudioSource = v.gameObject.AddComponent<AudioSource>();
        return v;
    }

    /// <summary>The story scene's conversation box and language handler (inspector language English).</summary>
    static ConversationSystem Conversations()
    {
        // The language is set to English, so dialogue IDs are shown as written unless a saved
        // language replaces it.
        Make<LanguageHandler>("Language", l => l.CurrentLanguage = LanguageHandler.Language.English);
        return Make<ConversationSystem>("Conversation", s =>
        {
            s.BaseGameObject = Child(s, "Box");
            s.RightVision = Vision(s.BaseGameObject, VisionAlign.Right);
            s.LeftVision = Vision(s.BaseGameObject, VisionAlign.Left);
            // With a line size of 12, the first test expects "hello there my friend" to break
            // after "hello there", which is 11 characters.
            s.PersianTextLineSize = s.EnglishTextLineSize = 12;
            s.PersianTextLineSizeWithoutAvatar = s.EnglishTextLineSizeWithoutAvatar = 30;
            s.AudioSource = s.gameObject.AddComponent<AudioSource>();
        });
    }

    static BlackPage BlackPage(Component parent)
    {
        var page = Child(parent, "BlackPage").AddComponent<BlackPage>();
        page.BlackObject = Child(page, "Black");
        page.MyAnimator = page.BlackObject.AddComponent<Animator>();
        page.MyAnimator.runtimeAnimatorController = new AnimatorController()
            .On("Show", "OnShowAnimationEnd", 0.5f, true).On("Show", "OnHideAnimationEnd", 0.5f, false);
        page.BlackObject.AddComponent<BlackPageAnimatorHandler>().BlackParent = page;
        return page;
    }

    /// <summary>Core as it stands after its start (kept over loads), with the analytics collector.</summary>
    static Core Core() => Make<Core>("Core", c =>
    {
        // Core is disabled so that its own start does not run, and the fields it would need are
        // set here instead.
        c.enabled = false;
        // Core outlives scene loads, which the E01 test needs across its loads.
        Object.DontDestroyOnLoad(c.gameObject);
        c.BlackPageRefrence = BlackPage(c);
        c.gameObject.AddComponent<EventCollector>();
    });

    /// <summary>Core's managers: main manager, music, message box, episodes.</summary>
    static MainManager Managers() => Make<MainManager>("Managers", m =>
    {
        // Because the managers are under Core, they are kept over scene loads along with it.
        m.transform.SetParent(global::Core.Instance.transform);
        // GamePlay_1 is the only game scene, matching the scene that the E01 test registers.
        m._scenes = new[] { SceneEnum.GamePlay_1 };
        m.BaseAudioMixer = new AudioMixer();
        m.gameObject.AddComponent<Story_Database>().Episodes = new[] { new Story_Database.Episode { Name = "E01", Scene = SceneEnum.Story_City } };
        var music = m.gameObject.AddComponent<MainMusic>();
        music.MyAudioSource = m.gameObject.AddComponent<AudioSource>(); music.ClickAudioSource = m.gameObject.AddComponent<AudioSource>();
        var box = Child(m, "MessageBox").AddComponent<MessageBox>();
        box.MyGameObject = box.gameObject;
        box.UpLineText = box.gameObject.AddComponent<Text>(); box.CenterLineText = Child(box, "Center").AddComponent<Text>(); box.DownLineText = Child(box, "Down").AddComponent<Text>();
        box.OkButtonObj = Child(box, "Ok"); box.YesButtonObj = Child(box, "Yes"); box.NoButtonObj = Child(box, "No");
        // There are three episodes, and the E03 test expects the third, index 2, to be marked
        // done.
        m.gameObject.AddComponent<Episodes>().GameEpisodes = new[] { "E01", "E02", "E03" }.Select(n => new Episodes.Episode { Name = n }).ToArray();
    });

    /// <summary>The story's events and checkpoints: one episode of three checkpoints, recorded in `record`.</summary>
    static void Progress(CheckPointData record)
    {
        Make<EventManager>("Events", e => e.Events = new List<string>());
        // One episode has checkpoints C0 to C2. Tests read StoryData.CurrentCheckPoint to see
        // which ones were reached.
        Make<StoryData>("StoryData", d => d.Episodes = new[] { new StoryData.Episode { Name = "E01", Data = record,
            CheckPoints = Enumerable.Range(0, 3).Select(i => new StoryData.Episode.CheckPoint { Name = "C" + i }).ToList() } });
    }
    static CheckPointData Record()
    {
        var r = ScriptableObject.CreateInstance<CheckPointData>();
        // Recording is on with an empty list, so reached progress is stored in this record.
        r.Recording = true; r.Datas = new List<CheckPointData.CPD>();
        return r;
    }

    /// <summary>The story scene's parts that conversations and cutscenes drive; its own setup (E1) is skipped, as it is without MainManager.</summary>
    static Story_GamePlay Story()
    {
        // Core and the progress objects are made before the story so they exist when it starts.
        Core();
        Progress(Record());
        return Make<Story_GamePlay>("Story", s =>
        {
            s.MyScene = SceneEnum.Story_City;
            s.lastCharacterState = new List<Story_GamePlay.CharacterState>();
            s.CurrentChracterState = Story_GamePlay.CharacterState.Free;
            s._input = s.gameObject.AddComponent<Story_Input>();
            s._input.ControlsAnimator = s.gameObject.AddComponent<Animator>();
            s.EnvironmentAudioMixer = new AudioMixer();
            s.BlackLoading = Child(s, "Loading").AddComponent<Story_BlackLoading>();
            s.BlackLoading.MyGameObject = s.BlackLoading.gameObject;
            s.BlackLoading.LoadingText = s.BlackLoading.gameObject.AddComponent<Text>();
            // The loading screen starts hidden, and cutscenes show it with their messages.
            s.BlackLoading.MyGameObject.SetActive(false);
            s.Ambient = s.gameObject.AddComponent<Story_AmbientSfx>();
            s.Ambient.MyAudioSource = s.gameObject.AddComponent<AudioSource>(); s.Ambient.OtherClips = new[] { Clip(60) };
            s.MyCharacter = Child(s, "Character").AddComponent<Story_CharacterMove>();
            // The character is tagged Player, and the scenery test gives it the collider that
            // triggers react to.
            s.MyCharacter.tag = "Player";
            s.MyCharacter.MyDriver = s.MyCharacter.gameObject.AddComponent<CharacterBase>();
            s.MyCharacter.MyDriver.MyTransform = s.MyCharacter.transform;
            s.MyCharacter.MyDriver.Avatars = new CharacterBase.Avatar[0];
            // Story_ItemArrows reads a private canvas group, so that field is set by reflection.
            Set(s.gameObject.AddComponent<Story_ItemArrows>(), "_canvasGroup", s.gameObject.AddComponent<CanvasGroup>());
            s.gameObject.AddComponent<AdditiveSystem>().BlackLoading = s.BlackLoading;
            // Conversations and additive scenes reach the video player through
            // VideoPlayerSystem.Instance.
            var video = Child(s, "Video").AddComponent<VideoPlayerSystem>();
            video.MyGameObject = video.gameObject; video.MyVideoPlayer = video.gameObject.AddComponent<VideoPlayer>();
        });
    }

    [Fact]
    public void ConversationShowsLinesOnBothSidesThenEnds()
    {
        var story = Story();
        var talk = Conversations();
        var voice = Clip(3);
        var data = Talk(new[] { Avatar("Yavar"), Avatar("Kia", Color.red) },
            Line(0, VisionAlign.Right, "hello there my friend", " HAPPY", voice), Line(0, VisionAlign.Right, "again"), Line(1, VisionAlign.Left, "bye"));
        // A 1 s start sound plays before the first line, so the boxes stay hidden until the 1.1 s
        // run below.
        data.IsStartWithCustomSound = true; data.StartSound = Clip(1);
        string[] names = null; int ended = 0; bool? result = null;
        talk.OnStartConversationEvent += n => names = n;
        talk.OnEndConversationEvent += () => ended++;
        Host.Frame();

        talk.PlayConversation(data, r => result = r);
        Assert.Equal(new[] { "Yavar", "Kia" }, names);
        Assert.False(story.CanMove);
        Assert.True(talk.AudioSource.isPlaying);
        Assert.False(talk.RightVision.MyGameObject.activeSelf);
        Host.Run(1.1f);
        var right = talk.RightVision;
        var yavar = right.AvatarParent.GetComponentInChildren<ConversationAvatar>();
        Assert.Equal("Yavar", yavar.CharacterName);
        // The face " HAPPY", with a leading space and capitals, is expected to select the Happy
        // face.
        Assert.Equal("Happy", yavar.AvatarSpineGraphic.AnimationState.GetCurrent(0).Animation.Name);
        Assert.Equal("hello there\nmy friend", right.DialogueText.text);
        Assert.True(right.MyAudioSource.isPlaying && right.MyAudioSource.clip == voice);

        Tap();
        Assert.Equal("again", right.DialogueText.text);
        Assert.True(yavar.MyGameObject.activeInHierarchy);
        // A line without a face goes back to Idle, and the previous voice stops.
        Assert.Equal("Idle", yavar.AvatarSpineGraphic.AnimationState.GetCurrent(0).Animation.Name);
        Assert.False(right.MyAudioSource.isPlaying);

        Tap();
        // When the speaker moves to the left, the right box is hidden.
        Assert.False(right.MyGameObject.activeSelf);
        Assert.Equal("bye", talk.LeftVision.DialogueText.text);
        // Kia's line takes the red text colour given to that avatar.
        Assert.Equal(Color.red, talk.LeftVision.DialogueText.color);
        Assert.Equal("Kia", talk.LeftVision.AvatarParent.GetComponentInChildren<ConversationAvatar>().CharacterName);
        // The callback fires only after the last line.
        Assert.Null(result);

        Tap();
        Assert.True(result);
        Assert.Equal(1, ended);
        Assert.False(talk.BaseGameObject.activeSelf);
        // The avatar object has been destroyed, and a destroyed Unity object tests as false.
        Assert.False(yavar);
        Assert.True(story.CanMove);
        Assert.False(story._input.IsHide);
    }

    [Fact]
    public void SecondConversationIsRefusedWhileOnePlaysAndMayFollowFromItsEnd()
    {
        Story();
        var talk = Conversations();
        Host.Frame();
        var results = new List<string>();
        // The first talk's callback starts another talk, so a conversation may begin from inside
        // the end of the one before it.
        talk.PlayConversation(Talk("first"), r => { results.Add("first " + r); talk.PlayConversation(Talk("next"), r2 => results.Add("next " + r2)); });
        // A request made while a talk is playing is refused at once with false.
        talk.PlayConversation(Talk("second"), r => results.Add("second " + r));
        Assert.Equal(new[] { "second False" }, results);
        Assert.Equal("first", talk.RightVision.DialogueText.text);

        Tap();
        Assert.Equal("next", talk.RightVision.DialogueText.text);
        Tap();
        // The results come in this order: the refusal, then first ends and hands over to next,
        // then next ends.
        Assert.Equal(new[] { "second False", "first True", "next True" }, results);
        Assert.False(talk.BaseGameObject.activeSelf);
        Assert.True(Story_GamePlay.Instance.CanMove);
    }

    static MultiQuestionSystem Questions()
    {
        UI_MultiQuestion_Button button = null;
        Host.Prefab("QuestionButton", g =>
        {
            var rect = g.AddComponent<RectTransform>();
            button = g.AddComponent<UI_MultiQuestion_Button>();
            button.MyGameObject = g; button.MyRectTransform = rect;
            button.MyText = g.AddComponent<Text>(); button.MyButton = g.AddComponent<Button>(); button.MyAnimator = g.AddComponent<Animator>();
        });
        return Make<MultiQuestionSystem>("Questions", m =>
        {
            m.MyGameObject = Child(m, "Menu");
            m.MyGameObject.SetActive(false);
            m.ParentOfButtonsRect = Child(m.MyGameObject.transform, "Buttons").AddComponent<RectTransform>();
            m.Prefab = button;
        });
    }

    static MultiQuestionData Menu(params string[] questions)
    {
        var d = ScriptableObject.CreateInstance<MultiQuestionData>();
        // WithCloseQuestions adds a closing "..." button after the questions.
        d.ID = "intro"; d.WithCloseQuestions = true;
        d.Questions = questions.Select(q => new MultiQuestionData.Question { QuestionTitleCode = q, Data = Talk(q + " answer") }).ToList();
        d.MakeID();
        return d;
    }

    [Fact]
    public void MultiQuestionMenuPlaysUnaskedQuestionsUntilClosed()
    {
        var story = Story();
        var talk = Conversations();
        var menu = Questions();
        Host.Frame();
        var data = Menu("who", "where", "why");
        // Questions marked as used are shown but cannot be clicked.
        data.Questions[0].Used = true;
        var results = new List<bool>();

        menu.PlayMultiQuestion(data, results.Add);
        Assert.True(menu.MyGameObject.activeSelf);
        Assert.False(story.CanMove);
        Assert.Equal(new[] { "who", "where", "why", "..." }, menu.Buttons.Select(b => b.MyText.text));
        Assert.Equal(new[] { false, true, true, true }, menu.Buttons.Select(b => b.MyButton.interactable));
        // The used question's button does nothing, and no conversation opens.
        menu.Buttons[0].OnClick();
        Assert.False(talk.BaseGameObject.activeSelf);

        menu.Buttons[1].OnClick();
        Assert.Equal("where answer", talk.RightVision.DialogueText.text);
        Tap();
        // After its answer ends, the question is marked used and the menu comes back with that
        // button disabled.
        Assert.True(data.Questions[1].Used);
        Assert.True(menu.MyGameObject.activeSelf);
        Assert.Equal(new[] { false, false, true, true }, menu.Buttons.Select(b => b.MyButton.interactable));

        menu.Buttons[3].OnClick();
        // Closing reports false to the caller, gives the menu back and frees the character.
        Assert.Equal(new[] { false }, results);
        Assert.False(menu.MyGameObject.activeSelf);
        Assert.True(story.CanMove);
    }

    [Fact]
    public void CloseButtonWithNoQuestionLeftClosesOnce()
    {
        var story = Story();
        Conversations();
        var menu = Questions();
        Host.Frame();
        var data = Menu("who");
        data.Questions[0].Used = true;
        int ended = 0;
        var results = new List<bool>();
        menu.OnEndMultiQuestion += () => ended++;
        // The character is frozen before the menu opens, and the test expects it to stay frozen
        // after closing.
        story.FreezeCharacter();

        menu.PlayMultiQuestion(data, results.Add);
        // With every question used, index 1 is the close button. It reports true once and raises
        // the end event once.
        menu.Buttons[1].OnClick();
        Assert.Equal(new[] { true }, results);
        Assert.Equal(1, ended);
        Assert.False(story.CanMove);
    }

    [Fact]
    public void SavedLanguageIsRestoredAndPersianIsShapedRightToLeft()
    {
        Story();
        Conversations();
        Host.Frame();
        Assert.True(LanguageHandler.Instance.FirstTimeInitLanguage);
        LanguageHandler.Instance.ChangeLangauge(LanguageHandler.Language.Persian);

        // Host.Reset rebuilds the world, and the test expects the saved Persian choice to outlive
        // it.
        Host.Reset();
        Story();
        var talk = Conversations();
        var told = new List<LanguageHandler.Language>();
        LanguageHandler.Instance.OnChangeLanguage += told.Add;
        Host.Frame();
        Assert.False(LanguageHandler.Instance.FirstTimeInitLanguage);
        // On start, the restored language is announced once.
        Assert.Equal(new[] { LanguageHandler.Language.Persian }, told);
        var persian = LanguageHandler.Instance.GetTranslatedText("سلام دوست");
        // Persian text needs right-to-left shaping and right alignment.
        Assert.True(persian.RTLRequired && persian.IsAlignRight);
        talk.PlayConversation(Talk("سلام دوست"));
        Assert.Equal(ArabicFixer.Fix("سلام دوست"), talk.RightVision.DialogueText.text);
        Assert.NotEqual("سلام دوست", talk.RightVision.DialogueText.text);

        LanguageHandler.Instance.ChangeLangauge(LanguageHandler.Language.English);
        var english = LanguageHandler.Instance.GetTranslatedText("Hello");
        Assert.False(english.RTLRequired || english.IsAlignRight);
        Assert.Equal("Hello", english.Text);
        Assert.Equal(LanguageHandler.Language.English, told.Last());
    }

    [Fact]
    public void C00PlaysItsTwoScenesThenShowsTheCityAndFreesThePlayer()
    {
        var story = Story();
        AdditiveBase shown = null;
        // Each registered scene adds an AdditiveBase named after it, and the latest one is kept in
        // `shown`.
        foreach (var n in new[] { "C00_A", "C00_B" }) Host.RegisterScene(n, () => shown = new GameObject(n).AddComponent<AdditiveBase>());
        var c00 = Make<C00>("C00", c =>
        {
            c.StartEvent = "c00_start"; c.EndEvent = "c00_end"; c.EndEvent2 = "c00_city";
            c.First = new C00.Cutscene { Name = "C00_A", StartMessage = "one", EndMessage = "two" };
            c.Second = new C00.Cutscene { Name = "C00_B", StartMessage = "three", EndMessage = "four" };
            c.BlackPage = Child(c, "Black"); c.Cam = Child(c, "Cam");
        });
        Host.Frame();

        c00.Play();
        Assert.True(EventManager.Instance.IsExistEvent("c00_start"));
        // The cutscene's start message goes to the loading screen while its scene loads.
        Assert.Equal("one", story.BlackLoading.LoadingText.text);
        Assert.True(Host.RunUntil(() => shown, 3));
        Host.Frame();
        Assert.False(story.BlackLoading.MyGameObject.activeSelf || story.CanMove);
        var first = shown;
        // Ending the first scene shows its end message and then loads the second scene.
        shown.End();
        Assert.Equal("two", story.BlackLoading.LoadingText.text);
        Assert.True(Host.RunUntil(() => shown && shown.name == "C00_B", 5));
        // The first scene's object is gone before the second one plays.
        Assert.False(first);
        Host.Frame();
        shown.End();
        // After both scenes, the camera object comes back and the end event is added, while the
        // character stays held.
        Assert.True(Host.RunUntil(() => c00.Cam.activeSelf, 3));
        Assert.True(EventManager.Instance.IsExistEvent("c00_end"));
        Assert.False(c00.BlackPage.activeSelf);
        Assert.False(story.CanMove);

        // After a further 20 s, the city event is added and the character is free again.
        Host.Run(20.1f);
        Assert.False(c00.Cam.activeSelf);
        Assert.True(EventManager.Instance.IsExistEvent("c00_city"));
        Assert.True(story.CanMove);
    }

    [Fact]
    public void BasementSceneTalksPlaysItsVideoAndGoesToThePrison()
    {
        var story = Story();
        var talk = Conversations();
        Host.Frame();
        GameObject before = null, after = null;
        var clip = new VideoClip { name = "Basement", length = 5 };
        Host.RegisterScene("E03_Story_Zirzamin", () =>
        {
            var b = new GameObject("Basement").AddComponent<E03_Story_Zirzamin>();
            before = Child(b, "Before"); after = Child(b, "After");
            // The nested Set calls wire the objects for before and after the clip, and the clip
            // itself, into private fields.
            Set(Set(Set(b, "_beforeClipObjs", new[] { before }), "_afterClipObjs", new[] { after }), "_clip", clip);
            Set(Set(Set(b, "_startCon", Talk("start")), "_endCon", Talk("end")), "_endEvent", "basement_done");
        });
        Host.RegisterScene("E03_Story_Zendan", () => { });

        // The basement's start talk is expected within 3 s, with only the objects for before the
        // clip shown.
        story.PlayAdditive("E03_Story_Zirzamin", "", "", null);
        Assert.True(Host.RunUntil(() => talk.RightVision.DialogueText.text == "start", 3));
        Assert.True(before.activeSelf && !after.activeSelf);
        // Ending the start talk starts the 5 s clip.
        Tap();
        var video = VideoPlayerSystem.Instance;
        Assert.True(video.MyVideoPlayer.isPlaying);
        Assert.Same(clip, video.MyVideoPlayer.clip);
        // A tap during the video does not end it.
        Tap();
        Assert.True(video.MyGameObject.activeSelf);
        // The test allows 6 s for the 5 s clip to end, hide the player, switch to the objects for
        // after the clip and open the end talk.
        Assert.True(Host.RunUntil(() => talk.RightVision.DialogueText.text == "end", 6));
        Assert.False(video.MyGameObject.activeSelf);
        Assert.True(after.activeSelf && !before.activeSelf);

        Tap();
        Assert.True(EventManager.Instance.IsExistEvent("basement_done"));
        // The end talk adds the end event, reaches the first checkpoint and then loads the prison
        // scene.
        Assert.Equal(1, StoryData.Instance.CurrentCheckPoint);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "E03_Story_Zendan", 2));
    }

    [Fact]
    public void E01StartMessageReachesItsCheckpointAfterTheMarketGame()
    {
        Core();
        Managers();
        var record = Record();
        E01_StartMessage start = null;
        Gameplay market = null;
        // Each load of Story_City makes its progress objects again over the same record, so
        // reached checkpoints survive the trip to the market game.
        Host.RegisterScene("Story_City", () => { Progress(record); start = Make<E01_StartMessage>("E01", e => { e.StartEvent = "market_asked"; e.EndEvent = "market_done"; }); });
        Host.RegisterScene("GamePlay_1", () => (market = new GameObject("Market").AddComponent<Gameplay>()).MyScene = SceneEnum.GamePlay_1);
        SceneManager.LoadScene("Story_City");
        Host.Run(0.1f);
        EventManager.Instance.AddEvent("market_asked");
        // The test starts with the ask event already added and one checkpoint reached.
        StoryData.Instance.ReachCheckPoint();

        start.OnPlayMarketClick();
        Assert.True(Host.RunUntil(() => market, 2));
        Host.Run(1);
        Assert.True(MainManager.Instance.MarketGamePlayed);
        market.LoadMainMenu();
        // Back in Story_City, the new E01 adds market_done, reaches checkpoint 2 and clears
        // MarketGamePlayed.
        Assert.True(Host.RunUntil(() => start && EventManager.Instance.IsExistEvent("market_done"), 2));
        Assert.Equal(2, StoryData.Instance.CurrentCheckPoint);
        Assert.False(MainManager.Instance.MarketGamePlayed);
    }

    [Fact]
    public void E03EndsTheStoryWithItsMessageThenOpensTheEpisodes()
    {
        var story = Story();
        var talk = Conversations();
        Host.Frame();
        Managers();
        Host.RegisterScene("Menu", () => { });
        var c15 = Make<E03_C15>("C15", c => Set(Set(Set(c, "_data", Talk("bye")), "_endEvent", "e03_end"), "_animator", c.gameObject.AddComponent<Animator>()));

        c15.OnEnter();
        // Entering C15 sets Move on its animator and starts the talk, with the character held.
        Assert.True(c15.GetComponent<Animator>().GetBool("Move"));
        Assert.False(story.CanMove);
        Tap();
        Assert.True(EventManager.Instance.IsExistEvent("e03_end"));
        Assert.Equal(1, StoryData.Instance.CurrentCheckPoint);
        // Ending the talk adds e03_end, reaches a checkpoint, marks the third episode done and
        // opens the message box.
        Assert.True(Episodes.Instance.GameEpisodes[2].IsDone);
        Assert.True(MessageBox.Instance.MyGameObject.activeSelf);
        Assert.True(story.CanMove);
        // OK loads Menu with GoToEpisodes set.
        MessageBox.Instance.OnOkClick();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 2));
        Assert.True(MainManager.Instance.GoToEpisodes);
    }

    [Fact]
    public void StoryPiecesPlayThenAddTheirEvents()
    {
        var story = Story();
        var talk = Conversations();
        Host.Frame();
        InteractivePoint Point(Component c, UnityAction play)
        {
            var p = c.gameObject.AddComponent<InteractivePoint>();
            p.MyTransform = p.transform;
            // Each story piece is started by a custom job on an interactive point, which calls the
            // given play method.
            p.Jobs = new List<InteractivePoint.Job> { new InteractivePoint.Job { Type = InteractivePoint.JobType.Custom, SuccesfullEndEvent = Calls(play) } };
            return p;
        }
        // A piece counts as done once its event exists and the character can move again.
        bool Done(string e) => EventManager.Instance.IsExistEvent(e) && story.CanMove;

        var c19 = Make<E02_C19>("C19", c => { c.EndEvent = "door_open"; c.Dust = c.gameObject.AddComponent<ParticleSystem>(); c.Door = Child(c, "Door"); c.IP = Point(c, c.Play); });
        c19.IP.OnClick();
        Assert.False(c19.Door.activeSelf || c19.IP.enabled || story.CanMove);
        // The door piece takes between 1.9 s and 2.1 s before its event is added.
        Host.Run(1.9f);
        Assert.False(Done("door_open"));
        Host.Run(0.2f);
        Assert.True(Done("door_open"));

        var c33 = Make<E02_C33>("C33", c => { c.Event = "radio_heard"; c.Audio = c.gameObject.AddComponent<AudioSource>(); c.Audio.clip = Clip(3); c.Point = Point(c, c.OnPlay); });
        c33.Point.OnClick();
        Assert.True(c33.Audio.isPlaying);
        // The radio event comes after the 3 s clip ends, not before.
        Host.Run(2.9f);
        Assert.False(Done("radio_heard"));
        Host.Run(0.2f);
        Assert.True(Done("radio_heard"));

        var c35 = Make<E02_C35>("C35", c => { c.EndEvent = "gun_drawn"; c.C01 = Talk("stop"); c.C02 = Talk("hands up"); c._gunAnimator = c.gameObject.AddComponent<Animator>(); c._yavarAnimator = Child(c, "Yavar").AddComponent<Animator>(); c.Point = Point(c, c.OnPlay); });
        c35.Point.OnClick();
        Assert.Equal("stop", talk.RightVision.DialogueText.text);
        Tap();
        Assert.True(c35._gunAnimator.GetBool("Gun") && c35._yavarAnimator.GetBool("Sad"));
        // After the first talk, the gun and sad animations run, and the second talk opens after a
        // delay of less than 1.1 s.
        Host.Run(1.1f);
        Assert.Equal("hands up", talk.RightVision.DialogueText.text);
        Assert.False(story.CanMove);
        Tap();
        Assert.True(Done("gun_drawn"));

        var c21 = Make<C21>("C21", c => Set(Set(c, "_audio", c.gameObject.AddComponent<AudioSource>()), "_playEvent", "c21"));
        c21.OnEnter();
        c21.OnEnter();
        // Entering C21 twice adds its event only once.
        Assert.Single(EventManager.Instance.Events, "c21");
        var hint = Make<RunHint>("RunHint", h => Set(Set(h, "_obj", Child(h, "Hint")), "_endEvent", "run_learnt"));
        Host.Frame();
        // The hint object is the RunHint's first child, and it is hidden on start.
        var shown = hint.transform.GetChild(0).gameObject;
        Assert.False(shown.activeSelf);
        hint.Active();
        Assert.True(shown.activeSelf);
        // The hint stays up for less than 5.1 s, and then its end event is added.
        Host.Run(5.1f);
        Assert.False(shown.activeSelf);
        Assert.True(Done("run_learnt"));
    }

    [Fact]
    public void PassersAndCarsCrossTheStreetOneAtATime()
    {
        var story = Story();
        var passers = Make<Story_Passers>("Passers", p =>
        {
            p.Left = -10; p.Right = 10;
            // Each of the two passers walks 20 units between -10 and 10 at 4 units/s, so a
            // crossing takes 5 s.
            p.Passers = Enumerable.Range(0, 2).Select(i => Child(p, "P" + i)).Select(g => new Story_Passers.Passer { _gameObject = g, _trasnform = g.transform, _walkSpeed = 4, NormalRight = 1 }).ToArray();
        });
        var cars = Make<Story_MovingCars>("Cars", c =>
        {
            // Min and Max are both 1, and the car is at speed 10 with a 1 s sound clip.
            c.Left = -10; c.Right = 10; c.Min = c.Max = 1; c.DistanceBeforeCameraPlay = 3;
            c._sourceSfx = c.gameObject.AddComponent<AudioSource>(); c._sourceSfx.clip = Clip(1);
            var g = Child(c, "Car");
            c.MovingCars = new[] { new Story_MovingCars.CityCar { _gameObject = g, _trasnform = g.transform, _walkSpeed = 10, NormalRight = 1 } };
        });
        Host.Frame();
        // Only one passer is out at a time.
        var walker = passers.Passers.Single(x => x._gameObject.activeSelf)._trasnform;
        var car = cars.MovingCars[0]._gameObject;
        float from = 10 * System.Math.Sign(walker.localPosition.x);
        // The walker starts at one edge, and after the first frame it is within 2% of it.
        Assert.InRange(walker.localPosition.x / from, 0.98f, 1);
        // The walker faces away from its starting side, which is the way it walks.
        Assert.Equal(-System.Math.Sign(from), System.Math.Sign(walker.localScale.x));
        Assert.False(cars._sourceSfx.isPlaying);

        Host.Run(0.9f);
        Assert.True(cars._sourceSfx.isPlaying);
        Host.Run(1.2f);
        Assert.False(car.activeSelf);
        Host.Run(0.4f);
        // After 2.5 s, the walker has covered 10 units and is at the centre.
        Assert.InRange(walker.localPosition.x, -0.5f, 0.5f);
        Host.Run(0.3f);
        Assert.False(car.activeSelf);
        Host.Run(0.4f);
        Assert.True(car.activeSelf);

        Host.Run(2.1f);
        // After about 5.3 s in total, the walker has passed the far edge, is hidden, and the other
        // passer is out.
        Assert.Equal(-from, walker.localPosition.x);
        Assert.False(walker.gameObject.activeSelf);
        Assert.Single(passers.Passers, x => x._gameObject.activeSelf);
    }

    [Fact]
    public void SceneryAnswersThePlayer()
    {
        var story = Story();
        var player = story.MyCharacter.gameObject.AddComponent<BoxCollider2D>();
        var stranger = new GameObject("Cat").AddComponent<BoxCollider2D>();
        // The NPC stands at x 5 and faces the character, turning when the character passes it.
        var npc = Make<Story_NPC>("Npc", n => { n.MyTransform = n.transform; n.transform.position = new Vector3(5, 0, 0); n.InUpdate = true; });
        var light = Make<Story.Light>("Light", l => Set(l, "_animator", l.gameObject.AddComponent<Animator>()));
        var front = Make<Story_FrontObjects>("Front", f => Set(f, "_animator", f.gameObject.AddComponent<Animator>()));
        var rain = Make<Story_SideWalk>("SideWalk", w => Set(w, "_rainDrops", Child(w, "Rain"))).transform.GetChild(0).gameObject;
        var locator = Make<Story_CarLocator>("Locator", l =>
        {
            l._cam = Child(l, "Camera").AddComponent<Camera>();
            l._canvasRect = Child(l, "Canvas").AddComponent<RectTransform>(); l._canvasRect.sizeDelta = new Vector2(1920, 1080);
            l.Arrow = Child(l, "Arrow").AddComponent<RectTransform>();
            l.Car = Child(l, "Car").transform; l.Car.position = new Vector3(30, 0, 0);
            l._animator = l.gameObject.AddComponent<Animator>();
        });
        GameObject[] parts = null;
        AudioSource newSfx = null;
        var mask = Make<TimeMask>("TimeMask", m =>
        {
            parts = new[] { "_pastTitleObj", "_futureTitleObj", "_pastIOs", "_futureIOs" }.Select(f => { var g = Child(m, f); Set(m, f, g); return g; }).ToArray();
            Set(Set(Set(m, "_animator", m.gameObject.AddComponent<Animator>()), "_oldSfX", m.gameObject.AddComponent<AudioSource>()), "_newSfx", (newSfx = Child(m, "New").AddComponent<AudioSource>()));
            newSfx.clip = Clip(1);
        });
        Host.Frame();
        Assert.False(rain.activeSelf);
        Assert.Equal(-1, npc.transform.localScale.x);
        story.MyCharacter.transform.position = new Vector3(8, 0, 0);
        Host.Frame();
        Assert.Equal(1, npc.transform.localScale.x);

        // A trigger from any collider other than the character's is ignored. The light hides and
        // the front objects fade while the character is inside.
        foreach (var x in new Component[] { light, front }) { x.SendMessage("OnTriggerEnter2D", stranger); x.SendMessage("OnTriggerEnter2D", player); }
        Assert.False(light.GetComponent<Animator>().GetBool("Show"));
        Assert.True(front.GetComponent<Animator>().GetBool("Fade"));
        foreach (var x in new Component[] { light, front }) x.SendMessage("OnTriggerExit2D", player);
        Assert.True(light.GetComponent<Animator>().GetBool("Show"));
        Assert.False(front.GetComponent<Animator>().GetBool("Fade"));

        Assert.False(locator._animator.GetBool("Hide"));
        // With the car off screen at x 30 on a 1920 by 1080 canvas, the arrow is expected at (910,
        // 100).
        Assert.Equal(new Vector2(910, 100), locator.Arrow.anchoredPosition);
        locator.Car.position = new Vector3(2, 0, 0);
        Host.Frame();
        // With the car at x 2, the locator hides its arrow.
        Assert.True(locator._animator.GetBool("Hide"));

        bool? past = null;
        mask.OnChange += p => past = p;
        // The mask starts in the present: the past title and the future points are off, and the
        // future title and the past points are on.
        Assert.Equal(new[] { true, false, false, true }, parts.Select(g => g.activeSelf));
        mask.Switch();
        mask.PlaySfx();
        // Switch turns to the past, tells listeners true and sets Big, and PlaySfx starts the new
        // clip.
        Assert.True(past == true && mask.IsPast && mask.GetComponent<Animator>().GetBool("Big"));
        Assert.Equal(new[] { false, true, true, false }, parts.Select(g => g.activeSelf));
        Assert.True(newSfx.isPlaying);
    }
}
