/*
 * Holds the coin and gem balances in UserData and keeps two on-screen counters in step with them.
 * AddCoin, AddGem, UseCoin and UseGem change the stored value first. If the panel is shown, they
 * then queue a count animation through goLerp and show a delta popup from the AddNumbers pool; if
 * it is hidden, they rewrite the text at once. Update advances the queued counts each frame and
 * eases each board's width toward the target set by RefreshCoinText or RefreshGemText. The
 * ServerSystem discount event toggles a banner, and a shortfall or a board tap opens the matching
 * shop tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinSystem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the last instance awakened; other code reaches the balances through it, so
    /// it is null until that Awake runs.
    /// </summary>
    public static CoinSystem Instance { get { return _refrence; } }
    private static CoinSystem _refrence;

    public RectTransform CoinPos;

    public AudioSource Sfx;
    public RectTransform CoinBoardTransform;
    public RectTransform GemBoardTransform;
    /// <summary>
    /// BoardMinSize and BoardMaxSize clamp the board width, which is computed as text length times
    /// EechLetterSize.
    /// </summary>
    public float BoardMinSize;
    public float BoardMaxSize;
    public float EechLetterSize;
    public Text CoinText;
    public Text GemText;
    /// <summary>
    /// Keys under which the two balances are stored in UserData.
    /// </summary>
    public const string COIN_PREFS_NAME = "Coin";
    public const string GEM_PREFS_NAME = "Gem";
    public RectTransform CoinBoardEndTransform;
    public RectTransform GemBoardEndTransform;
    public GameObject DiscountBoard;
    public Text DiscountBoardText;


    /// <summary>
    /// Latest price factor received from the discount event; 1 means no discount.
    /// </summary>
    private float _discount = 1;


    /// <summary>
    /// Editor menu entry that recomputes both texts and both target widths from the stored
    /// balances.
    /// </summary>
    [ContextMenu("RefreshSizes")]
    void RefreshSizes()
    {
        RefreshCoinText();
        RefreshGemText();
    }

    /// <summary>
    /// Sets the singleton before any Start runs, fills both counters, and starts hidden, which also
    /// sets the animator flag to false.
    /// </summary>
    private void Awake()
    {        
        _refrence = this;
        RefreshCoinText();
        RefreshGemText();
        SetState(VisibilityState.IsHidden);
        this.enabled = true;
    }
    /// <summary>
    /// Pool of delta popups handed out by GetFree. Each AN_ field holds the popup in use for one
    /// operation (add or use, coin or gem), so repeated calls fold into it until its end callback
    /// clears the field.
    /// </summary>
    public CoinSystem_AddNumber[] AddNumbers;
    public CoinSystem_AddNumber AN_AC;
    public CoinSystem_AddNumber AN_UC;
    public CoinSystem_AddNumber AN_AG;
    public CoinSystem_AddNumber AN_UG;

    void Start()
    {
        this.enabled = true;
        DiscountBoard.SetActive(false);
        // Subscribes to the discount event, so ServerSystem.Instance must exist by this point.
        ServerSystem.Instance.OnDiscountPrice += Instance_OnDiscountPrice;

        // Calls active one second later, which sets enabled again.
        Invoke(nameof(active), 1);

        
        // Seeds VibrationValue once, because -1 is its unset default, and only while Coin is below
        // 9999999. Example: Coin 1000 has a digit sum of 1, so 0 is stored.
        if (VibrationValue == -1 && Coin < 9999999)
        {
            VibrationValue = DigitSum(Coin) - 1;
        }
    }

  

    private void active()
    {
        enabled = true;
    }

    private void Instance_OnDiscountPrice(float obj)
    {
        _discount = obj;
        // A factor below 1 shows the banner with (1 - obj) * 100, rounded, after a fixed prefix, so
        // 0.75 shows 25; a factor of 1 or more hides it.
        if (obj < 1f)
        {
            DiscountBoard.SetActive(true);
            DiscountBoardText.text = "ﻒﯿﻔﺨﺗ %" + Mathf.RoundToInt((1 - obj) * 100);

        }
        else
        {
            DiscountBoard.SetActive(false);
        }
    }
    public RectTransform GetWorldCoinPos()
    {
        return CoinPos;
    }

    /// <summary>
    /// Returns the first popup whose GameObject is inactive, or null when all are busy; callers
    /// then skip the popup but still change the balance.
    /// </summary>
    public CoinSystem_AddNumber GetFree()
    {
        for (int i = 0; i < AddNumbers.Length; i++)
        {
            if (!AddNumbers[i].MyGameObject.activeSelf)
            {
                return AddNumbers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Every read and write goes straight to UserData; an unset coin balance reads as 1000 and an
    /// unset gem balance as 0.
    /// </summary>
    public int Coin
    {
        get { return UserData.GetInt(COIN_PREFS_NAME, 1000); }
        set
        {
            UserData.SetInt(COIN_PREFS_NAME, value);
        }
    }

    public int VibrationValue
    {
        get { return UserData.GetInt("VibrationValue", -1); }
        set
        {
            UserData.SetInt("VibrationValue", value);
        }
    }

    public int ScreenSize
    {
        get { return UserData.GetInt("ScreenSize", 0); }
        set
        {
            UserData.SetInt("ScreenSize", value);
        }
    }

    public int Gem
    {
        get { return UserData.GetInt(GEM_PREFS_NAME, 0); }
        set
        {
            UserData.SetInt(GEM_PREFS_NAME, value);
        }
    }


    /// <summary>
    /// Setting a different state plays a click when MainMusic exists. Any set, even to the same
    /// state, drives the animator's IsShowen flag.
    /// </summary>
    public VisibilityState CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            if (_currentState != value && MainMusic.Instance)
            {
                MainMusic.Instance.Click();
            }
            _currentState = value;


            switch (_currentState)
            {
                case VisibilityState.IsShowen:
                    {
                        BaseAnimator.SetBool("IsShowen", true);
                        break;
                    }
                case VisibilityState.IsHidden:
                    {
                        BaseAnimator.SetBool("IsShowen", false);
                        break;
                    }
            }
        }
    }

    public Animator BaseAnimator;

    public enum VisibilityState
    {
        IsShowen,
        IsHidden
    }

    public void SetState(VisibilityState state)
    {
        CurrentState = state;
    }

    public bool IsVisible()
    {
        return CurrentState == VisibilityState.IsShowen;
    }

    private VisibilityState _currentState;

    /// <summary>
    /// One running count animation. Index 0 is the coin counter and 1 the gem counter; lerpT is
    /// elapsed time, lerpF is its fraction of LerpDuration, and isDone marks it for removal once
    /// its final value is shown.
    /// </summary>
    [System.Serializable]
    public class lerpClass
    {
        public int index;
        public int lerpStart;
        public int lerpTarget;
        public int lerpCurrent;
        public float lerpT;
        public float lerpF;
        public Action goLerp_result;
        public bool isDone;
    }


    /// <summary>
    /// Returns the sum of the decimal digits, e.g. 1234 gives 10 and 0 gives 0; for a negative
    /// number the remainders, and so the sum, are negative.
    /// </summary>
    public int DigitSum(int number)
    {
        int val = number;
        int sum = 0;
        while (val != 0)
        {
            sum += val % 10;
            val /= 10;
        }
        return sum;
    }

    public void AddCoin(int value, bool mute = false)
    {
        // The old balance is kept so the counter can count up from it and the popup can show the
        // difference.
        int lerpStart = Coin;
        Coin += value;
        // Stores the new coin digit sum minus one, as Start does.
        VibrationValue = DigitSum(Coin) - 1;

        // Reports every grant to EventCollector as a reward, whether or not the panel is shown.
        EventCollector.Instance.AddCurrency(CurrencyDB.CurrencyType.Coin, EventCollector.ResourceItem.Reward, value, "none");
        if (CurrentState == VisibilityState.IsShowen)
        {
            if (!mute)
            {
                Sfx.Play();
            }
            goLerp(0, lerpStart, Coin);
            // A popup still active from an earlier add is reused, so two quick grants of 100 show
            // +200.
            if (AN_AC == null)
            {
                AN_AC = GetFree();
            }
            if (AN_AC != null)
            {
                AN_AC.Active(Coin - lerpStart, CoinBoardEndTransform, () =>
                {
                    // Runs when the popup ends and frees the slot, so the next grant takes a fresh
                    // popup.
                    AN_AC = null;
                });
            }
        }
        else
        {
            // When the panel is hidden, the text jumps to the new balance with no sound or popup.
            RefreshCoinText();
        }
    }

    /// <summary>
    /// Same flow as AddCoin for gems, but with no mute option and no VibrationValue update.
    /// </summary>
    public void AddGem(int value)
    {
        int lerpStart = Gem;
        Gem += value;
        EventCollector.Instance.AddCurrency(CurrencyDB.CurrencyType.Gem, EventCollector.ResourceItem.Reward, value, "none");

        if (CurrentState == VisibilityState.IsShowen)
        {
            Sfx.Play();
            goLerp(1, lerpStart, Gem);
            if (AN_AG == null)
            {
                AN_AG = GetFree();
            }
            if (AN_AG != null)
            {
                AN_AG.Active(Gem - lerpStart, GemBoardEndTransform, () =>
                {
                    AN_AG = null;
                });
            }
        }
        else
        {
            RefreshGemText();
        }
    }



    /// <summary>
    /// Spends only when the balance would stay at zero or above. Example: Coin 50 and value 80
    /// gives -30, so nothing changes, onResult gets false, and the coin tab opens if
    /// showStoreNotEnough is set. On success the balance and counter change before onResult gets
    /// true.
    /// </summary>
    public void UseCoin(int value, bool showStoreNotEnough, Action<bool> onResult = null)
    {


        if ((Coin - value) >= 0)
        {
            int lerpStart = Coin;
            Coin = Coin - value;
            VibrationValue = DigitSum(Coin) - 1;

            if (CurrentState == VisibilityState.IsShowen)
            {
         
                Sfx.Play();
                goLerp(0, lerpStart, Coin);
                if (AN_UC == null)
                {
                    AN_UC = GetFree();
                }
                if (AN_UC != null)
                {
                    // The difference passed here is negative, so the popup shows it in red.
                    AN_UC.Active(Coin - lerpStart, CoinBoardEndTransform, () =>
                    {
                        AN_UC = null;
                    });
                }
            }
            else
            {
                RefreshCoinText();
            }


            if (onResult != null)
                onResult(true);

        }
        else
        {
            if (onResult != null)
                onResult(false);

            if (showStoreNotEnough)
            {
                CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.Coin);
            }
        }

    }

    /// <summary>
    /// Mirrors UseCoin for gems, without the VibrationValue update; a shortfall opens the gem tab.
    /// </summary>
    public void UseGem(int value, bool showStoreNotEnough, Action<bool> onResult = null)
    {
        if ((Gem - value) >= 0)
        {
            int lerpStart = Gem;
            Gem = Gem - value;

            if (CurrentState == VisibilityState.IsShowen)
            {

                Sfx.Play();
                goLerp(1, lerpStart, Gem);
                if (AN_UG == null)
                {
                    AN_UG = GetFree();
                }
                if (AN_UG != null)
                {
                    AN_UG.Active(Gem - lerpStart, GemBoardEndTransform, () =>
                    {
                        AN_UG = null;
                    });
                }
            }
            else
            {
                RefreshGemText();
            }

            if (onResult != null)
                onResult(true);
        }
        else
        {
            if (onResult != null)
                onResult(false);

            if (showStoreNotEnough)
            {
                CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.Gem);
            }
        }

    }

    public List<lerpClass> Lerps;
    public float LerpDuration = 1f;

    /// <summary>
    /// Starts a count animation on counter 0 (coins) or 1 (gems) from start to end; result runs
    /// when the count finishes.
    /// </summary>
    void goLerp(int index, int start, int end, Action result = null)
    {
        // While time is paused, Update's deltaTime is zero and a queued count would never advance.
        // The text is therefore set to the end value directly, any queued count on that counter is
        // dropped so it cannot write over it, and result is not called.
        if (Time.timeScale == 0)
        {
            Lerps.RemoveAll(lerp => lerp.index == index);
            if (index == 0)
            {
                RefreshCoinText(end);
            }
            else
            {
                RefreshGemText(end);
            }
        }
        else
        {
            // Drops any earlier count on the same counter so that only the newest one writes its
            // text.
            for (int i = 0; i < Lerps.Count; i++)
            {
                if (Lerps[i].index == index)
                {
                    Lerps.RemoveAt(i);
                }
            }
            lerpClass l = new lerpClass();
            l.index = index;
            l.goLerp_result = result;
            l.lerpStart = start;
            l.lerpTarget = end;
            l.lerpT = 0;
            l.isDone = false;
            Lerps.Add(l);
        }
    }


    bool isLerp = false;
    private float timeScaleRatio = 0;
    /// <summary>
    /// Each frame this advances the counts, writes their values, removes finished ones and eases
    /// the board widths; in debug builds it also handles test keys.
    /// </summary>
    void Update()
    {
        if (Time.timeScale > 0)
        {
            // Time.deltaTime is scaled by timeScale, so multiplying by its inverse keeps counts at
            // real-time pace; e.g. timeScale 0.5 with deltaTime 0.01 advances lerpT by 0.02.
            timeScaleRatio = 1 / Time.timeScale;
        }
        else
        {
            timeScaleRatio = 1;
        }
        for (int i = 0; i < Lerps.Count; i++)
        {
            Lerps[i].lerpT += Time.deltaTime * timeScaleRatio;
            Lerps[i].lerpF = Lerps[i].lerpT / LerpDuration;
            // At or past the duration, the count lands exactly on its target, runs result once and
            // is flagged done; a done entry skips this branch on later frames.
            if (Lerps[i].lerpF >= 1)
            {
                if (Lerps[i].isDone == true)
                {
                    continue;
                }
                Lerps[i].lerpCurrent = Lerps[i].lerpTarget;
                isLerp = false;
                if (Lerps[i].goLerp_result != null)
                {
                    Lerps[i].goLerp_result();
                }
                Lerps[i].isDone = true;
            }
            else
            {
                // Values part-way through are rounded; e.g. counting 1000 to 2000 at fraction 0.25
                // shows 1250.
                Lerps[i].lerpCurrent = Mathf.RoundToInt(Mathf.Lerp(Lerps[i].lerpStart, Lerps[i].lerpTarget, Lerps[i].lerpF));
            }

            if (Lerps[i].index == 0)
            {
                RefreshCoinText(Lerps[i].lerpCurrent);
            }
            else
            {
                RefreshGemText(Lerps[i].lerpCurrent);
            }
        }
        // Finished counts are removed after the update loop so that loop's indexing is left
        // undisturbed.
        for (int i = 0; i < Lerps.Count; i++)
        {
            if (Lerps[i].isDone == true)
            {
                Lerps.RemoveAt(i);
            }
        }
        // Each frame the width closes a deltaTime * 5 fraction of the remaining gap, stopping once
        // it is within one unit of the target.
        if (Mathf.Abs(CoinBoardTransform.sizeDelta.x - coinBoardTargetX) > 1)
        {
            Vector2 size = CoinBoardTransform.sizeDelta;
            size.x = Mathf.Lerp(size.x, coinBoardTargetX, Time.deltaTime * 5);
            CoinBoardTransform.sizeDelta = size;
        }
        if (Mathf.Abs(GemBoardTransform.sizeDelta.x - gemBoardTargetX) > 1)
        {
            Vector2 size = GemBoardTransform.sizeDelta;
            size.x = Mathf.Lerp(size.x, gemBoardTargetX, Time.deltaTime * 5);
            GemBoardTransform.sizeDelta = size;
        }

        // In debug builds only, Left Alt grants 1000 coins and Right Control grants 1000 gems.
        if (Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.LeftAlt))
            {
                AddCoin(1000);
            }
            if (Input.GetKeyDown(KeyCode.RightControl))
            {
                AddGem(1000);
            }
        }
    }



    /// <summary>
    /// With no argument (the -1 sentinel) this shows the stored balance and drops a queued count on
    /// this counter, otherwise the given value. It sets only the target width, which Update then
    /// eases toward. Example: 5 characters at EechLetterSize 20 gives 100, raised to BoardMinSize if
    /// that is larger.
    /// </summary>
    void RefreshCoinText(int coin = -1)
    {
        if (coin == -1)
        {
            Lerps.RemoveAll(lerp => lerp.index == 0);
            CoinText.text = MathHelper.GetStringWithComma(Coin);
        }
        else
        {
            CoinText.text = MathHelper.GetStringWithComma(coin);
        }
        Vector2 size = CoinBoardTransform.sizeDelta;
        size.x = CoinText.text.Length * EechLetterSize;
        if (BoardMinSize > size.x)
            size.x = BoardMinSize;
        if (size.x > BoardMaxSize)
            size.x = BoardMaxSize;
        coinBoardTargetX = size.x;
    }

    /// <summary>
    /// Gem counterpart of RefreshCoinText, with the same sentinel and clamping.
    /// </summary>
    void RefreshGemText(int gem = -1)
    {
        if (gem == -1)
        {
            Lerps.RemoveAll(lerp => lerp.index == 1);
            GemText.text = MathHelper.GetStringWithComma(Gem);
        }
        else
        {
            GemText.text = MathHelper.GetStringWithComma(gem);
        }
        Vector2 size = GemBoardTransform.sizeDelta;
        size.x = GemText.text.Length * EechLetterSize;
        if (BoardMinSize > size.x)
            size.x = BoardMinSize;
        if (size.x > BoardMaxSize)
            size.x = BoardMaxSize;
        gemBoardTargetX = size.x;
    }

    /// <summary>
    /// Target widths set by the Refresh methods and approached in Update.
    /// </summary>
    float coinBoardTargetX;
    float gemBoardTargetX;

    /// <summary>
    /// Tapping a board opens the shop on that currency's tab.
    /// </summary>
    public void OnClickCoinBoard()
    {
        CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.Coin);
    }

    public void OnClickGemBoard()
    {
        CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.Gem);
    }
}
