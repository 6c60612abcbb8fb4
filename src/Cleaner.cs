/*
 * Runs the player's cleaning. It tracks which dirty spots overlap the player's trigger, picks the
 * one to clean, shows the clean button, carries out the button's calls and pays coins per cleaned
 * spot. A second list holds spots that DirtProducer registers, and every physics step lights the
 * left or right edge arrow for them. It also holds the tool handed over by CleanItem, and steps
 * TutManager on while TutManager's scene is active with its PlayerPrefs entry still 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Cleaner : MonoBehaviour
{
    //EDITOR SERIALIZABLES
    [SerializeField] private PlayerAudio playerAudio;
    [SerializeField] private GameObject cleanButton;
    [SerializeField] private Image cleanButtonImage;
    private DirtProducer currentDirt;
    private PlayerWallet playerWallet;
    private CleanItem currentCleanItem;
    private Animator animator;
    private Mover mover;

    //LISTS
    private List<DirtProducer> dirtProducers = new List<DirtProducer>();
    /// <summary>
    /// Dirty spots now overlapping the player's trigger. Cleaning falls back to the first entry
    /// when the current spot leaves or is cleaned.
    /// </summary>
    public List<DirtProducer> allActiveDirts = new List<DirtProducer>();

    //INDICATORS
    [SerializeField] private GameObject leftIndicator;
    [SerializeField] private GameObject rightIndicator;

    [SerializeField] int myDialogueIndex = 3;
    [SerializeField] private DirtProducer secondDirtForTut;

    private Camera mainCam;

    private void Start()
    {
        mainCam = Camera.main;
        CalculateIndicatorsPositions();
        cleanButton.SetActive(false);
        playerWallet = GetComponent<PlayerWallet>();
        animator = GetComponentInChildren<Animator>();
        mover = GetComponent<Mover>();
    }

    private void FixedUpdate()
    {
        if(dirtProducers.Count > 0)
        {
            // This loop only turns arrows on. A spot at exactly the player's x lights neither
            // arrow.
            for (int i = 0; i < dirtProducers.Count; i++)
            {
                if (dirtProducers[i].transform.position.x < transform.position.x)
                {
                    leftIndicator.SetActive(true);
                }
                else if (dirtProducers[i].transform.position.x > transform.position.x)
                {
                    rightIndicator.SetActive(true);
                }
            }
        }
    }

    private void CalculateIndicatorsPositions()
    {
        // Viewport x 0.03 and 0.97 at half height put the arrows near the left and right screen
        // edges. Parenting them to the camera keeps them there as it moves.
        Vector3 tempVector = mainCam.ViewportToWorldPoint(new Vector3(0.03f, 0.5f));
        tempVector.z = 0;
        leftIndicator.transform.position = tempVector;
        leftIndicator.transform.parent = mainCam.transform;

        tempVector = mainCam.ViewportToWorldPoint(new Vector3(0.97f, 0.5f));
        tempVector.z = 0;
        rightIndicator.transform.position = tempVector;
        rightIndicator.transform.parent = mainCam.transform;
    }

    //CALLED BY TRIGGER
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Without a held tool, nothing happens: the button stays hidden and the spot is not
        // listed.
        if(currentCleanItem == null)
        {
            return;
        }

        cleanButtonImage.sprite = currentCleanItem.GetActionSprite();

        DirtProducer dirtProducer = other.GetComponent<DirtProducer>();
        if(dirtProducer != null && dirtProducer.IsDirty)
        {
            currentDirt = dirtProducer;
            if (!allActiveDirts.Contains(dirtProducer))
            {
                allActiveDirts.Add(dirtProducer);
            }

            cleanButton.SetActive(true);

            // Prefers the last listed spot that matches the held tool. For example, overlapping
            // spots A and B where only B matches makes B current, whichever one was just entered.
            for (int i = 0; i < allActiveDirts.Count; i++)
            {
                if(allActiveDirts[i].GetNeededCleanType() == currentCleanItem.GetCleanType())
                {
                    currentDirt = allActiveDirts[i];
                }
            }

            // Reports myDialogueIndex to TutManager. After the first tutorial clean, Clean has
            // changed it to 6, so entering the second spot reports 6.
            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                TutManager.instance.TutIsDone(myDialogueIndex);
                TutManager.instance.ShowNextText();
            }
        }
    }

    //CALLED BY TRIGGER
    private void OnTriggerExit2D(Collider2D other)
    {
        DirtProducer exitDirt = other.GetComponent<DirtProducer>();
        allActiveDirts.Remove(exitDirt);

        if (currentDirt == exitDirt)
        {
            currentDirt = null;
            if (allActiveDirts.Count > 0)
            {
                currentDirt = allActiveDirts[0];
            }
        }

        if (allActiveDirts.Count == 0)
        {
            cleanButton.SetActive(false);
            currentDirt = null;
        }
    }

    //CLLLED BU BUTTON
    public void StartCleaning()
    {
        if(HasCorrectCleanItem())
        {
            // Movement stays locked until StopCleaning runs, from OnPointerUp or from Clean.
            mover.CanMove = false;
            animator.SetBool(currentCleanItem.GetCleaningAnimParameter(), true);
            currentDirt.GetDirtAudioSource().Play();
        }
    }

    //CLLLED BU BUTTON
    public void ReduceDirtAlpha()
    {
        currentDirt.ReduceDirtAlpha();
    }

    //CLLLED BU BUTTON
    public void Clean()
    {
        if (HasCorrectCleanItem())
        {
            currentDirt.DisableDirt();
            currentDirt.GetDirtAudioSource().Stop();
            playerWallet.IncreaseCoins(30);
            cleanButton.SetActive(false);
            // This runs while currentDirt is still set, so the cleaning animation bool is cleared
            // and the spot's alpha is reset before the spot leaves the list.
            StopCleaning();
            allActiveDirts.Remove(currentDirt);
            currentDirt = null;
            // Falls back to another overlapped dirt so it can be cleaned without leaving it.
            if (allActiveDirts.Count > 0)
            {
                currentDirt = allActiveDirts[0];
                cleanButton.SetActive(true);
            }

            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                // On the first tutorial clean, this enables the second spot and raises its type 2
                // and streak counters by hand, as GenerateDirt would, since EnableDirt only raises
                // the total. Setting the index to 6 sends the next tutorial clean to the else
                // branch, which reports 7.
                if(myDialogueIndex != 6)
                {
                    //START SECOND  DIRTY PLACE INTERACTIONS
                    secondDirtForTut.EnableDirt();
                    DirtProducer.dirtyPlacesAmountType2++;
                    DirtProducer.glassCleanDirtsInRow++;
                    TutManager.instance.ShowNextText();
                    GetComponentInChildren<PickManager>().currentCleanTutType = CleanItemType.glassClean;
                    myDialogueIndex = 6;
                }
                else
                {
                    TutManager.instance.TutIsDone(7);
                    TutManager.instance.ShowNextText();
                }
            }
        }
    }

    //CLLLED BU BUTTON
    public void StopCleaning()
    {
        // Movement is always freed, but the animator and alpha reset need a current spot.
        mover.CanMove = true;
        if (currentDirt != null)
        {
            animator.SetBool(currentCleanItem.GetCleaningAnimParameter(), false);
            currentDirt.ResetDirtAlpha();
        }
    }

    //CLLLED BU BUTTON
    public void ActivateErrorSprite()
    {
        currentDirt.ActivateErrorSprite();
    }

    /// <summary>
    /// Expects both a held tool and a current spot to be set, and compares only their clean types.
    /// </summary>
    public bool HasCorrectCleanItem()
    {
        return currentCleanItem.GetCleanType() == currentDirt.GetNeededCleanType();
    }

    public void SetCurrentCleanItem(CleanItem cleanItem)
    {
        // Switching tools clears the old tool's general animator bool and shows the old tool in
        // the scene again.
        if (currentCleanItem != null)
        {
            animator.SetBool(currentCleanItem.GetGeneralAnimParameter(), false);
            currentCleanItem.GiveBackCleanItem();
        }
        currentCleanItem = cleanItem;
        animator.SetBool(currentCleanItem.GetGeneralAnimParameter(), true);
    }

    public Vector3 GetDirtFillBarPos()
    {
        return currentDirt.GetFillBarPos();
    }

    public void AddDirtProducer(DirtProducer dirtProducer)
    {
        dirtProducers.Add(dirtProducer);
    }

    public void RemoveDirtProducer(DirtProducer dirtProducer)
    {
        // Turns off both arrows, as the player may have walked past this dirt since its arrow lit;
        // FixedUpdate turns back on each side where dirt remains.
        if (dirtProducers.Contains(dirtProducer))
        {
            leftIndicator.SetActive(false);
            rightIndicator.SetActive(false);

            dirtProducers.Remove(dirtProducer);
        }
    }

    public void PlayDialogue(AudioDialogueType dialogueType)
    {
        playerAudio.PlayDialogue(dialogueType);
    }
}
