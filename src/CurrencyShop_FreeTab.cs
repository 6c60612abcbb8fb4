/*
 * Drives the shop's free-coin page: a rewarded ad with a cooldown and three one-time social
 * rewards. Refresh picks one of three ad states from MainManager's last ad time, its delay and ad
 * availability, then shows the matching widget and the stored reward ticks. Update polls or counts
 * down depending on that state and calls Refresh again. Social buttons open a link or a share
 * sheet and arm a focus check. The reward is paid only if the app loses focus and regains it more
 * than SecondToConfirm seconds after the click, and each reward is paid once, tracked by its
 * stored flag.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyShop_FreeTab : MonoBehaviour
{
    public GameObject Ad_NotAvailble;
    public GameObject Ad_Timer;
    public GameObject AdAvailble;
    public Text Ad_TimerText;
    public Text Ad_RewardCoinText;

    public Text TelegramCoinTex;
    public Text InstagramCoinText;
    public Text ShareCoinText;

    public bool TelegramEarned
    {
        get { return UserData.GetBool("TelegramEarned", false); }
        set { UserData.SetBool("TelegramEarned", value); }
    }

    public bool InstagramEarned
    {
        get { return UserData.GetBool("InstagramEarned", false); }
        set { UserData.SetBool("InstagramEarned", value); }
    }

    public bool ShareEarned
    {
        get { return UserData.GetBool("ShareEarned", false); }
        set { UserData.SetBool("ShareEarned", value); }
    }

    public GameObject TelegramTick;
    public GameObject InstagramTick;
    public GameObject ShareTick;

    public Texture2D ImageForShare;
    public Texture2D ImageForShareMyket;
    /// <summary>
    /// Shared by two states. In NotAvailble it counts up toward the next poll; in Timer it holds
    /// the cooldown seconds left.
    /// </summary>
    float currentTimer = 0;

    public enum AdState
    {
        Availble,
        NotAvailble,
        Timer
    }

    public AdState CurrentState;

    public string TelegramURL;
    public string InstagramURL;
    public string ShareSubject;
    [Multiline] public string ShareDesc;
    [Multiline] public string ShareDescMyket;

    // Start is called before the first frame update
    void Start()
    {
        // Reward amounts come from NecessaryInfo and are written once, after a fixed text prefix.
        TelegramCoinTex.text = "ﻪﮑﺳ " + MathHelper.GetStringWithComma(NecessaryInfo.Instance.FreeCoin_Telegram);
        InstagramCoinText.text = "ﻪﮑﺳ " + MathHelper.GetStringWithComma(NecessaryInfo.Instance.FreeCoin_Instagram);
        ShareCoinText.text = "ﻪﮑﺳ " + MathHelper.GetStringWithComma(NecessaryInfo.Instance.FreeCoin_Share);
    }

    private void OnEnable()
    {
        // Refresh reads MainManager.Instance, so it is skipped while no instance is set.
        if (MainManager.Instance)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        Ad_RewardCoinText.text = "ﻪﻜﺳ " + MathHelper.GetStringWithComma(MainManager.Instance.AdReward_Reward);

        // Example with last show time 100 and delay 60: at time 160 or later the ad state is
        // chosen, while at 130 the Timer state starts with 30 seconds left.
        if (Time.time >= MainManager.Instance.AdReward_LastTime + MainManager.Instance.AdReward_Delay)
        {
            if (InterestialAdManager.Instance.IsAdAvailable)
            {
                CurrentState = AdState.Availble;
                Ad_NotAvailble.SetActive(false);
                Ad_Timer.SetActive(false);
                AdAvailble.SetActive(true);
            }
            else
            {
                CurrentState = AdState.NotAvailble;
                // Restarts the 10-second poll that Update runs in this state.
                currentTimer = 0;
                Ad_NotAvailble.SetActive(true);
                Ad_Timer.SetActive(false);
                AdAvailble.SetActive(false);
            }
        }
        else
        {
            CurrentState = AdState.Timer;
            Ad_NotAvailble.SetActive(false);
            Ad_Timer.SetActive(true);
            AdAvailble.SetActive(false);
            currentTimer = MainManager.Instance.AdReward_LastTime + MainManager.Instance.AdReward_Delay - Time.time;
        }

        InstagramTick.SetActive(InstagramEarned);
        TelegramTick.SetActive(TelegramEarned);
        ShareTick.SetActive(ShareEarned);
    }

    // Update is called once per frame
    void Update()
    {
        // The Availble state needs no per-frame work. NotAvailble calls Refresh every 10 seconds,
        // and Timer calls it when the countdown reaches 0.
        switch (CurrentState)
        {
            case AdState.NotAvailble:
                currentTimer += Time.deltaTime;

                if (currentTimer > 10)
                {
                    currentTimer = 0;
                    Refresh();
                }

                break;
            case AdState.Timer:
                currentTimer -= Time.deltaTime;

                Ad_TimerText.text = MathHelper.GetTimeString(Mathf.RoundToInt(currentTimer));

                if (currentTimer <= 0)
                {
                    Refresh();
                }

                break;
            case AdState.Availble:
                break;
        }
    }


    public void OnClickShowAd()
    {
        // Every path ends in Refresh, so a stale Availble state is corrected when no ad can be
        // shown.
        if (CurrentState == AdState.Availble)
        {
            if (InterestialAdManager.Instance.IsAdAvailable)
            {
                InterestialAdManager.Instance.ShowAd((a, b) =>
                {
                    switch (a)
                    {
                        case AdShowResult.Showed:
                            // Recording the show time starts the cooldown. The coins are added
                            // only when the message box callback runs.
                            MainManager.Instance.AdReward_LastTime = Time.time;
                            MessageBox.Instance.ShowMessage(
                                "ﺎﻤﺷ ﻪﺑ ﯽﺗﺎﻐﯿﻠﺒﺗ ىﻮﯾﺪﯾﻭ ﻩﺰﯾﺎﺟ ﻪﻜﺳ *"
                                    .Replace("*", MainManager.Instance.AdReward_Reward.ToString()), "",
                                () => { CoinSystem.Instance.AddCoin(MainManager.Instance.AdReward_Reward, false); });
                            break;
                        case AdShowResult.CancelledByUser:
                            MessageBox.Instance.ShowMessage("ﯽﺗﺎﻐﯿﻠﺒﺗ ىﻮﯾﺪﯾﻭ ﺪﯾﺎﺑ ﻩﺰﯾﺎﺟ ﺖﻓﺎﯾﺭﺩ ىﺍﺮﺑ",
                                ".ﺪﯿﻨﻛ ﻩﺪﻫﺎﺸﻣ ﺎﻬﺘﻧﺍ ﺎﺗ ﺍﺭ", () => { });
                            break;
                        case AdShowResult.ReachLimit:
                            MessageBox.Instance.ShowMessage("ﺪﯾﺩﺮﻛ ﻩﺪﻫﺎﺸﻣ ﺍﺭ ﺩﻮﺧ ﻪﻧﺍﺯﻭﺭ ﻎﯿﻠﺒﺗ ١٠ ﺎﻤﺷ",
                                ".ﺪﯿﻨﻛ ﺵﻼﺗ ﻩﺭﺎﺑﻭﺩ ﺍﺩﺮﻓ ﺎﻔﻄﻟ",
                                () => { });
                            break;
                        // Installed is rewarded exactly like Showed.
                        case AdShowResult.Installed:
                            MainManager.Instance.AdReward_LastTime = Time.time;
                            MessageBox.Instance.ShowMessage(
                                "ﺎﻤﺷ ﻪﺑ ﯽﺗﺎﻐﯿﻠﺒﺗ ىﻮﯾﺪﯾﻭ ﻩﺰﯾﺎﺟ ﻪﻜﺳ *"
                                    .Replace("*", MainManager.Instance.AdReward_Reward.ToString()), "",
                                () => { CoinSystem.Instance.AddCoin(MainManager.Instance.AdReward_Reward, false); });
                            break;
                        // Failed gives no reward and leaves the cooldown untouched.
                        case AdShowResult.Failed:
                            break;
                    }

                    // Runs after any result, so a rewarded player moves into the Timer state.
                    Refresh();
                }, "free_coin", false);
            }
            else
            {
                Refresh();
            }
        }
        else
        {
            Refresh();
        }
    }

    /// <summary>
    /// Minimum seconds the player must stay away from the app for a social reward to count.
    /// </summary>
    public int SecondToConfirm = 3;

    public void OnTelegramClick()
    {
        checkFocus(2);
        Application.OpenURL(TelegramURL);
    }

    public void OnInstagramClick()
    {
        checkFocus(1);
        Application.OpenURL(InstagramURL);
    }

    public void OnShareClick()
    {
        checkFocus(0);
        // The active store decides which share image and text are sent.
        bool myket = InAppPurchases.Instance.Store == InAppPurchases.Stores.Myket;
        // The image is saved as a PNG in persistent storage and attached to an Android send intent
        // as a file URI, through Android Java classes.
        string path = System.IO.Path.Combine(Application.persistentDataPath, "share.png");
        System.IO.File.WriteAllBytes(path, (myket ? ImageForShareMyket : ImageForShare).EncodeToPNG());
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.SEND");
        intent.Call<AndroidJavaObject>("setType", "image/png");
        intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.SUBJECT", ShareSubject);
        intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", myket ? ShareDescMyket : ShareDesc);
        AndroidJavaObject uri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", "file://" + path);
        intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uri);
        // The intent is wrapped in a chooser titled with ShareSubject and started from Unity's
        // current activity.
        AndroidJavaObject chooser = new AndroidJavaClass("android.content.Intent").CallStatic<AndroidJavaObject>("createChooser", intent, ShareSubject);
        new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("startActivity", chooser);
    }

    /// <summary>
    /// Focus check state: whether a check is armed, whether focus was lost since, the click time,
    /// and the reward type (0 share, 1 Instagram, 2 Telegram).
    /// </summary>
    bool checkingFocus = false;
    bool isOut = false;
    DateTime startTime;
    int currentType;

    /// <summary>
    /// Arms a check and clears isOut. A later click replaces any pending check, so only the most
    /// recently clicked social reward can be paid.
    /// </summary>
    void checkFocus(int type)
    {
        currentType = type;
        startTime = DateTime.Now;
        checkingFocus = true;
        isOut = false;
    }

    /// <summary>
    /// Pays the reward for currentType only while its flag is still false, so repeats pay nothing.
    /// Refresh then shows the new tick.
    /// </summary>
    void focusIsCorrect()
    {
        switch (currentType)
        {
            case 0:
                if (ShareEarned == false)
                {
                    ShareEarned = true;
                    CoinSystem.Instance.AddCoin(NecessaryInfo.Instance.FreeCoin_Share, false);
                }

                break;
            case 1:
                if (InstagramEarned == false)
                {
                    InstagramEarned = true;
                    CoinSystem.Instance.AddCoin(NecessaryInfo.Instance.FreeCoin_Instagram, false);
                }

                break;
            case 2:
                if (TelegramEarned == false)
                {
                    TelegramEarned = true;
                    CoinSystem.Instance.AddCoin(NecessaryInfo.Instance.FreeCoin_Telegram, false);
                }

                break;
        }


        Refresh();
    }

    private void OnApplicationFocus(bool focus)
    {
        // The first focus regain after a loss disarms the check and pays only if more than
        // SecondToConfirm seconds have passed. With 3, returning after 2 seconds disarms without a
        // reward, and the button must be clicked again.
        if (focus)
        {
            if (checkingFocus == true)
            {
                if (isOut == true)
                {
                    checkingFocus = false;
                    DateTime now = DateTime.Now;
                    TimeSpan elapsed = now - startTime;
                    if (elapsed.TotalSeconds > SecondToConfirm)
                    {
                        focusIsCorrect();
                    }
                }
            }
        }
        else
        {
            if (checkingFocus == true)
            {
                isOut = true;
            }
        }
    }
}
