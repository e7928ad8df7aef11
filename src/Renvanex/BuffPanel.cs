using System.Text;
using System.Collections;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 버프 팬널.
    /// </summary>
    public class BuffPanel : MonoBehaviour
    {
        /// <summary>
        /// 버프 아이콘 버튼.
        /// </summary>
        public UIButton buffIconButton;

        /// <summary>
        /// 버프 이름 라벨.
        /// </summary>
        public UILabel buffNameLabel;

        /// <summary>
        /// 버프 설명 라벨.
        /// </summary>
        public UILabel ubffDescriptionLabel;

        /// <summary>
        /// 버프 개수 라벨.
        /// </summary>
        public UILabel buffCntLabel;

        /// <summary>
        /// 버프 업그레이드 성공시 나오는 버프 아이콘 이펙트.
        /// </summary>
        public GameObject buffIconEffect;

        /// <summary>
        /// 버프 업그레이드 성공시 나오는 버프 개수 이펙트.
        /// </summary>
        public GameObject buffCntEffect;

        private string id;

        private bool isShowingEffect;

        /// <summary>
        /// 팬널 설정.
        /// </summary>
        /// <param name="id">버프 id</param>
        /// <param name="cnt">버프 개수</param>
        public void PanelSetting(string id, int cnt)
        {
            this.id = id;
            this.buffIconButton.normalSprite = id;
            // The object is renamed to the buff id because drag-and-drop reports the dragged buff
            // by object name.
            buffIconButton.gameObject.name = id;
            this.buffNameLabel.text = NGUILocalization.GetValue(id);

            // The description key is the id with Description appended, e.g. atk gives
            // atkDescription.
            StringBuilder buffDescriptionLocalizaitonKey = new StringBuilder(id).Append("Description");
            this.ubffDescriptionLabel.text = NGUILocalization.GetValue(buffDescriptionLocalizaitonKey.ToString());

            this.buffCntLabel.text = cnt.ToString();
        }

        private void OnDisable()
        {
            // Hidden on disable so a reopened panel never shows a stale upgrade effect.
            this.buffIconEffect.SetActive(false);
            this.buffCntEffect.SetActive(false);

            if (this.isShowingEffect)
            {
                GameData.isCheckWebMessage = false;
                this.isShowingEffect = false;
            }
        }

        /// <summary>
        /// 버프 업그레이드를 성공했을때.
        /// </summary>
        public void UpgradeComplete()
        {
            StartCoroutine(ShowEffect());
        }

        private IEnumerator ShowEffect()
        {
            // The flag is set only during the 0.2 second gap between the icon effect and the count
            // effect; if the object is disabled mid-wait the coroutine stops and OnDisable clears
            // the flag.
            this.isShowingEffect = true;
            GameData.isCheckWebMessage = true;
            this.buffIconEffect.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            GameData.isCheckWebMessage = false;
            this.isShowingEffect = false;
            this.buffCntEffect.gameObject.SetActive(true);
            yield break;
        }
    }
}
