/*
 * Shows a confirmation popup with a message, an optional currency icon and OK/Cancel callbacks,
 * then fits its background to the content. Awake wires both buttons once. Each ShowCheckPopup
 * overload sets the icon and text, lays out the table, stores the callbacks and calls ReSize last,
 * so the size is worked out from the final content. The button handlers read the stored callbacks;
 * if no cancel callback is stored, Cancel falls back to PopupManager.ClosePopup. Confirm runs its
 * callback first and then closes the popup through PopupManager.CloseCheckPopup.
 */
#pragma warning disable 0649

using System;
using UnityEngine;

namespace Renvanex
{
    public class CheckPopupManager : MonoBehaviour
    {
        [SerializeField] public UISprite bgSprite;
        [SerializeField] public UISprite iconSprite;
        [SerializeField] public UITable popupTable01;
        [SerializeField] public UILabel descriptionLabel;
        [SerializeField] public UIButton cancelButton;
        [SerializeField] public UIButton confirmButton;

        /// <summary>
        /// Only the ShowCheckPopup overloads write these, and only the three-argument overload sets
        /// the cancel action.
        /// </summary>
        private Action okButtonAction;
        private Action cancelButtonAction;

        private void Awake()
        {
            // Cancel plays the button sound when a SoundManager exists. It then runs the stored
            // cancel action instead of the default close, so a caller that supplies one must close
            // the popup itself.
            cancelButton.onClick.Add(new EventDelegate((() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                if (cancelButtonAction != null)
                {
                    cancelButtonAction();
                }
                else
                {
                    PopupManager.Instance.ClosePopup();
                }

                Debug.Log("취소");
            })));

            // Confirm runs the OK action before closing, so the action sees the popup still open.
            confirmButton.onClick.Add(new EventDelegate((() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                if (okButtonAction != null)
                {
                    okButtonAction();
                }

                // If the popup is no longer active, for example because the OK action already
                // closed it, the close call is skipped.
                if (this.gameObject.activeSelf)
                {
                    PopupManager.Instance.CloseCheckPopup();
                }

                Debug.Log("확인");
            })));
        }

        /// <summary>
        /// Clears the OK action so a later show cannot fire a stale callback. The cancel action is
        /// cleared as well.
        /// </summary>
        private void OnDisable()
        {
            okButtonAction = null;
            cancelButtonAction = null;
        }

        public void ShowCheckPopup(string icon, string content, Action okButtonAction)
        {
            iconSprite.gameObject.SetActive(true);

            // Only "COIN", "ENERGY" and "GEM" are matched. Any other value leaves the sprite name
            // from the previous show, but the icon is still made visible.
            switch (icon)
            {
                case "COIN":
                    iconSprite.spriteName = "COIN";
                    break;
                case "ENERGY":
                    iconSprite.spriteName = "ENERGY";
                    break;
                case "GEM":
                    iconSprite.spriteName = "GEM";
                    break;
            }
            // Resizes the sprite to its source size so that ReSize reads the icon's real width.
            iconSprite.MakePixelPerfect();


            descriptionLabel.text = content;
            // The table is laid out before ReSize reads the label and icon widths.
            popupTable01.Reposition();
            this.okButtonAction = okButtonAction;
            ReSize();
        }

        public void ShowCheckPopup(string content, Action okButtonAction)
        {
            iconSprite.gameObject.SetActive(false);

            descriptionLabel.text = content;
            popupTable01.Reposition();
            this.okButtonAction = okButtonAction;
            ReSize();
        }

        /// <summary>
        /// bgEnable switches PopupManager's background component on or off for this show. It
        /// defaults to true.
        /// </summary>
        public void ShowCheckPopup(string content, Action okButtonAction, Action cancelButtonAction, bool bgEnable = true)
        {
            PopupManager.Instance.background.enabled = bgEnable;
            iconSprite.gameObject.SetActive(false);

            descriptionLabel.text = content;
            popupTable01.Reposition();
            this.okButtonAction = okButtonAction;
            this.cancelButtonAction = cancelButtonAction;
            ReSize();
        }

        /// <summary>
        /// If the content is wider than 350, the background is anchored to it with margins: 60 on
        /// each side, 118 below and 48 above. Otherwise it is unanchored and set to a fixed 450 by
        /// 220. For example, a 300-wide label with an 80-wide icon gives 380, so the anchored
        /// layout is used. Without the icon, the same label stays at the fixed size.
        /// </summary>
        private void ReSize()
        {
            if (iconSprite.gameObject.activeSelf)
            {
                if (descriptionLabel.width + iconSprite.width > 350)
                {
                    // When the icon is visible, the left edge follows the icon instead of the
                    // label, so the icon is inside the background.
                    bgSprite.leftAnchor.Set(iconSprite.transform, 0, -60);
                    bgSprite.rightAnchor.Set(descriptionLabel.transform, 1, 60);
                    bgSprite.bottomAnchor.Set(descriptionLabel.transform, 0, -118);
                    bgSprite.topAnchor.Set(descriptionLabel.transform, 1, 48);
                    bgSprite.ResetAnchors();
                }
                else
                {
                    // Anchors are cleared first; otherwise the fixed width and height would be
                    // overridden by anchors left over from an earlier wide message.
                    bgSprite.SetAnchor(null);
                    bgSprite.width = 450;
                    bgSprite.height = 220;
                    bgSprite.ResetAnchors();
                }
            }
            else
            {
                if (descriptionLabel.width > 350)
                {
                    bgSprite.leftAnchor.Set(descriptionLabel.transform, 0, -60);
                    bgSprite.rightAnchor.Set(descriptionLabel.transform, 1, 60);
                    bgSprite.bottomAnchor.Set(descriptionLabel.transform, 0, -118);
                    bgSprite.topAnchor.Set(descriptionLabel.transform, 1, 48);
                    bgSprite.ResetAnchors();
                }
                else
                {
                    bgSprite.SetAnchor(null);
                    bgSprite.width = 450;
                    bgSprite.height = 220;
                    bgSprite.ResetAnchors();
                }
            }
        }
    }
}
