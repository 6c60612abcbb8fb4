/*
 * Runs one laundry work station. Before OnInteract, the player's held laundry item must pass
 * CanInteract, which stores it. OnInteract freezes the player and takes the item for one second,
 * then hands it back with this station's action removed and the matching order icons checked. If
 * that empties the item's list of pending actions, the item gets a new random type, an icon and
 * extra coins. In the tutorial scene, until its PlayerPrefs flag is set, only items that need this
 * station are accepted. The tutorial's own choices are used and its text is moved on at each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LaundryItemActor : MonoBehaviour, IInteractable, IInteractCancable
{
    [SerializeField] AudioDialogueType dialogueType;
    [SerializeField] AudioSource audioSource;
    [SerializeField] OrderSprite[] allOrderSprites;
    /// <summary>
    /// The laundry action this station performs. It is removed from the held item's pending list
    /// and used to find the order icons to check.
    /// </summary>
    [SerializeField] LaundryActionType actionType;
    [SerializeField] Items actorItems;
    [SerializeField] Player player;
    [SerializeField] GameObject fillBar;
    [SerializeField] Sprite idleSprite;
    [SerializeField] Sprite workSprite;
    [Header("Item Props")]
    [SerializeField] SpriteRenderer itemSpriteRenderer;
    [SerializeField] Transform itemDialogueBubble;
    [SerializeField] Transform itemCheckPos;
    [Header("Interact Button Props")]
    [SerializeField] Image interactionButtonImage;
    [SerializeField] Sprite actionIcon;
    [SerializeField] Sprite interactIcon;
    [SerializeField] private int myDialogueIndex = 4;

    /// <summary>
    /// Set by CanInteract and then used by OnInteract and the coroutine that follows. It stays
    /// unchanged during the one-second inspection.
    /// </summary>
    private LaundryGameItem playerCurrentItem;
    SpriteRenderer mySprite;
    SpriteRenderer itemBubbleSprite;
    /// <summary>
    /// Set only when the held item really needed this station's action. A new item is then chosen
    /// only after such a real step finishes the order.
    /// </summary>
    bool canSelectNewItem;
    Mover mover;

    void Start()
    {
        mySprite = GetComponent<SpriteRenderer>();
        itemBubbleSprite = itemDialogueBubble.GetChild(0).GetComponent<SpriteRenderer>();
        mover = player.GetComponent<Mover>();
    }

    public bool CanInteract()
    {
        // The cast gives null when the player holds nothing or holds a non-laundry item, and both
        // cases are refused below.
        playerCurrentItem = player.GetCurrentItem() as LaundryGameItem;

        if(playerCurrentItem != null && playerCurrentItem.laundryActionsTypes.Count > 0 )
        {
            // In the unfinished tutorial, an item that does not need this station is refused.
            // Outside the tutorial, any item with pending actions is accepted, even if it does not
            // need this action.
            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                if (!playerCurrentItem.laundryActionsTypes.Contains(actionType))
                {
                    return false;
                }
            }

            if (playerCurrentItem.laundryActionsTypes.Contains(actionType))
            {
                if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
                {
                    TutManager.instance.ShowNextText();
                }
            }

            interactionButtonImage.sprite = actionIcon;
            return true;
        }

        return false;
    }

    public void OnInteract()
    {
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            TutManager.instance.TutIsDone(myDialogueIndex);
        }


        // Movement stays blocked until EnableMovement runs 0.25 s after the package is handed
        // back.
        mover.CanMove = false;

        // If the item does not need this action, it still goes through the inspection, but Remove
        // below does nothing and no new item is chosen.
        if (playerCurrentItem.laundryActionsTypes.Contains(actionType))
            canSelectNewItem = true;

        StartCoroutine(CheckPackage());

        player.PlayDialogue(dialogueType);
    }

    IEnumerator CheckPackage()
    {
        GetPackageForInspection();
        yield return new WaitForSeconds(1);
        GiveBackPackage();
    }

    void GetPackageForInspection()
    {
        audioSource.Play();
        fillBar.SetActive(true);

        if (workSprite != null)
            mySprite.sprite = workSprite;

        player.GivePackage();

        itemSpriteRenderer.enabled = true;
        // Moves the item to the inspection spot while the station holds it. GiveBackPackage gives
        // it to the player again.
        playerCurrentItem.transform.position = itemCheckPos.position;
    }

    void GiveBackPackage()
    {
        audioSource.Stop();
        fillBar.SetActive(false);

        player.SetupItem(playerCurrentItem);

        playerCurrentItem.laundryActionsTypes.Remove(actionType);

        ActivateOrderSpriteCheckMark(actionType);

        // Checks workSprite, not idleSprite. A station with no work sprite never changed its
        // sprite, so nothing needs to be restored.
        if (workSprite != null)
            mySprite.sprite = idleSprite;

        // Must run after the Remove above so that the Count check sees the updated list.
        CheckActionsForSelectingNewItem();

        StartCoroutine(EnableMovement());
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            TutManager.instance.ShowNextText();
        }
    }

    void CheckActionsForSelectingNewItem()
    {
        if (playerCurrentItem.laundryActionsTypes.Count == 0 && canSelectNewItem)
        {
            player.SetAnimatorDirtyParameter(false);
            SetupNewItem();
            canSelectNewItem = false;
        }
    }

    void SetupNewItem()
    {
        // The int overload of Random.Range leaves out the maximum, so every index from 0 to
        // Length-1 can be picked.
        int randomItem = Random.Range(0, actorItems.itemProperties.Length);

        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            randomItem = 0;
        }

        playerCurrentItem.Type = actorItems.itemProperties[randomItem].type;
        itemDialogueBubble.gameObject.SetActive(true);
        itemBubbleSprite.sprite = actorItems.itemProperties[randomItem].itemIcon;
        // Adds coins to any value already on the item. The maximum is left out, so with min 2 and
        // max 4 the bonus is 10 to 19 coins. With min equal to max, it is exactly min*5.
        playerCurrentItem.CoinAmount += Random.Range(actorItems.itemProperties[randomItem].minCoinAmount * 5, actorItems.itemProperties[randomItem].maxCoinAmount * 5);
    }

    IEnumerator EnableMovement()
    {
        yield return new WaitForSeconds(0.25f);
        mover.CanMove = true;
    }

    private void ActivateOrderSpriteCheckMark(LaundryActionType type)
    {
        // Checks every order icon whose type matches, not only the first one.
        for (int i = 0; i < allOrderSprites.Length; i++)
        {
            if(allOrderSprites[i].type == type)
            {
                allOrderSprites[i].ToggleCheckMark(true);
            }
        }
    }

    public void OnCancleInteraction()
    {
        interactionButtonImage.sprite = interactIcon;
    }
}
