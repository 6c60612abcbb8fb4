/*
 * Holds the shop pack definitions in a Unity asset loaded lazily from Resources, and turns shop
 * clicks into purchases. Buy picks the pack array by a numeric type. Types 0 (coin packs), 1 (gem
 * packs) and 3 (special packs) go through InAppPurchases, while type 2 (chests) is paid in gems
 * through CoinSystem. A successful store purchase credits the currency before reporting true; a
 * failed one shows a message box and reports false.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "DataBase/Currency")]
public class CurrencyDB : ScriptableObject
{
    static CurrencyDB _refrence;
    public static CurrencyDB Instance
    {
        get
        {
            if (_refrence == null)
                _refrence = Resources.Load<CurrencyDB>("DataBases/CurrencyDB");
            return _refrence;
        }
    }

    public enum CurrencyType { Coin, Gem, Cash }
    //Cash -> Bazaar !
    public CurrencyBuyPack[] CoinPacks;
    public CurrencyBuyPack[] GemPacks;
    public CurrencyBuyPack[] Chests;
    public CurrencyBuyPack[] SpecialPacks;
    public CurrencyBuyPack FirstSpecialOffer;

    void OnValidate()
    {
        for (int i = 0; i < CoinPacks.Length; i++)
        {
            // Names are rebuilt from array position on every validation, so reordering packs
            // renames them; for example, the third coin pack becomes "Coin 3".
            CoinPacks[i].Name = $"Coin {i + 1}";
        }
        for (int i = 0; i < GemPacks.Length; i++)
        {
            GemPacks[i].Name = $"Gem {i + 1}";
        }
    }

    public void OnClickBuyWellcomeOffer(string cart, System.Action<bool> result)
    {
        // The welcome offer grants OtherAmounts[0] as gems and OtherAmounts[1] as coins, so that
        // array needs at least two entries.
        InAppPurchases.Instance.Buy(FirstSpecialOffer.CafeID, delegate (int itemIndex, bool succ, string desc) {
            if (succ)
            {
                CoinSystem.Instance.AddGem(FirstSpecialOffer.OtherAmounts[0]);
                CoinSystem.Instance.AddCoin(FirstSpecialOffer.OtherAmounts[1]);
                result(true);
            }
            else
            {
                MessageBox.Instance.ShowMessage(".ﺪﻣﺁ ﺶﯿﭘ ﯽﻠﻜﺸﻣ ﺎﻤﺷ ﺪﯾﺮﺧ ﻡﺎﮕﻨﻫ ﺭﺩ", ".ﺪﯿﻨﻛ ﺵﻼﺗ ﻩﺭﺎﺑﻭﺩ ﺎﻔﻄﻟ", null);
                result(false);
            }
        });
    }

    /// <summary>
    /// The type parameter is an int, not a CurrencyType. A value outside 0 to 3 does nothing and
    /// never calls result.
    /// </summary>
    public void Buy(int type, int index, System.Action<bool> result)
    {
        if (type == 0)
        {
        InAppPurchases.Instance.Buy(CoinPacks[index].CafeID, delegate (int itemIndex, bool succ, string desc) {
            if (succ)
            {
                    CoinSystem.Instance.AddCoin(CoinPacks[index].Amount);
                    result(true);
                }
                else
                {
                    MessageBox.Instance.ShowMessage(".ﺪﻣﺁ ﺶﯿﭘ ﯽﻠﻜﺸﻣ ﺎﻤﺷ ﺪﯾﺮﺧ ﻡﺎﮕﻨﻫ ﺭﺩ", ".ﺪﯿﻨﻛ ﺵﻼﺗ ﻩﺭﺎﺑﻭﺩ ﺎﻔﻄﻟ", null);
                    result(false);
                }
            });
        }

        if(type == 1)
        {
           InAppPurchases.Instance.Buy(GemPacks[index].CafeID, delegate (int itemIndex, bool succ, string desc) {
                if (succ)
                {
                    CoinSystem.Instance.AddGem(GemPacks[index].Amount);
                    result(true);
                }
                else
                {
                    MessageBox.Instance.ShowMessage(".ﺪﻣﺁ ﺶﯿﭘ ﯽﻠﻜﺸﻣ ﺎﻤﺷ ﺪﯾﺮﺧ ﻡﺎﮕﻨﻫ ﺭﺩ", ".ﺪﯿﻨﻛ ﺵﻼﺗ ﻩﺭﺎﺑﻭﺩ ﺎﻔﻄﻟ", null);
                    result(false);
                }
            });
        }

        if(type == 2)
        {
            // For chests, the chest's Price is passed to UseGem and result is handed straight
            // through, so CoinSystem decides whether result reports success. No Amount is credited
            // here.
            CoinSystem.Instance.UseGem(Chests[index].Price, true, result);
        }

        if (type == 3)
        {
            InAppPurchases.Instance.Buy(SpecialPacks[index].CafeID, delegate (int itemIndex, bool succ, string desc) {
                if (succ)
                {
                        CoinSystem.Instance.AddCoin(SpecialPacks[index].Amount);
                        // Besides crediting Amount as coins, special packs pass OtherAmounts[0] to
                        // OfflineWorker, so each special pack needs at least one entry in that
                        // array.
                        OfflineWorker.Instance.OnSuccesfullBuy(SpecialPacks[index].OtherAmounts[0]);
                    result(true);
                }
                else
                {
                    MessageBox.Instance.ShowMessage(".ﺪﻣﺁ ﺶﯿﭘ ﯽﻠﻜﺸﻣ ﺎﻤﺷ ﺪﯾﺮﺧ ﻡﺎﮕﻨﻫ ﺭﺩ", ".ﺪﯿﻨﻛ ﺵﻼﺗ ﻩﺭﺎﺑﻭﺩ ﺎﻔﻄﻟ", null);
                    result(false);
                }
            });
        }

    }

    [System.Serializable]
    public class CurrencyBuyPack
    {
        public string Name;
        public string FarsiName;
        public int Amount;
        public CurrencyType BuyWithCurrency;
        public int Price;
        public string CafeID;
        public int[] OtherAmounts;
    }
}
