/*
 * Runs the currency shop panel. One scene instance is reachable through Instance once Awake has
 * run. It shows one of five tab pages, fills item buttons from CurrencyDB packs and drives a
 * time-limited welcome offer. ShowTab opens the panel, and setting CurrentTab switches the active
 * page, restyles every tab button and refreshes that page. The offer's start time and its done and
 * last-chance flags are kept in persistent storage. CheckWellcomeOfferAvailble recomputes
 * availability from them, and Update counts down while the offer is live.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyShop : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke most recently, so Instance returns null until some
    /// Awake has run.
    /// </summary>
    private static CurrencyShop _refrence;
    public static CurrencyShop Instance
    {
        get
        {
            return _refrence;
        }
    }

    public GameObject MyGameObject;
    public GameObject CoinTab;
    public GameObject GemTab;
    public GameObject SpecialOfferTab;
    public GameObject ChestTab;
    public GameObject FreeTab;

    public CurrencyShop_TabButton[] TabButtons;

    /// <summary>
    /// Badge shown only while the welcome offer is live. Start hides it, and
    /// CheckWellcomeOfferAvailble turns it on or off.
    /// </summary>
    public GameObject SpecialOfferAlertObj;

    /// <summary>
    /// DiscountBoard and DiscountBoardText are paired by index, so DiscountBoardText needs at least
    /// as many entries as DiscountBoard.
    /// </summary>
    public GameObject[] DiscountBoard;
    public Text[] DiscountBoardText;

    public enum Tab
    {
        Coin,
        Gem,
        SpecialOffer,
        Chest,
        Free
    }

    /// <summary>
    /// Starts as Coin, the enum's first value, so opening on the Coin tab first plays no click
    /// sound.
    /// </summary>
    Tab _currentTab;

    /// <summary>
    /// Each button is initialised from the CurrencyDB pack at the same index, so each pack list
    /// must hold at least as many entries as its button array.
    /// </summary>
    public UI_CurrencyShop_Item[] CoinTab_ItemButtons;
    public UI_CurrencyShop_Item[] GemTab_ItemButtons;
    public UI_CurrencyShop_Item[] ChestTab_ItemButtons;

    public GameObject WellComeOfferButtonObject;
    public Text WellcomeOfferTimerText;

    public GameObject SpecialOfferPageDontHaveAny;

    /// <summary>
    /// The total time for this offer is available in seconds
    /// </summary>
    public int WellcomeOfferValidateTime;

    /// <summary>
    /// If this boolean is true we have offer and a price board must appear in shop button to notify this offer
    /// </summary>
    public bool WellcomeOfferIsAvailble = false;

    /// <summary>
    /// The time that this offer is available in seonds
    /// </summary>
    public float WellcomeOfferCurrentTimer = 0;

    private void Awake()
    {
        _refrence = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        MyGameObject.SetActive(false);
        SpecialOfferAlertObj.SetActive(false);
        // Running the check on load stamps the offer start time on first launch, even if the shop
        // is never opened.
        CheckWellcomeOfferAvailble();
    }

    void RefreshButtons(Tab t)
    {
        // Every tab button gets the new tab and decides for itself whether it is the selected one.
        for (int i = 0; i < TabButtons.Length; i++)
        {
            TabButtons[i].Refresh(t);
        }
    }

    public Tab CurrentTab
    {
        get
        {
            return _currentTab;
        }

        set
        {
            // The click plays only on a real change. Reassigning the same tab still reactivates
            // the pages and refreshes the items.
            if (_currentTab != value)
            {
                MainMusic.Instance.Click();
            }

            _currentTab = value;
            RefreshButtons(_currentTab);

            // Each case activates exactly one page, deactivates the other four, then refreshes
            // that page. The Free page has no refresh call here.
            switch (_currentTab)
            {
                case Tab.Coin:
                    CoinTab.SetActive(true);
                    GemTab.SetActive(false);
                    SpecialOfferTab.SetActive(false);
                    ChestTab.SetActive(false);
                    FreeTab.SetActive(false);
                    RefreshCoinItems();
                    break;
                case Tab.Gem:
                    CoinTab.SetActive(false);
                    GemTab.SetActive(true);
                    SpecialOfferTab.SetActive(false);
                    ChestTab.SetActive(false);
                    FreeTab.SetActive(false);
                    RefreshGemItems();
                    break;
                case Tab.SpecialOffer:
                    CoinTab.SetActive(false);
                    GemTab.SetActive(false);
                    SpecialOfferTab.SetActive(true);
                    ChestTab.SetActive(false);
                    FreeTab.SetActive(false);
                    // ShowTab activates MyGameObject before setting CurrentTab, so this check sees
                    // the panel as active and also refreshes the special offer page.
                    CheckWellcomeOfferAvailble();
                    break;
                case Tab.Chest:
                    CoinTab.SetActive(false);
                    GemTab.SetActive(false);
                    SpecialOfferTab.SetActive(false);
                    ChestTab.SetActive(true);
                    FreeTab.SetActive(false);
                    RefreshChestItems();
                    break;
                case Tab.Free:
                    CoinTab.SetActive(false);
                    GemTab.SetActive(false);
                    SpecialOfferTab.SetActive(false);
                    ChestTab.SetActive(false);
                    FreeTab.SetActive(true);
                    break;
            }
        }
    }

    public void ShowTab(Tab tab)
    {
        MyGameObject.SetActive(true);
        CurrentTab = tab;

        // GetDiscount acts as a price multiplier, where below 1 means a discount. For example,
        // 0.75 gives (1 - 0.75) * 100 = 25, shown after the fixed prefix. A value of 1 or more
        // hides every board.
        if (ServerSystem.Instance.GetDiscount < 1)
        {
            for (int i = 0; i < DiscountBoard.Length; i++)
            {
                DiscountBoard[i].SetActive(true);
                DiscountBoardText[i].text = "ﻒﯿﻔﺨﺗ %" + Mathf.RoundToInt((1-ServerSystem.Instance.GetDiscount)*100);
            }
        }
        else
        {
            for (int i = 0; i < DiscountBoard.Length; i++)
            {
                DiscountBoard[i].SetActive(false);
            }
        }
    }

    public void OnCloseClick()
    {
        MyGameObject.SetActive(false);
    }

    /// <summary>
    /// Refresh Visual and Values of Coin Item Shops 
    /// </summary>
    public void RefreshCoinItems()
    {
        for (int i = 0; i < CoinTab_ItemButtons.Length; i++)
        {
            // The first Init argument is a category id: 0 for coin packs, 1 for gem packs, 2 for
            // chests. OnSpecialBuyClick uses 3 for special items.
            CoinTab_ItemButtons[i].Init(0, i, CurrencyDB.Instance.CoinPacks[i]);
        }
    }

    /// <summary>
    /// Refresh Visual and Values of Gem Item Shops 
    /// </summary>
    public void RefreshGemItems()
    {
        for (int i = 0; i < GemTab_ItemButtons.Length; i++)
        {
            GemTab_ItemButtons[i].Init(1, i, CurrencyDB.Instance.GemPacks[i]);
        }
    }

    public void RefreshChestItems()
    {
        for (int i = 0; i < ChestTab_ItemButtons.Length; i++)
        {
            ChestTab_ItemButtons[i].Init(2, i, CurrencyDB.Instance.Chests[i]);
        }
    }

    public void RefreshSpecialPack()
    {
    }

    /// <summary>
    /// Refresh Visual and Values of SpecialOffer Page Tab
    /// </summary>
    public void RefreshSpecialOffersPage()
    {
        if (WellcomeOfferIsAvailble)
        {
            WellComeOfferButtonObject.SetActive(true);
            SpecialOfferPageDontHaveAny.SetActive(false);
        }
        else
        {
            WellComeOfferButtonObject.SetActive(false);
            SpecialOfferPageDontHaveAny.SetActive(true);
        }
    }

    /// <summary>
    /// Stored as DateTime ticks. A value of 0 means the offer has not started yet.
    /// </summary>
    public long WellcomeOfferStartTime
    {
        get { return ObscuredPrefs.GetLong("WellcomeOfferStartTime", 0); }
        set { ObscuredPrefs.SetLong("WellcomeOfferStartTime", value); }
    }

    public bool WellcomeOfferDone
    {
        get { return UserData.GetBool("WellcomeOfferDone", false); }
        set { UserData.SetBool("WellcomeOfferDone", value); }
    }

    /// <summary>
    /// Cleared at the start of every check and set only by the check that first finds the offer
    /// expired, so it stays true only until the next check.
    /// </summary>
    public bool WellcomeOfferLastChance
    {
        get { return UserData.GetBool("WellcomeOfferLastChance", false); }
        set { UserData.SetBool("WellcomeOfferLastChance", value); }
    }


    /// <summary>
    /// Check wellcome offer is availble and update WellcomeOfferIsAvailble by results
    /// </summary>
    void CheckWellcomeOfferAvailble()
    {
        // Everything resets to unavailable first, so the alert and the flag come back on only if
        // the timing check below passes.
        SpecialOfferAlertObj.SetActive(false);
        WellcomeOfferLastChance = false;
        WellcomeOfferIsAvailble = false;
        if (WellcomeOfferDone == false)
        {
            if (WellcomeOfferStartTime == 0) //if the offer is never started so lets start counting the offer happens
            {
                WellcomeOfferStartTime = DateTime.Now.Ticks;
            }

            //now we surency if this offer never ended, so lets check
            DateTime now = DateTime.Now;
            // Example: with WellcomeOfferValidateTime 86400 and a start 3600 seconds ago, elapsed
            // 3600 is below 86400. The offer is live, the timer resumes at 3600, and 82800 seconds
            // remain to display.
            DateTime start = new DateTime(WellcomeOfferStartTime);
            TimeSpan elapsed = now - start;

            if (elapsed.TotalSeconds < WellcomeOfferValidateTime)
            {
                WellcomeOfferCurrentTimer = (int)elapsed.TotalSeconds;
                WellcomeOfferIsAvailble = true;
                SpecialOfferAlertObj.SetActive(true);
            }
            else
            {
                // Reached only on expiry. The offer is marked done so later checks skip the
                // timing, and the last-chance flag is set.
                if (WellcomeOfferDone == false)
                {
                    WellcomeOfferDone = true;
                    WellcomeOfferLastChance = true;
                }
            }
        }

        // With the panel closed, the page is refreshed instead when the Special Offer tab is next
        // selected.
        if (MyGameObject.activeSelf)
        {
            RefreshSpecialOffersPage();
        }
    }

    public void BuyWellcomeOffer(string name)
    {
        // Ignored once the offer is done. On a successful purchase, the offer is marked done and
        // the check reruns, which hides the offer button and the alert.
        if (WellcomeOfferDone == false)
        {
            CurrencyDB.Instance.OnClickBuyWellcomeOffer(name, (r) =>
            {
                if (r == true)
                {
                    WellcomeOfferDone = true;
                    CheckWellcomeOfferAvailble();
                }
            });
        }
    }

    public void OnClickBuyWellcomeOffer()
    {
        BuyWellcomeOffer("Shop");
    }


    // Update is called once per frame
    void Update()
    {
        // Counts up in frame time while the offer is live. Reaching the validate time reruns the
        // check, which recomputes from the stored start time and marks the offer done once that
        // also shows expiry.
        if (WellcomeOfferIsAvailble)
        {
            WellcomeOfferCurrentTimer += Time.deltaTime;
            if (WellcomeOfferCurrentTimer >= WellcomeOfferValidateTime)
            {
                CheckWellcomeOfferAvailble();
            }
            else
            {
                // Displays the remaining seconds rounded. For example, validate time 600 with
                // timer 590.3 shows 10.
                WellcomeOfferTimerText.text = MathHelper.GetTimeString(Mathf.RoundToInt(WellcomeOfferValidateTime - WellcomeOfferCurrentTimer));
            }
        }
    }


    /// <summary>
    /// Raised after every special purchase attempt, whether or not it succeeded.
    /// </summary>
    public event Action OnBuySpecial;

    public void OnSpecialBuyClick(int index)
    {
        // Category 3 selects special items, and the panel closes only when the result is true.
        CurrencyDB.Instance.Buy(3, index, (r) =>
        {
            OnBuySpecial?.Invoke();
            
            if (r)
                OnCloseClick();
        });
    }
}
