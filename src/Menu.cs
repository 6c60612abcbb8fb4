/*
 * Runs the main menu scene. It is a static singleton that is set in Awake and cleared in
 * OnDestroy. Start hides the options, credits and episode windows. It either jumps straight to the
 * episode room, when MainManager asks for that, or shows the first screen. Start also subscribes
 * to gift collection and ad-system events, which OnDestroy removes again. Button handlers open the
 * shop tabs, the options, the credits, the gift phone and the offline-worker purchase page, or
 * open store links for other titles.
 */
using UnityEngine;
using ZenteDor;

public class Menu : SceneController
{
    private static Menu _refrence;

    [SerializeField] Menu_Options _options;
    [SerializeField] CreditsWindow _credits;


    [SerializeField] Animator baseAnimator;


    [SerializeField] GameObject _offlineWorkerButton;
    [SerializeField] GameObject _odButton;

    [SerializeField] Menu_SelectEpisode _selectEpisode;


    [SerializeField] string _taxi3_link_cafe;
    [SerializeField] string _manDozdNistam_link_cafe;
    [SerializeField] string _taxi3_link_myket;
    [SerializeField] string _manDozdNistam_link_myket;




    [SerializeField] GameObject _glimAdButtonObj;





    public static Menu Instance
    {
        get
        {
            return _refrence;
        }
    }
    private void Awake()
    {
        _refrence = this;
    }

    
    public void OnPlayClick()
    {
        MainManager.Instance.PlayStory();
    }

    protected override void Start()
    {
        base.Start();

        _options.Deactive();
        _credits.Deactivate();
        _selectEpisode.Deactive();

        if (MainManager.Instance.GoToEpisodes)
        {
            // The room is shown and play is started. The flag is then cleared, so later menu loads
            // show the first screen again.
            this.setRoom(true);
            OnPlayClick();
            MainManager.Instance.GoToEpisodes = false;
        }
        else
        {
            this.setRoom(false);
        }



        // This is a static event, so the handler must be removed in OnDestroy. Otherwise the
        // destroyed menu would still receive callbacks.
        SytaVel.FetchGifts.OnCollected += this.FetchGifts_OnCollected;

        

        RefreshBahadorButton();

        // The ad button stays hidden until the ad system reports that it is ready.
        _glimAdButtonObj.SetActive(false);


        if(PromoteSystem.Instance.IsReady)
        {
            solveliaAd();
        }
        else
        {
            // The handler unsubscribes itself once it has run, or OnDestroy does if it never ran.
            PromoteSystem.Instance.OnReady += Instance_OnReady;
        }

        PromoteSystem.Instance.OnRewardCoin += Instance_OnRewardCoin;

    }

    private void Instance_OnRewardCoin(int obj)
    {
        CoinSystem.Instance.AddCoin(obj);
    }

    private void Instance_OnReady()
    {
        PromoteSystem.Instance.OnReady -= Instance_OnReady;
        solveliaAd();
    }

    private void solveliaAd()
    {
        _glimAdButtonObj.SetActive(true);
        PromoteSystem.Instance.ShowBanner();
    }

    public void OnGlimAdClick()
    {
        PromoteSystem.Instance.ShowStore();
    }

    private void FetchGifts_OnCollected(int categoryIndex, int item)
    {
        // Category -1 adds the item value as coins. Categories 702 and 703 unlock offline worker 0
        // or 1 and hide the worker button. Any other category is ignored.
        switch (categoryIndex)
        {
            case -1:
                CoinSystem.Instance.AddCoin(item);

                break;


            case 702:
                OfflineWorker.Instance.OnSuccesfullBuy(0);
                _offlineWorkerButton.SetActive(false);
                break;

            case 703:
                OfflineWorker.Instance.OnSuccesfullBuy(1);
                _offlineWorkerButton.SetActive(false);
                break;


        }
    }

    void setRoom(bool second)
    {
        if (second)
        {
            // The coin counter is visible only in the second room. The Animator's "Go" bool moves
            // between the two rooms.
            CoinSystem.Instance.SetState(CoinSystem.VisibilityState.IsShowen);
        }
        else
        {
            CoinSystem.Instance.SetState(CoinSystem.VisibilityState.IsHidden);
        }

        baseAnimator.SetBool("Go", second);
    }





    public void OnFirstScreenClick()
    {
        setRoom(true);
    }

    public void OnPhoneClick()
    {
        SytaVel.FetchGifts.Instance.Activate();
    }

    public void OnOptionClick()
    {
        _options.Active();
    }

    public void ShowCredits()
    {
        _credits.Activate();
    }

    public void AddCoin()
    {
        // Adds a fixed 9999999 coins every time it is called.
        CoinSystem.Instance.AddCoin(9999999);
    }

    public void OnBackToFirstScreenClick()
    {
        setRoom(false);
    }

    private void OnDestroy()
    {
        SytaVel.FetchGifts.OnCollected -= FetchGifts_OnCollected;

        _refrence = null;
        PromoteSystem.Instance.OnRewardCoin -= Instance_OnRewardCoin;
        PromoteSystem.Instance.OnReady -= Instance_OnReady;
    }

    public void OnStoreClick()
    {
        CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.Coin);
    }

    public void OnPackClick()
    {
        CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.SpecialOffer);
    }

    public void RefreshBahadorButton()
    {
        // The worker button is shown only until a worker has been bought.
        if (OfflineWorker.Instance.IsPurchased)
        {
            _offlineWorkerButton.SetActive(false);
        }
        else
        {
            _offlineWorkerButton.SetActive(true);
        }
    }

    public void OnClickOfflineWorker()
    {
        // Only a successful purchase shows the message. Closing the page passes false, and nothing
        // is shown.
        OfflineWorker.Instance.ShowPage((bool r) =>
        {
            if (r)
            {
                MessageBox.Instance.ShowMessage("ىﺯﺎﺑ ﻞﺧﺍﺩ ىﺪﻣﻭﺍ ﻪﻛ ﺭﺎﺑ ﺮﻫ !ﻪﺗﺩﺮﮔﺎﺷ ﻪﮕﯾﺩ !ﻚﯾﺮﺒﺗ", ".ﺮﯿﮕﺑ ﻮﺗﺪﻣﺁﺭﺩ ﺵﺯﺍ ىﺩﻮﺒﻧ ﻪﻛ ىﺍ ﻩﺯﺍﺪﻧﺍ ﻪﺑ ﻭ ﺕﺯﺎﻐﻣ ﺭﺎﻨﻛ ﻭﺮﺑ", null);
            }
        });
    }


    public void OnTaxi3Click()
    {
        // Opens the _cafe link when the purchase store matches that enum member. Every other store
        // gets the _myket link.
        if (InAppPurchases.Instance.Store == InAppPurchases.Stores.CafeBazaar)
        {
            Application.OpenURL(_taxi3_link_cafe);
        }
        else
        {
            Application.OpenURL(_taxi3_link_myket);
        }
    }

    public void OnManDozdNistamClick()
    {
        if (InAppPurchases.Instance.Store == InAppPurchases.Stores.CafeBazaar)
        {
            Application.OpenURL(_manDozdNistam_link_cafe);
        }
        else
        {
            Application.OpenURL(_manDozdNistam_link_myket);
        }
    }




}
