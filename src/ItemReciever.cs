/*
 * Accepts the player's carried item as a delivery and scores it against the type this receiver
 * expects. CanInteract must run first: it caches the carried item and tints the label green for a
 * match or red for a mismatch. In the unfinished tutorial it refuses mismatched items. OnInteract
 * then pays coins or counts a wrong choice. In both cases it plays the dialogue, hands the package
 * over and asks for a new order, which clears the carried item.
 */
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ItemReciever : MonoBehaviour, IInteractable, IInteractCancable
{
    [SerializeField] private AudioDialogueType dialogueType;
    [SerializeField] private ItemType recieveItemType;
    [SerializeField] private Player player;

    [SerializeField] private SpriteRenderer labelWindow;
    [SerializeField] private GameObject errorSprite;

    [SerializeField] private int myDialogueIndex = 4;
    [SerializeField] private int mySecondDialogueIndex = 8;
    /// <summary>
    /// Set only by CanInteract. OnInteract reads it without a null check, so it relies on
    /// CanInteract having returned true for this item.
    /// </summary>
    private GameItem playerCurrentItem;

    public void OnInteract()
    {
        if (recieveItemType == playerCurrentItem.Type)
        {
            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                if (playerCurrentItem.Type == ItemType.type2)
                {
                    TutManager.instance.TutIsDone(myDialogueIndex);
                    TutManager.instance.ShowNextText();
                }
                else if (playerCurrentItem.Type == ItemType.type3)
                {
                    TutManager.instance.TutIsDone(4);
                    TutManager.instance.ShowNextText();
                }
            }     
            // Paid before CallForNewOrder below, because that call clears the current item whose
            // CoinAmount is paid out.
            player.IncreaseCoins();      
        }
        else 
        {
            errorSprite.SetActive(true);
            StartCoroutine(DeactivateErrorSprite());
            // A wrong delivery still ends the order, because the code after this branch runs
            // either way.
            player.WrongChoices++;
        }
        player.PlayDialogue(dialogueType);
        player.GivePackage();
        player.CallForNewOrder();
        OnCancleInteraction();
    }
    public bool CanInteract()
    {        
        playerCurrentItem = player.GetCurrentItem();
        if (playerCurrentItem != null)
        {                    
            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                if(playerCurrentItem.Type != recieveItemType)
                {
                    // In the unfinished tutorial only the expected type can be delivered, so the
                    // red label never appears there.
                    return false;
                }
            }
            if (playerCurrentItem.Type == recieveItemType)
            {
                if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
                {
                    if (playerCurrentItem.Type == ItemType.type3)
                    {
                        TutManager.instance.TutIsDone(3);
                        TutManager.instance.ShowNextText();
                    }
                    else if (playerCurrentItem.Type == ItemType.type2)
                    {
                        TutManager.instance.TutIsDone(mySecondDialogueIndex);
                        TutManager.instance.ShowNextText();
                    }
                }
                labelWindow.color = Color.green;
            }
            else
            {
                labelWindow.color = Color.red;
            }                                      
            return true;
        }
        return false;
    }
    public void OnCancleInteraction()
    {
        labelWindow.color = Color.white;
    }

    private IEnumerator DeactivateErrorSprite()
    {
        yield return new WaitForSeconds(2);
        errorSprite.SetActive(false);
    }    
}
