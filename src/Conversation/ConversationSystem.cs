/*
 * Runs one conversation at a time as a scene singleton. It steps through the dialogues of a
 * ConversationData and hands each one to the right or left ConversationVision. PlayConversation
 * freezes the character, clones each avatar prefab, and then either waits out a start sound or
 * goes straight to _playConversationList. From there the public visionReadyForEnd and
 * EndVisionDialogue carry the flow onward: the first advances the counter and re-enters the list,
 * and the second shows the line at the counter. Past the last dialogue, EndTalk and
 * FinalVisionFinished tear everything down. The counter, the current vision and ca are shared
 * across these calls.
 */
using UnityEngine;
using System.Collections.Generic;
using MultiQuestion;
using UnityEngine.UI;
using System;


namespace Conversation
{
    public class ConversationSystem : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last instance to wake wins, and Instance is null before any Awake.
        /// </summary>
        private static ConversationSystem _refrence;

        public GameObject BaseGameObject;

        public ConversationVision RightVision;
        public ConversationVision LeftVision;

        public bool IsPlaying;

        [Header("Line Sizes:")]
        public int PersianTextLineSize;
        public int PersianTextLineSizeWithoutAvatar;

        public int EnglishTextLineSize;
        /// <summary>
        /// The iPad sizes exist only as English fields and are passed on for every language.
        /// </summary>
        public int EnglishTextLineSize_iPad;

        public int EnglishTextLineSizeWithoutAvatar;
        public int EnglishTextLineSizeWithoutAvatar_iPad;

        [Header("Audio")]
        public AudioSource AudioSource;

        private ConversationData _currentData;
        private Action<bool> _onEndConversation;

        /// <summary>
        /// Index into _currentData.Dialogues of the line in progress. It is reset to 0 for each
        /// conversation and advanced only by visionReadyForEnd.
        /// </summary>
        private int _conversationCounter = 0;

        /// <summary>
        /// AvatarIndex of the last line shown, compared in _playConversationList to decide how the
        /// current vision ends. It starts at -1 and is not reset between conversations.
        /// </summary>
        private int _lastAvatarUsedIndex = -1;

        private List<ConversationAvatar> _currentAvatars;
        private ConversationVision _currentVision;

        /// <summary>
        /// Avatar picked for the current line by _playConversationList and reused by
        /// EndVisionDialogue; it is null for lines without an avatar.
        /// </summary>
        private ConversationAvatar ca;


        public static ConversationSystem Instance
        {
            get
            {
                return _refrence;
            }
        }

        public delegate void OnStartConveration(string[] names);
        /// <summary>
        /// Conversation character names
        /// </summary>
        public event OnStartConveration OnStartConversationEvent;

        public event Action OnEndConversationEvent;

        void Awake()
        {
            _refrence = this;
        }


        void Start()
        {
            IsPlaying = false;
            BaseGameObject.SetActive(false);
        }

        public void PlayConversation(ConversationData data, Action<bool> onEndConversation = null)
        {
            Debug.Log("PlayConversation");
            // A request made while a conversation is playing is refused at once: its callback gets
            // false and the running conversation is left as it is.
            if (IsPlaying)
            {
                if (onEndConversation != null) onEndConversation(false);

                return;
            }
            if (OnStartConversationEvent != null)
            {
                List<string> names = new List<string>();

                for (int i = 0; i < data.Avatars.Count; i++)
                {
                    names.Add(data.Avatars[i].CharacterName);
                }

                OnStartConversationEvent(names.ToArray());
            }

            if (Story_GamePlay.Instance)
                Story_GamePlay.Instance.FreezeCharacter();
            if (MainManager.Instance)
                MainManager.Instance.MuteCars();

            BaseGameObject.SetActive(true);

            // Both visions are hidden and _currentVision is cleared, so the first line goes
            // straight to _playNewDialogueStaff.
            RightVision.Deactive();
            LeftVision.Deactive();

            _currentVision = null;


            _conversationCounter = 0;
            IsPlaying = true;
            _currentData = data;
            _onEndConversation = onEndConversation;

            _currentAvatars = new List<ConversationAvatar>();

            // Avatars are instantiated from the data's prefabs, so the asset's objects are not
            // touched. The clones start hidden and are destroyed in FinalVisionFinished.
            for (int i = 0; i < _currentData.Avatars.Count; i++)
            {
                ConversationAvatar newAvatar = Instantiate(_currentData.Avatars[i]);
                newAvatar.Deactive();
                _currentAvatars.Add(newAvatar);
            }


            if (data.IsStartWithCustomSound)
            {
                AudioSource.clip = data.StartSound;
                AudioSource.Play();

                // The first line waits for the length of the start clip, in seconds.
                Invoke("_playConversationList", data.StartSound.length);
            }

            else
            {
                _playConversationList();
            }
        }


