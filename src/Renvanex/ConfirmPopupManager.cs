/*
 * Shows a one-button notice popup in several forms: plain text, a currency icon, a cube or named
 * icon with an OK action, a countdown line, or an OK action with the background switched on or
 * off. popupTable01 holds the icon and message, popupTable02 holds the countdown, and popupTable
 * holds both. Each overload lays out the inner tables before the outer one and then calls ReSize,
 * so the background fits the final content. Pressing OK runs any stored action, then closes the
 * popup through PopupManager.CloseCheckPopup if it is still active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Renvanex
{
    public class ConfirmPopupManager : MonoBehaviour
    {
        [SerializeField] public UISprite bgSprite;

        /// <summary>
        /// The outer table that stacks the message row and the countdown row.
        /// </summary>
        [SerializeField] public UITable popupTable;

        [SerializeField] public UITable popupTable01;
        [SerializeField] public UISprite cubIcon;
        [SerializeField] public UISprite iconSprite;
        [SerializeField] public UILabel descriptionLabel;

        [SerializeField] public UITable popupTable02;
        [SerializeField] public UILabel timeLabel;

        [SerializeField] public UIButton confirmButton;

        /// <summary>
        /// The running countdown. It is kept so that a later countdown show can stop the earlier
        /// one.
        /// </summary>
        private IEnumerator timer;

        private Action okButtonAction;

        private void Awake()
        {
            confirmButton.onClick.Add(new EventDelegate((() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                if (okButtonAction != null)
                {
                    Debug.Log("Action");
                    okButtonAction();
                }
                // Closing is skipped if the OK action has already deactivated this popup.
                if (this.gameObject.activeSelf)
                {
                    PopupManager.Instance.CloseCheckPopup();
                }
            })));
        }

        /// <summary>
        /// Clears the stored action on hide, so a later show without an action cannot run an
        /// earlier callback.
        /// </summary>
        private void OnDisable()
        {
            okButtonAction = null;
        }

        /// <summary>
        /// Unlike the other overloads, this one does not set okButtonAction, so it keeps any action
        /// stored while the popup stayed enabled.
        /// </summary>
        public void ShowConfirmPopup(string content)
        {
            cubIcon.gameObject.SetActive(false);
            iconSprite.gameObject.SetActive(false);

            descriptionLabel.text = content;
            popupTable01.Reposition();

            popupTable02.gameObject.SetActive(false);
            popupTable.Reposition();
            ReSize();
        }

        public void ShowConfirmPopup(string icon, string content)
        {
            cubIcon.gameObject.SetActive(false);
            iconSprite.gameObject.SetActive(true);
            
            // Only the three listed names are matched; any other value keeps the previous sprite
            // name while the icon is still shown.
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
            iconSprite.MakePixelPerfect();

            descriptionLabel.text = content;
            popupTable01.Reposition();

            popupTable02.gameObject.SetActive(false);
            popupTable.Reposition();

            // Clears any action, so OK only closes the popup.
            okButtonAction = null;
            ReSize();
        }

        public void ShowConfirmPopup(string id, string iocnType, string content, Action action)
        {
            // "CUBE" shows the separate cube sprite. Any other value is used directly as the
            // icon's sprite name.
            if ("CUBE".Equals(iocnType))
            {
                cubIcon.gameObject.SetActive(true);
                iconSprite.gameObject.SetActive(false);
                cubIcon.spriteName = "box_c";
                cubIcon.MakePixelPerfect();
            }
            else
            {
                cubIcon.gameObject.SetActive(false);
                iconSprite.gameObject.SetActive(true);
                iconSprite.spriteName = iocnType;
                iconSprite.MakePixelPerfect();
            }

            descriptionLabel.text = content;
            popupTable01.Reposition();

            popupTable02.gameObject.SetActive(false);
            popupTable.Reposition();

            // ReSize runs before the action is stored; it does not read the action.
            ReSize();
            this.okButtonAction = action;
        }

        public void ShowConfirmPopup(string content, int endTime)
        {
            cubIcon.gameObject.SetActive(false);
            iconSprite.gameObject.SetActive(false);

            descriptionLabel.text = content;
            popupTable01.Reposition();

            popupTable02.gameObject.SetActive(true);

            // Stops the earlier countdown first; otherwise two coroutines would write to the same
            // label.
            if (timer != null)
            {
                StopCoroutine(timer);
            }
            timer = Timer(endTime);
            StartCoroutine(timer);
            popupTable02.Reposition();
            popupTable.Reposition();
            ReSize();
            okButtonAction = null;
        }

        public void ShowConfirmPopup(string content, Action action, bool bgEnable = true)
        {
            PopupManager.Instance.background.enabled = bgEnable;
            cubIcon.gameObject.SetActive(false);
            iconSprite.gameObject.SetActive(false);

            descriptionLabel.text = content;
            popupTable01.Reposition();

            popupTable02.gameObject.SetActive(false);
            popupTable.Reposition();
            ReSize();
            this.okButtonAction = action;
        }

        /// <summary>
        /// Updates the label, then after each second lowers endTime by one. It loops until it is
        /// stopped by the next countdown show or ends when the GameObject is deactivated, which
        /// stops its coroutines. For example, endTime 60 shows 60 at once and 59 one second later.
        /// </summary>
        private IEnumerator Timer(int endTime)
        {
            while (true)
            {
                timeLabel.text = CommonUtility.RemainingTime(endTime, "남음");
                yield return new WaitForSeconds(1.0f);
                endTime--;
                popupTable02.Reposition();
            }
        }

        /// <summary>
        /// Same fitting rule as the check popup, with a 350 width threshold, but the fixed fallback
        /// size is 400 by 192.
        /// </summary>
        private void ReSize()
        {
            if (iconSprite.gameObject.activeSelf)
            {
                if (descriptionLabel.width + iconSprite.width > 350)
                {
                    bgSprite.leftAnchor.Set(iconSprite.transform, 0, -60);
                    bgSprite.rightAnchor.Set(descriptionLabel.transform, 1, 60);
                    // When the countdown row is visible, the bottom margin is measured from the
                    // time label so that the background also covers it.
                    if (popupTable02.gameObject.activeSelf)
                    {
                        bgSprite.bottomAnchor.Set(timeLabel.transform, 0, -118);
                    }
                    else
                    {
                        bgSprite.bottomAnchor.Set(descriptionLabel.transform, 0, -118);
                    }

                    bgSprite.topAnchor.Set(descriptionLabel.transform, 1, 48);
                    bgSprite.ResetAnchors();
                }
                else
                {
                    // Anchors are cleared before the fixed size is set, so that anchors from an
                    // earlier wide message do not override it.
                    bgSprite.SetAnchor(null);
                    bgSprite.width = 400;
                    bgSprite.height = 192;
                    bgSprite.ResetAnchors();
                }
            }
            else
            {
                if (descriptionLabel.width > 350)
                {
                    bgSprite.leftAnchor.Set(descriptionLabel.transform, 0, -60);
                    bgSprite.rightAnchor.Set(descriptionLabel.transform, 1, 60);

                    if (popupTable02.gameObject.activeSelf)
                    {
                        bgSprite.bottomAnchor.Set(timeLabel.transform, 0, -118);
                    }
                    else
                    {
                        bgSprite.bottomAnchor.Set(descriptionLabel.transform, 0, -118);
                    }
                    bgSprite.topAnchor.Set(descriptionLabel.transform, 1, 48);
                    bgSprite.ResetAnchors();
                }
                else
                {
                    bgSprite.SetAnchor(null);
                    bgSprite.width = 400;
                    bgSprite.height = 192;
                    bgSprite.ResetAnchors();
                }
            }
        }
    }
}
