/*
 * Covers ServerSystem's PlayFab connection and the data it reads once online. The title id comes
 * from the CServer remote config, then the backup id, and later launches use the id saved in
 * PlayerPrefs. ConnectionServerScene is checked for its error texts and retries, then title data
 * for the discount and gifts, and ServerTime's getUTC cloud script. The last two tests check the
 * ForceUV/AvailableUV update check and ServerUpdate's version comparison. Each test gets a new
 * instance, and its constructor resets the PlayFabServer titles and queued failures, the remote
 * configs, reachability, app version and catch scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GameAnalyticsSDK;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>A3 server connection and connection screen; A4 server data: discount, gifts, time, update check.</summary>
public class ServerTests : TestWorld
{
    /// <summary>
    /// The two texts the connection screen must show in ErrorText for an unreachable network and
    /// for a failed server connection; they are compared exactly.
    /// </summary>
    const string NoInternet = "ﺖﺴﯿﻧ ﻞﺼﺘﻣ ﺖﻧﺮﺘﻨﯾﺍ ﻪﺑ ﻩﺎﮕﺘﺳﺩ", FailedToConnect = "ﺪﻣﺁ ﺶﯿﭘ ﯽﻠﻜﺸﻣ ﺭﻭﺮﺳ ﺎﺑ ﻁﺎﺒﺗﺭﺍ ﺭﺩ";
    const ServerSystem.State Online = ServerSystem.State.Online;

    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one and no title
    /// or config leaks between tests.
    /// </summary>
    public ServerTests()
    {
        PlayFabServer.Reset();
        GameAnalytics.RemoteConfigs.Clear();
        // Online by default; tests that need an offline device switch reachability to NotReachable
        // themselves.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.version = "1.0";
        Scenes.SetCatchScene(SceneEnum.Menu);
    }

    /// <summary>
    /// Builds the server with its ServerTime, a backup title id ("BK" unless given) and an empty
    /// gift list to fill from title data.
    /// </summary>
    static ServerSystem Server(string backUp = "BK") => Make<ServerSystem>("Server", s =>
    {
        s.MyServerTime = s.gameObject.AddComponent<ServerTime>();
        s.BackUpTitleID = backUp;
        s.Gifts = new List<string>();
    });

    /// <summary>
    /// Registers a title under the id and returns its title-data dictionary for the test to fill. A
    /// login only succeeds against an id registered here, as the connection-screen test shows: it
    /// fails before Title(GameScenes.TitleId) and succeeds after.
    /// </summary>
    static Dictionary<string, string> Title(string id) => PlayFabServer.Titles[id] = new Dictionary<string, string>();

    [Fact]
    public void ConnectsWithTheRemoteConfigTitleByDeviceLogin()
    {
        GameAnalytics.RemoteConfigs["CServer"] = "T1";
        Title("T1");
        var server = Server();
        int connected = 0, late = 0;
        server.OnConnectEvent += () => connected++;

        // After 4.5 seconds the server is still Connecting, and Online comes within the next two
        // seconds.
        Host.Run(4.5f);
        Assert.Equal(ServerSystem.State.Connecting, server.CurrentState);
        // A Connect call made while a connection is in progress calls neither callback; late stays
        // 0 after the server is up.
        server.Connect(() => late++, e => late++);
        Assert.True(Host.RunUntil(() => server.CurrentState == Online, 2));
        Host.Run(0.2f);
        Assert.Equal(1, connected);
        Assert.Equal(0, late);
        Assert.Equal("T1", server.playfabTitleID);
        Assert.False(string.IsNullOrEmpty(server.PlayfabID));
        // Once Online, Connect calls its success callback at once, raising late to 1; the error
        // callback may be null here.
        server.Connect(() => late++, null);
        Assert.Equal(1, late);
    }

    [Fact]
    public void FallsBackToTheBackUpTitleAndLaterLaunchesUseTheSavedOneAtOnce()
    {
        Title("BK");
        var first = Server();
        // With no CServer config, the only registered title is the backup BK, and it is reached
        // within 7 seconds.
        Assert.True(Host.RunUntil(() => first.CurrentState == Online, 7));
        Assert.Equal("BK", first.playfabTitleID);
        UnityEngine.Object.Destroy(first.gameObject);

        GameAnalytics.RemoteConfigs["CServer"] = "T2";
        // Neither T2 nor the backup passed here has a registered title, so reaching Online within
        // 1.5 seconds with the same PlayfabID means the id saved by the first server was used.
        var next = Server("");
        Assert.True(Host.RunUntil(() => next.CurrentState == Online, 1.5f));
        Assert.Equal(first.PlayfabID, next.PlayfabID);
    }

    [Fact]
    public void ConnectionScreenShowsEachErrorThenRetriesIntoTheMenu()
    {
        // The device is offline from the start, so boot reaches the Menu with the server in the
        // Offline state.
        Application.internetReachability = NetworkReachability.NotReachable;
        ConnectionServerScene screen = null;
        GameScenes.Register();
        Host.RegisterScene("Connection", () =>
        {
            screen = new GameObject("Connection").AddComponent<ConnectionServerScene>();
            screen.ErrorText = new GameObject("Error").AddComponent<Text>();
            screen.ConnectingObj = new GameObject("Spinner");
            screen.ErrorPage = new GameObject("ErrorPage");
        });
        SceneManager.LoadScene("Core");
        Assert.True(Host.RunUntil(() => Menu.Instance && ServerSystem.Instance.CurrentState == ServerSystem.State.Offline, 10));

        SceneManager.LoadScene("Connection");
        Host.Run(0.1f);
        Assert.True(screen.ConnectingObj.activeSelf);
        Assert.False(screen.ErrorPage.activeSelf);
        // One more second turns the spinner off and shows the error page with the no-internet
        // text.
        Host.Run(1);
        Assert.True(screen.ErrorPage.activeSelf);
        Assert.False(screen.ConnectingObj.activeSelf);
        Assert.Equal(NoInternet, screen.ErrorText.text);

        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        // Reachable again but with no title registered for GameScenes.TitleId, the retry ends on
        // the error page with the connection-failure text.
        screen.Connect();
        Assert.True(screen.ConnectingObj.activeSelf);
        Assert.False(screen.ErrorPage.activeSelf);
        Assert.True(Host.RunUntil(() => screen.ErrorPage.activeSelf, 7));
        Assert.Equal(FailedToConnect, screen.ErrorText.text);

        // With the title registered, the same retry goes on to the Menu with the server Online.
        Title(GameScenes.TitleId);
        screen.Connect();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && Menu.Instance, 4));
        Assert.Equal(Online, ServerSystem.Instance.CurrentState);
    }

    [Fact]
    public void DiscountGiftsAndServerTimeArriveOnConnecting()
    {
        var data = Title("T");
        data["DiscountPrice"] = "0.75";
        // Of these gift keys the expected list leaves out DerbyGift, whose value is "0". It turns
        // the two Wanted values into the suffixes 0 and 2.
        data["Nowruz"] = "1"; data["DerbyGift"] = "0"; data["WantedPoster"] = "12"; data["WantedShow"] = "3";
        // getUTC answers with milliseconds since the Unix epoch; the expected time below is built
        // from the same number.
        PlayFabServer.CloudScript["getUTC"] = () => new JsonObject { ["messageValue"] = 1700000000000 };
        PlayerPrefs.SetString("playfabTitleID", "T");
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fa-IR"); // a phone whose decimal mark is not '.'
        var server = Server();
        float discount = 0;
        int giftEvents = 0;
        server.OnDiscountPrice += d => discount = d;
        server.OnGiftEvent += () => giftEvents++;

        // Gifts and time arrive independently; the wait ends only when GiftUpdated is set and a
        // log line starting with "Time: " exists.
        Assert.True(Host.RunUntil(() => server.GiftUpdated && Host.Log.Exists(l => l.StartsWith("Time: ")), 30));
        // "0.75" still parses to 0.75 under the culture set above, and it reaches both the event
        // and GetDiscount.
        Assert.Equal(0.75f, discount);
        Assert.Equal(0.75f, server.GetDiscount);
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(new[] { "Nowruz", "WantedPoster0", "WantedShow2" }, server.Gifts);
        Assert.Equal(1, giftEvents);

        // The expected time is the epoch plus the cloud script's milliseconds plus a fixed offset
        // of 3.5 hours.
        var iran = new DateTime(1970, 1, 1).AddMilliseconds(1700000000000).AddHours(3.5);
        // getUTC now returns 0. A result still within 30 seconds after the first time shows that
        // GetTime answers from the first fetch and does not call the script again.
        PlayFabServer.CloudScript["getUTC"] = () => new JsonObject { ["messageValue"] = 0 };
        DateTime time = default;
        server.MyServerTime.GetTime(t => time = t);
        Assert.InRange((time - iran).TotalSeconds, 0, 30);
    }

    [Fact]
    public void TitleDataErrorsGiveDiscountOneAndLeaveGiftsUnread()
    {
        Title("T")["DiscountPrice"] = "0.5";
        PlayerPrefs.SetString("playfabTitleID", "T");
        var server = Server();
        float discount = 0;
        server.OnDiscountPrice += d => discount = d;
        // The failures are queued only after the title id is logged, so they hit the requests that
        // follow the login.
        Assert.True(Host.RunUntil(() => Host.Log.Contains("Playfab title id: T"), 2));
        PlayFabServer.FailNext.Enqueue(new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable });
        PlayFabServer.FailNext.Enqueue(new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable });

        Host.Run(1);
        // Even when title data fails, the server ends Online, the discount falls back to 1 and
        // GiftUpdated stays false.
        Assert.Equal(Online, server.CurrentState);
        Assert.Equal(1f, discount);
        Assert.Equal(1f, server.GetDiscount);
        Assert.False(server.GiftUpdated);
        Assert.Contains("Got error getting titleData:", Host.Log);
    }

    [Fact]
    public void ServerTimeIsTheDeviceTimeOfflineAndAFailedFetchIsTriedAgain()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        var server = Server();
        Host.Run(1.5f);
        DateTime time = default;
        server.MyServerTime.GetTime(t => time = t);
        // Offline, GetTime reports the device clock, within 5 seconds of DateTime.Now.
        Assert.InRange((DateTime.Now - time).TotalSeconds, 0, 5);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Title("T");
        PlayerPrefs.SetString("playfabTitleID", "T");
        // A new ServerTime fetches once the server is Online. With getUTC missing, its error text
        // names getUTC; with a non-number answer ("soon"), the error is "Playfab Unknown Error".
        PlayFabServer.CloudScript.Remove("getUTC");
        var fresh = Make<ServerTime>("Time");
        server.Connect(() => { }, null);
        Assert.True(Host.RunUntil(() => server.CurrentState == Online, 2));
        string error = null;
        fresh.GetTime(t => time = t, e => error = e);
        Assert.True(Host.RunUntil(() => error != null, 30));
        Assert.Contains("getUTC", error);

        PlayFabServer.CloudScript["getUTC"] = () => new JsonObject { ["messageValue"] = "soon" };
        error = null;
        fresh.GetTime(t => time = t, e => error = e);
        Assert.True(Host.RunUntil(() => error != null, 30));
        Assert.Equal("Playfab Unknown Error", error);
    }

    [Fact]
    public void ForcedUpdateOpensTheStoreAndQuitsAndAnOptionalOneAsks()
    {
        GameAnalytics.RemoteConfigs["ForceUV"] = "1.2";
        // The config value has spaces around None. The expected log shows the default store
        // address being opened, not this value, followed by Application.Quit.
        GameAnalytics.RemoteConfigs["UpdateURL"] = " None ";
        Title(GameScenes.TitleId);
        GameScenes.Register();
        SceneManager.LoadScene("Core");
        Assert.True(Host.RunUntil(() => ServerSystem.Instance && ServerSystem.Instance.CurrentState == Online, 10));
        var box = MessageBox.Instance;
        // A forced update (ForceUV 1.2 above version 1.0) shows only the OK button.
        Assert.True(box.MyGameObject.activeSelf);
        Assert.True(box.OkButtonObj.activeSelf);
        Assert.False(box.YesButtonObj.activeSelf);
        box.OnOkClick();
        Assert.Equal(new[] { "Application.OpenURL: bazaar://details?id=com.example.game", "Application.Quit" }, Host.Log.GetRange(Host.Log.Count - 2, 2));

        GameAnalytics.RemoteConfigs.Remove("ForceUV");
        // The OK button is still shown after ForceUV is removed and the check runs again.
        ServerSystem.Instance.CheckForUpdate();
        Assert.True(box.OkButtonObj.activeSelf);

        Application.version = "1.2";
        // Version 1.2 with AvailableUV 1.3 gives an optional update: Yes and No are shown, No
        // opens nothing, and Yes opens the configured UpdateURL.
        GameAnalytics.RemoteConfigs["AvailableUV"] = "1.3";
        GameAnalytics.RemoteConfigs["UpdateURL"] = "https://example.com/update";
        ServerSystem.Instance.CheckForUpdate();
        Assert.True(box.YesButtonObj.activeSelf && box.NoButtonObj.activeSelf);
        Assert.False(box.OkButtonObj.activeSelf);
        int logged = Host.Log.Count;
        box.OnNoClick();
        Assert.DoesNotContain(Host.Log.GetRange(logged, Host.Log.Count - logged), l => l.StartsWith("Application."));
        ServerSystem.Instance.CheckForUpdate();
        box.OnYesClick();
        Assert.Equal("Application.OpenURL: https://example.com/update", Host.Log[Host.Log.Count - 1]);
    }

    [Fact]
    public void UpdateCheckComparesVersionsPartByPart()
    {
        // Parts are compared as numbers, one at a time: 1.9 against 1.10 is higher because 10 > 9.
        // 2.0 against 1.10 is not, because 1 < 2 decides first. 1.2.5 against 1.2 is not, and
        // equal versions are not.
        Assert.True(ServerUpdate.NewIsHigher("1.2", "1.3.0"));
        Assert.True(ServerUpdate.NewIsHigher("1.9", "1.10"));
        Assert.False(ServerUpdate.NewIsHigher("1.2.5", "1.2"));
        Assert.False(ServerUpdate.NewIsHigher("2.0", "1.10"));
        Assert.False(ServerUpdate.NewIsHigher("1.0", "1.0"));

        // CheckUpdates is called only after Initialize and one frame.
        GameAnalytics.Initialize();
        Host.Frame();
        var answers = new List<string>();
        Action<bool, bool> answer = (have, force) => answers.Add(have + "/" + force);
        GameAnalytics.RemoteConfigs["AvailableUV"] = "1.1";
        // The app version is 1.0 from the constructor. AvailableUV 1.1 gives True/False. ForceUV
        // 1.0, equal to the version, gives False/False. ForceUV 1.0.1 gives True/True.
        ServerUpdate.CheckUpdates(answer);
        GameAnalytics.RemoteConfigs["ForceUV"] = "1.0";
        GameAnalytics.RemoteConfigs.Remove("AvailableUV");
        ServerUpdate.CheckUpdates(answer);
        GameAnalytics.RemoteConfigs["ForceUV"] = "1.0.1";
        ServerUpdate.CheckUpdates(answer);
        Assert.Equal(new[] { "True/False", "False/False", "True/True" }, answers);
    }
}
