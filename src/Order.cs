/*
 * Produces the package the player picks up at the order counter. SelectAnItem runs at Start and
 * again on each Player.OnItemDelivered. In the unfinished tutorial it takes tutorial items in
 * sequence; otherwise it clears the coin amount and draws an item by spawn weight. The single
 * GameItem is reused for every order, and interacting hands it to the player only while they carry
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Order : MonoBehaviour, IInteractable
{
    [SerializeField] private AudioDialogueType dialogueType;

    [SerializeField] private Items tutItems;
    [SerializeField] private Player player;
    [SerializeField] private Items items;    
    [SerializeField] private GameItem item;
    [SerializeField] private SpriteRenderer orderItemSprite;

    [SerializeField] private int myDialogueIndex = 3;
    /// <summary>
    /// Index into tutItems. Both SetupItem and tutorial pickups in OnInteract advance it.
    /// </summary>
    private int currentTutItemIndex;
    private void OnEnable()
    {
        player.OnItemDelivered += SelectAnItem;
    }
    private void OnDisable()
    {
        player.OnItemDelivered -= SelectAnItem;
    }
    private void Start()
    {
        SelectAnItem();
    }
    private void SelectAnItem()
    {
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            SetupTutItem(currentTutItemIndex);
            return;
        }
        ResetItemCoinAmount();
        int[] weights = new int[items.itemProperties.Length];
        for (int i = 0; i < items.itemProperties.Length; i++)
        {
            weights[i] = items.itemProperties[i].spawnRate;
        }
        int randomItemIndex = GetRandomWeightIndex(weights);
        SetupItem(randomItemIndex);
    }
    private void SetupItem(int itemIndex)
    {
        item.gameObject.SetActive(true);
        item.GetComponent<SpriteRenderer>().enabled = true;
        item.Type = items.itemProperties[itemIndex].type;
        // Random.Range with ints excludes the upper bound, so min 2 and max 4 add 10 to 19 coins.
        // The roll adds to the current amount, which SelectAnItem zeroes first.
        item.CoinAmount += Random.Range(items.itemProperties[itemIndex].minCoinAmount * 5, items.itemProperties[itemIndex].maxCoinAmount * 5);
        orderItemSprite.sprite = items.itemProperties[itemIndex].itemIcon;
        currentTutItemIndex++;
    }
    public void OnInteract()
    {
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && player.GetCurrentItem() == null && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            TutManager.instance.TutIsDone(myDialogueIndex);
            currentTutItemIndex++;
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
        return player.GetCurrentItem() == null;
    }
    /// <summary>
    /// Walks the weights, picking the current index with probability weight over the remaining sum.
    /// For weights 5, 3, 2 (sum 10), index 0 wins when a draw from 0 to 9 is under 5, which is 50%.
    /// Otherwise sum becomes 5 and index 1 wins on a draw under 3, which is 30%. The last index
    /// takes the remaining 20% without a draw.
    /// </summary>
    private int GetRandomWeightIndex(int[] weights)
    {
        int sum = 0;        
        for (int i = 0; i < weights.Length; i++)
        {
            sum += weights[i];
        }

        int index = 0;
        int lastIndex = weights.Length - 1;
        while (index < lastIndex)
        {
            if (Random.Range(0, sum) < weights[index])           
                return index;           
            sum -= weights[index++];
        }
        return index;
    }
    private void ResetItemCoinAmount() => item.CoinAmount = 0;
    private void SetupTutItem(int itemIndex)
    {
        item.gameObject.SetActive(true);
        item.GetComponent<SpriteRenderer>().enabled = true;
        item.Type = tutItems.itemProperties[itemIndex].type;
        item.CoinAmount += Random.Range(tutItems.itemProperties[itemIndex].minCoinAmount * 5, tutItems.itemProperties[itemIndex].maxCoinAmount * 5);
        orderItemSprite.sprite = tutItems.itemProperties[itemIndex].itemIcon;
    }
}
