/*
 * Runs the buy-and-collect flow for the workers whose state OfflineWorker keeps. Until a worker is
 * bought, Refresh shows every worker and the buy interaction; after that it shows only the bought
 * worker, with its coin interaction while it holds coin. Buying freezes the character, plays the
 * intro once, opens OfflineWorker's page and plays a conversation for the outcome before
 * unfreezing. Collecting plays a pay conversation, shows the income, can offer an ad to double it,
 * and pay adds the coins and resets the worker's store.
 */
using System;
using UnityEngine;

public class FootBoys : MonoBehaviour
{
    [Serializable]
    public class ConPack
    {
        /// <summary>
        /// NormalPay and LongTimePay each need at least one entry, since OnGetCoinClick picks from
        /// them with Random.Range.
        /// </summary>
        public Conversation.ConversationData[] NormalPay;
        public Conversation.ConversationData[] LongTimePay;
    }

    public GameObject[] Workers;
    public GameObject[] GiveCoinInteract;
    public GameObject BuyInteract;


    public Conversation.ConversationData IntroCon;
    public Conversation.ConversationData[] BuyyedCon;
    public Conversation.ConversationData NotBuyyedCon;
    /// <summary>
    /// Indexed by OfflineWorker.WorkerIndex, as are Workers, GiveCoinInteract and BuyyedCon, so
    /// their lengths must cover every worker index.
    /// </summary>
    public ConPack[] ConPacks;


    /// <summary>
    /// Kept only in memory, so the intro plays once per lifetime of this component.
    /// </summary>
    bool saidIntro;

    void Start()
    {
        Invoke(nameof(Refresh), 0.3f);
    }

    public void Refresh()
    {
        // Every interaction is hidden first, so only the ones the branches below turn on stay
        // visible.
        for (int i = 0; i < GiveCoinInteract.Length; i++)
        {
            GiveCoinInteract[i].SetActive(false);
        }
        BuyInteract.SetActive(false);

        if (OfflineWorker.Instance.IsPurchased)
        {
            for (int i = 0; i < Workers.Length; i++)
            {
                Workers[i].SetActive(i == OfflineWorker.Instance.WorkerIndex);
            }

            if (OfflineWorker.Instance.Coin > 0)
            {
                GiveCoinInteract[OfflineWorker.Instance.WorkerIndex].SetActive(true);
            }
            else
            {
                GiveCoinInteract[OfflineWorker.Instance.WorkerIndex].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < Workers.Length; i++)
            {
                Workers[i].SetActive(true);
            }
            BuyInteract.SetActive(true);
        }
    }

    public void OnBuyClick()
    {
        Story_GamePlay.Instance.FreezeCharacter();
        if (saidIntro)
        {
            ShowBuyPage();
        }
        else
        {
            saidIntro = true;
            Conversation.ConversationSystem.Instance.PlayConversation(IntroCon, (r) =>
            {
                ShowBuyPage();
            });
        }
    }

    public void OnGetCoinClick()
    {
        Story_GamePlay.Instance.FreezeCharacter();
        // Reset here so that a doubling from an earlier collection does not carry over.
        ratio = 1;
        Conversation.ConversationData con = null;
        // An equal value picks a long-time line: with Coin 500 and GetMaxInCome 500 a LongTimePay
        // entry plays, and with Coin 499 a NormalPay one plays.
        if (OfflineWorker.Instance.Coin == OfflineWorker.Instance.GetMaxInCome())
        {
            con = ConPacks[OfflineWorker.Instance.WorkerIndex].LongTimePay[UnityEngine.Random.Range(0, ConPacks[OfflineWorker.Instance.WorkerIndex].LongTimePay.Length)];
        }
        else
        {
            con = ConPacks[OfflineWorker.Instance.WorkerIndex].NormalPay[UnityEngine.Random.Range(0, ConPacks[OfflineWorker.Instance.WorkerIndex].NormalPay.Length)];
        }
        // showIncome runs when the conversation ends, and every path through it ends in pay.
        Conversation.ConversationSystem.Instance.PlayConversation(con, showIncome);
    }

    /// <summary>
    /// The multiplier pay applies: 1 normally, 2 after an ad is shown or installed.
    /// </summary>
    int ratio = 1;

