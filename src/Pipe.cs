/*
 * A pipe engine whose break shows smoke on one randomly chosen valve, never the same valve twice
 * in a row. Repair hides that valve's smoke, and holding the button turns the valve's sprite. The
 * indicator and error sprite move to the valve's marker.
 */
using System;
using UnityEngine;

public class Pipe : Engine
{
    [Header("Pipe Properties")]
    [SerializeField] private float rotateSpeed;
    [SerializeField] private Valve[] valves;    

    private Valve currentValve;
    /// <summary>
    /// Starts at 0, so when there are several valves the first break chooses among those after
    /// index 0.
    /// </summary>
    private int lastValveIndex;
    public override void GetRepaired()
    {
        base.GetRepaired();
        totalBrokenEngines--;
        needRepair = false;
        currentValve.smoke.SetActive(false);   
    }
    public override void GetBroken()
    {
        if (totalBrokenEngines >= maxTotalBrokenEngines) return;
        base.GetBroken();
        totalBrokenEngines++;
        needRepair = true;        

        int valveIndex = UnityEngine.Random.Range(0, valves.Length);
        while (valveIndex == lastValveIndex)
        {
            valveIndex = UnityEngine.Random.Range(0, valves.Length);
        }
        lastValveIndex = valveIndex;
        currentValve = valves[valveIndex];
        currentValve.smoke.SetActive(true);
    }
    protected override void OnBecameVisible()
    {
        if (needRepair)
        {
            engineIndicator.transform.position = currentValve.indicatorPosition.position;
            engineIndicator.SetActive(true);
            repairMan.RemoveBrokenEngine(this);
        }
    }
    public override void ProcessRepairing()
    {
        // Called on each repair tick; rotates the valve rotateSpeed degrees per second about the z
        // axis.
        currentValve.valveSpriteTransform.Rotate(new Vector3(0,0, rotateSpeed * Time.deltaTime));
    }
    public override void ActivateErrorSprite()
    {
        // Moved before the base call so the sprite appears at the broken valve.
        errorSprite.transform.position = currentValve.indicatorPosition.position;
        base.ActivateErrorSprite();
    }

    [Serializable]
    public class Valve
    {
        public Transform valveSpriteTransform;
        public GameObject smoke;
        public Transform indicatorPosition;
    }
}
