/*
 * Hold-to-repair button for the RepairMan. Pressing shows the fill bar over the engine if the
 * right repair item is held. While the button is held, FixedUpdate fills both bars and drives the
 * repair action, and reaching full calls Repair. Holding the wrong item shows the error sprite and
 * ends the press, and releasing resets the bar and stops repairing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RepairButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private RepairMan repairMan;
    [SerializeField] private Image fillBarImage;
    [SerializeField] private Image buttonFill;
    [SerializeField] private GameObject fillBarParent;
    [SerializeField] private float fillSpeed = 1f;

    [SerializeField] private int myDialogueIndex = 4;
    private bool isPressed;

    private void OnEnable()
    {
        buttonFill.fillAmount = 0;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;

        if(repairMan.HasCorrectRepairItem())
        {
            fillBarParent.transform.position = repairMan.GetEngineFillBarPos();
            ToggleFillbarParent(true);
        }
        repairMan.StartRepairing();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        fillBarImage.fillAmount = 0;
        ToggleFillbarParent(false);
        repairMan.StopRepairing();
    }
    private void FixedUpdate()
    {
        if (isPressed)
        {            
            if(repairMan.HasCorrectRepairItem())
            {
                // Time.deltaTime inside FixedUpdate is the fixed step, so with fillSpeed 1 the bar
                // reaches 0.99 after about 0.99 seconds of holding.
                fillBarImage.fillAmount += Time.deltaTime * fillSpeed;
                buttonFill.fillAmount += Time.deltaTime * fillSpeed;

                repairMan.ProcessRepairAction();

                if (fillBarImage.fillAmount >= 0.99f) //Arıza Giderildi
                {
                    repairMan.Repair();
                    if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
                    {
                        TutManager.instance.TutIsDone(myDialogueIndex);
                    }
                    // Resetting the bar and clearing isPressed stops further fills until the next
                    // press. buttonFill is only reset in OnEnable.
                    fillBarImage.fillAmount = 0;
                    ToggleFillbarParent(false);
                    isPressed = false;
                }
            }
            else
            {
                repairMan.ActivateErrorSprite();
                // Cleared so the error fires once per press, not on every physics step.
                isPressed = false;
            }
        }
    }
    public void ToggleFillbarParent(bool shouldBeActivate) => fillBarParent.SetActive(shouldBeActivate);
}
