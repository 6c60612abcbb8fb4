/*
 * Makes laundry orders for one shared LaundryGameItem. At Start, and each time the player's
 * OnItemDelivered fires, the item is cleared. The order icons are blanked, a shirt sprite is
 * picked at random, and a list of actions with coin rewards is chosen. Outside the tutorial, one
 * to all available actions are picked without repeats, and the dialogue panel matching that count
 * shows their icons. The unfinished tutorial always asks for just the first action. Interacting
 * hands the item to the player, which is allowed only when the player's hands are empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LaundryOrder : MonoBehaviour,IInteractable
{
    [SerializeField] int myDialogueIndex = 3;
    [SerializeField] AudioDialogueType dialogueType;
    [SerializeField] Player player;
    [SerializeField] LaundryActions actions;
    [SerializeField] LaundryGameItem item;
    [SerializeField] SpriteRenderer[] orderItemSprites;
    [SerializeField] DialougePanel[] dialoguePanels;

    private SpriteRenderer itemSprite;
    DialougePanel currentDialoguePanel;
    Transform[] currentPositions;

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable, so a disabled order desk does not react to
    /// deliveries.
    /// </summary>
    void OnEnable()
    {
        player.OnItemDelivered += SelectAnItem;
    }

    void OnDisable()
    {
        player.OnItemDelivered -= SelectAnItem;
    }

    void Start()
    {
        itemSprite = item.GetComponent<SpriteRenderer>();
        // Start picks the first order. Later orders come only from the OnItemDelivered event.
        SelectAnItem();
    }

    void SelectAnItem()
    {
        ResetItem();
        ResetOrderItemSprites();

        player.SetAnimatorDirtyParameter(true);
        // The int overload of Random.Range leaves out the maximum, so this passes 0 or 1.
        item.SetShirtSprite(Random.Range(0, 2));

        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            SetupTutActions();
        }
        else
        {
            SetupActions();
        }
    }

    /// <summary>
    /// Sets the coin value to 0 before the action loop adds each action's reward.
    /// </summary>
    void ResetItem()
    {
        ResetItemCoinAmount();
        itemSprite.enabled = true;
        item.Reset();
    }

    void ResetItemCoinAmount()
    {
        item.CoinAmount = 0;
    }

    void ResetOrderItemSprites()
    {
        // Clears all order icons, including ones not needed for the next order, so no earlier
        // order's icons or check marks are left over.
        for (int i = 0; i < orderItemSprites.Length; i++)
        {
            orderItemSprites[i].sprite = null;
            var orderSprite = orderItemSprites[i].GetComponent<OrderSprite>();
            orderSprite.ToggleCheckMark(false);
            orderSprite.type = LaundryActionType.none;
        }
    }

    void SetupActions()
    {
        // Works on a copy so that picked actions can be removed without changing the
        // LaundryActions asset.
        List<LaundryActions.ActionProperties> properties = GetAllActions();
        // Picks 1 to Length actions. With 3 actions defined, the order has 1, 2 or 3 actions.
        // orderItemSprites and the chosen panel's positions must each have at least that many
        // entries.
        int randomAmount = Random.Range(1, actions.actionProperties.Length + 1);

        // Must run before the loop, because it sets currentPositions, which the loop reads.
        SelectDialogueBox(randomAmount);

        for (int i = 0; i < randomAmount; i++)
        {
            var randomAction = Random.Range(0, properties.Count);
            item.laundryActionsTypes.Add(properties[randomAction].actionType);

            orderItemSprites[i].transform.position = currentPositions[i].position;
            orderItemSprites[i].sprite = properties[randomAction].actionIcon;
            orderItemSprites[i].GetComponent<OrderSprite>().type = properties[randomAction].actionType;
            // Each action adds between min*5 and max*5-1 coins. For example, two actions with
            // ranges 1–2 and 3–5 give 5–9 plus 15–24 coins.
            item.CoinAmount += Random.Range(properties[randomAction].minCoinAmount * 5, properties[randomAction].maxCoinAmount * 5);

            // Removing the chosen action means the next pick cannot repeat it, and Count gets
            // smaller by one each time.
            properties.Remove(properties[randomAction]);
        }
        
    }

    List<LaundryActions.ActionProperties> GetAllActions()
    {
        List<LaundryActions.ActionProperties> newList = new List<LaundryActions.ActionProperties>();

        for (int i = 0; i < actions.actionProperties.Length; i++)
        {
            newList.Add(actions.actionProperties[i]);
        }

        return newList;
    }

    public void OnInteract()
    {
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && player.GetCurrentItem() == null && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            TutManager.instance.TutIsDone(myDialogueIndex);
        }

        player.SetupItem(item);
        player.PlayDialogue(dialogueType);
    }

    public bool CanInteract()
    {
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && player.GetCurrentItem() == null && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            TutManager.instance.ShowNextText();
        }
        // An order can be picked up only when the player is holding nothing.
        return player.GetCurrentItem() == null;
    }

    public void SelectDialogueBox(int actionsAmount)
    {
        if (currentDialoguePanel != null)
            currentDialoguePanel.gameObject.SetActive(false);

        // Panels are stored by action count, so dialoguePanels[0] is the one-action layout. The
        // previous panel is hidden first, so only one panel is shown at a time.
        currentDialoguePanel = dialoguePanels[actionsAmount - 1];
        currentDialoguePanel.gameObject.SetActive(true);
        currentPositions = currentDialoguePanel.spriteOrderPositions;
    }


    void SetupTutActions()
    {
        List<LaundryActions.ActionProperties> properties = GetAllActions();
        int randomAmount = 1;

        SelectDialogueBox(randomAmount);

        for (int i = 0; i < randomAmount; i++)
        {
            // The tutorial always uses the first action in the LaundryActions list.
            var randomAction = 0;
            item.laundryActionsTypes.Add(properties[randomAction].actionType);

            orderItemSprites[i].transform.position = currentPositions[i].position;
            orderItemSprites[i].sprite = properties[randomAction].actionIcon;
            orderItemSprites[i].GetComponent<OrderSprite>().type = properties[randomAction].actionType;
            item.CoinAmount += Random.Range(properties[randomAction].minCoinAmount * 5, properties[randomAction].maxCoinAmount * 5);

            properties.Remove(properties[randomAction]);
        }

    }
}
