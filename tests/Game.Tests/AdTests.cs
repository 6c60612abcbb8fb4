/*
 * Drives the interstitial ad manager and the two Adivery helpers through the Adivery test double,
 * whose Outcome, native headline and icon a test sets before it asks for ads. Most tests build an
 * AdTiming limit and an InterestialAdManager over an ordered list of helpers, let the world run so
 * the helpers load, then ask for ads through Show, which returns the results handed to the
 * callback. The checks cover which placement serves a request, which result each outcome turns
 * into, which shows raise the AdTimingCount value in PlayerPrefs, and the disabled-systems,
 * daily-limit and timing gates. Adivery is reset both before and after each test so that outcomes
 * set in one test do not reach the next.
 */
using System;
using System.Collections.Generic;
using AdiveryUnity;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>D1-D2: the ad manager over its Adivery systems, the daily limit and the native ad button.</summary>
public class AdTests : TestWorld, IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this reset runs before every test builds its
    /// helpers.
    /// </summary>
    public AdTests() { Adivery.Reset(); }

    /// <summary>
    /// `new` hides the base Dispose. The class lists IDisposable again, so disposal calls this
    /// method, which resets Adivery and then runs the base cleanup.
    /// </summary>
    public new void Dispose() { Adivery.Reset(); base.Dispose(); }

    /// <summary>
    /// AdTiming is made before the manager so the limit exists when the manager starts. The systems
    /// keep the order given here, and the first test expects the first one to serve the ad. The 0.2
    /// s run lets both components start and the helpers load their placements.
    /// </summary>
    static InterestialAdManager Manager(int maxPerDay, params InterestialAdSystemBase[] systems)
    {
        Make<AdTiming>("AdTiming", t => t.MaxAdsPerDay = maxPerDay);
        var ads = Make<InterestialAdManager>("Ads", m => m.adSystems = systems);
        Host.Run(0.2f);
        return ads;
    }

    /// <summary>
    /// The two helpers use different placement IDs so that Adivery.IsLoaded can tell which helper's
    /// ads were used.
    /// </summary>
    static AdiveryHelper Helper() => Make<AdiveryHelper>("Adivery", h => { h.AppId = "app"; h.RewardAd_ID = "reward"; h.Force_ID = "force"; });

    static NewAdiveryHelper NewHelper() => Make<NewAdiveryHelper>("NewAdivery", h => { h.AppId = "app"; h.RewardAd_ID = "new-reward"; h.Force_ID = "new-force"; });

    /// <summary>Asks for an ad as the free-coin tab does (after the systems reloaded) and returns every report it got.</summary>
    static List<AdShowResult> Show(InterestialAdManager ads, bool force = false)
    {
        // The value is discarded, because only the access matters here. The free-coin tab reads it
        // before asking, and the 0.2 s run after it gives the helpers time to reload.
        _ = ads.IsAdAvailable;
        Host.Run(0.2f);
        var got = new List<AdShowResult>();
        // Only the result is recorded and the second callback argument is ignored. The following
        // 0.3 s lets the ad play out so its result can arrive.
        ads.ShowAd((r, s) => got.Add(r), "FreeCoin", force);
        Host.Run(0.3f);
        return got;
    }

    /// <summary>
    /// This value counts the ads that were shown successfully. The daily limit is compared against
    /// it.
    /// </summary>
    static int Counted => PlayerPrefs.GetInt("AdTimingCount");

    [Fact]
    public void ManagerShowsTheFirstSystemsAdAndReportsItToCallerAndListeners()
    {
        var ads = Manager(10, Helper(), NewHelper());
        var done = new List<AdShowResult>();
        var completed = new List<AdShowResult>();
        ads.OnAdCompleted += (r, s) => completed.Add(r);

        Assert.True(ads.IsRewardAdAvailable);
        ads.ShowAd((r, s) => done.Add(r), "FreeCoin");
        // The manager is busy as soon as ShowAd returns, but the result comes only once the host
        // runs.
        Assert.True(ads.IsAdOnRunning);
        Host.Run(0.3f);

        Assert.Equal(new[] { AdShowResult.Showed }, done);
        // Listeners of OnAdCompleted get the same single result as the caller.
        Assert.Equal(done, completed);
        Assert.False(ads.IsAdOnRunning);
        // The first helper served the ad, so the second helper's rewarded placement is still
        // loaded.
        Assert.True(Adivery.IsLoaded("new-reward"));
        Assert.Equal(1, Counted);
    }

    [Fact]
    public void BothAdiveryHelpersShowRewardedAndForcedPlacements()
    {
        var ads = Manager(10, Helper(), NewHelper());

        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads));
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads, true));
        Assert.True(Adivery.IsLoaded("new-reward") && Adivery.IsLoaded("new-force"));

        ads.SetDisabledSystems(1);
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads));
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads, true));
        Assert.True(Adivery.IsLoaded("new-reward") && Adivery.IsLoaded("new-force"));
        // Four successful shows, two rewarded and two forced, give a count of 4.
        Assert.Equal(4, Counted);
    }

    [Fact]
    public void NewAdiveryHelperPlaysASecondRewardedAndForcedAd()
    {
        var ads = Manager(10, NewHelper());
        // The sequence is two rewarded shows and then two forced ones. Each must succeed, so the
        // reload step inside Show must make the helper ready again each time.
        foreach (bool force in new[] { false, false, true, true })
            Assert.Equal(new[] { AdShowResult.Showed }, Show(ads, force));
    }

    [Fact]
    public void NewAdiveryHelperAnswersAShowErrorFailed()
    {
        var ads = Manager(10, NewHelper());
        Adivery.Outcome = AdOutcome.ShowError;
        Assert.Equal(new[] { AdShowResult.Failed }, Show(ads));
        Assert.False(ads.IsAdOnRunning);
    }

    [Fact]
    public void SavedFlagsDisableSystemsFromTheStart()
    {
        // This is saved before the manager starts. With the value 3, no system is usable, so no ad
        // is available and the request fails with a log line.
        PlayerPrefs.SetInt("adsdisbled", 3);
        var ads = Manager(10, Helper(), NewHelper());

        Assert.False(ads.IsAdAvailable);
        Assert.Equal(new[] { AdShowResult.Failed }, Show(ads));
        Assert.Contains("Ad not available", Host.Log);

        ads.SetDisabledSystems(2);
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads));
        Assert.True(Adivery.IsLoaded("new-reward"));
        // SetDisabledSystems writes its argument back under the same key.
        Assert.Equal(2, PlayerPrefs.GetInt("adsdisbled"));
    }

    [Fact]
    public void TimingGateHoldsAdsAfterARewardedOneUntilTimeToShow()
    {
        var helper = Helper();
        Make<AdTiming>("AdTiming");
        // The manager is built by hand because the timing fields have to be set on it. AdTiming
        // keeps its default daily limit.
        var ads = Make<InterestialAdManager>("Ads", m => { m.adSystems = new InterestialAdSystemBase[] { helper }; m.TimingAd = true; m.TimeToShow = 60; });
        Host.Run(0.2f);

        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads, true));
        Assert.True(ads.IsRewardAdAvailable);
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads));

        // After one forced ad and one rewarded ad, the timing gate closes even though a system
        // still has an ad.
        Assert.False(ads.IsAdAvailable);
        Assert.Equal(new[] { AdShowResult.Failed }, Show(ads));
        Assert.False(ads.IsAdOnRunning);
        // This runs the host past TimeToShow (60 s), after which the next request shows again.
        Host.Run(60, 1);
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads));
    }

    [Fact]
    public void DailyLimitAnswersReachLimitWithoutAskingAnySystem()
    {
        var helper = Helper();
        // The limit is two ads, so the third request hits it.
        var ads = Manager(2, helper);
        var completed = new List<AdShowResult>();
        ads.OnAdCompleted += (r, s) => completed.Add(r);
        Show(ads);
        Show(ads, true);

        var got = Show(ads);
        Assert.Equal(new[] { AdShowResult.ReachLimit }, got);
        // ReachLimit reaches only the caller, and listeners hear just the two shown ads.
        Assert.Equal(new[] { AdShowResult.Showed, AdShowResult.Showed }, completed);
        Assert.False(ads.IsAdOnRunning);
        // The helper still holds its rewarded ad, which means it was never asked.
        Assert.True(helper.IsRewardAdAvailable);

        // A saved day before today makes the limit start over, so the next request shows again.
        PlayerPrefs.SetString("AdTimingDay", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads));
    }

    [Fact]
    public void ShowFailureAndSkipAreReportedOnceAndNotCounted()
    {
        var ads = Manager(10, Helper(), NewHelper());

        Adivery.Outcome = AdOutcome.ShowError;
        Assert.Equal(new[] { AdShowResult.Failed }, Show(ads));
        Assert.False(ads.IsAdOnRunning);
        Adivery.Outcome = AdOutcome.ClosedWithoutReward;
        Assert.Equal(new[] { AdShowResult.CancelledByUser }, Show(ads));
        Assert.Equal(new[] { AdShowResult.CancelledByUser }, Show(ads, true));
        ads.SetDisabledSystems(1);
        Adivery.Outcome = AdOutcome.ShowError;
        // A forced request on "Level" fails while ShowError is set. The tests below expect the
        // forced placement to still fail after that, while the rewarded one plays and gets closed.
        ads.ShowAd((r, s) => { }, "Level", true);
        Host.Run(0.2f);
        Adivery.Outcome = AdOutcome.ClosedWithoutReward;
        Assert.True(ads.IsRewardAdAvailable);
        Assert.Equal(new[] { AdShowResult.CancelledByUser }, Show(ads));
        Assert.Equal(new[] { AdShowResult.Failed }, Show(ads, true));

        // Neither failures nor closes without reward add to the count.
        Assert.Equal(0, Counted);
    }

    [Fact]
    public void ForcedAdUsesOnlyTheForcedPlacement()
    {
        var helper = Helper();
        var ads = Manager(10, helper);
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads, true));

        var got = new List<AdShowResult>();
        // No time runs between the two forced requests, so the second one fails at once. The
        // rewarded placement is left loaded.
        ads.ShowAd((r, s) => got.Add(r), "Level", true);
        Assert.Equal(new[] { AdShowResult.Failed }, got);
        Assert.True(helper.IsRewardAdAvailable);
        // After Show's reload step, the forced placement serves again.
        Assert.Equal(new[] { AdShowResult.Showed }, Show(ads, true));
    }

    static AdiveryMainMenu NativeMenu() => Make<AdiveryMainMenu>("Menu", m =>
    {
        m.HamsanAdID = "native";
        m.HamsanButtonObj = new GameObject("Button");
        m.HamsanButtonText = m.HamsanButtonObj.AddComponent<Text>();
        m.HamsanButtonImage = m.HamsanButtonObj.AddComponent<Image>();
    });

    [Fact]
    public void NativeAdButtonShowsShapedHeadlineAndIconOnceLoaded()
    {
        Adivery.NativeHeadline = "بازی تازه";
        // The icon is 32 by 16, so the sprite's width of 32 shows that it spans the whole texture.
        Adivery.NativeIcon = new Texture2D(32, 16);
        var menu = NativeMenu();
        Host.Frame();
        // One frame is not enough for the native ad to load, so the button stays hidden.
        Assert.False(menu.HamsanButtonObj.activeSelf);

        Assert.True(Host.RunUntil(() => menu.HamsanButtonObj.activeSelf, 1));
        // The Persian headline is shaped by ArabicFixer, so the button text differs from the raw
        // string.
        Assert.Equal(ArabicFixer.Fix("بازی تازه"), menu.HamsanButtonText.text);
        Assert.NotEqual("بازی تازه", menu.HamsanButtonText.text);
        Assert.Same(Adivery.NativeIcon, menu.HamsanButtonImage.sprite.texture);
        Assert.Equal(32, menu.HamsanButtonImage.sprite.rect.width);
        menu.OnHamsanClick();
        Assert.Contains("Adivery: native ad click native", Host.Log);
    }

    [Fact]
    public void NothingLoadedFailsTheAdAndKeepsTheNativeButtonHidden()
    {
        // With NoFill, no placement and no native ad ever loads.
        Adivery.Outcome = AdOutcome.NoFill;
        var helper = Helper();
        var ads = Manager(10, helper, NewHelper());
        var menu = NativeMenu();
        Host.Run(0.5f);

        Assert.False(ads.IsAdAvailable);
        Assert.Equal(new[] { AdShowResult.Failed }, Show(ads));
        Assert.False(ads.IsAdOnRunning);
        var direct = new List<AdShowResult>();
        // Asking the helper directly also answers Failed, instead of waiting.
        helper.ShowAd((r, s) => direct.Add(r));
        Assert.Equal(new[] { AdShowResult.Failed }, direct);
        Assert.False(menu.HamsanButtonObj.activeSelf);
        Assert.Contains(Host.Log, l => l.Contains("HamsanAd_OnError"));

        Adivery.Outcome = AdOutcome.Rewarded;
        Assert.False(helper.IsRewardAdAvailable);
        // Once the outcome is back to Rewarded, the helper has its rewarded ad again within two
        // frames.
        Host.Frame(); Host.Frame();
        Assert.True(helper.IsRewardAdAvailable);
    }
}