        void _playConversationList()
        {
            if (_currentData != null && _currentData.Dialogues != null)
            {
                Debug.Log(_conversationCounter + ":" + _currentData.Dialogues.Count);
                if (_conversationCounter < _currentData.Dialogues.Count)
                {
                    // For a line without an avatar ca becomes null, but its AvatarIndex is still
                    // read in the comparison below.
                    if (!_currentData.Dialogues[_conversationCounter].WithoutAvatar)
                    {
                        ca = _currentAvatars[_currentData.Dialogues[_conversationCounter].AvatarIndex];
                    }
                    else
                    {
                        ca = null;
                    }

                    Debug.Log(ca + ", " + _currentVision);

                    if (_currentVision != null)
                    {
                        // Same avatar on the same side calls GoForEnd(false); anything else calls
                        // GoForEnd(true). In both cases this call shows no new line and leaves
                        // that to EndVisionDialogue.
                        if (_lastAvatarUsedIndex == _currentData.Dialogues[_conversationCounter].AvatarIndex && _currentVision.MyVision == _currentData.Dialogues[_conversationCounter].Vision)
                        {
                            _currentVision.GoForEnd(false);

                        }
                        else
                        {
                            if(_currentVision != null)
                                _currentVision.GoForEnd(true);
                        }

                    }
                    else
                    {
                        // With no vision yet, as for the first line, the line is shown directly.
                        _playNewDialogueStaff(ca);

                    }
                }
                else
                {
                    EndTalk();
                }
            }
            else
            {

                EndTalk();
            }

        }



        /// <summary>
        /// finish talking
        /// </summary>
        public void EndTalk()
        {
            Debug.Log("EndTalk");

            if (_currentVision != null)
            {
                // With a vision showing, teardown is left to FinalVisionFinished, which is public
                // and is not called here in this case.
                _currentVision.GoForEnd(true, true);
            }
            else
            {
                FinalVisionFinished();
            }
        }

        public void FinalVisionFinished()
        {
            for (int i = 0; i < _currentAvatars.Count; i++)
            {
                _currentAvatars[i].Destroy();
            }
            _currentAvatars = new List<ConversationAvatar>();

            if (MainManager.Instance)
                MainManager.Instance.UnMuteCars();

            BaseGameObject.SetActive(false);

            // The callback runs before UnFreeze, so a callback that starts another conversation
            // is frozen and then unfrozen here, and that conversation's data is kept.
            IsPlaying = false;
            if (_onEndConversation != null) _onEndConversation(true);
            Debug.Log("End");
            // Both the callback and the listeners run after IsPlaying is false, so either one can
            // start another conversation.
            if (OnEndConversationEvent != null) OnEndConversationEvent();

            if (!IsPlaying)
            {
                _currentData = null;
                _onEndConversation = null;
            }
            if (Story_GamePlay.Instance)
                Story_GamePlay.Instance.UnFreeze();
        }


