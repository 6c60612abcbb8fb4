/*
 * Tracks the interactable touching the player's trigger and shows an interact button while it can
 * be used. Interact runs that target's interaction, then clears it and hides the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionManager : MonoBehaviour
{
    private IInteractable currentInteractable;

    [SerializeField]
    private Button interactButton;
    
    void Start()
    {
        interactButton.gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Overwritten on every interactable's entry, so only the last entered one is tracked; other
        // colliders leave it as it is.
        IInteractable interactable = other.GetComponent<IInteractable>();
        if (interactable != null)
        {
            currentInteractable = interactable;
            Debug.Log("Interact: " + currentInteractable.CanInteract());
            // CanInteract is checked only on entry. An object that becomes usable while the player
            // stays inside shows no button until it is entered again.
            if (currentInteractable.CanInteract())
            {
                interactButton.gameObject.SetActive(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Cancellation applies to any exiting object that has IInteractCancable, whether or not it
        // is the current target.
        IInteractCancable cancableObj = other.GetComponent<IInteractCancable>();
        if (other.GetComponent<IInteractCancable>() != null)
        {
            cancableObj.OnCancleInteraction();
        }
        
        // Only leaving the current target clears it.
        if (currentInteractable != null && other.GetComponent<IInteractable>() == currentInteractable)
        {
            currentInteractable = null;
            interactButton.gameObject.SetActive(false);
        }
    }

    public void Interact()
    {
        if (currentInteractable != null)
        {
            currentInteractable.OnInteract();
            // Cleared after one use, so interacting again requires leaving and re-entering the
            // trigger.
            currentInteractable = null;
            interactButton.gameObject.SetActive(false);
        }
    }
}
