/*
 * A pickable repair tool that hands itself to the RepairMan and hides; GiveBackItem shows it
 * again. It carries the repair type the engine must match, the animation parameter names and the
 * action sprite.
 */
using UnityEngine;


public class RepairItem : MonoBehaviour, IPickable
{
    [SerializeField] private RepairMan repairMan;
    [SerializeField] private RepairItemType type;
    [SerializeField] private string generalAnimParameter;
    [SerializeField] private string repairingAnimParameter;
    [SerializeField] private Sprite actionSprite;

    public void Pick()
    {                  
        repairMan.SetCurrentRepairItem(this);
        // Hidden rather than destroyed so GiveBackItem can restore it.
        this.gameObject.SetActive(false);      
    }    
    public void GiveBackItem()
    {
        this.gameObject.SetActive(true);
    }
    public RepairItemType GetRepairType()
    {
        return type;
    }
    public string GetGeneralAnimParameter()
    {
        return generalAnimParameter;
    }
    public string GetRepairingAnimParameter()
    {
        return repairingAnimParameter;
    }
    public Sprite GetActionSprite()
    {
        return actionSprite;
    }
}