    void pay()
    {
        GiveCoinInteract[OfflineWorker.Instance.WorkerIndex].SetActive(false);
        // Coin is read before ResetCoin clears it; with Coin 120 and ratio 2, 240 coins are added.
        CoinSystem.Instance.AddCoin(OfflineWorker.Instance.Coin * ratio);
        OfflineWorker.Instance.ResetCoin();
        Story_GamePlay.Instance.UnFreeze();
    }

    void ShowBuyPage()
    {
        OfflineWorker.Instance.ShowPage((r2) =>
        {
            if (r2)
            {
                BuyInteract.SetActive(false);
                Conversation.ConversationSystem.Instance.PlayConversation(BuyyedCon[OfflineWorker.Instance.WorkerIndex], (r) =>
                {
                    Story_GamePlay.Instance.UnFreeze();
                });
            }
            else
            {
                Conversation.ConversationSystem.Instance.PlayConversation(NotBuyyedCon, (r) =>
                {
                    Story_GamePlay.Instance.UnFreeze();
                });
            }
        }
            );
    }
    void showIncome(bool r)
    {
        // The doubling offer appears only when AdTiming allows an ad and one is available;
        // otherwise a plain message shows the amount, and closing it pays.
        if (AdTiming.Instance.CanPlay() && InterestialAdManager.Instance.IsAdAvailable)
        {
            // Commas in the coin number's text are replaced with '٫'; a no answer pays at ratio 1.
            MessageBox.Instance.AskMeessage("درآمد به میزان " + OfflineWorker.Instance.Coin.ToString().Replace(',', '٫') + " سکه است." + "آیا با دیدن ویدیو ای اون را دوبرابر کنید؟", "نکته : دیدن آگهی چند ثانیه طول می کشد", (ree) =>
            {
                if (ree)
                {
                    InterestialAdManager.Instance.ShowAd((re, name) =>
                    {
                        // Failed or cancelled ads show a message and leave ratio at 1, as do
                        // results not listed; pay runs after every result.
                        switch (re)
                        {
                            case AdShowResult.Failed:
                            case AdShowResult.CancelledByUser:
                                MessageBox.Instance.ShowMessage("متأسفانه در اجرای ویدیو به مشکل بر خوردیم.", "از این بابت عذرخواهی می کنیم.");
                                break;
                            case AdShowResult.Showed:
                            case AdShowResult.Installed:
                                ratio = 2;
                                break;
                        }
                        pay();
                    }, "offlineWorker", false);
                }
                else
                {
                    ratio = 1;
                    pay();
                }
            });
        }
        else
        {
            MessageBox.Instance.ShowMessage("درآمد به میزان " + OfflineWorker.Instance.Coin.ToString().Replace(',', '٫') + " سکه است.", "", () =>
            {
                pay();
            });
        }
    }
    /// <summary>
    /// Handles an ad the same way as the answer callback in showIncome, with ReachLimit listed and
    /// paying at the current ratio.
    /// </summary>
    void onDoubleAnswer(bool ree)
    {
        if (ree)
        {
            InterestialAdManager.Instance.ShowAd((re, name) =>
            {
                switch (re)
                {
                    case AdShowResult.Failed:
                    case AdShowResult.CancelledByUser:
                        MessageBox.Instance.ShowMessage("ﯽﺗﺎﻐﯿﻠﺒﺗ ىﻮﯾﺪﯾﻭ ﺪﯾﺎﺑ ﻩﺰﯾﺎﺟ ﺖﻓﺎﯾﺭﺩ ىﺍﺮﺑ", ".ﺪﯿﻨﻛ ﻩﺪﻫﺎﺸﻣ ﺎﻬﺘﻧﺍ ﺎﺗ ﺍﺭ", () => { });
                        break;
                    case AdShowResult.Showed:
                    case AdShowResult.Installed:
                        ratio = 2;
                        break;
                    case AdShowResult.ReachLimit:
                        break;
                }
                pay();
            }, "offlineWorker", false);
        }
        else
        {
            ratio = 1;
            pay();
        }
    }
    void onIncomeMessageClosed()
    {
        pay();
    }
}
