/*
 * Laundry game item with two operations. Reset restores its scale, hides the dialogue cloud,
 * re-enables the object, and clears its type and its action list. SetShirtSprite switches the
 * shirt sprite and the matching animator flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaundryGameItem : GameItem
{
    public void Reset()
    {
        transform.localScale = Vector3.one;
        dialogueCloud.SetActive(false);
        gameObject.SetActive(true);
        Type = ItemType.none;
        laundryActionsTypes.Clear();
    }

    public void SetShirtSprite(int shirtNumber)
    {
        // shirtNumber indexes shirtSprites directly, and the animator's Shirt2 flag is true only
        // for index 1.
        spriteRenderer.sprite = shirtSprites[shirtNumber];
        playerAnimator.SetBool("Shirt2", shirtNumber == 1);
    }

    [HideInInspector]
    public List<LaundryActionType> laundryActionsTypes;
    [SerializeField]
    private GameObject dialogueCloud;
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Sprite[] shirtSprites;
    [SerializeField]
    private Animator playerAnimator;

}
