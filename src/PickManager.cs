/*
 * Tracks which pickable item the player touches through 2D trigger events and shows an interact
 * button and pointer arrow for it. Pick tells the item to pick itself up and then hides the
 * prompt. In the tutorial scene, until its completion key is stored, touching the expected clean
 * or repair item and picking both advance tutorial steps through TutManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PickManager : MonoBehaviour
{
    IPickable currentPickable;
    IPickable lastPickable;
    [SerializeField] Button interactButton;
    [SerializeField] GameObject arrow;

    /// <summary>
    /// Tutorial step indices. Entering the expected item completes step 2 and the first pick
    /// completes step 3; after that pick both indices become 5.
    /// </summary>
    [SerializeField] int myDialogueIndex = 3;
    int currentTutPickIndex = 2;
    public CleanItemType currentCleanTutType = CleanItemType.mop;
    public RepairItemType currentRepairTutType;

    private void Start()
    {
        interactButton.gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Any item's trigger replaces the current item, so overlapping items leave only the most
        // recently entered one pickable; a collider without an item changes nothing.
        if (other.GetComponent<IPickable>() == null)
        {
            return;
        }
        currentPickable = other.GetComponent<IPickable>();
        lastPickable = other.GetComponent<IPickable>();

        if (currentPickable != null)
        {
            if(SceneManager.GetActiveScene().name == TutManager.instance.sceneName)
            {
                CleanItem cl = currentPickable as CleanItem;

                // The PlayerPrefs key named after the scene reads 0 until the tutorial is
                // finished, and only then are these steps checked.
                if (PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
                {
                    if(cl != null)
                    {
                        // A tutorial item of the wrong type returns early, so no button or arrow
                        // appears, though it has already become the current item.
                        if (currentCleanTutType != cl.GetCleanType())
                        {
                            return;
                        }
                        TutManager.instance.TutIsDone(currentTutPickIndex);
                        TutManager.instance.ShowNextText();
                    }
                    else
                    {
                        // An item that is neither a clean nor a repair item advances no step and
                        // gets the prompt as usual.
                        RepairItem rp = currentPickable as RepairItem;
                        if(rp != null)
                        {
                            if (currentRepairTutType != rp.GetRepairType())
                            {
                                return;
                            }
                            TutManager.instance.TutIsDone(currentTutPickIndex);
                            TutManager.instance.ShowNextText();
                        }
                    }
                }
            }

            interactButton.gameObject.SetActive(true);
            SetupArrow(other);
        }
    }

    void SetupArrow(Collider2D other)
    {
        if (arrow != null)
        {
            Vector3 arrowPos = other.transform.position;
            // The arrow keeps its own height and moves only horizontally to sit over the item.
            arrowPos.y = arrow.transform.position.y;
            arrow.transform.position =arrowPos;
            arrow.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Colliders tagged Passenger never clear the prompt.
        if(other.CompareTag("Passenger") )
        {
            return;
        }

        // Comparing with the most recently entered item means that leaving an older overlapped
        // item keeps the prompt for the newer one.
        if (lastPickable == other.GetComponent<IPickable>())
        {
            currentPickable = null;
            interactButton.gameObject.SetActive(false);

            if (arrow != null)
            {
                arrow.SetActive(false);
            }
        }
    }

    public void Pick()
    {
        if(currentPickable != null)
        {
            
            currentPickable.Pick();
            if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName)
            {
                if (PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
                {
                    TutManager.instance.TutIsDone(myDialogueIndex);
                    // After the first tutorial pick, later entries and picks report step 5.
                    myDialogueIndex = 5;
                    currentTutPickIndex = 5;
                }
            }
       

            currentPickable = null;
            interactButton.gameObject.SetActive(false);

            if (arrow != null)
            {
                arrow.SetActive(false);
            }
        }
    }
}
