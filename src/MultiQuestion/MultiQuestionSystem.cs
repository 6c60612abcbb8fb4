/*
 * Shows a menu of question buttons and plays the conversation tied to the one clicked.
 * PlayMultiQuestion builds one button per question, non-interactive when already Used, plus an
 * optional "..." close button, and freezes the character. A click hides the buttons and runs
 * StartQuestion. A finished conversation marks its question Used in OnEndQuestion, which either
 * re-inits the buttons or calls DeactiveSystem. DeactiveSystem destroys the buttons, unfreezes the
 * character and reports true only if every question is Used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Conversation;

namespace MultiQuestion
{
    public class MultiQuestionSystem : MonoBehaviour
    {
	    public float EachButtomDelay = 0.2f;

        private static MultiQuestionSystem _refrence;
        public GameObject MyGameObject;

        public RectTransform ParentOfButtonsRect;
        public float PcScale;
        public UI_MultiQuestion_Button Prefab;
        public List<UI_MultiQuestion_Button> Buttons;

        private MultiQuestionData _data;

        public static MultiQuestionSystem Instance
        {
            get
            {
                return _refrence;
            }
        }

        public event Action OnStartMultiQuestion;
        public event Action OnEndMultiQuestion;

        void Awake()
        {
            _refrence = this;
        }


        void Start()
        {
			
        }

        public string GetText(string id)
        {
            LanguageHandler.TranslatedText translatedText = LanguageHandler.Instance.GetTranslatedText(id);
            string conversationText = translatedText.Text;
            if (translatedText.RTLRequired)
            {
                conversationText = PersianLang.Instance.GetText(conversationText);
            }
            return conversationText;
        }

        public void PlayMultiQuestion(MultiQuestionData data, Vector3 targetPos, Action<bool> OnEnd)
        {
	        // Only this overload turns the character and raises OnStartMultiQuestion.
	        Story_GamePlay.Instance.CharacterLookAtPoint(targetPos);
	        PlayMultiQuestion(data, OnEnd);

	        if (OnStartMultiQuestion != null) OnStartMultiQuestion();
        }
        public void PlayMultiQuestion(MultiQuestionData data, Action<bool> OnEnd)
        {
	        questionOnEndCall = OnEnd;

            _data = data;

            int firstEnabledIndex = -1;

            Buttons = new List<UI_MultiQuestion_Button>();

            for (int i = 0; i < _data.Questions.Count; i++)
            {
                if (firstEnabledIndex < 0 && !_data.Questions[i].Used)
                {
                    firstEnabledIndex = i;
                }

                UI_MultiQuestion_Button newButton = Instantiate(Prefab);
                // Button shows are staggered by EachButtomDelay times the index; e.g. 0.2 gives 0,
                // 0.2 and 0.4 s.
                newButton.Init(i, GetText(_data.Questions[i].QuestionTitleCode), EachButtomDelay*i, !_data.Questions[i].Used, ParentOfButtonsRect);

                Buttons.Add(newButton);
            }

            // The close button takes index Questions.Count, which StartQuestion treats as closing
            // the menu.
            if (_data.WithCloseQuestions)
            {
                UI_MultiQuestion_Button newButton = Instantiate(Prefab);
                newButton.Init(Buttons.Count, "...", EachButtomDelay*Buttons.Count, true, ParentOfButtonsRect);

                Buttons.Add(newButton);
            }

            Story_GamePlay.Instance.FreezeCharacter();

            MyGameObject.SetActive(true);
        }

        private void StartQuestion(int index)
        {
            Debug.Log("Start question:" + index + ":" + _data.Questions.Count);
            // An index past the questions is the close button, so the menu ends without a
            // conversation.
            if (index >= _data.Questions.Count)
            {
                OnEndQuestion(index);

                return;
            }

            ConversationSystem.Instance.PlayConversation(_data.Questions[index].Data, (result) =>
            {
                // A false result, given when another conversation is already playing, is ignored.
                if (result)
                {
                    OnEndQuestion(index);
                }
            });
        }

        private bool _anyQuestionAvailble()
        {
            // look if any not used question are available
            for (int i = 0; i < _data.Questions.Count; i++)
            {
                if (!_data.Questions[i].Used)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnEndQuestion(int index)
        {
            if (index < _data.Questions.Count)
            {
                _data.Questions[index].Used = true;
            }

            // The menu closes once no unused question remains, or when the close button was
            // chosen, whose index is never marked.
            if (!_anyQuestionAvailble())
            {
                DeactiveSystem();
                return;
            }

            if (index >= _data.Questions.Count)
            {
                DeactiveSystem();
                return;
            }



            int firstEnableIndex = -1;
            // active the question
            for (int i = 0; i < Buttons.Count; i++)
            {
                // Existing buttons are re-initialised in place, so the used question turns
                // non-interactive and all of them replay their show animation. Indices past the
                // questions belong to the close button.
                if (i < _data.Questions.Count)
                {
                    Buttons[i].Init(i, GetText(_data.Questions[i].QuestionTitleCode), EachButtomDelay*i, !_data.Questions[i].Used, ParentOfButtonsRect);
                }
                else
                {
                    Buttons[i].Init(i, "...", EachButtomDelay*i, true, ParentOfButtonsRect);
                }

                if (firstEnableIndex < 0 && Buttons[i].IsEnabled)
                {
                    firstEnableIndex = i;
                }
            }
        }

	    public Action<bool> questionOnEndCall;

        public void DeactiveSystem()
        {
            
           
            for (int i = 0; i < Buttons.Count; i++)
            {
                Destroy(Buttons[i].MyGameObject);
            }
            Buttons = new List<UI_MultiQuestion_Button>();

            Story_GamePlay.Instance.UnFreeze();


            // Closing early with "..." while a question is still unused reports false.
            bool result = true;

            for (int i = 0; i < _data.Questions.Count; i++)
            {
                if (!_data.Questions[i].Used)
                {
                    result = false;
                    break;
                }

            }

            MyGameObject.SetActive(false);

            // The callback fires after the panel is hidden and the character is unfrozen.
            if(questionOnEndCall != null)
	            questionOnEndCall(result);

            if (OnEndMultiQuestion != null) OnEndMultiQuestion();

        }

        public void OnClick(int index)
        {
            // The clicked button plays Click and every other button plays Hide.
            for (int i = 0; i < Buttons.Count; i++)
            {
                if (index == i)
                {
                    Buttons[i].PlayGoneAnimation(true);
                }
                else
                {
                    Buttons[i].PlayGoneAnimation(false);
                }
            }

            StartQuestion(index);
           
            
        }




    }
}
