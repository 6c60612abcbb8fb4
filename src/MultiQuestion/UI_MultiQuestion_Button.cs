/*
 * Controls one menu button. Init reparents it, sets its text and interactability, jumps its
 * Animator to Hidden and schedules a Start trigger after the given delay. PlayGoneAnimation
 * cancels a pending show and triggers Click or Hide. Clicks reach MultiQuestionSystem with the
 * stored index only while the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiQuestion
{
    public class UI_MultiQuestion_Button : MonoBehaviour
    {
        public GameObject MyGameObject;
        public RectTransform MyRectTransform;

        public Text MyText;

        public int Index;

        public bool IsEnabled;

        public Button MyButton;

        public Animator MyAnimator;


        public void Init(int index, string text, float delay, bool isEnabled, RectTransform RectParent)
        {
            IsEnabled = isEnabled;
            // Interactable mirrors IsEnabled, and OnClick checks IsEnabled again before
            // forwarding.
            MyButton.interactable = IsEnabled;

			Index = index;
            MyRectTransform.SetParent(RectParent);

            MyRectTransform.localScale = new Vector3(1, 1, 1);

            MyText.text = text;

            MyGameObject.SetActive(true);
            // Jumping straight to Hidden lets a re-initialised button replay its show from the
            // start.
            MyAnimator.Play("Hidden");
            MyAnimator.SetTrigger("Reset");

            // An earlier Init's pending start is dropped, so Start fires once, after this delay.
            CancelInvoke("StartShowing");
            Invoke("StartShowing", delay);
        }

        void StartShowing()
        {
            MyAnimator.SetTrigger("Start");
        }

        public void PlayGoneAnimation(bool isClicked)
        {
            // A button hidden before its delay has passed never receives Start.
            CancelInvoke("StartShowing");
            if (isClicked)
            {
                MyAnimator.SetTrigger("Click");
            }
            else
            {
                MyAnimator.SetTrigger("Hide");
            }
        }



        public void OnClick()
        {
            if (IsEnabled)
            {
                MultiQuestionSystem.Instance.OnClick(Index);
            }


        }
    }
}
