/*
 * Exercises the game's coin and gem economy end to end inside a scene graph that the tests build
 * themselves. The constructor and Dispose reset the store answers, the network state,
 * PlayFabServer, the analytics log and the ad outcome. World then fills in title data and builds
 * the menu objects. Each test drives components through their public handlers, advances time with
 * Host.Frame and Host.Run, and reads back balances, UI text, the message box and analytics events.
 * Online tests wait for ServerSystem to report its gift update before they check anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AdiveryUnity;
using CodeStage.AntiCheat.ObscuredTypes;
using Conversation;
using GameAnalyticsSDK;
using PlayFab;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>C1-C6: coins and gems, shop, purchases, free coins, offline worker, Nowruz, coin flight, analytics.</summary>
public class EconomyTests : TestWorld, IDisposable
{
    /// <summary>
    /// Expected message box text, shown through Shown, when a store purchase returns no token in
    /// the store purchase theory.
    /// </summary>
    const string Failed = ".ﺪﻣﺁ ﺶﯿﭘ ﯽﻠﻜﺸﻣ ﺎﻤﺷ ﺪﯾﺮﺧ ﻡﺎﮕﻨﻫ ﺭﺩ";

    /// <summary>
    /// Every test starts with ads that reward, an empty analytics log, a reset PlayFabServer and
    /// the store answers from Restore, so one test's settings do not carry into the next.
    /// </summary>
    public EconomyTests() { Restore(); PlayFabServer.Reset(); GameAnalytics.Events.Clear(); Adivery.Outcome = AdOutcome.Rewarded; }
    /// <summary>
    /// Restores again on teardown because tests replace the static store answer delegates, and
    /// those would outlive the test instance.
    /// </summary>
    public new void Dispose() { Restore(); base.Dispose(); }
    static void Restore()
    {
        // Both stores answer every product id with null, meaning no purchase token, so purchases
        // are unpaid unless a test installs its own answer.
        AndroidBridge.Store = id => null; MyketPlugin.MyketIAB.Store = id => null;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>
    /// With a null parent the object stays at the scene root, as Rect(null) relies on for the
    /// flying coin target.
    /// </summary>
    static GameObject Go(string name, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        return g;
    }
    static T Add<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();
    static Text Txt(Transform p) => Add<Text>("Text", p);
    /// <summary>
    /// The clip is 22050 samples at 44100 Hz, half a second of mono audio, so isPlaying can be seen
    /// right after a sound starts.
    /// </summary>
    static AudioSource Snd(Transform p)
    {
        var a = Add<AudioSource>("Sound", p);
        a.clip = AudioClip.Create("Sound", 22050, 1, 44100, false);
        return a;
    }
    static RectTransform Rect(Transform p) => Add<RectTransform>("Rect", p);

    /// <summary>
    /// Popups are built inactive. The animator's Entry state fires OnEnd after one second, and C1
    /// relies on that to see a popup leave AN_AG.
    /// </summary>
    static CoinSystem_AddNumber Popup(Transform p)
    {
        var n = Add<CoinSystem_AddNumber>("Popup", p);
        n.MyGameObject = n.gameObject; n.MyRect = Rect(n.transform); n.MyText = Txt(n.transform);
        n.gameObject.AddComponent<Animator>().runtimeAnimatorController = new AnimatorController().On("Entry", "OnEnd", 1f);
        n.gameObject.SetActive(false);
        return n;
    }

    /// <summary>
    /// Each item gets every value object (cash, gem, coin, discount), so tests can check which ones
    /// the shop turns on for a given pack.
    /// </summary>
    static UI_CurrencyShop_Item[] Items(GameObject tab, int count) => Enumerable.Range(0, count).Select(i =>
    {
        var it = Add<UI_CurrencyShop_Item>("Item", tab.transform);
        it.AmountText = Txt(it.transform); it.PriceText = Txt(it.transform); it.DiscountPrice = Txt(it.transform);
        it.CashValueObj = Go("Cash", it.transform); it.GemValueObj = Go("Gem", it.transform);
        it.CoinValueObj = Go("Coin", it.transform); it.DiscountObj = Go("Discount", it.transform);
        return it;
    }).ToArray();

    /// <summary>The objects of the game's Core/Menu that the economy lives in; online only when the server has title data.</summary>
    static void World(params string[] titleData)
    {
        // With no title data the network reads as unreachable, which keeps the world offline.
        // Passing any data keeps the reachable state that Restore set.
        if (titleData.Length == 0) Application.internetReachability = NetworkReachability.NotReachable;
        PlayerPrefs.SetString("playfabTitleID", "T");
        // A price factor of 1 is the default, and the discount tests override it.
        var data = new Dictionary<string, string> { ["DiscountPrice"] = "1" };
        // Arguments are key/value pairs: World("DiscountPrice", "0.75") sets one key. An odd count
        // reads past the end and throws.
        for (int i = 0; i < titleData.Length; i += 2) data[titleData[i]] = titleData[i + 1];
        // Stored under "T", the title id written to PlayerPrefs above, so the server lookup finds
        // this dictionary.
        PlayFabServer.Titles["T"] = data;
        Host.Build(() =>
        {
            var music = Add<MainMusic>("Music");
            music.MyAudioSource = Snd(music.transform); music.ClickAudioSource = Snd(music.transform);
            var box = Add<MessageBox>("MessageBox");
            box.MyGameObject = box.gameObject; box.UpLineText = Txt(box.transform); box.CenterLineText = Txt(box.transform); box.DownLineText = Txt(box.transform);
            box.OkButtonObj = Go("Ok", box.transform); box.YesButtonObj = Go("Yes", box.transform); box.NoButtonObj = Go("No", box.transform);
            Add<EventCollector>("Analytics");
            Add<ServerSystem>("Server");
            Add<NecessaryInfo>("Info");
            Add<AdTiming>("AdTiming");
            var ads = Add<InterestialAdManager>("Ads");
            var adivery = Add<AdiveryHelper>("Adivery", ads.transform);
            adivery.AppId = "app"; adivery.RewardAd_ID = "reward"; adivery.Force_ID = "force";
            ads.adSystems = new InterestialAdSystemBase[] { adivery };
            var main = Add<MainManager>("Main");
            // AdReward_Delay of 60 is the ad cooldown that the free tab tests count against: 61
            // seconds before the first ad, and "00:45" after 15 seconds.
            main.BaseAudioMixer = new AudioMixer(); main.AdReward_Delay = 60;
            var iap = Add<InAppPurchases>("InApp");
            Add<CafeBazaarInAppHelper>("Bazaar", iap.transform).base64Key = " key ";
            Add<MyketInAppHelper>("Myket", iap.transform).Key = "key";

            var cs = Add<CoinSystem>("Coins");
            var t = cs.transform;
            cs.CoinPos = Rect(t); cs.Sfx = Snd(t); cs.CoinBoardTransform = Rect(t); cs.GemBoardTransform = Rect(t);
            // Board width limits that C1 checks: the coin board is expected at the 200 maximum and
            // the gem board at the 80 minimum.
            cs.BoardMinSize = 80; cs.BoardMaxSize = 200; cs.EechLetterSize = 20;
            cs.CoinText = Txt(t); cs.GemText = Txt(t); cs.CoinBoardEndTransform = Rect(t); cs.GemBoardEndTransform = Rect(t);
            cs.DiscountBoard = Go("Discount", t); cs.DiscountBoardText = Txt(t);
            cs.BaseAnimator = cs.gameObject.AddComponent<Animator>(); cs.Lerps = new List<CoinSystem.lerpClass>();
            // A pool of two add-number popups for the gain and spend animations.
            cs.AddNumbers = new[] { Popup(t), Popup(t) };

            var shop = Add<CurrencyShop>("Shop");
            var page = Go("Page", shop.transform);
            shop.MyGameObject = page;
            shop.CoinTab = Go("CoinTab", page.transform); shop.GemTab = Go("GemTab", page.transform);
            shop.SpecialOfferTab = Go("SpecialTab", page.transform); shop.ChestTab = Go("ChestTab", page.transform);
            // Four coin packs, four gem packs and three chests. The tests use coin pack 2, gem
            // pack 1 and chest 1.
            shop.CoinTab_ItemButtons = Items(shop.CoinTab, 4); shop.GemTab_ItemButtons = Items(shop.GemTab, 4); shop.ChestTab_ItemButtons = Items(shop.ChestTab, 3);
            // One button per Tab value, in enum order, so TabButtons[(int)tab] finds the button
            // for a tab.
            shop.TabButtons = Enum.GetValues<CurrencyShop.Tab>().Select(tab =>
            {
                var b = Add<CurrencyShop_TabButton>("TabButton", page.transform);
                b.MyTab = tab; b.MyRect = b.gameObject.AddComponent<RectTransform>(); b.MyImage = b.gameObject.AddComponent<Image>();
                // The selected colour is red, which C2 reads back from the gem tab button.
                b.NormalColor = Color.white; b.SelectedColor = Color.red;
                return b;
            }).ToArray();
            shop.SpecialOfferAlertObj = Go("OfferAlert", shop.transform);
            shop.DiscountBoard = new[] { Go("Board", page.transform) }; shop.DiscountBoardText = new[] { Txt(page.transform) };
            shop.WellComeOfferButtonObject = Go("Offer", shop.SpecialOfferTab.transform); shop.WellcomeOfferTimerText = Txt(shop.SpecialOfferTab.transform);
            shop.SpecialOfferPageDontHaveAny = Go("NoOffer", shop.SpecialOfferTab.transform);
            // The welcome offer lasts 3600 seconds, so its clock reads "59:58" two seconds after
            // it starts.
            shop.WellcomeOfferValidateTime = 3600;

            var free = Add<CurrencyShop_FreeTab>("FreeTab", page.transform);
            shop.FreeTab = free.gameObject;
            var f = free.transform;
            free.Ad_NotAvailble = Go("NoAd", f); free.Ad_Timer = Go("Timer", f); free.AdAvailble = Go("Ad", f);
            free.Ad_TimerText = Txt(f); free.Ad_RewardCoinText = Txt(f);
            free.TelegramCoinTex = Txt(f); free.InstagramCoinText = Txt(f); free.ShareCoinText = Txt(f);
            free.TelegramTick = Go("TelegramTick", f); free.InstagramTick = Go("InstagramTick", f); free.ShareTick = Go("ShareTick", f);
            // The two share images differ in size, so the share test can tell which store's image
            // was written to disk.
            free.ImageForShare = new Texture2D(4, 4); free.ImageForShareMyket = new Texture2D(8, 8);
            free.TelegramURL = "https://t.me/game"; free.InstagramURL = "https://instagram.com/game";
            free.ShareSubject = "Game"; free.ShareDesc = "Get it on Bazaar"; free.ShareDescMyket = "Get it on Myket";

            var w = Add<OfflineWorker>("Worker");
            // Arrays are indexed by WorkerIndex. Worker 0 earns 120 an hour up to 500, and worker
            // 1 earns 240 an hour up to 1000.
            w.InComeInHour = new[] { 120, 240 }; w.MaxInCome = new[] { 500, 1000 };
            w.StoreItemId = new[] { "worker_1", "worker_2" }; w.BuyPage = Go("BuyPage", w.transform);
        });
    }

    static CoinSystem Coins => CoinSystem.Instance;
    static CurrencyShop Shop => CurrencyShop.Instance;
    static MessageBox Box => MessageBox.Instance;
    static CurrencyShop_FreeTab Free => Shop.FreeTab.GetComponent<CurrencyShop_FreeTab>();
    /// <summary>
    /// Fails the test unless the server's gift update arrives within the RunUntil limit of 10.
    /// </summary>
    static void Online() => Assert.True(Host.RunUntil(() => ServerSystem.Instance.GiftUpdated, 10));
    /// <summary>
    /// Null while the message box is hidden, otherwise the upper and centre lines joined together.
    /// This lets one assert cover both whether a message appeared and what it said.
    /// </summary>
    static string Shown => Box.MyGameObject.activeSelf ? Box.UpLineText.text + Box.CenterLineText.text : null;

    [Fact] // C1
    public void CoinsAndGemsCountOnTheShownPanelAndJumpWhileHidden()
    {
        // No title data, so this runs offline. The balances start at 1000 coins and 0 gems.
        World();
        Host.Frame();
        Assert.Equal(0, Coins.VibrationValue);
        // While the panel is hidden the text jumps straight to 1000 + 500 and no popup appears.
        Coins.AddCoin(500);
        Assert.Equal("1,500", Coins.CoinText.text);
        Assert.Equal(5, Coins.VibrationValue);
        Assert.False(Coins.AddNumbers[0].MyGameObject.activeSelf);

        // Once the panel is shown, gains count up over time and play the sound.
        Coins.SetState(CoinSystem.VisibilityState.IsShowen);
        Coins.AddGem(100);
        Coins.AddGem(50);
        Assert.True(Coins.Sfx.isPlaying);
        Host.Run(0.5f);
        // Halfway through the count the gem text sits strictly between the two gains' totals, 100
        // and 150.
        Assert.InRange(int.Parse(Coins.GemText.text), 101, 149);
        // The two gem gains share one popup that shows their sum, 100 + 50.
        Assert.Equal("+150", Coins.AN_AG.MyText.text);
        Assert.Equal(Color.green, Coins.AN_AG.MyText.color);
        Host.Run(0.6f); // the popup's animation ends it
        Assert.Null(Coins.AN_AG);
        bool? spent = null;
        // 1500 + 9,999,500 = 10,001,000 coins, and spending 1000 leaves exactly 10,000,000.
        Coins.AddCoin(9999500);
        Coins.UseCoin(1000, false, r => spent = r);
        Assert.True(spent);
        Assert.Equal("-1,000", Coins.AN_UC.MyText.text);
        Assert.Equal(Color.red, Coins.AN_UC.MyText.color);
        Host.Run(3);
        Assert.Equal("150", Coins.GemText.text);
        Assert.Equal("10,000,000", Coins.CoinText.text);
        // A ten-character balance at 20 per letter comes to 200, the maximum. Three characters
        // come to 60, below the 80 minimum.
        Assert.InRange(Coins.CoinBoardTransform.sizeDelta.x, 199, 201);
        Assert.InRange(Coins.GemBoardTransform.sizeDelta.x, 79, 81);
        Assert.Equal(10000000, Coins.Coin);
        // Only the first two resource events are compared: the 500 coin gain and then the first
        // 100 gem gain.
        Assert.Equal(new[] { "Resource Source:Coin:Reward:none 500", "Resource Source:Gem:Reward:none 100" }, GameAnalytics.Events.Where(e => e.StartsWith("Resource")).Take(2));
    }

    [Fact]
    public void AQueuedCountGivesWayToTheBalanceShownWhilePausedOrHidden()
    {
        World();
        Host.Frame();
        Coins.SetState(CoinSystem.VisibilityState.IsShowen);
        Coins.AddCoin(500);
        Coins.AddGem(100);
        Host.Run(0.2f);
        // With time frozen, the queued 50 gems cannot count up, and the test expects the final 150
        // to appear anyway.
        Time.timeScale = 0;
        Coins.AddGem(50);
        Host.Run(0.2f);
        Assert.Equal("150", Coins.GemText.text);
        Time.timeScale = 1;
        // While hidden, the coin text shows 1000 + 500 + 100 = 1,600 directly.
        Coins.SetState(CoinSystem.VisibilityState.IsHidden);
        Coins.AddCoin(100);
        Host.Run(2);
        Assert.Equal("1,600", Coins.CoinText.text);
    }

    [Fact]
    public void AShortfallIsRefusedAndOpensTheMatchingShopTab()
    {
        World();
        Host.Frame();
        bool? paid = null;
        // One coin more than the starting 1000. Passing false refuses the spend without opening
        // the shop.
        Coins.UseCoin(1001, false, r => paid = r);
        Assert.False(paid);
        Assert.False(Shop.MyGameObject.activeSelf);
        // Passing true opens the coin tab but still takes nothing.
        Coins.UseCoin(1001, true, r => paid = r);
        Assert.Equal(1000, Coins.Coin);
        Assert.True(Shop.MyGameObject.activeSelf);
        Assert.True(Shop.CoinTab.activeSelf);
        Assert.Equal("1,000", Shop.CoinTab_ItemButtons[0].AmountText.text);

        Shop.ShowTab(CurrencyShop.Tab.Chest);
        // Chest 0 costs gems and the balance is 0, so the click moves the shop to the gem tab
        // instead of buying.
        Shop.ChestTab_ItemButtons[0].OnClick();
        Assert.Equal(CurrencyShop.Tab.Gem, Shop.CurrentTab);
        Assert.True(Shop.GemTab.activeSelf);
        Assert.False(Shop.ChestTab.activeSelf);
        Assert.Equal(0, Coins.Gem);
    }

    [Fact] // C2
    public void ShopTabsShowPacksWithDiscountAndSellPacksChestsAndSpecialPacks()
    {
        // Every store request returns a token, so purchases in this test are paid.
        AndroidBridge.Store = id => "token-" + id;
        World("DiscountPrice", "0.75");
        Online();
        Assert.True(Coins.DiscountBoard.activeSelf);
        // A price factor of 0.75 shows as a 25 percent discount on the coin system's board.
        Assert.Equal("ﻒﯿﻔﺨﺗ %25", Coins.DiscountBoardText.text);

        Coins.OnClickGemBoard();
        Host.Run(2);
        var gemButton = Shop.TabButtons[(int)CurrencyShop.Tab.Gem];
        Assert.Equal(Color.red, gemButton.MyImage.color);
        // The selected tab button grows to about 1.25 to 1.3 scale while the others stay at unit
        // scale.
        Assert.InRange(gemButton.MyRect.localScale.x, 1.25f, 1.3f);
        Assert.Equal(Vector3.one, Shop.TabButtons[0].MyRect.localScale);
        var item = Shop.GemTab_ItemButtons[1];
        // Gem pack 1 gives 30 gems at 12,000, discounted by 0.75 to 9,000.
        Assert.Equal(("30", "12,000", "9,000"), (item.AmountText.text, item.PriceText.text, item.DiscountPrice.text));
        Assert.True(item.CashValueObj.activeSelf && item.DiscountObj.activeSelf);
        Assert.Equal("ﻒﯿﻔﺨﺗ %25", Shop.DiscountBoardText[0].text);

        item.OnClick();
        Host.Run(0.2f);
        Assert.Equal(30, Coins.Gem);

        Shop.TabButtons[(int)CurrencyShop.Tab.Chest].OnClick();
        var chest = Shop.ChestTab_ItemButtons[1];
        Assert.Equal(("٢ ﻕﻭﺪﻨﺻ", "25"), (chest.AmountText.text, chest.PriceText.text));
        // Chests are priced in gems and show no discount.
        Assert.True(chest.GemValueObj.activeSelf && !chest.DiscountObj.activeSelf);
        chest.OnClick();
        // Buying chest 1 takes 25 of the 30 gems just bought, leaving 5.
        Assert.Equal(5, Coins.Gem);

        int specialResults = 0;
        // Counts how many times the special purchase reports a result.
        Shop.OnBuySpecial += () => specialResults++;
        Shop.OnSpecialBuyClick(1);
        Host.Run(0.2f);
        Assert.Equal(1, specialResults);
        // Special pack 1 adds 10,000 coins to the 1000, hires worker 1 and closes the shop.
        Assert.Equal(11000, Coins.Coin);
        Assert.True(OfflineWorker.Instance.IsPurchased);
        Assert.Equal(1, OfflineWorker.Instance.WorkerIndex);
        Assert.False(Shop.MyGameObject.activeSelf);
    }

    [Fact]
    public void TheWelcomeOfferRunsFromItsFirstCheckAndIsBoughtOnce()
    {
        int asked = 0;
        // Counts store requests so the test can check that a second welcome offer click never
        // reaches the store.
        AndroidBridge.Store = id => { asked++; return "token"; };
        World();
        Host.Frame();
        Assert.True(Shop.SpecialOfferAlertObj.activeSelf);
        // The offer's start time is recorded as ticks when the shop first checks it, which here is
        // during the first frame.
        Assert.InRange(new DateTime(Shop.WellcomeOfferStartTime), DateTime.Now.AddMinutes(-1), DateTime.Now);
        Shop.ShowTab(CurrencyShop.Tab.SpecialOffer);
        Assert.True(Shop.WellComeOfferButtonObject.activeSelf);
        Assert.False(Shop.SpecialOfferPageDontHaveAny.activeSelf);

        Shop.OnClickBuyWellcomeOffer();
        Host.Run(0.2f);
        // The offer gives 20 gems and 2000 coins, taking the balance from 1000 to 3000.
        Assert.Equal((20, 3000), (Coins.Gem, Coins.Coin));
        Assert.False(Shop.WellComeOfferButtonObject.activeSelf);
        Assert.True(Shop.SpecialOfferPageDontHaveAny.activeSelf);
        Assert.False(Shop.SpecialOfferAlertObj.activeSelf);
        Shop.OnClickBuyWellcomeOffer();
        Host.Run(0.2f);
        // Only the first purchase asked the store, and the coins stay at 3000.
        Assert.Equal(1, asked);
        Assert.Equal(3000, Coins.Coin);
    }

    [Fact]
    public void DiscountBoardsShowTheRoundedPercent()
    {
        World("DiscountPrice", "0.8");
        Online();
        Shop.ShowTab(CurrencyShop.Tab.Coin);
        // A factor of 0.8 gives 20 percent on both discount boards.
        Assert.Equal(("ﻒﯿﻔﺨﺗ %20", "ﻒﯿﻔﺨﺗ %20"), (Coins.DiscountBoardText.text, Shop.DiscountBoardText[0].text));
    }

    [Fact]
    public void TheWelcomeOfferClockRunsDownAndClosesTheOfferAtZero()
    {
        World();
        Host.Frame();
        Shop.ShowTab(CurrencyShop.Tab.SpecialOffer);
        Host.Run(2);
        Assert.Equal("59:58", Shop.WellcomeOfferTimerText.text);
        ObscuredPrefs.SetLong("WellcomeOfferStartTime", DateTime.Now.AddHours(-1).Ticks); // the phone's clock runs on with the game
        // Moving the stored start back an hour means the remaining time is already gone, and these
        // frames let the clock notice and close the offer.
        Host.Run(3598, 1);
        Assert.True(Shop.SpecialOfferPageDontHaveAny.activeSelf);
        Assert.False(Shop.WellComeOfferButtonObject.activeSelf || Shop.SpecialOfferAlertObj.activeSelf);
    }

    [Fact]
    public void AnExpiredWelcomeOfferIsGoneForGood()
    {
        AndroidBridge.Store = id => "token";
        // One second past the 3600-second window, written before the shop first reads it.
        ObscuredPrefs.SetLong("WellcomeOfferStartTime", DateTime.Now.AddSeconds(-3601).Ticks);
        World();
        Host.Frame();
        Assert.False(Shop.SpecialOfferAlertObj.activeSelf);
        // The offer is marked both done and last chance, so it never reappears.
        Assert.True(Shop.WellcomeOfferDone && Shop.WellcomeOfferLastChance);
        Shop.ShowTab(CurrencyShop.Tab.SpecialOffer);
        Assert.True(Shop.SpecialOfferPageDontHaveAny.activeSelf);
        Assert.False(Shop.WellComeOfferButtonObject.activeSelf);
        Shop.OnClickBuyWellcomeOffer();
        Host.Run(0.2f);
        // Clicking buy after expiry leaves both balances unchanged.
        Assert.Equal((0, 1000), (Coins.Gem, Coins.Coin));
    }

    [Theory] // C3
    [InlineData(InAppPurchases.Stores.CafeBazaar, false)]
    [InlineData(InAppPurchases.Stores.CafeBazaar, true)]
    [InlineData(InAppPurchases.Stores.Myket, false)]
    [InlineData(InAppPurchases.Stores.Myket, true)]
    public void AStorePurchaseGrantsThePackOnlyWhenPaid(InAppPurchases.Stores store, bool paid)
    {
        var asked = new List<string>();
        // Records every product id the chosen store is asked for, and answers with a token only
        // when paid is true.
        Func<string, string> answer = id => { asked.Add(id); return paid ? "token" : null; };
        if (store == InAppPurchases.Stores.Myket) MyketPlugin.MyketIAB.Store = answer; else AndroidBridge.Store = answer;
        World();
        // Set after World but before the first frame, so the shop buys through this store.
        InAppPurchases.Instance.Store = store;
        Host.Frame();
        Shop.ShowTab(CurrencyShop.Tab.Coin);
        Shop.CoinTab_ItemButtons[2].OnClick();
        Host.Run(0.2f);
        // Coin pack index 2 is the product id coin_3, and it is the only request.
        Assert.Equal(new[] { "coin_3" }, asked);
        // A paid purchase adds 7000 coins to 1000. An unpaid one shows Failed and adds nothing.
        Assert.Equal(paid ? 8000 : 1000, Coins.Coin);
        Assert.Equal(paid ? null : Failed, Shown);
        Assert.True(Shop.CoinTab.activeSelf);
    }

    [Fact] // C4
    public void ARewardedAdPaysAfterTheMessageAndStartsTheCooldown()
    {
        World();
        Host.Run(61); // the first ad waits for the cooldown from the game's start
        Shop.ShowTab(CurrencyShop.Tab.Free);
        Assert.True(Free.AdAvailble.activeSelf);
        // The free tab shows a 100 coin ad reward.
        Assert.Equal("ﻪﻜﺳ 100", Free.Ad_RewardCoinText.text);
        Free.OnClickShowAd();
        Host.Run(0.2f);
        Assert.Equal("ﺎﻤﺷ ﻪﺑ ﯽﺗﺎﻐﯿﻠﺒﺗ ىﻮﯾﺪﯾﻭ ﻩﺰﯾﺎﺟ ﻪﻜﺳ 100", Shown);
        // Coins are paid only when the player dismisses the reward message.
        Assert.Equal(1000, Coins.Coin);
        Box.OnOkClick();
        Assert.Equal(1100, Coins.Coin);
        Assert.Equal(CurrencyShop_FreeTab.AdState.Timer, Free.CurrentState);
        Host.Run(15);
        // Fifteen seconds into the 60-second cooldown the timer reads 00:45.
        Assert.Equal("00:45", Free.Ad_TimerText.text);
        Free.OnClickShowAd();
        Host.Run(0.2f);
        // During the cooldown a click shows no message and keeps the timer showing.
        Assert.Null(Shown);
        Assert.True(Free.Ad_Timer.activeSelf);
        Host.Run(60);
        // After the cooldown ends, the ad is offered again.
        Assert.True(Free.AdAvailble.activeSelf);
        Assert.Contains("Resource Source:Coin:Reward:none 100", GameAnalytics.Events);
    }

    [Theory]
    [InlineData(AdOutcome.ClosedWithoutReward, 0, "ﯽﺗﺎﻐﯿﻠﺒﺗ ىﻮﯾﺪﯾﻭ ﺪﯾﺎﺑ ﻩﺰﯾﺎﺟ ﺖﻓﺎﯾﺭﺩ ىﺍﺮﺑ")]
    [InlineData(AdOutcome.ShowError, 0, null)]
    [InlineData(AdOutcome.Rewarded, 10, "ﺪﯾﺩﺮﻛ ﻩﺪﻫﺎﺸﻣ ﺍﺭ ﺩﻮﺧ ﻪﻧﺍﺯﻭﺭ ﻎﯿﻠﺒﺗ ١٠ ﺎﻤﺷ")]
    public void AnAdWithoutARewardPaysNothingAndLeavesNoCooldown(AdOutcome outcome, int adsToday, string message)
    {
        World();
        Host.Run(61);
        // Ten recorded plays reach the daily ad limit, so the third case gets a limit message
        // instead of a reward.
        for (int i = 0; i < adsToday; i++) AdTiming.Instance.AdPlayed();
        Shop.ShowTab(CurrencyShop.Tab.Free);
        Adivery.Outcome = outcome;
        Free.OnClickShowAd();
        Host.Run(0.2f);
        Assert.Equal(message, Shown);
        // Dismisses the message when one appeared, to show that even its OK button pays nothing.
        if (message != null) Box.OnOkClick();
        Assert.Equal(1000, Coins.Coin);
        // No reward means no cooldown starts.
        Assert.NotEqual(CurrencyShop_FreeTab.AdState.Timer, Free.CurrentState);
    }

    static void LeaveAndReturn(int seconds = 0)
    {
        // Losing and regaining focus is how the free tab measures time spent outside the game.
        Free.SendMessage("OnApplicationFocus", false);
        // The extra 5 ms keeps the measured stay above zero even when seconds is 0.
        Thread.Sleep(seconds * 1000 + 5);
        Free.SendMessage("OnApplicationFocus", true);
    }

    [Fact]
    public void SocialPagesPayOnceEachAfterTheStayOutside()
    {
        World();
        Host.Frame();
        Shop.ShowTab(CurrencyShop.Tab.Free);
        Host.Frame();
        // With a zero-second confirmation, any stay outside counts.
        Free.SecondToConfirm = 0;
        // Each social page pays 100 coins.
        Assert.Equal("ﻪﮑﺳ 100", Free.TelegramCoinTex.text);
        Free.OnTelegramClick();
        Assert.Contains("Application.OpenURL: https://t.me/game", Host.Log);
        LeaveAndReturn();
        Assert.Equal(1100, Coins.Coin);
        Assert.True(Free.TelegramTick.activeSelf && !Free.InstagramTick.activeSelf);
        // Telegram is already earned, so a second visit pays nothing.
        Free.OnTelegramClick();
        LeaveAndReturn();
        Free.OnInstagramClick();
        // Regaining focus without having left first does not pay Instagram.
        Free.SendMessage("OnApplicationFocus", true);
        Assert.Equal(1100, Coins.Coin);
        LeaveAndReturn();
        // A real stay outside pays Instagram: 1100 + 100 = 1200.
        Assert.Equal(1200, Coins.Coin);
        Assert.True(Free.InstagramTick.activeSelf);
    }

    [Fact]
    public void AShortStayOutsideEndsTheCheckWithoutReward()
    {
        World();
        Host.Frame();
        Shop.ShowTab(CurrencyShop.Tab.Free);
        // A stay must last at least one second to count.
        Free.SecondToConfirm = 1;
        Free.OnInstagramClick();
        // The 5 ms stay is too short, and it ends the Instagram check.
        LeaveAndReturn();
        // A long enough stay after that still pays nothing, because the check has already ended.
        LeaveAndReturn(1);
        Assert.Equal(1000, Coins.Coin);
        Assert.False(Free.InstagramEarned);
    }

    [Fact]
    public void ShareOpensAndroidsShareSheetWithTheStoresTextAndImageThenPaysOnce()
    {
        World();
        // The Myket store selects the Myket share image and text.
        InAppPurchases.Instance.Store = InAppPurchases.Stores.Myket;
        Host.Frame();
        Shop.ShowTab(CurrencyShop.Tab.Free);
        Free.SecondToConfirm = 0;
        Free.OnShareClick();
        string file = Path.Combine(DataPath, "share.png");
        // The PNG written to the data path must match the Myket image byte for byte.
        Assert.Equal(Free.ImageForShareMyket.EncodeToPNG(), File.ReadAllBytes(file));
        Assert.Contains("AndroidJavaObject android.content.Intent.putExtra(android.intent.extra.TEXT, Get it on Myket)", Host.Log);
        Assert.Contains("AndroidJavaClass android.net.Uri.parse(file://" + file + ")", Host.Log);
        Assert.Contains("AndroidJavaClass android.content.Intent.createChooser(android.content.Intent, Game)", Host.Log);
        Assert.Contains(Host.Log, l => l.StartsWith("AndroidJavaObject com.unity3d.player.UnityPlayer.currentActivity.startActivity("));
        LeaveAndReturn();
        Free.OnShareClick();
        // A second share pays nothing, so the total stays at 1000 + 100.
        LeaveAndReturn();
        Assert.Equal(1100, Coins.Coin);
        Assert.True(Free.ShareTick.activeSelf);
    }

    static ConversationData Con(string name)
    {
        // Each conversation has one avatar whose character name is the given name and no
        // dialogues, so the played list records which conversation started.
        var avatar = Host.Prefab(name, g => { var a = g.AddComponent<ConversationAvatar>(); a.CharacterName = name; a.MyGameObject = g; });
        var con = ScriptableObject.CreateInstance<ConversationData>();
        con.Avatars = new List<ConversationAvatar> { avatar.GetComponent<ConversationAvatar>() };
        con.Dialogues = new List<ConversationData.Dialogue>();
        return con;
    }

    static FootBoys Boys(List<string> played)
    {
        FootBoys boys = null;
        Host.Build(() =>
        {
            var story = Add<Story_GamePlay>("Story");
            story.enabled = false; // the story scene's controller: only its freeze stack is used here
            story.lastCharacterState = new List<Story_GamePlay.CharacterState>();
            story.CurrentChracterState = Story_GamePlay.CharacterState.Free;
            story._input = Add<Story_Input>("Input", story.transform);
            story._input.ControlsAnimator = story._input.gameObject.AddComponent<Animator>();
            var talk = Add<ConversationSystem>("Conversation");
            talk.BaseGameObject = Go("Base", talk.transform);
            talk.RightVision = Add<ConversationVision>("Right", talk.transform);
            talk.LeftVision = Add<ConversationVision>("Left", talk.transform);
            foreach (var v in new[] { talk.RightVision, talk.LeftVision }) { v.MyGameObject = v.gameObject; v.MyAudioSource = v.gameObject.AddComponent<AudioSource>(); }
            // Collects the names passed to each started conversation, in order.
            talk.OnStartConversationEvent += names => played.AddRange(names);
            boys = Add<FootBoys>("FootBoys");
            boys.Workers = new[] { Go("Worker0", boys.transform), Go("Worker1", boys.transform) };
            boys.GiveCoinInteract = new[] { Go("Give0", boys.transform), Go("Give1", boys.transform) };
            boys.BuyInteract = Go("Buy", boys.transform);
            boys.IntroCon = Con("Intro"); boys.NotBuyyedCon = Con("NotBought");
            boys.BuyyedCon = new[] { Con("Bought0"), Con("Bought1") };
            // One pay pack per worker index, each with a normal and a long-time conversation.
            boys.ConPacks = new[] { 0, 1 }.Select(i => new FootBoys.ConPack { NormalPay = new[] { Con("Pay" + i) }, LongTimePay = new[] { Con("LongPay" + i) } }).ToArray();
        });
        return boys;
    }

    [Fact] // C5
    public void TheStoryWorkerIsHiredThenPaysItsEarningsDoubledByAnAd()
    {
        // Myket answers every request with a token, so the worker purchase is paid.
        MyketPlugin.MyketIAB.Store = id => "token";
        var played = new List<string>();
        World();
        InAppPurchases.Instance.Store = InAppPurchases.Stores.Myket;
        var boys = Boys(played);
        Host.Run(0.5f);
        Assert.True(boys.BuyInteract.activeSelf && boys.Workers.All(w => w.activeSelf));
        boys.OnBuyClick();
        var worker = OfflineWorker.Instance;
        Assert.True(worker.BuyPage.activeSelf);
        // Hires worker 1, the 240-an-hour worker.
        worker.OnShop_BuyClick(1);
        Host.Run(0.2f);
        Assert.True(worker.IsPurchased);
        Assert.False(worker.BuyPage.activeSelf || boys.BuyInteract.activeSelf);
        // The intro conversation and then worker 1's bought conversation ran, and the character is
        // free again afterwards.
        Assert.Equal(new[] { "Intro", "Bought1" }, played);
        Assert.Equal(Story_GamePlay.CharacterState.Free, Story_GamePlay.Instance.CurrentChracterState);
        Assert.False(Story_GamePlay.Instance._input.IsHide);

        Host.Reset(); // the player leaves for half an hour and comes back
        played.Clear();
        World();
        boys = Boys(played);
        // LastTimeInGame counts minutes, so this puts the last visit 30 minutes earlier.
        OfflineWorker.Instance.LastTimeInGame -= 30;
        Host.Run(0.5f);
        // Thirty minutes at 240 an hour is 120 coins.
        Assert.Equal(120, OfflineWorker.Instance.Coin);
        // Only the hired worker 1 is shown.
        Assert.Equal(new[] { false, true }, boys.Workers.Select(w => w.activeSelf));
        Assert.True(boys.GiveCoinInteract[1].activeSelf);
        boys.OnGetCoinClick();
        Assert.Equal(new[] { "Pay1" }, played);
        Assert.True(Box.YesButtonObj.activeSelf);
        // Yes chooses the doubling ad, which rewards because of the constructor's default outcome.
        Box.OnYesClick();
        Host.Run(0.2f);
        // 1000 + 2 × 120 = 1240, and the worker's stored coins drop to 0.
        Assert.Equal(1240, Coins.Coin);
        Assert.Equal(0, OfflineWorker.Instance.Coin);
        Assert.False(boys.GiveCoinInteract[1].activeSelf);
        Assert.Equal(Story_GamePlay.CharacterState.Free, Story_GamePlay.Instance.CurrentChracterState);
    }

    [Fact]
    public void AnUnpaidWorkerStaysUnhiredAndTheBuyPageStaysOpen()
    {
        var played = new List<string>();
        World();
        var boys = Boys(played);
        Host.Run(0.5f);
        boys.OnBuyClick();
        // The default store answer is null, so this purchase fails.
        OfflineWorker.Instance.OnShop_BuyClick(0);
        Host.Run(0.2f);
        Assert.Equal("ﺪﺷ ﻪﺟﺍﻮﻣ ﻞﻜﺸﻣ ﺎﺑ ﺎﻤﺷ ﺪﯾﺮﺧ", Shown);
        Assert.False(OfflineWorker.Instance.IsPurchased);
        Assert.True(OfflineWorker.Instance.BuyPage.activeSelf);
        OfflineWorker.Instance.OnShop_CloseClick();
        // Closing the buy page without a purchase plays the not-bought conversation after the
        // intro.
        Assert.Equal(new[] { "Intro", "NotBought" }, played);
        Assert.True(boys.BuyInteract.activeSelf);
    }

    /// <summary>
    /// Worked cases: 9 minutes for worker 1 at 4 a minute, halved, gives 18. 10 minutes for worker
    /// 0 at 2 a minute gives 20. 600 minutes gives 1200, capped at 500.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0)]
    [InlineData(9, 1, 18)]
    [InlineData(10, 0, 20)]
    [InlineData(600, 0, 500)]
    public void OfflineEarningsAreHalfRateUnderTenMinutesAndCapped(int minutesAway, int workerIndex, int coins)
    {
        World();
        var worker = OfflineWorker.Instance;
        worker.WorkerIndex = workerIndex;
        // Back-dates the last visit by minutesAway before the first frame computes the earnings.
        worker.LastTimeInGame = worker.GetNowTime_InMinutes() - minutesAway;
        Host.Frame();
        Assert.Equal(coins, worker.Coin);
    }

    [Theory] // C6
    [InlineData(true)]
    [InlineData(false)]
    public void TheNowruzGiftPaysOnceADayWhileTheServerListsIt(bool listed)
    {
        // When listed is false, the title data carries a different key, so the Nowruz entry is
        // absent.
        World(listed ? "Nowruz" : "DerbyGift", "1");
        Online();
        GameObject button = null;
        Nowruz gift = null;
        // _eydiObj is private, so reflection assigns the gift button.
        Host.Build(() => { gift = Add<Nowruz>("Nowruz"); button = Go("Eydi", gift.transform); typeof(Nowruz).GetField("_eydiObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gift, button); });
        Host.Frame();
        Assert.Equal(listed, gift.gameObject.activeSelf);
        if (!listed) return;
        Assert.True(button.activeSelf);
        gift.OnEydiClick();
        // The gift message appears first, and the 500 coins come only on OK.
        Assert.Equal("!ﺯﻭﺭﻮﻧ ﻮﻤﻋ ﺯﺍ ﺕﺯﻭﺮﻣﺍ ىﺪﯿﻋ ﻪﻜﺳ ﺎﺗ 500", Shown);
        Box.OnOkClick();
        Assert.Equal(1500, Coins.Coin);
        Assert.False(button.activeSelf);
        // The same day, a second click shows nothing and pays nothing.
        gift.OnEydiClick();
        Assert.Null(Shown);
        Assert.Equal(1500, Coins.Coin);
    }

    [Fact]
    public void TheNowruzGiftShowsOnTheFirstMenuAfterLaunch()
    {
        // Loads the real Core scene and runs until the menu loads, to check that the gift is
        // active from the first menu.
        PlayFabServer.Titles[GameScenes.TitleId] = new Dictionary<string, string> { ["DiscountPrice"] = "0.8", ["Nowruz"] = "1" };
        Scenes.SetCatchScene(SceneEnum.Menu);
        GameScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Core");
        Assert.True(Host.RunUntil(() => Menu.Instance && ServerSystem.Instance.GiftUpdated, 10));
        var gift = Menu.Instance.GetComponentInChildren<Nowruz>(true);
        Assert.True(gift.gameObject.activeSelf && gift.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void FlyingCoinsRunTheirCallbackOnceWhenTheFirstArrives()
    {
        World();
        CoinVisualizer vis = null;
        RectTransform target = null;
        Host.Build(() =>
        {
            var cam = Add<Camera>("Camera");
            // Tagged MainCamera so that Camera.main finds it.
            cam.tag = "MainCamera";
            vis = Add<CoinVisualizer>("Visualizer");
            vis.gameObject.AddComponent<RectTransform>();
            vis.MyCanvas = vis.gameObject.AddComponent<Canvas>();
            vis.Coins = Enumerable.Range(0, 2).Select(i =>
            {
                var c = Add<CoinVisualizer_Coin>("Coin", vis.transform);
                c.MyGameObject = c.gameObject; c.MyRectTransform = c.gameObject.AddComponent<RectTransform>(); c.MyAudio = c.gameObject.AddComponent<AudioSource>();
                c.gameObject.SetActive(false);
                return c;
            }).ToArray();
            // Coins spawn 0.1 s apart and each flies for 0.5 s.
            vis.SpawnDelay = 0.1f; vis.MoveDuration = 0.5f;
            target = Rect(null);
            target.position = new Vector3(300, 200, 0);
        });
        Host.Frame();
        int arrived = 0;
        // Asks for 3 coins from a pool of 2. The callback adds 25 coins.
        vis.ShowCoin("reward", Vector3.zero, target, 3, () => { arrived++; Coins.AddCoin(25); });
        Host.Run(0.25f);
        // After 0.25 s both pooled coins are flying, and none has arrived yet.
        Assert.True(vis.Coins.All(c => c.MyGameObject.activeSelf));
        Assert.Equal(0, arrived);
        Host.Run(1);
        Assert.Equal(1, arrived);
        Assert.Equal(1025, Coins.Coin);
        // After the flight every coin is back in the pool, resting on the target position.
        Assert.True(vis.Coins.All(c => !c.MyGameObject.activeSelf && c.MyRectTransform.position.Equals(target.position)));
        vis.ShowCoinFromUI("reward", Vector3.zero, target, 1);
        Host.Run(1);
        // Finished flights are removed from _showCoinDic.
        Assert.Empty(vis._showCoinDic);

        // no coin flies: none asked, or none free for any spawn
        vis.ShowCoinFromUI("none", Vector3.zero, target, 0, () => arrived++);
        vis.ShowCoinFromUI("none", Vector3.zero, target, 0, () => arrived++);
        vis.ShowCoin("two", Vector3.zero, target, 2);
        Host.Run(0.15f);
        // Both coins are still busy with the "two" flight, so this spawn finds no free coin.
        vis.ShowCoin("busy", Vector3.zero, target, 1, () => arrived++);
        Host.Run(1);
        // One earlier arrival plus three callbacks that ran without any coin flying: the two
        // zero-coin requests and the busy one.
        Assert.Equal(4, arrived);
        Assert.Empty(vis._showCoinDic);
    }
}
