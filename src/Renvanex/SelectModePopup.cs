/*
 * Mode-selection popup: the close button closes it, the story button closes it and then loads the
 * BattlePreparation scene, and each time it is enabled the top menu panel's depth is set to 9.
 */
using UnityEngine;

namespace Renvanex
{
    public class SelectModePopup : MonoBehaviour
    {
        public UIButton closeButton;
        public UIButton pvpButton;
        public UIButton storyButton;

        private void Start()
        {
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                PopupManager.Instance.ClosePopup();
            }));

            storyButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                PopupManager.Instance.ClosePopup();
                SceneLoadManager.Instance.ChangeScene("BattlePreparation", SceneLoadManager.SCENE_TYPE.NORMAL);
            }));
        }

        private void OnEnable()
        {
            // Runs on every enable, not only the first, so the depth is applied again each time
            // the popup reopens.
            TopMenuManager.Instance.topUiPanel.depth = 9;
        }
    }
}
