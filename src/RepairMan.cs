/*
 * Runs the player's engine repairs like Cleaner runs cleaning, but with one engine at a time.
 * Entering a broken Engine's trigger while holding a repair tool makes it current and shows the
 * repair button, and the repair methods act on that engine. Finishing pays coins and tells the
 * Engine it is repaired. A list of broken engines lights the edge arrows, and in TutManager's
 * scene with its PlayerPrefs entry still 0, repairs step TutManager on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RepairMan : MonoBehaviour
{
    private List<Engine> brokenEngines = new List<Engine>();

    [SerializeField] private PlayerAudio playerAudio;
    [SerializeField] private Image repairButtonImage;
    [SerializeField] private GameObject repairButton;
    private RepairItem currentRepairItem;
    private Engine currentEngine;
    private PlayerWallet playerWallet;
    private Animator animator;

    //INDICATORS
    [SerializeField] private GameObject leftIndicator;
    [SerializeField] private GameObject rightIndicator;

    private Camera mainCam;
    private Mover mover;

    [SerializeField] int myDialogueIndex = 3;
    [SerializeField] private Engine secondEngineForTut;

    private void Start()
    {
        mainCam = Camera.main;
        mover = GetComponent<Mover>();
        CalculateIndicatorsPositions();
        repairButton.SetActive(false);
        playerWallet = GetComponent<PlayerWallet>();
        animator = GetComponentInChildren<Animator>();
    }

    private void CalculateIndicatorsPositions()
    {
        Vector3 tempVector = Vector3.zero;
        // Viewport x 0.03 and 0.97 at half height put the arrows at the screen edges, and
        // parenting them to the camera keeps them there.
        tempVector = mainCam.ViewportToWorldPoint(new Vector3(0.03f, 0.5f));
        tempVector.z = 0;
        leftIndicator.transform.position = tempVector;
        leftIndicator.transform.parent = mainCam.transform;

        tempVector = mainCam.ViewportToWorldPoint(new Vector3(0.97f, 0.5f));
        tempVector.z = 0;
        rightIndicator.transform.position = tempVector;
        rightIndicator.transform.parent = mainCam.transform;
    }

    private void FixedUpdate()
    {
        // Only turns arrows on; they are turned off in RemoveBrokenEngine when an engine leaves the
        // list.
        if (brokenEngines.Count > 0)
        {
            for (int i = 0; i < brokenEngines.Count; i++)
            {
                if(brokenEngines[i].transform.position.x < transform.position.x)
                {
                    leftIndicator.SetActive(true);
                }
                else if(brokenEngines[i].transform.position.x > transform.position.x)
                {
                    rightIndicator.SetActive(true);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Without a held repair tool, entering an engine does nothing.
        if(currentRepairItem == null)
        {
            return;
        }

        Engine engine = other.GetComponent<Engine>();
        // Only one engine is tracked, so entering a second broken engine replaces the current one.
        if(engine != null && engine.NeedRepair)
        {
            currentEngine = engine;
            repairButtonImage.sprite = currentRepairItem.GetActionSprite();
            repairButton.SetActive(true);

            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                TutManager.instance.TutIsDone(myDialogueIndex);
                TutManager.instance.ShowNextText();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Any Engine leaving the trigger clears the current engine and hides the button, even one
        // that was not current.
        if(other.GetComponent<Engine>() != null)
        {
            repairButton.SetActive(false);
            currentEngine = null;
        }
    }

    public void StartRepairing()
    {
        if (HasCorrectRepairItem())
        {
            mover.CanMove = false;
            animator.SetBool(currentRepairItem.GetRepairingAnimParameter(), true);
            currentEngine.GetEngineAudioSource().Play();
        }
    }

    public void Repair()
    {
        if (HasCorrectRepairItem())
        {
            currentEngine.GetRepaired();
            currentEngine.GetEngineAudioSource().Stop();
            // Each repair pays a fixed 30 coins, the same as a clean.
            playerWallet.IncreaseCoins(30);
            repairButton.SetActive(false);
            // Called before currentEngine is cleared so the repairing animation bool is turned
            // off.
            StopRepairing();
            currentEngine = null;

            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
            {
                // On the first tutorial repair, this breaks the second engine and registers it for
                // the arrows here. Setting the index to 6 makes the next entry report 6 and sends
                // the next repair to the else branch, which reports 7.
                if(myDialogueIndex != 6)
                {
                    //START SECOND BROKEN ENGINE INTERACTIONS
                    secondEngineForTut.GetBroken();
                    AddBrokenEngine(secondEngineForTut);
                    TutManager.instance.ShowNextText();
                    GetComponentInChildren<PickManager>().currentRepairTutType = RepairItemType.workGlove;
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

    public void StopRepairing()
    {
        mover.CanMove = true;
        if (currentEngine != null)
        {
            // Needs a current engine, and unlike Cleaner it resets nothing on the engine.
            animator.SetBool(currentRepairItem.GetRepairingAnimParameter(), false);
        }
    }

    public void ActivateErrorSprite()
    {
        currentEngine.ActivateErrorSprite();
    }

    public bool HasCorrectRepairItem()
    {
        // Expects both a held tool and a current engine to be set.
        return currentRepairItem.GetRepairType() == currentEngine.GetNeededRepairType();
    }

    public void ProcessRepairAction()
    {
        currentEngine.ProcessRepairing();
    }

    public void SetCurrentRepairItem(RepairItem repairItem)
    {
        // Switching tools clears the old tool's general animator bool and gives the old tool back.
        if (currentRepairItem != null)
        {
            animator.SetBool(currentRepairItem.GetGeneralAnimParameter(), false);
            currentRepairItem.GiveBackItem();
        }
        currentRepairItem = repairItem;
        animator.SetBool(currentRepairItem.GetGeneralAnimParameter(), true);
    }

    public Vector3 GetEngineFillBarPos()
    {
        return currentEngine.GetFillBarPos();
    }

    public void AddBrokenEngine(Engine brokenEngine)
    {
        // The duplicate check lists each engine once, so the placeAdded dialogue plays only on its
        // first add.
        if (!brokenEngines.Contains(brokenEngine))
        {
            brokenEngines.Add(brokenEngine);
            PlayDialogue(AudioDialogueType.placeAdded);
        }
    }

    public void RemoveBrokenEngine(Engine brokenEngine)
    {
        if (brokenEngines.Contains(brokenEngine))
        {
            // Turns off both arrows, as the player may have walked past this engine since its arrow
            // lit, even if other broken engines remain; FixedUpdate turns back on each side that
            // still has one in the next physics step.
            leftIndicator.SetActive(false);
            rightIndicator.SetActive(false);

            brokenEngines.Remove(brokenEngine);
        }
    }

    public void PlayDialogue(AudioDialogueType dialogueType)
    {
        playerAudio.PlayDialogue(dialogueType);
    }
}
