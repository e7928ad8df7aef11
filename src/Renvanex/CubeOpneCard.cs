/*
 * One card in the opening popup: BeforeSetting makes it transparent and shows the back for its
 * rank, Setting gives it its data and attaches a pooled effect for rare or epic cards, and a tap
 * runs CardOpen. Opening plays an effect, swaps to the face sprite and localized name, moves the
 * click from opening to the detail handler and reports to the popup's counter. isOpening stops a
 * second tap or the open-all routine from starting a second animation on the same card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class CubeOpneCard : MonoBehaviour
    {
        public UIButton button;
        public UILabel cardName;
        [HideInInspector]
        public CardData cardData;
        /// <summary>
        /// Each delegate is created once in Awake, so Contains and Remove on onClick find the same
        /// instances.
        /// </summary>
        private EventDelegate cardOpenEvent;
        private EventDelegate detailPopupOpenEvent;

        public GameObject cardOpenEffect;

        [HideInInspector]
        public Transform effectTransform;

        private Color cardStartColor;
        private bool isOpening;
        public UISprite sprite;
        public UISpriteAddAnimation animationSprite;

        private void Awake()
        {
            cardOpenEvent = new EventDelegate(CardOpen);
            detailPopupOpenEvent = new EventDelegate(DetailPopupOpen);
            // The inspector default color with alpha set to 0, used to keep the card invisible
            // until Setting.
            cardStartColor = button.defaultColor;
            cardStartColor.a = 0;
        }

        /// <summary>
        /// Hiding the label on enable marks the card as unopened for the popup's open-all routine.
        /// </summary>
        private void OnEnable()
        {
            cardName.gameObject.SetActive(false);
        }

        public void BeforeSetting(CARD_RANK_TYPE cardRankType)
        {
            button.defaultColor = cardStartColor;
            button.disabledColor = cardStartColor;
            sprite.color = cardStartColor;
            animationSprite.colorTint = cardStartColor;
            // Cleared so a reused card does not keep the previous draw's effect; Setting assigns a
            // new one only for rare and epic.
            effectTransform = null;

            switch (cardRankType)
            {
                // An unlisted rank keeps whatever back sprite the card had before.
                default:
                    break;
                case CARD_RANK_TYPE.NORMAL:
                    button.normalSprite = "cardBack_nomal";
                    break;
                case CARD_RANK_TYPE.RARE:
                    button.normalSprite = "cardBack_rare";
                    break;
                case CARD_RANK_TYPE.EPIC:
                    button.normalSprite = "cardBack_epic";
                    break;
                case CARD_RANK_TYPE.LEGENDARY:
                    button.normalSprite = "cardBack_legendary";
                    break;
            }
        }

        /// <summary>
        /// Makes the card opaque and clickable; normal and legendary cards get no effect here, so
        /// effectTransform stays null from BeforeSetting.
        /// </summary>
        public void Setting(CardData cardData)
        {
            button.defaultColor = CommonUtility.HexToColor("FFFFFF");
            button.enabled = true;
            isOpening = false;

            switch (cardData.cardRankType)
            {
                case CARD_RANK_TYPE.RARE:
                    effectTransform = CubeOpenPopup.Instance.GetCardEffect("rareCardEffect").transform;
                    break;
                case CARD_RANK_TYPE.EPIC:
                    effectTransform = CubeOpenPopup.Instance.GetCardEffect("epicCardEffect").transform;
                    break;
            }

            this.cardData = cardData;

            if (effectTransform != null)
            {
                // The effect is parented and centered right away but stays inactive until
                // ShowEffect runs 0.4 s later.
                Invoke("ShowEffect", 0.4f);
                effectTransform.SetParent(transform);
                effectTransform.localPosition = new Vector3(0f, 0f, 0f);
            }

            // Resets the click to opening, so a card reused after being opened can be opened
            // again.
            if (button.onClick.Contains(detailPopupOpenEvent))
            {
                button.onClick.Remove(detailPopupOpenEvent);
            }

            if (!button.onClick.Contains(cardOpenEvent))
            {
                button.onClick.Add(cardOpenEvent);
            }
        }

        private void ShowEffect()
        {
            effectTransform.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ignored while an opening is already running.
        /// </summary>
        public void CardOpen()
        {
            if (isOpening)
            {
                return;
            }

            isOpening = true;

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            StartCoroutine(CardOpenEvent());
        }

        /// <summary>
        /// Timeline: effect on at 0 s, face sprite named after the card id and localized name at
        /// 0.4 s, effect off and click moved to the detail handler at 0.9 s, then the popup's
        /// counter is told.
        /// </summary>
        IEnumerator CardOpenEvent()
        {
            cardOpenEffect.SetActive(true);

            yield return new WaitForSeconds(0.4f);

            button.normalSprite = cardData.id;
            cardName.gameObject.SetActive(true);

            cardName.text = NGUILocalization.GetValue(cardData.id);

            yield return new WaitForSeconds(0.5f);

            cardOpenEffect.SetActive(false);

            if (button.onClick.Contains(cardOpenEvent))
            {
                button.onClick.Remove(cardOpenEvent);
            }

            if (!button.onClick.Contains(detailPopupOpenEvent))
            {
                button.onClick.Add(detailPopupOpenEvent);
            }

            isOpening = false;

            CubeOpenPopup.Instance.CheckOpenCardCnt(cardData.id);
        }

        /// <summary>
        /// Plays only the button sound.
        /// </summary>
        private void DetailPopupOpen()
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }
        }
    }
}