        /// <summary>
        /// Play a dialogue staff when is no next for current dialogue
        /// </summary>
        /// <param name="ca"></param>
        private void _playNewDialogueStaff(ConversationAvatar ca)
        {
            Debug.Log("_playNewDialogueStaff: " + ca);
            // Recorded here so that the next _playConversationList can compare against it.
            _lastAvatarUsedIndex = _currentData.Dialogues[_conversationCounter].AvatarIndex;

            Color textColor;

            // Colour precedence: a line without an avatar, or one with isCustomColor, uses its own
            // TextColor; otherwise the avatar's colour is used, else white. Example: isCustomColor
            // false and an avatar colour of yellow gives yellow.
            if (_currentData.Dialogues[_conversationCounter].WithoutAvatar)
            {
                textColor = _currentData.Dialogues[_conversationCounter].TextColor;
            }
            else if(_currentData.Dialogues[_conversationCounter].isCustomColor)
            {
                textColor = _currentData.Dialogues[_conversationCounter].TextColor;
            }
            else if (ca != null)
            {
                textColor = ca.TextColor;
            }
            else
            {
                textColor = Color.white;
            }

            LanguageHandler.TranslatedText translatedText = LanguageHandler.Instance.GetTranslatedText(_currentData.Dialogues[_conversationCounter].DialogueID);
            Debug.Log("CurrentTranslatedText: " + translatedText.Text);

            // Persian picks the Persian sizes; every other language uses the English ones.
            int lineSize = LanguageHandler.Instance.CurrentLanguage == LanguageHandler.Language.Persian ? PersianTextLineSize : EnglishTextLineSize;
            int noAvatarLineSize = LanguageHandler.Instance.CurrentLanguage == LanguageHandler.Language.Persian ? PersianTextLineSizeWithoutAvatar : EnglishTextLineSizeWithoutAvatar;
            int lineSize_iPad = EnglishTextLineSize_iPad;
            int noAvatarLineSize_iPad = EnglishTextLineSizeWithoutAvatar_iPad;

            AudioClip aClip = null;
            // The clip is null whenever IsAudible is false, even if one is assigned.
            if (_currentData.Dialogues[_conversationCounter].IsAudible)
            {
                aClip = _currentData.Dialogues[_conversationCounter].AudioClip;
            }

            // Only Right and Left are handled; any other value shows nothing and leaves
            // _currentVision unchanged.
            switch (_currentData.Dialogues[_conversationCounter].Vision)
            {
                case VisionAlign.Right:

                    RightVision.Active(ca, aClip, translatedText,
                        _currentData.Dialogues[_conversationCounter].FaceModeAnim, textColor, lineSize, noAvatarLineSize, lineSize_iPad, noAvatarLineSize_iPad);
                    _currentVision = RightVision;
                    break;

                case VisionAlign.Left:

                    LeftVision.Active(ca, aClip, translatedText, _currentData.Dialogues[_conversationCounter].FaceModeAnim, textColor, lineSize, noAvatarLineSize, lineSize_iPad, noAvatarLineSize_iPad);
                    _currentVision = LeftVision;

                    break;
            }


        }

        #region Edit & Next
        public void OnClickOnScreen()
        {
            if (_currentVision != null)
            {
                _currentVision.PlayerTouched();
            }
        }

        #endregion

        public void Update()
        {
            // Every left mouse press, anywhere on screen, is forwarded to the current vision.
            if (Input.GetMouseButtonDown(0))
            {
                OnClickOnScreen();
            }

            if (Debug.isDebugBuild)
            {
                // Debug builds can skip a playing conversation with Z, ending it as a success.
                if (Input.GetKeyDown(KeyCode.Z) && IsPlaying)
                {
                    FinalVisionFinished();
                }
            }
        }

        public void EndVisionDialogue(ConversationVision vision)
        {
            // Shows the line at the current counter with the ca picked earlier; the counter is not
            // advanced here.
            if (_currentData != null && _currentData.Dialogues != null && _conversationCounter < _currentData.Dialogues.Count)
            {
                _playNewDialogueStaff(ca);
            }
            else
            {
                EndTalk();
            }
        }

        public void visionReadyForEnd()
        {
            Debug.Log("visionReadyForEnd:" + _conversationCounter );
            // Example: with 3 dialogues, a call at counter 2 makes it 3, and _playConversationList
            // then goes to EndTalk.
            _conversationCounter++;
            _playConversationList();
        }
    }
}
