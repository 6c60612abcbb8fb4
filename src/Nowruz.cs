/*
 * Shows a once-a-day gift button only when ServerSystem lists the Nowruz gift. The day of the last
 * claim and the claim count live in PlayerPrefs. A click stores today's day of year, counts the
 * claim, shows a message and adds EYDI coins in the message's callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Nowruz : MonoBehaviour
{
    public const int EYDI = 500;

    public bool gcfacc
    {
        set
        {
            UserData.SetBool("gcfacc", value);
        }
        get
        {
            return UserData.GetBool("gcfacc", false);
        }
    }
    /// <summary>
    /// Stored negated under ngcf and negated back on read; a missing key reads as 0.
    /// </summary>
    public int gcf
    {
        set
        {
            PlayerPrefs.SetInt("ngcf", -value);
        }
        get
        {
            return -PlayerPrefs.GetInt("ngcf");
        }
    }
    /// <summary>
    /// Also stored negated. It reads 0 when unset, which no DayOfYear equals, so the first claim is
    /// open.
    /// </summary>
    public int lgcf
    {
        set
        {
            PlayerPrefs.SetInt("lgcf", -value);
        }
        get
        {
            return -PlayerPrefs.GetInt("lgcf");
        }
    }
    [SerializeField]
    private GameObject _eydiObj;
    void Start()
    {
        // Until the title data arrives the button is hidden and the check waits for its event.
        if (!ServerSystem.Instance.GiftUpdated)
        {
            _eydiObj.SetActive(false);
            ServerSystem.Instance.OnGiftEvent += Start;
            return;
        }
        if (ServerSystem.Instance.Gifts.Contains("Nowruz"))
        {
            if (lgcf == DateTime.Now.DayOfYear)
            {
                _eydiObj.SetActive(false);
                return;
            }
            // Counts 0 to 20 still show the button, allowing up to 21 claims.
            if (gcf > 20)
            {
                _eydiObj.SetActive(false);
                return;
            }

            _eydiObj.SetActive(true);

        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    private void OnDestroy()
    {
        ServerSystem.Instance.OnGiftEvent -= Start;
    }
    public void OnEydiClick()
    {
        // Only the day is checked here; the claim limit is applied in Start.
        if (lgcf == DateTime.Now.DayOfYear)
        {
            _eydiObj.SetActive(false);
            return;
        }
        lgcf = DateTime.Now.DayOfYear;
        gcf++;
        MessageBox.Instance.ShowMessage("!ﺯﻭﺭﻮﻧ ﻮﻤﻋ ﺯﺍ ﺕﺯﻭﺮﻣﺍ ىﺪﯿﻋ ﻪﻜﺳ ﺎﺗ *".Replace("*", MathHelper.GetStringWithComma(EYDI)), "!ﺮﯿﮕﺑ ﻭﺭ ىﺪﻌﺑ ﺎﯿﺑ ﺍﺩﺮﻓ", () =>
        {
            CoinSystem.Instance.AddCoin(EYDI, false);
        });

        _eydiObj.SetActive(false);
    }
}
