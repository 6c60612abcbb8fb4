/*
 * Animates one shop tab button. Refresh sets a target colour, tilt and scale depending on whether
 * its tab is current, Update eases toward them each frame, and OnClick opens the shop on this
 * button's tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyShop_TabButton : MonoBehaviour
{
    public RectTransform MyRect;
    public float SelectedAngle;
    public CurrencyShop.Tab MyTab;
    public Image MyImage;
    public Color NormalColor;
    public Color SelectedColor;

    public float TargetAngle = 0;
    public float TargetScale;
    public float SpeedRotate = 5f;

    public void Refresh(CurrencyShop.Tab current)
    {
        if (current == MyTab)
        {
            MyImage.color = SelectedColor;
            // A selected tab tilts by a random 5 to 11 degrees, flipped to the other side half the
            // time. It is scaled to 1.3 and drawn above its siblings.
            TargetAngle = Random.Range(5f, 11f);

            if (Random.value < 0.5f)
            {
                TargetAngle *= -1f;
            }

            TargetScale = 1.3f;
            MyRect.SetAsLastSibling();
        }
        else
        {
            MyImage.color = NormalColor;
            TargetAngle = 0;
            TargetScale = 1f;
        }
    }

    public void OnClick()
    {
        CurrencyShop.Instance.ShowTab(MyTab);
    }

    void Update()
    {
        // Scale eases at SpeedRotate per second and rotation at twice that. Each is skipped once
        // it is within 0.05 of its target.
        if (Mathf.Abs(MyRect.localScale.x - TargetScale) > 0.05f)
        {
            MyRect.localScale = Vector3.Lerp(MyRect.localScale, new Vector3(TargetScale, TargetScale, TargetScale),
                SpeedRotate * Time.deltaTime);
        }

        if (Mathf.Abs(MyRect.localRotation.eulerAngles.z - TargetAngle) > 0.05f)
        {
            MyRect.localRotation = Quaternion.Lerp(MyRect.localRotation, Quaternion.Euler(0, 0, TargetAngle),
                SpeedRotate * 2 * Time.deltaTime);
        }
    }
}
