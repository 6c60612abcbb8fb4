/*
 * Works out offline coin income for a bought worker from how long the game was away. The last-seen
 * time is kept in UserData as whole minutes. At Start it is compared with the current time to set
 * Coin, and it is saved again every SaveTimeStep seconds, but only while no coins are waiting.
 * ResetCoin clears the coins and saves the current time. Buying runs through InAppPurchases. A
 * successful purchase stores the worker index and the purchased flag, then resets the coins. The
 * purchase page reports its result through a callback.
 */
using UnityEngine;

public class OfflineWorker : MonoBehaviour
{
    private static OfflineWorker _refrence;

    /// <summary>
    /// Added to the elapsed minutes, so the offline time can be made longer or shorter.
    /// </summary>
    public int fakeMinutes = 0;

    /// <summary>
    /// Seconds between saves of the last-seen time while no coins are waiting. The default is 120.
    /// </summary>
    public float SaveTimeStep = 2 * 60;
    float lastTimeSave = 0;

    /// <summary>
    /// Both arrays are indexed by WorkerIndex, so each needs an entry for every worker that can be
    /// bought.
    /// </summary>
    public int[] InComeInHour;
    public int[] MaxInCome;

    int coin = 0;


    public int Price;

    public string[] StoreItemId;

    public GameObject BuyPage;
    System.Action<bool> _shopResult;


    public static OfflineWorker Instance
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


    public int GetInComeInHour()
    {
        return InComeInHour[WorkerIndex];
    }

    public int GetMaxInCome()
    {
        return MaxInCome[WorkerIndex];
    }

    void Start()
    {
        BuyPage.SetActive(false);
        this.checkReward();
    }

    public int Coin
    {
        get
        {
            return coin;
        }
    }

    public bool IsCoinAvailble
    {
        get
        {
            return coin > 0;
        }
    }

    //ذخیره و بازیابی داده ها
    public int LastTimeInGame
    {
        get
        {
            return UserData.GetInt("OWLs", 0);
        }
        set
        {
            UserData.SetInt("OWLs", value);
        }
    }

    public bool IsPurchased
    {
        get
        {
            return UserData.GetBool("Bahador_Purchased", false);
        }
        set
        {
            UserData.SetBool("Bahador_Purchased", value);
        }
    }

    public int WorkerIndex
    {
        get
        {
            return UserData.GetInt("OWLs_WorkerIndex", 0);
        }
        set
        {
            UserData.SetInt("OWLs_WorkerIndex", value);
        }
    }

    //در زمان شروع بازی درامد مقدار سکه مورد نظر محاسبه و ذخیره میشود
    void checkReward()
    {
        int myCoin = 0;

        // If nothing has been saved, LastTimeInGame is 0. The elapsed time is then the whole
        // minute count since DateTime's epoch, and the income is the MaxInCome cap.
        int minutesOut = GetNowTime_InMinutes() + fakeMinutes - LastTimeInGame;
        Debug.Log("TimeOut: " + minutesOut);

        if (minutesOut > 0)
        {
            // Under 10 minutes away earns at half rate. With 120 coins per hour, 5 minutes gives
            // 120/60*5/2 = 5 coins and 30 minutes gives 60 coins, each capped at MaxInCome.
            if (minutesOut < 10)
            {
                int coin = Mathf.RoundToInt((float)InComeInHour[WorkerIndex] / 60 * minutesOut / 2.0f);

                coin = Mathf.Min(this.MaxInCome[WorkerIndex], coin);

                myCoin += coin;

            }
            else
            {
                int coin = Mathf.RoundToInt((float)InComeInHour[WorkerIndex] / 60 * minutesOut);

                coin = Mathf.Min(this.MaxInCome[WorkerIndex], coin);
                
                myCoin += coin;
            }
        }

        // Sets the field. The coin variables inside the branches are locals that hide it, and zero
        // or negative elapsed time leaves the result at 0.
        coin = myCoin;
        Debug.Log("Coin: " + coin);
    }

    public void ResetCoin()
    {
        coin = 0;
        lastTimeSave = Time.time;
        LastTimeInGame = GetNowTime_InMinutes();
    }

    private void Update()
    {
        // The time is not saved while coins are waiting. The next Start therefore counts from
        // before those coins, until ResetCoin is called.
        if (!this.IsCoinAvailble)
        {
            if (Time.time > lastTimeSave + SaveTimeStep)
            {
                lastTimeSave = Time.time;
                LastTimeInGame = GetNowTime_InMinutes();
            }
        }
    }

    public int GetNowTime_InHour()
    {
        // Ticks are 100 ns units, so dividing by TicksPerSecond gives seconds.
        return (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond / 60 / 60);
    }

    public int GetNowTime_InMinutes()
    {
        // Whole minutes since DateTime's year-1 epoch, about one billion, which fits in an int.
        // Because it uses local time, a change to the clock or time zone changes the elapsed time.
        return (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond / 60);
    }



    public void ShowPage(System.Action<bool> result)
    {
        _shopResult = result;
        BuyPage.SetActive(true);
    }

    public void OnShop_BuyClick(int i)
    {
        // The button index i selects the store product and becomes the worker index on success.
        // After a failure, a message is shown and the result callback is not called.
        InAppPurchases.Instance.Buy(Instance.StoreItemId[i], (index, successful, desc) =>
        {
            if (successful)
            {
                this.OnSuccesfullBuy(i);
                _shopResult?.Invoke(true);

            }
            else
                MessageBox.Instance.ShowMessage("ﺪﺷ ﻪﺟﺍﻮﻣ ﻞﻜﺸﻣ ﺎﺑ ﺎﻤﺷ ﺪﯾﺮﺧ", ".ﺪﯿﻨﻛ ﺵﻼﺗ ﻩﺭﺎﺑﻭﺩ ﺎﻔﻄﻟ", null);
        });
    }

    public void OnSuccesfullBuy(int index)
    {
        WorkerIndex = index;
        Instance.IsPurchased = true;
        Instance.ResetCoin();

        BuyPage.SetActive(false);
    }

    public void OnShop_CloseClick()
    {
        BuyPage.SetActive(false);
        // Closing reports false, so callers can tell a closed page from a purchase.
        _shopResult?.Invoke(false);
    }
}
