/*
 * Owns the game's backend session. Awake starts a connection at once: a one-second reachability
 * check, GameAnalytics start-up, a PlayFab title ID taken from PlayerPrefs or remote config, then
 * a device-based PlayFab login. A successful login sets Online, requests the discount and runs the
 * pending success callback. Awake's own callback then raises OnConnectEvent, loads the gift flags
 * and primes the server clock, then CheckForUpdate prompts the player from remote-config versions.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerSystem : MonoBehaviour
{
    public enum State { Offline, Connecting, Online }

    public enum Error { NoInternet, FailedToConnect }

    #region Singelton
    private static ServerSystem _refrence;
    public static ServerSystem Instance
    {
        get { return _refrence; }
    }
    #endregion

    #region Variables Public
    /// <summary>
    /// Offline until Connect runs. Online is reached only through a successful PlayFab login, and
    /// any failure drops back to Offline.
    /// </summary>
    public State CurrentState;

    public ServerTime MyServerTime;

    public string BackUpTitleID;

    public string PlayfabID;

    /// <summary>
    /// Stays false until gift title data has been read once; Gifts is replaced with a fresh list on
    /// every successful read.
    /// </summary>
    public bool GiftUpdated;
    public List<String> Gifts;
    #endregion

    #region Variables Private
    /// <summary>
    /// Hold the callbacks of the one connection attempt in flight; each is cleared after it fires,
    /// so it runs at most once.
    /// </summary>
    private Action connect_onSucces;
    private Action<Error> connect_onError;
    /// <summary>
    /// Starts at 1 and is reset to 1 before every discount request, so GetDiscount reads 1 until
    /// the server value arrives.
    /// </summary>
    private float discountPrice = 1;
    #endregion

    #region Variables Data Base
    public string[] Servers;
    #endregion

    //--------------------------------------

    #region UnityCallBacks
    private void Awake()
    {
        _refrence = this;

        Connect(Connect_OnSucces, Connect_OnError);
    }

    private void Connect_OnSucces()
    {
        if (OnConnectEvent != null)
            OnConnectEvent();

        CheckForGifts_Playfab();

        ConnectToTimeService();

        CheckForUpdate();
    }

    private void Connect_OnError(Error obj)
    {
        Debug.Log("Connection Failed... : " + obj.ToString());
    }
    #endregion
    
    #region Event
    public event Action OnConnectEvent;

    public event Action OnGiftEvent;

    public float GetDiscount { get { return discountPrice; } }

    public event Action<float> OnDiscountPrice;
    #endregion

    #region Connect Functions
    public void Connect(Action onSucces, Action<Error> onError)
    {
        // An Online session answers at once. A call made while Connecting is ignored, and neither
        // of its callbacks will run.
        if (CurrentState == State.Online)
        {
            onSucces();
            return;
        }

        if (CurrentState == State.Connecting)
            return;
        
        CurrentState = State.Connecting;

        StartCoroutine(CheckInternetConnection(isConnect =>
        {
            if (isConnect)
            {
                // Callbacks are stored only after the reachability check passes; the no-internet
                // path calls onError directly.
                connect_onSucces = onSucces;
                connect_onError = onError;
                _connect();
            }
            else
            {
                CurrentState = State.Offline;
                onError(Error.NoInternet);
            }

        }));
    }

    private void _connect()
    {
        GameAnalyticsSDK.GameAnalytics.Initialize();

        // The title ID persists in PlayerPrefs, so only a launch without one waits 4 seconds and
        // reads remote config.
        if (string.IsNullOrEmpty(playfabTitleID))
            Invoke("GetRemoteConfig", 4);
        else
            ConnectToPlayfab();
    }

    public void GetRemoteConfig()
    {
        string remoteTitleID = GameAnalyticsSDK.GameAnalytics.GetRemoteConfigsValueAsString("CServer");
        // An empty CServer value falls back to the inspector's BackUpTitleID, and the choice is
        // then saved for later launches.
        if (!string.IsNullOrEmpty(remoteTitleID))
            playfabTitleID = remoteTitleID;
        else
        {
            playfabTitleID = BackUpTitleID;
        }

        ConnectToPlayfab();
    }

    public string playfabTitleID
    {
        get { return PlayerPrefs.GetString("playfabTitleID"); }
        set { PlayerPrefs.SetString("playfabTitleID", value); }
    }

    private void ConnectToPlayfab()
    {
        Debug.Log("Playfab title id: " + playfabTitleID);
        PlayFabSettings.staticSettings.TitleId = playfabTitleID;

        // Logs in with the device's unique identifier, and CreateAccount makes the first login on
        // a device create the player.
        var request = new LoginWithCustomIDRequest()
        {
            CustomId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = true,
        };

        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
    }

    private void OnLoginFailure(PlayFabError obj)
    {
        CurrentState = State.Offline;

        if (connect_onError != null)
        {
            connect_onError(Error.FailedToConnect);
            connect_onError = null;
        }
    }

    private void OnLoginSuccess(LoginResult obj)
    {
        PlayfabID = obj.PlayFabId;

        CurrentState = State.Online;

        // The discount request runs in the background; the success callback below fires without
        // waiting for it.
        check_discount();

        EndServer_Correct();
    }

    private void check_discount()
    {
        Debug.Log("check_discount");

        discountPrice = 1;

        var r = new GetTitleDataRequest();
        r.Keys = new List<string>();
        r.Keys.Add("DiscountPrice");

        PlayFabClientAPI.GetTitleData(r, OnGetTitleData, OnGetTitleDataError);
    }

    private void OnGetTitleData(GetTitleDataResult obj)
    {
        Debug.Log("Get key: " + obj.Data.GetValueOrDefault("DiscountPrice"));

        string value = "";
        // If the key is absent, the value stays 1 and no event is raised. The error path differs:
        // it raises OnDiscountPrice with 1.
        if (obj.Data.TryGetValue("DiscountPrice", out value))
        {
            discountPrice = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

            if (OnDiscountPrice!=null)
                OnDiscountPrice(discountPrice);
        }
    }

    private void OnGetTitleDataError(PlayFabError obj)
    {
        discountPrice = 1;
        if (OnDiscountPrice != null)
            OnDiscountPrice(discountPrice);
    }

    public void ConnectToTimeService()
    {
        // The first call after launch always fetches, because the ServerTime cache starts at its
        // oldest value; the result is only logged.
        MyServerTime.GetTime(
        t =>
        {
            Debug.Log("Time: " + t.ToString());
        },
        error =>
        {
        } );
    }

    private void EndServer_Correct()
    {
        if (connect_onSucces != null)
        {
            connect_onSucces();
            connect_onSucces = null;
        }
    }
    #endregion

    //GIFT
    #region Check For GIFTS
    private void CheckForGifts_Playfab()
    {
        if (CurrentState != State.Online)
            return;


        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
        {
            GiftUpdated = true;
            Gifts = new List<string>();

            // Flags are matched with Contains, so any value holding the digit 1, such as "1" or
            // "10", turns the gift on.
            if (result.Data != null && result.Data.ContainsKey("DerbyGift") && result.Data["DerbyGift"].Contains("1"))
                Gifts.Add("DerbyGift");
            if (result.Data != null && result.Data.ContainsKey("RamadanEvent") && result.Data["RamadanEvent"].Contains("1"))
                Gifts.Add("RamadanEvent");
            if (result.Data != null && result.Data.ContainsKey("EidyOffer") && result.Data["EidyOffer"].Contains("1"))
                Gifts.Add("EidyOffer");
            if (result.Data != null && result.Data.ContainsKey("Nowruz") && result.Data["Nowruz"].Contains("1"))
                Gifts.Add("Nowruz");
            if (result.Data != null && result.Data.ContainsKey("WantedPoster"))
            {
                // Checked in the order 1, 2, 3, so only the first match is added: 1 maps to suffix
                // 0, 2 to 1 and 3 to 2, and "12" gives WantedPoster0.
                if (result.Data["WantedPoster"].Contains("1"))
                    Gifts.Add("WantedPoster0");
                else if (result.Data["WantedPoster"].Contains("2"))
                    Gifts.Add("WantedPoster1");
                else if (result.Data["WantedPoster"].Contains("3"))
                    Gifts.Add("WantedPoster2");
            }
            if (result.Data != null && result.Data.ContainsKey("WantedShow"))
            {
                if (result.Data["WantedShow"].Contains("1"))
                    Gifts.Add("WantedShow0");
                else if (result.Data["WantedShow"].Contains("2"))
                    Gifts.Add("WantedShow1");
                else if (result.Data["WantedShow"].Contains("3"))
                    Gifts.Add("WantedShow2");
            }

            //Call Event!
            if (OnGiftEvent != null)
                OnGiftEvent();

        }, error =>
        {
            Debug.Log("Got error getting titleData:");
            Debug.Log(error.GenerateErrorReport());
        });
    }
    #endregion

    #region Update
    public void CheckForUpdate()
    {
        ServerUpdate.CheckUpdates(delegate (bool haveUpdate, bool force)
        {
            if (haveUpdate)
            {
                string URL;
                URL = GameAnalyticsSDK.GameAnalytics.GetRemoteConfigsValueAsString("UpdateURL");
                // A missing, empty or "none" UpdateURL, in any letter case and with surrounding
                // spaces, falls back to the store URL from MainManager.
                if (string.IsNullOrEmpty(URL) || URL.ToLower().Trim() == "none")
                {
                    //normal
                    URL = MainManager.Instance.GetStoreURL();
                }

                if (force)
                {
                    // A forced update shows a message whose action opens the URL and then quits
                    // the app.
                    MessageBox.Instance.ShowMessage(".ﺖﺳﺍ ﺩﻮﺟﻮﻣ ﯼﺯﺎﺑ ﯼﺍﺮﺑ ﯼﺭﻭﺮﺿ ﯽﻧﺎﺳﺭﺯﻭﺮﺑ ﮏﯾ", ".ﺪﯿﻨﮐ ﯽﻧﺎﺳﺭﺯﻭﺮﺑ ﺍﺭ ﻥﺁ ﯼﺯﺎﺑ ﺯﺍ ﻩﺩﺎﻔﺘﺳﺍ ﯼﺍﺮﺑ ﺎﻔﻄﻟ", () =>
                    {
                        Application.OpenURL(URL);

                        Application.Quit();
                    }
                    );
                    return;
                }
                else
                {
                    // An optional update asks the player and opens the URL only on yes; a no
                    // leaves the game running.
                    MessageBox.Instance.AskMeessage(".ﺖﺳﺍ ﺩﻮﺟﻮﻣ ﯼﺯﺎﺑ ﯼﺍﺮﺑ ﺪﯾﺪﺟ ﯽﻧﺎﺳﺭﺯﻭﺮﺑ ﮏﯾ", ".ﺪﯿﻨﮐ ﯽﻧﺎﺳﺭﺯﻭﺮﺑ ﺍﺭ ﯼﺯﺎﺑ ﻪﮐ ﻢﯿﻨﮑﯿﻣ ﺩﺎﻬﻨﺸﯿﭘ ﺮﺘﻬﺑ ﻪﺑﺮﺠﺗ ﯼﺍﺮﺑ", delegate (bool yes)
                        {
                            if (yes)
                            {
                                Application.OpenURL(URL);
                            }
                        }
                    );
                    return;
                }
            }
        }
        );
    }
    #endregion

    //------------------

    public static IEnumerator CheckInternetConnection(Action<bool> syncResult)
    {
        // Waits one second, then reads Unity's reachability flag, which only reports whether a
        // network route exists. A device with a route that still cannot reach the backend surfaces
        // later as FailedToConnect.
        yield return new WaitForSeconds(1);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            syncResult(false);
        }
        else
        {
            syncResult(true);
        }
    }
}
