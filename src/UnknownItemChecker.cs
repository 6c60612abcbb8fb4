/*
 * Opens an unknown package and turns it into an ordinary item the player keeps carrying.
 * CanInteract caches the carried item. In the unfinished tutorial it accepts only the matching
 * type and advances the tutorial; otherwise it swaps the button icon. OnInteract rejects other
 * types with the error sprite, then freezes movement and runs CheckPackage. The package is given,
 * shown at the check position, and after a second handed back with a new type, icon and coin roll.
 * A voice line may play, and in the unfinished tutorial a step is closed at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UnknownItemChecker : MonoBehaviour, IInteractable, IInteractCancable
{
    /// <summary>
    /// Defaults to the unknown type but can be changed in the inspector, letting the same checker
    /// open other item types.
    /// </summary>
    [SerializeField] private ItemType type = ItemType.unknown;
    [SerializeField] private AudioDialogueType dialogueType;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] myDialogues;
    /// <summary>
    /// Percentage chance of a voice line. With 25, a draw from 0 to 99 under 25 plays one.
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

    [SerializeField] private int myDialogueIndex = 5;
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
        if(SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            // This tutorial call runs before the type check, so it happens even when the
            // interaction is then rejected.
            TutManager.instance.TutIsDone(6);
        }
        if (playerCurrentItem.Type != type)
        {
            errorSprite.SetActive(true);
            StartCoroutine(DeactivateErrorSprite());
            return;
        }
        mover.CanMove = false;
        player.PlayDialogue(dialogueType);
        StartCoroutine(CheckPackage());
    }
    public bool CanInteract()
    {
        playerCurrentItem = player.GetCurrentItem();
        if (playerCurrentItem != null)
        {           
            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                if(playerCurrentItem.Type != type)
                {
                    return false;
                }
                else
                {
                    // Called from CanInteract, so this tutorial step runs whenever the prompt is
                    // checked with the right item, before any interaction.
                    TutManager.instance.TutIsDone(6);
                    TutManager.instance.ShowNextText();
                    return true;
                }
            }           
             
            interactionButtonImage.sprite = actionIcon;           
            return true;
        }
        return false;
    }

    private void SetupNewItem()
    {
        // With the exclusive int upper bound, the last two catalogue entries are never chosen. In
        // the unfinished tutorial, index 1 is forced instead.
        int itemIndex = Random.Range(0, items.itemProperties.Length - 2);
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            itemIndex = 1;
        }
        playerCurrentItem.Type = items.itemProperties[itemIndex].type;
        orderItemSprite.sprite = items.itemProperties[itemIndex].itemIcon;
        // Adds to the package's existing coin amount rather than replacing it.
        playerCurrentItem.CoinAmount += Random.Range(items.itemProperties[itemIndex].minCoinAmount * 5, items.itemProperties[itemIndex].maxCoinAmount * 5);
    }
    private IEnumerator CheckPackage()
    {
        GetPackageForInspection();            
        yield return new WaitForSeconds(0.2f);
        itemSpriteRenderer.enabled = true;
        playerCurrentItem.transform.position = itemCheckPos.position;
        yield return new WaitForSeconds(1f);
        GiveBackPackage();
    }

    private void GetPackageForInspection()
    {
        fillBar.SetActive(true);
        // Unlike SuspiciousItemChecker, this makes no SetParent call, so the package keeps its
        // current parent while it is moved.
        player.GivePackage();
    }
    private void GiveBackPackage()
    {        
        // Movement returns as soon as the check ends.
        mover.CanMove = true;
        fillBar.SetActive(false);
        orderItemDialogueBubble.SetActive(true);
        // SetupItem makes the package the carried item and hides its sprite. The object is then
        // deactivated as well, and its type is rewritten afterwards.
        player.SetupItem(playerCurrentItem);
        playerCurrentItem.gameObject.SetActive(false);       
        
        SetupNewItem();
        PlayDialogueClip();

        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            TutManager.instance.TutIsDone(myDialogueIndex);
            TutManager.instance.ShowNextText();
        }
    }
    private void DeactivateDialogueBubble()
    {
        orderItemDialogueBubble.SetActive(false);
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
    private void PlayDialogueClip()
    {
        int randomNum = Random.Range(0, 100);         
        if (randomNum < dialogueChance)
        {
            int myNum = Random.Range(0, myDialogues.Length);
            if (lastClip != null)
            { 
                // Same reroll as the suspicious checker; when every clip is the last one, it repeats.
                while(System.Array.Exists(myDialogues, c => c != lastClip) && myDialogues[myNum] == lastClip)            
                    myNum = Random.Range(0, myDialogues.Length);
            }
            audioSource.PlayOneShot(myDialogues[myNum]);
            lastClip = myDialogues[myNum];
            Debug.Log("Played" + lastClip.name);
        }
    }
}
