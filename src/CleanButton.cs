/*
 * Drives a hold-to-clean button. Pressing starts cleaning through Cleaner, and each physics step
 * while held fades the current dirt and fills two bars. Releasing the button, or holding the wrong
 * item, stops it. A full bar calls Cleaner.Clean, so one press runs StartCleaning,
 * ReduceDirtAlpha, Clean and StopCleaning in that order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CleanButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Cleaner cleaner;
    [SerializeField] private Image fillBarImage;
    [SerializeField] private Image buttonFill;
    [SerializeField] private GameObject fillBarParent;
    private bool isPressed;

    [SerializeField] private float fillSpeed = 1f;
    [SerializeField] int myDialogueIndex = 4;

    private void OnEnable()
    {
        // The button's own fill is reset only on enable, so it keeps what it gained over earlier
        // presses while it stays shown.
        buttonFill.fillAmount = 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        // The bar is placed and shown only for a matching item, but StartCleaning is called either
        // way and checks the item itself.
        if (cleaner.HasCorrectCleanItem())
        {
            fillBarParent.transform.position = cleaner.GetDirtFillBarPos();
            ToggleFillbarParent(true);
        }
        cleaner.StartCleaning();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        fillBarImage.fillAmount = 0;
        ToggleFillbarParent(false);
        cleaner.StopCleaning();
    }

    private void FixedUpdate()
    {
        if (isPressed)
        {
            if (cleaner.HasCorrectCleanItem())
            {
                cleaner.ReduceDirtAlpha();
                // Inside FixedUpdate, Time.deltaTime is the fixed step. At 0.02 s and fillSpeed 1
                // the bar gains 0.02 per step and reaches 0.99 after about 50 steps, near one
                // second.
                fillBarImage.fillAmount += Time.deltaTime * fillSpeed;
                buttonFill.fillAmount += Time.deltaTime * fillSpeed;

                if (fillBarImage.fillAmount >= 0.99f)
                {
                    cleaner.Clean();
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
                    {
                        TutManager.instance.TutIsDone(myDialogueIndex);
                    }

                    fillBarImage.fillAmount = 0;
                    ToggleFillbarParent(false);
                    isPressed = false;
                }
            }
            else
            {
                // A wrong item shows the dirt's error sprite once and ends the press, so holding
                // on does not trigger it again.
                cleaner.ActivateErrorSprite();
                isPressed = false;
            }
        }
    }

    public void ToggleFillbarParent(bool shouldBeActivate)
    {
        fillBarParent.SetActive(shouldBeActivate);
    }
}
