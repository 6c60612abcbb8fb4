/*
 * A pickable cleaning tool that holds its clean type, two animator parameter names and a button
 * sprite. Picking it hands it to Cleaner and hides it until Cleaner gives it back when another
 * tool is picked.
 */
using UnityEngine;

public class CleanItem : MonoBehaviour, IPickable
{
    [SerializeField] private Cleaner cleaner;
    [SerializeField] private CleanItemType type;
    [SerializeField] private string generalAnimParameter;
    [SerializeField] private string cleaningAnimParameter;
    [SerializeField] private Sprite actionSprite;

    public void Pick()
    {
        cleaner.SetCurrentCleanItem(this);
        // It is hidden rather than destroyed so GiveBackCleanItem can show it again.
        gameObject.SetActive(false);
    }

    public void GiveBackCleanItem()
    {
        gameObject.SetActive(true);
    }

    public CleanItemType GetCleanType()
    {
        return type;
    }

    public string GetGeneralAnimParameter()
    {
        return generalAnimParameter;
    }

    public string GetCleaningAnimParameter()
    {
        return cleaningAnimParameter;
    }

    public Sprite GetActionSprite()
    {
        return actionSprite;
    }
}
