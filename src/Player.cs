/*
 * Holds the player's carried item, animator state and wallet link, and announces deliveries. Order
 * and the checkers hand the item in with SetupItem, which hides its sprite. CallForNewOrder
 * deactivates and clears the item, then raises OnItemDelivered. Order then picks the next item,
 * and the checkers hide their bubbles.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField] private Transform itemPos;
    [SerializeField] private GameObject dialogueCloud;

    [SerializeField] private PlayerAudio playerAudio;

    private GameItem currentItem;
    private PlayerWallet playerWallet;

    protected Animator animator;
    private int wrongChoices;

    public event Action OnItemDelivered;
    public int WrongChoices { get => wrongChoices; set => wrongChoices = value; }

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();      
    }
    private void Start()
    {
        playerWallet = GetComponent<PlayerWallet>();
    }
    public void SetupItem(GameItem newItem)
    {
        animator.SetTrigger("Pick");
        animator.SetBool("Carry", true);
        currentItem = newItem;
        currentItem.GetComponent<SpriteRenderer>().enabled = false;
    }

    public GameItem GetCurrentItem()
    {
        return currentItem;
    }

    public bool HasItem()
    {
        if (currentItem != null)
            return true;
        else
            return false;
    }
    public virtual void CallForNewOrder()
    {       
        if(dialogueCloud != null) dialogueCloud.SetActive(false);
        currentItem.gameObject.SetActive(false);
        currentItem = null;
        // Raised after currentItem is null, so subscribers see an empty-handed player.
        OnItemDelivered?.Invoke();
    }
    /// <summary>
    /// Reads currentItem, so it must be called before CallForNewOrder clears it. playerWallet is
    /// fetched in Start.
    /// </summary>
    public void IncreaseCoins() => playerWallet.IncreaseCoins(currentItem.CoinAmount);    
    public void GivePackage()
    {
        animator.SetTrigger("Give");
        animator.SetBool("Carry", false);
    }

    public void SetAnimatorDirtyParameter(bool isDirty)
    {
        animator.SetBool("Dirty", isDirty);
    }
    public void PlayDialogue(AudioDialogueType dialogueType)
    {
        playerAudio.PlayDialogue(dialogueType);
    }
}
