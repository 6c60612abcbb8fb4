/*
 * Shows a native Adivery ad as a menu button. The button is hidden at start, and the ad is created
 * and loaded a tenth of a second later. When the ad loads, the button is revealed with the ad's
 * headline passed through PersianLang and the ad's icon as its sprite. Clicking the button records
 * the click on the ad.
 */
using UnityEngine;
using AdiveryUnity;
using UnityEngine.UI;

using TMPro;

public class AdiveryMainMenu : MonoBehaviour
{
    public string HamsanAdID;

    public NativeAd HamsanAd;
    public GameObject HamsanButtonObj;
    public Text HamsanButtonText;
    public Image HamsanButtonImage;
    public RectTransform hamsanRect;
    public int LetterSize;

    string tempText;

    private void Start()
    {
        HamsanButtonObj.SetActive(false);

        // Init is called by name through Invoke, so renaming the method would stop the ad from
        // loading.
        Invoke("Init",0.1f);
    }
    public void Init()
    {
        Debug.Log("Start init Adivery native");

        HamsanAd = new NativeAd(HamsanAdID);
        HamsanAd.OnError += HamsanAd_OnError;
        HamsanAd.OnAdLoaded += HamsanAd_OnAdLoaded;
        HamsanAd.LoadAd();
    }

    private void HamsanAd_OnError(object sender, string e)
    {
        Debug.LogError("HamsanAd_OnError: " + e);
    }

    private void HamsanAd_OnAdLoaded(object sender, System.EventArgs e)
    {
        _hamsanActive();
    }

    void _hamsanActive()
    {
        Debug.Log("Adivery native Loaded");
        HamsanButtonObj.SetActive(true);
        tempText = HamsanAd.GetHeadline();

        HamsanButtonText.text = PersianLang.Instance.GetText(tempText);

        Texture2D icon = HamsanAd.GetIconTexture2D();
        // The rect covers the whole icon texture, with the pivot at the centre and 100 pixels per
        // unit.
        HamsanButtonImage.sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f), 100f);
    }

    private void Update()
    {
    }

    string changeLineOrder(string text, float x)
    {
        // Letters per line are the width divided by LetterSize, rounded. Example: x = 300 and
        // LetterSize = 12 give 25 letters.
        int numberOfLetter = Mathf.RoundToInt(x / LetterSize);

        return PersianLang.Instance.GetText(MathHelper.BreakIntoLines(text, numberOfLetter));
    }

    public void OnHamsanClick()
    {
        if(HamsanAd!=null)
        {
            HamsanAd.RecordClick();
        }
    }
}
