/*
 * Collects gifts listed on the server: Activate connects through ServerSystem, then asks PlayFab
 * for the title data key Gifts, and OnGetTitleData parses the entries, marks each new one as taken
 * in UserData, raises OnCollected for it and sums what came into one message. A failure of either
 * the connection or the request ends in the same no-connection message.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace SytaVel
{
    /// <summary>
    /// Gifts sent from the server: Activate reads them, raises OnCollected once per gift on this
    /// device and tells the player what came.
    /// </summary>
    public class FetchGifts : MonoBehaviour
    {
        private static FetchGifts _refrence;
        public static FetchGifts Instance
        {
            get
            {
                return _refrence;
            }
        }

        /// <summary>
        /// category, item
        /// </summary>
        public static event Action<int, int> OnCollected;

        void Awake()
        {
            _refrence = this;
        }

        public void Activate()
        {
            // The title data is requested only after the connection succeeds.
            ServerSystem.Instance.Connect(() =>
            {
                var r = new GetTitleDataRequest();
                r.Keys = new List<string>();
                r.Keys.Add("Gifts");

                PlayFabClientAPI.GetTitleData(r, OnGetTitleData, (e) => showNoConnection());
            }, (e) => showNoConnection());
        }

        private void OnGetTitleData(GetTitleDataResult result)
        {
            int coins = 0;
            int others = 0;
            string value;
            // Missing data or a missing Gifts key counts as no gifts.
            if (result.Data != null && result.Data.TryGetValue("Gifts", out value))
            {
                // Entries "id:category:item" are separated by commas, e.g. "g1:-1:500, g2:702:0".
                foreach (string entry in value.Split(','))
                {
                    string[] parts = entry.Trim().Split(':');
                    int category, item;
                    // Malformed entries are skipped; "g3:x:1", for example, fails the category
                    // parse.
                    if (parts.Length != 3 || !int.TryParse(parts[1], out category) || !int.TryParse(parts[2], out item))
                        continue;

                    // The flag is per gift id, so an id is collected once however often it is
                    // listed.
                    string key = "Gift-" + parts[0];
                    if (UserData.GetBool(key, false))
                        continue;

                    // Remembered before it is raised, so a gift is never given twice.
                    UserData.SetBool(key, true);
                    // Category -1 adds item to the coin total, and any other category counts as
                    // one gift: "g1:-1:500, g2:702:0" gives 500 coins and one other gift.
                    if (category == -1)
                        coins += item;
                    else
                        others++;
                    if (OnCollected != null)
                        OnCollected(category, item);
                }
            }

            // Also reached when every listed gift was already collected.
            if (coins == 0 && others == 0)
            {
                MessageBox.Instance.ShowMessage(PersianLang.Instance.GetText("فعلا هدیه جدیدی نداری."), "");
                return;
            }

            string what = "";
            if (coins > 0)
                what = MathHelper.GetStringWithComma(coins) + " سکه";
            if (others > 0)
                what += (what == "" ? "" : " و ") + others + " هدیه";
            MessageBox.Instance.ShowMessage(PersianLang.Instance.GetText("هدیه رسید!"), PersianLang.Instance.GetText(what));
        }

        private void showNoConnection()
        {
            MessageBox.Instance.ShowMessage(PersianLang.Instance.GetText("اتصال به سرور برقرار نشد."), "");
        }
    }
}
