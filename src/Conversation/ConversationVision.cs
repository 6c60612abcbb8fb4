using UnityEngine;
using UnityEngine.UI;

namespace Conversation
{
    /// <summary>
    /// One side's dialogue box: shows the speaking avatar and its line, plays the line's voice and
    /// hands control back to ConversationSystem when the line ends.
    /// </summary>
    public class ConversationVision : MonoBehaviour
    {
        public VisionAlign MyVision;

        public GameObject MyGameObject;
        public RectTransform AvatarParent;
        public Text DialogueText;
        public AudioSource MyAudioSource;

        private ConversationAvatar _avatar;
        private bool _isShowing;
        private float _shownTime = -1;

        public void Active(ConversationAvatar avatar, AudioClip clip, LanguageHandler.TranslatedText translatedText, string faceAnim, Color color,
            int lineSize, int noAvatarLineSize, int lineSize_iPad, int noAvatarLineSize_iPad)
        {
            MyGameObject.SetActive(true);

            if (_avatar != null && _avatar != avatar)
                _avatar.Deactive();
            _avatar = avatar;

            // The iPad sizes are English only, for screens near 4:3.
            bool iPad = !translatedText.RTLRequired && (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height) < 1.5f;
            int size;
            if (avatar != null)
            {
                avatar.Active(AvatarParent, faceAnim);
                size = iPad ? lineSize_iPad : lineSize;
            }
            else
            {
                size = iPad ? noAvatarLineSize_iPad : noAvatarLineSize;
            }

            string text = MathHelper.BreakIntoLines(translatedText.Text, size);
            if (translatedText.RTLRequired)
                text = PersianLang.Instance.GetText(text);
            DialogueText.text = text;
            DialogueText.color = color;

            MyAudioSource.Stop();
            if (clip != null)
            {
                MyAudioSource.clip = clip;
                MyAudioSource.Play();
            }

            _isShowing = true;
            _shownTime = Time.time;
        }

        /// <summary>
        /// Ignored while no line shows, and in the frame the line appeared, so the tap that opened
        /// the conversation does not skip its first line.
        /// </summary>
        public void PlayerTouched()
        {
            if (!_isShowing || Time.time == _shownTime) return;

            _isShowing = false;
            MyAudioSource.Stop();
            ConversationSystem.Instance.visionReadyForEnd();
        }

        public void GoForEnd(bool close, bool final = false)
        {
            _isShowing = false;
            if (!close)
            {
                ConversationSystem.Instance.EndVisionDialogue(this);
                return;
            }

            Deactive();

            if (final)
                ConversationSystem.Instance.FinalVisionFinished();
            else
                ConversationSystem.Instance.EndVisionDialogue(this);
        }

        public void Deactive()
        {
            _isShowing = false;
            MyAudioSource.Stop();
            if (_avatar != null)
                _avatar.Deactive();
            _avatar = null;
            MyGameObject.SetActive(false);
        }
    }
}
