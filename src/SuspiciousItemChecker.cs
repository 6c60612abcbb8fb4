/*
 * Inspects a suspicious package and either swaps it for an ordinary item or confiscates it.
 * CanInteract caches the carried item and allows interaction once the GamePlay_3 PlayerPrefs key
 * is nonzero. OnInteract rejects other item types with the error sprite. Otherwise movement stops
 * and CheckPackage runs a timed sequence: the player gives the package, it is shown at the check
 * position, then a coin flip decides. On safe, a new type is written into the same GameItem and
 * handed back; on danger, the order is paid and closed after a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SuspiciousItemChecker : MonoBehaviour, IInteractable, IInteractCancable
{
    [SerializeField] private AudioDialogueType dialogueType;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] myDialoguesSafe;
    [SerializeField] private AudioClip[] myDialoguesDanger;
    /// <summary>
    /// Percentage chance, 0 to 100, that a result plays a clip. With 30, a draw from 0 to 99 under
    /// 30 plays one.
    /// </summary>
    [SerializeField] private int dialogueChance;

    [SerializeField] private Image interactionButtonImage;
    [SerializeField] private Sprite actionIcon;
    [SerializeField] private Sprite interactIcon;
    [SerializeField] private GameObject errorSprite;

    [SerializeField] private Player player;
    [SerializeField] private Items items;

    [SerializeField] private GameObject fillBar;

    [Header("Item Props")]
    [SerializeField] private SpriteRenderer itemSpriteRenderer;
    [SerializeField] private SpriteRenderer orderItemSprite;
    [SerializeField] private GameObject orderItemDialogueBubble;
    [SerializeField] private Transform itemCheckPos;
    [SerializeField] private Sprite[] dangerIcons;
    
    /// <summary>
    /// Cached in CanInteract and used through the whole CheckPackage sequence.
    /// </summary>
    private GameItem playerCurrentItem;
    private Mover mover;
    private AudioClip lastClip;

    private void Start()
    {
        mover = player.GetComponent<Mover>();
    }
    private void OnEnable()
    {
        player.OnItemDelivered += DeactivateDialogueBubble;
    }
    private void OnDisable()
    {
        player.OnItemDelivered -= DeactivateDialogueBubble;
    }

    public void OnInteract()
    {
        if (playerCurrentItem.Type != ItemType.suspicious)
        {
            errorSprite.SetActive(true);
            StartCoroutine(DeactivateErrorSprite());
            return;
        }
        // Movement stays off until GiveBackPackage or CallForNewOrder turns it back on.
        mover.CanMove = false;
        player.PlayDialogue(dialogueType);
        StartCoroutine(CheckPackage());
    }
    public bool CanInteract()
    {
        playerCurrentItem = player.GetCurrentItem();
        if(playerCurrentItem != null && PlayerPrefs.GetInt("GamePlay_3", 0) != 0)
        {          
            interactionButtonImage.sprite = actionIcon;
            return true;
        }      
        return false;
    }

    private IEnumerator CheckPackage()
    {
        GetPackageForInspection();            
        yield return new WaitForSeconds(0.2f);
        itemSpriteRenderer.enabled = true;
        playerCurrentItem.transform.position = itemCheckPos.position;
        yield return new WaitForSeconds(1f);
        GiveBackOrDestroyPackage();
    }

    private void GiveBackOrDestroyPackage()
    {
        fillBar.SetActive(false);
        orderItemDialogueBubble.SetActive(true);
        playerCurrentItem.gameObject.SetActive(false);
        // Random.Range(0, 2) with ints returns 0 or 1, so each outcome has even odds.
        if (Random.Range(0,2) < 1)
        {
            SetupNewItem();
            GiveBackPackage();
            PlayDialogueClip(myDialoguesSafe);
        }
        else
        {
            StartCoroutine(CallForNewOrder());
            // The danger branch shows a random icon from dangerIcons in the bubble instead of an
            // item icon.
            orderItemSprite.sprite = dangerIcons[Random.Range(0, dangerIcons.Length)];
            PlayDialogueClip(myDialoguesDanger);
        }
    }

    private void GetPackageForInspection()
    {
        fillBar.SetActive(true);
        player.GivePackage();       
        playerCurrentItem.transform.SetParent(null);       
    }
    private void SetupNewItem()
    {
        // The int upper bound is exclusive, so only the first Length minus 2 entries can be
        // chosen. With 5 entries, that is indices 0 to 2.
        int itemIndex = Random.Range(0, items.itemProperties.Length - 2);
        playerCurrentItem.Type = items.itemProperties[itemIndex].type;
        orderItemSprite.sprite = items.itemProperties[itemIndex].itemIcon;
        // Added to the existing amount, so the later payout includes the original roll plus this
        // one.
        playerCurrentItem.CoinAmount += Random.Range(items.itemProperties[itemIndex].minCoinAmount * 5, items.itemProperties[itemIndex].maxCoinAmount * 5);
    }
    private void GiveBackPackage()
    {
        player.SetupItem(playerCurrentItem);
        mover.CanMove = true;
    }
    private void DeactivateDialogueBubble()
    {
        orderItemDialogueBubble.SetActive(false);
    }
    private IEnumerator CallForNewOrder()
    {
        yield return new WaitForSeconds(1f);
        mover.CanMove = true;
        // Pays before CallForNewOrder, which clears the carried item.
        player.IncreaseCoins();
        player.CallForNewOrder();       
    }
    public void OnCancleInteraction()
    {      
        interactionButtonImage.sprite = interactIcon;       
    }
    private IEnumerator DeactivateErrorSprite()
    {
        yield return new WaitForSeconds(2);
        errorSprite.SetActive(false);
    }
    private void PlayDialogueClip(AudioClip[] dialogueClips)
    {
        int randomNum = Random.Range(0, 100);         
        if (randomNum < dialogueChance)
        {
            int myNum = Random.Range(0, dialogueClips.Length);
            // Rerolls to avoid repeating the last clip; when every clip is the last one, it repeats.
            if (lastClip != null)
            { 
                while(System.Array.Exists(dialogueClips, c => c != lastClip) && dialogueClips[myNum] == lastClip)            
                    myNum = Random.Range(0, dialogueClips.Length);
            }
            audioSource.PlayOneShot(dialogueClips[myNum]);
            lastClip = dialogueClips[myNum];
            Debug.Log("Played" + lastClip.name);
        }
    }
}
