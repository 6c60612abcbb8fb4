/*
 * PromoteBridge.ActiveStore creates each slot and calls Init, which attaches it under the store's
 * slot parent and fills it from a GameInfo. A click passes that GameInfo and
 * PromoteSystem.Instance._market to GameInfo.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenteDor
{
    /// <summary>
    /// One game of the promotion store; a click opens the game's page in the market.
    /// </summary>
    public class PromoteGameSlot : MonoBehaviour
    {
        public RectTransform MyRectTransform;
        public Image PosterImage;
        public Text TitleText;
        public Text ButtonText;
        public GameObject NewBadgeObj;

        private GameInfo _game;

        public void Init(GameInfo game, RectTransform parent)
        {
            _game = game;

            MyRectTransform.SetParent(parent);
            // SetParent keeps world placement by default, which can leave the slot scaled by its
            // new parent, so the local scale is reset to 1.
            MyRectTransform.localScale = new Vector3(1, 1, 1);

            PosterImage.sprite = game.image;
            TitleText.text = game.gameTitle;
            ButtonText.text = game.buttonText;
            NewBadgeObj.SetActive(game.isNew);
        }

        public void OnClick()
        {
            _game.OpenURL(PromoteSystem.Instance._market);
        }
    }
}
