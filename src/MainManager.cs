/*
 * Holds game-wide state behind a static Instance set in Awake. Player flags and counters are kept
 * in PlayerPrefs, and purchase flags through UserData. It loads scenes for the market game, story
 * episodes and the menu, and applies the mute settings to an AudioMixer at Start. It also opens
 * the rating page for whichever store InAppPurchases reports, and forwards coin spending and
 * earning to CoinSystem.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;
using UnityEngine.Audio;

public class MainManager : MonoBehaviour
{
    [Header("Ads")] 
    public float AdReward_LastTime;
    public float AdReward_Delay;
    public int AdReward_Reward = 100;
    public float AdForce_LastTime;
    public float AdForce_Delay;
    public int AdForce_Reward = 50;
    public bool ManualCanPlayAds;

    #region MainFields

    /// <summary>
    /// Overwritten by every Awake, so the most recently woken MainManager becomes Instance.
    /// </summary>
    private static MainManager _refrence;

    public static MainManager Instance
    {
        get
        {
            return _refrence;
        }
    }
    #endregion

    /// <summary>
    /// PlayMarketGame picks one of these uniformly; the int Random.Range excludes its upper bound.
    /// An empty array makes the index 0 throw.
    /// </summary>
    public SceneEnum[] _scenes;
    public bool MarketGamePlayed;
    /// <summary>
    /// OnPlayedMarketGame sets MarketGamePlayed only after SetEventForEndMarketGame has set this.
    /// </summary>
    bool checkStartMarketGame;
    public int CurrentStoryEpisode;
    public bool GoToEpisodes;
    public AudioMixer BaseAudioMixer;

    #region User

    /// <summary>
    /// Stored as 1 or 0, and any other stored value reads as false.
    /// </summary>
    bool autoWorker {
        get {
            return PlayerPrefs.GetInt("autoWorker") == 1;
        }
        set {
            if (value)
                PlayerPrefs.SetInt("autoWorker", 1);
            else
                PlayerPrefs.SetInt("autoWorker", 0);
        }
    }

    #endregion

    void Awake()
    {
        _refrence = this;
    }

    void Start()
    {
        RefreshAudioMixer();
    }

    #region TutorialPlayed
    /// <summary>
    /// Marks the tutorial done and immediately starts a market game.
    /// </summary>
    public void TutorialEnd()
    {
        TutorialPlayed = true;
        PlayMarketGame();
    }
    
    public bool TutorialPlayed
    {
        get
        {
            // A missing key reads as 0, which means false.
            return PlayerPrefs.GetInt("TutorialPlayed") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("TutorialPlayed", value ? 1 : 0);
        }
    }
    #endregion
    
    public bool IsShowIntro {
    get {
            return PlayerPrefs.GetInt("IsShowIntro") == 1;
        }
        set {
            PlayerPrefs.SetInt("IsShowIntro", value ? 1 : 0);
        }
    }

    public bool IsFaramarzEnded {
        get {
            return PlayerPrefs.GetInt("IsFaramarzEnded") == 1;
        }
        set {
            PlayerPrefs.SetInt("IsFaramarzEnded", value ? 1 : 0);
        }
    }

    public int MarketPlayingCount {
        get {
            return PlayerPrefs.GetInt("MarketPlayingCount");
        }
        set {
            PlayerPrefs.SetInt("MarketPlayingCount", value);
        }
    }

    #region MarketGame
    
    public void PlayMarketGame()
    {
        // The count starts at 0 and grows by one with each market game.
        MarketPlayingCount++;
        Scenes.Load(_scenes[Random.Range(0, _scenes.Length)],true);
    }

    public void SetEventForEndMarketGame()
    {
        checkStartMarketGame = true;
    }

    public void OnPlayedMarketGame()
    {
        if (checkStartMarketGame)
        {
            MarketGamePlayed = true;
        }
    }

    #endregion

    #region Episodes
    
    public void SetStoryEpisode(int c)
    {
        CurrentStoryEpisode = c;
    }

    public void PlayStory()
    {
        // CurrentStoryEpisode, set through SetStoryEpisode, must be a valid index into Episodes.
        // Car audio is unmuted on entering a story.
        Scenes.Load(Story_Database.Instance.Episodes[CurrentStoryEpisode].Scene, true);
        UnMuteCars();
    }

    public void GoToMenu_SelectEpisode()
    {
        GoToEpisodes = true;
        Scenes.Load(SceneEnum.Menu, true);
    }

    #endregion

    //Native - CafbBazaar - rating
    public void OpenRateWindow()
    {
        // For CafeBazaar, builds an Android EDIT intent on the rate page URI and starts it from
        // Unity's current activity through JNI, which needs an Android player. For Myket, opens
        // the rate page URL. Other stores do nothing.
        switch (InAppPurchases.Instance.Store)
        {
            case InAppPurchases.Stores.CafeBazaar:
                AndroidJavaClass intentClass = null;
                intentClass = new AndroidJavaClass("android.content.Intent");

                AndroidJavaObject dataUri = null;
                dataUri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse",NecessaryInfo.Instance.CafeBazaarRatePageUrl );
            
                AndroidJavaObject intentObject;
                intentObject = new AndroidJavaObject("android.content.Intent", "android.intent.action.EDIT", dataUri);

                AndroidJavaClass unity = new AndroidJavaClass
                                        ("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>
                                                ("currentActivity");

                currentActivity.Call("startActivity", intentObject);
                break;
            
            case InAppPurchases.Stores.Myket:
                Application.OpenURL(NecessaryInfo.Instance.MyketRatePageUrl);
                break;
        }
    }

    public string GetStoreURL()
    {
        switch (InAppPurchases.Instance.Store)
        {
            case InAppPurchases.Stores.CafeBazaar:
                return NecessaryInfo.Instance.CafeBazaarLink;
            
            case InAppPurchases.Stores.Myket:
                return NecessaryInfo.Instance.MyketLink;
            default:
                // Any store other than the two listed gets an empty string.
                return "";
        }
    }

    #region Menu

    public bool AudioVolume_Musics_Mute {
        get {
            return PlayerPrefs.GetInt("AudioVolume_Musics_Mute", 0) == 1;
        }
        set {
            PlayerPrefs.SetInt("AudioVolume_Musics_Mute", value ? 1 : 0);
        }
    }
    
    public bool AudioVolume_Dialogues_Mute {
        get {
            return PlayerPrefs.GetInt("AudioVolume_Dialogues_Mute", 0) == 1;
        }
        set {
            PlayerPrefs.SetInt("AudioVolume_Dialogues_Mute", value ? 1 : 0);
        }
    }

    public void RefreshAudioMixer() {
        // -80 dB mutes the group and 0 dB leaves it at normal level. Music and Dialogue must be
        // exposed mixer parameters, or SetFloat returns false and nothing changes.
        int musicFloat = AudioVolume_Musics_Mute ? -80 : 0;
        BaseAudioMixer.SetFloat ("Music", musicFloat);

        int dialogueFloat = AudioVolume_Dialogues_Mute ? -80 : 0;
        BaseAudioMixer.SetFloat ("Dialogue", dialogueFloat);
    }

    #endregion

    #region Kioo

    public bool GetJavadBuyDone (int index) {
        // Each key is the prefix followed by the index, for example JavadBuyDone1.
        return UserData.GetBool ("JavadBuyDone" + index.ToString (), false);
    }

    public int GetLastJavad () {
        // Returns the highest index from 0 to 2 marked as bought, or -1 if none is. Example: with
        // 0 and 2 bought it returns 2, even though 1 is not.
        int last = -1;
        for (int i = 0; i < 3; i++) {
            if (GetJavadBuyDone (i))
                last = i;
        }
        return last;
    }

    public void SetJavadBuyDone (int index, bool done) {

        UserData.SetBool ("JavadBuyDone" + index.ToString (), done);

    }

    public bool GetFaridBuyDone (int index) {

        return UserData.GetBool ("FaridBuyDone" + index.ToString (), false);
    }

    public void SetFaridBuyDone (int index, bool done) {

        UserData.SetBool ("FaridBuyDone" + index.ToString (), done);
    }

    public int GetLastFarid () {
        // Applies the same rule as GetLastJavad to the Farid flags.
        int last = -1;
        for (int i = 0; i < 3; i++) {
            if (GetFaridBuyDone (i))
                last = i;
        }
        return last;
    }

    #endregion

    #region Mamad

    public void MuteCars () {
        // Uses the same -80 dB mute for the Car parameter; PlayStory reverses it.
        BaseAudioMixer.SetFloat ("Car", -80);
    }
    public void UnMuteCars () {
        BaseAudioMixer.SetFloat ("Car", 0);
    }

    #endregion

    public void UseCoin (int _coin, Action<bool> onResult) {
        // Spending passes true and adding passes false as CoinSystem's second argument; CoinSystem
        // defines what that argument means.
        CoinSystem.Instance.UseCoin (_coin, true, onResult);
    }
    
    public void AddCoin(int _coin)
    {
        CoinSystem.Instance.AddCoin(_coin, false);
    }

    #region User

    public void AutoWorkerTest (bool _bool) {
        // Persists the flag that AutoWorker reads back.
        autoWorker = _bool;
    }

    public bool AutoWorker () {
        return autoWorker;
    }

    #endregion
    

    #region TutorialPlayed

    public bool IsTutorialGamePlayPlayed {
        get {
            // Like the other tutorial flags, this reads as false until it is set.
            return PlayerPrefs.GetInt("IsTutorialGamePlayPlayed") == 1;
        }
        set {
            PlayerPrefs.SetInt("IsTutorialGamePlayPlayed", value ? 1 : 0);
        }
    }
    
    public bool IsTutorialFlyPlayed {
        get {
            return PlayerPrefs.GetInt("IsTutorialFlyPlayed") == 1;
        }
        set {
            PlayerPrefs.SetInt("IsTutorialFlyPlayed", value ? 1 : 0);
        }
    }

    public bool IsTutorialMusicDevicePlayed {
        get {
            return PlayerPrefs.GetInt("IsTutorialMusicDevicePlayed") == 1;
        }
        set {
            PlayerPrefs.SetInt("IsTutorialMusicDevicePlayed", value ? 1 : 0);
        }
    }

    #endregion
}
