/*
 * Purchase prompt. Ask fills and shows the panel and stores the price and result callback. Buying
 * spends coins and reports true only on success, cancelling reports false, and the sparkle
 * transforms spin each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Story_ShopPage : MonoBehaviour
{
    public GameObject _gameObject;
    public Image _iconImage;
    public Text _textTitle;
    public Text _textPrice;
    [SerializeField]
    private Transform[] sparklesTransform;
    [SerializeField]
    private float rotateSpeed;

    private System.Action<bool> _end;
    private int _price;

    /// <summary>
    /// A new Ask replaces any pending callback. A '$' in the title becomes a line break, and the
    /// '*' in the price template is replaced by the text MathHelper.GetStringWithComma builds from
    /// price.
    /// </summary>
    public void Ask(Sprite s, string t, int price, System.Action<bool> onResult = null)
    {
        _end = onResult;
        _iconImage.sprite = s;

        _price = price;

        _textTitle.text = t.Replace("$", System.Environment.NewLine);
        _textPrice.text = StaticValues.Price.Replace("*", MathHelper.GetStringWithComma(price));
        _gameObject.SetActive(true);
    }

    public void Deactive()
    {
        _gameObject.SetActive(false);
    }


    public void OnBuyClick()
    {
        CoinSystem.Instance.UseCoin(_price, true, (r) =>
        {
            // On failure the panel stays open and the callback is not called.
            if (r)
            {
                _gameObject.SetActive(false);
                _end?.Invoke(true);
            }
        });
    }

    public void OnCancelClick()
    {
        _gameObject.SetActive(false);
        _end?.Invoke(false);
    }



    private void Update()
    {
        for (int i = 0; i < sparklesTransform.Length; i++)
        {
            // rotateSpeed is in degrees per second about z.
            sparklesTransform[i].Rotate(0, 0, rotateSpeed * Time.deltaTime);
        }
    }
}
