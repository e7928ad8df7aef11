/*
 * Keeps the nickname popup's confirm button usable only while the input holds one to eight
 * characters, and switches the guide text once the input grows past that limit.
 */
using UnityEngine;

namespace Renvanex
{
    public class NamePopup : MonoBehaviour
    {
        public UILabel guideLabel;
        public UIInput nameInput;
        public UIButton confirmButton;
        public UILabel nameLengthGuideLabel;
        public UILabel confirmButtonLabel;

        private void Start()
        {
            nameLengthGuideLabel.text = string.Format(NGUILocalization.GetValue("chattingGuide"), 8);
            // The confirm click only plays the button sound here.
            confirmButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");
            }));

            // Runs on every edit. The limit of 8 appears in the guide format and in both length
            // checks, so all of them must change together. For example, a 9-character name shows
            // the length guide and disables the button.
            nameInput.onChange.Add(new EventDelegate(() =>
            {
                if (nameInput.value.Length > 8)
                {
                    guideLabel.text = string.Format(NGUILocalization.GetValue("chattingGuide"), 8);
                }
                else
                {
                    guideLabel.text = NGUILocalization.GetValue("inpuNickname");
                }
                if (string.IsNullOrEmpty(nameInput.value) || nameInput.value.Length == 0 || nameInput.value.Length > 8)
                {
                    confirmButton.enabled = false;
                    confirmButton.normalSprite = "completion_off";
                    confirmButtonLabel.effectColor = CommonUtility.HexToColor("454545FF");
                }
                else
                {
                    confirmButton.enabled = true;
                    confirmButton.normalSprite = "info";
                    confirmButtonLabel.effectColor = CommonUtility.HexToColor("454545FF");
                }
            }));
        }
    }
}
