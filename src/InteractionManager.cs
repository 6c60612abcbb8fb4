using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the interact button while the player overlaps an interactable that can be used.
/// </summary>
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
        // Overwritten on every trigger entry, so only the last entered collider is tracked.
        currentInteractable = other.GetComponent<IInteractable>();
        if (currentInteractable != null)
        {
            Debug.Log("Interact: " + currentInteractable.CanInteract());
            if (currentInteractable.CanInteract())
            {
                interactButton.gameObject.SetActive(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        IInteractCancable cancableObj = other.GetComponent<IInteractCancable>();
        if (other.GetComponent<IInteractCancable>() != null)
        {
            cancableObj.OnCancleInteraction();
        }
        
        // Any exit clears the current target, even one from a different collider.
        if (currentInteractable != null)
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
            // Clears after one use; the player must re-enter the trigger to interact again.
            currentInteractable = null;
            interactButton.gameObject.SetActive(false);
        }
    }
}
