/*
 * Shop entry that shows one currency pack and buys it when clicked. Init stores the pack's type
 * and index, fills in the amount and price, and shows only the icon for the currency the pack is
 * paid with. OnClick passes the stored type and index to CurrencyDB.Buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CurrencyShop_Item : MonoBehaviour
{
    public Text AmountText;
    public Text PriceText;
    public GameObject CashValueObj;
    public GameObject GemValueObj;
    public GameObject CoinValueObj;
    public GameObject DiscountObj;
    public Text DiscountPrice;

    int _type, _index;

    public void Init(int type, int index, CurrencyDB.CurrencyBuyPack pack)
    {
        _type = type;
        _index = index;

        // Type 2 (chests) shows the pack's Farsi name instead of a numeric amount.
        if (type == 2)
            AmountText.text = pack.FarsiName;
        else
            AmountText.text = MathHelper.GetStringWithComma(pack.Amount);

        PriceText.text = MathHelper.GetStringWithComma(pack.Price);
        CashValueObj.SetActive(false);
        GemValueObj.SetActive(false);
        CoinValueObj.SetActive(false);
        if (DiscountObj != null) DiscountObj.SetActive(false);

        switch (pack.BuyWithCurrency)
        {
            case CurrencyDB.CurrencyType.Coin:
                CoinValueObj.SetActive(true); break;
            case CurrencyDB.CurrencyType.Gem:
                GemValueObj.SetActive(true); break;
            case CurrencyDB.CurrencyType.Cash:
                CashValueObj.SetActive(true);
                // For cash packs, a server discount below 1 shows a discounted price while
                // PriceText keeps the full price. For example, a price of 50000 with a discount of
                // 0.8 shows 40000.
                if (ServerSystem.Instance.GetDiscount < 1f)
                {
                    if (DiscountObj != null) DiscountObj.SetActive(true);
                    DiscountPrice.text = MathHelper.GetStringWithComma(Mathf.RoundToInt(pack.Price * ServerSystem.Instance.GetDiscount));
                }
                break;
        }
    }

    public void OnClick()
    {
        CurrencyDB.Instance.Buy(_type, _index, delegate (bool s)
        {
            // On failure, coin packs switch to the Coin tab and chests switch to the Gem tab;
            // other types do nothing.
            if (!s)
            {
                if (_type == 0) CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.Coin);
                if (_type == 2) CurrencyShop.Instance.ShowTab(CurrencyShop.Tab.Gem);
            }
        });
    }
}
