/*
 * Holds the laundry action that an order icon stands for and shows or hides its check mark.
 */
using UnityEngine;

public class OrderSprite : MonoBehaviour
{
    [HideInInspector] public LaundryActionType type;
    [SerializeField] GameObject checkMark;

    public void ToggleCheckMark(bool active)
    {
        checkMark.SetActive(active);
    }
}
