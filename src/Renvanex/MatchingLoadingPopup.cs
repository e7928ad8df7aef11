namespace Renvanex
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 매칭 로딩 팝업
    /// </summary>
    public class MatchingLoadingPopup : MonoBehaviour
    {
        /// <summary>
        /// 배경 입체 스프라이트 1
        /// </summary>
        public UISprite bgUISprite01;

        /// <summary>
        /// 배경 입체 스프라이트 2
        /// </summary>
        public UISprite bgUISprite02;

        /// <summary>
        /// Alpha 트윈 애니메이션
        /// </summary>
        private TweenAlpha tweenAlpha;

        /// <summary>
        /// 취소 버튼
        /// </summary>
        public UIButton cancelButton;

        /// <summary>
        /// 취소 버튼 라벨
        /// </summary>
        public UILabel cancelButtonLabel;

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Stretches the first background over the whole root that holds the top menu.
            this.bgUISprite01.leftAnchor.Set(TopMenuManager.Instance.transform.parent, 0, 0);
            this.bgUISprite01.rightAnchor.Set(TopMenuManager.Instance.transform.parent, 1, 0);
            this.bgUISprite01.bottomAnchor.Set(TopMenuManager.Instance.transform.parent, 0, 0);
            this.bgUISprite01.topAnchor.Set(TopMenuManager.Instance.transform.parent, 1, 0);

            // The second background is anchored only horizontally, keeping its own height.
            this.bgUISprite02.leftAnchor.Set(TopMenuManager.Instance.transform.parent, 0, 0);
            this.bgUISprite02.rightAnchor.Set(TopMenuManager.Instance.transform.parent, 1, 0);

            this.cancelButton.onClick.Add(new EventDelegate(() =>
            {
                ////Sound Effect
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // Stops the pending matching wait so cancelling does not later open the versus
                // screen.
                this.StopAllCoroutines();
                PopupManager.Instance.ClosePopup();
            }));
        }

        /// <summary>
        /// This function is called when the object becomes enabled and active.
        /// </summary>
        private void OnEnable()
        {
            // The top menu panel is dropped below this popup while it is shown and restored to 11
            // on disable.
            TopMenuManager.Instance.topUiPanel.depth = 9;

            // The cancel button starts active-looking and turns grey once a match is found.
            this.cancelButton.normalSprite = "no";
            this.cancelButtonLabel.effectColor = CommonUtility.HexToColor("87501EFF");

            this.StartCoroutine(this.WaiteMatching());
        }

        /// <summary>
        /// This function is called when the behaviour becomes disabled or inactive.
        /// </summary>
        private void OnDisable()
        {
            TopMenuManager.Instance.topUiPanel.depth = 11;
        }

        /// <summary>
        /// 매칭 대기
        /// </summary>
        /// <returns>코루틴 리턴 값</returns>
        private IEnumerator WaiteMatching()
        {
            // Integer Random.Range excludes the upper bound, so the simulated wait is 1 or 2
            // seconds.
            yield return new WaitForSeconds(Random.Range(1, 3));

            this.cancelButton.normalSprite = "main_button_off";
            this.cancelButtonLabel.effectColor = CommonUtility.HexToColor("454545FF");

            yield return new WaitForSeconds(1);

            // The loading popup closes before the versus popup opens in its place.
            PopupManager.Instance.ClosePopup();

            PopupManager.Instance.OpenPopup("MatchingPopup");
        }
    }
}
