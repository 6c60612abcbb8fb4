/*
 * Shows one of two pages inside MyGameObject. ActiveBanner fills the banner texts and image from a
 * BannerInfo and hides the store page. ActiveStore sets the store's top image, rebuilds one slot
 * per GameInfo under SlotsParent and hides the banner page. Either call makes the whole object
 * visible, and Deactive or the close button hides it again. Banner clicks go to
 * PromoteSystem.Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenteDor
{
    /// <summary>
    /// Promotion UI of one screen orientation: a banner page and a store page with a slot per game.
    /// </summary>
    public class PromoteBridge : MonoBehaviour
    {
        public GameObject MyGameObject;

        [Header("Banner")]
        public GameObject BannerPageObj;
        public Image BannerImage;
        public Text BannerTitleText;
        public Text BannerDescText;
        public Text BannerButtonText;

        [Header("Store")]
        public GameObject StorePageObj;
        public Image StoreTopImage;
        public RectTransform SlotsParent;
        public PromoteGameSlot SlotPrefab;

        private List<PromoteGameSlot> _slots = new List<PromoteGameSlot>();

        public void Deactive()
        {
            MyGameObject.SetActive(false);
        }

        public void ActiveBanner(BannerInfo banner)
        {
            BannerImage.sprite = banner.image;
            BannerTitleText.text = banner.bannerTitle;
            BannerDescText.text = banner.bannerDesc;
            BannerButtonText.text = banner.buttonText;

            StorePageObj.SetActive(false);
            BannerPageObj.SetActive(true);
            MyGameObject.SetActive(true);
        }

        public void ActiveStore(BannerInfo banner, GameInfo[] games)
        {
            StoreTopImage.sprite = banner.topImage;

            // Slots from an earlier opening are destroyed and the list is replaced, so repeated
            // calls do not pile up duplicates. The new slots follow the order of the games array.
            for (int i = 0; i < _slots.Count; i++)
            {
                Destroy(_slots[i].gameObject);
            }
            _slots = new List<PromoteGameSlot>();

            for (int i = 0; i < games.Length; i++)
            {
                PromoteGameSlot slot = Instantiate(SlotPrefab);
                slot.Init(games[i], SlotsParent);
                _slots.Add(slot);
            }

            BannerPageObj.SetActive(false);
            StorePageObj.SetActive(true);
            MyGameObject.SetActive(true);
        }

        /// <summary>
        /// The banner's button and the store's top banner.
        /// </summary>
        public void OnBannerClick()
        {
            PromoteSystem.Instance.OnBannerLinkClick();
        }

        public void OnCloseClick()
        {
            Deactive();
        }
    }
}
