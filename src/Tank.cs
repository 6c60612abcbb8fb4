/*
 * An Engine that shows its state with a needle. Breaking turns the needle to a random angle in the
 * red range and shows a red sprite, and repairing turns it into the green range. Both adjust the
 * broken-engine count shared with the base class.
 */
using UnityEngine;

public class Tank : Engine
{
    [Header("Tank Properties")]
    [SerializeField] private float minGreenRange = 240f;
    [SerializeField] private float maxGreenRange = 340f;
    [SerializeField] private float minRedRange = 110f;
    [SerializeField] private float maxRedRange = 165f;
    [SerializeField] private GameObject tankNeedle;
    [SerializeField] private Animator needleAnimator;
    [SerializeField] private GameObject redSprite;

    public override void GetRepaired()
    {
        base.GetRepaired();
        needRepair = false;
        // Angles are degrees about z: by default the needle lands between 240 and 340 when
        // working, and between 110 and 165 when broken.
        tankNeedle.transform.rotation = Quaternion.Euler(0, 0, Random.Range(minGreenRange, maxGreenRange));
        needleAnimator.SetBool("IsBroken", false);
        redSprite.SetActive(false);

        totalBrokenEngines--;
    }

    public override void GetBroken()
    {
        // Once the shared cap is reached the call returns and the tank stays working, before
        // base.GetBroken registers it.
        if(totalBrokenEngines >= maxTotalBrokenEngines)
        {
            return;
        }

        base.GetBroken();
        totalBrokenEngines++;
        needRepair = true;
        tankNeedle.transform.rotation = Quaternion.Euler(0, 0, Random.Range(minRedRange, maxRedRange));
        needleAnimator.SetBool("IsBroken", true);
        redSprite.SetActive(true);
    }
}
