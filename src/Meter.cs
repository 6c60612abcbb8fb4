/*
 * A meter engine that shows its state with lights. Breaking swaps in the red sprite and big red
 * light, and repair swaps in the green ones. Both overrides keep the shared broken count and
 * needRepair in step with the lights.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class Meter : Engine
{
    [Header("Meter Properties")]
    [SerializeField] private GameObject bigGreenLight;
    [SerializeField] private GameObject bigRedLight;
    [SerializeField] private SpriteRenderer lightsSprite;
    [SerializeField] private Sprite greenLights;
    [SerializeField] private Sprite redLights;

    public override void GetRepaired()
    {
        base.GetRepaired();        
        // Undoes the increment made by GetBroken, freeing one slot under the shared cap.
        totalBrokenEngines--;
        needRepair = false;
        lightsSprite.sprite = greenLights;
        bigRedLight.SetActive(false);
        bigGreenLight.SetActive(true);        
    }
    /// <summary>
    /// Once the cap is reached the meter stays unbroken and base.GetBroken does not register it.
    /// </summary>
    public override void GetBroken()
    {
        if (totalBrokenEngines >= maxTotalBrokenEngines) return;
        base.GetBroken();
        totalBrokenEngines++;
        needRepair = true;
        lightsSprite.sprite = redLights;
        bigRedLight.SetActive(true);
        bigGreenLight.SetActive(false);        
    }
}
