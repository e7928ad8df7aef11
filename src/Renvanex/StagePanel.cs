/*
 * Shows one stage in the stage list: a chapter-stage label, star sprites, a cube marker and a
 * battle button. StageManager calls one of two Setting overloads on each reuse. The first is for a
 * cleared stage with its stars; the second is for an uncleared stage that is either the next
 * playable one or locked. The battle button sends the panel's current stageData to
 * StageManager.StageBattle, so a reused panel starts the stage it last showed.
 */
using System.Text;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 스테이지 팬널.
    /// </summary>
    public class StagePanel : MonoBehaviour
    {
        /// <summary>
        /// 스테이지 라벨.
        /// </summary>
        public UILabel stageLabel;

        /// <summary>
        /// 스테이지 별.
        /// </summary>
        public UISprite[] startSprites;

        /// <summary>
        /// 스토리 버튼.
        /// </summary>
        public UIButton storyButton;

        /// <summary>
        /// 큐브 스프라이트.
        /// </summary>
        public UISprite cubeSprite;

        /// <summary>
        /// 교전 버튼.
        /// </summary>
        public UIButton battleButton;

        /// <summary>
        /// 교전 버튼 라벨.
        /// </summary>
        public UILabel battleButtonLabel;

        /// <summary>
        /// Replaced on every Setting call; the battle click reads it at click time, not when the
        /// listener is added.
        /// </summary>
        private StageData stageData;

        private void Start()
        {
            // Listeners are added once in Start, so repeated Setting calls on a pooled panel do
            // not stack handlers.
            this.battleButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                
                StageManager.Instance.StageBattle(this.stageData);
            }));

            // The story button only plays the click sound.
            this.storyButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
            }));
        }

        /// <summary>
        /// 스테이지 팬널 설정.
        /// </summary>
        /// <param name="stageData">스테이지 데이터.</param>
        /// <param name="clearStageData">클리어 스테이지 데이터.</param>
        public void Setting(StageData stageData, ClearStageData clearStageData)
        {
            this.stageData = stageData;

            StringBuilder sb = new StringBuilder();
            // The label joins chapter and stage ids with a dash, so chapter 2 stage 3 reads 2-3.
            this.stageLabel.text = sb.Append(stageData.chapterId).Append("-").Append(stageData.stageId).ToString();

            this.cubeSprite.gameObject.SetActive(false);

            for (int i = 0; i < this.startSprites.Length; i++)
            {
                // Stars below the acquired count are filled, so 2 acquired with 3 sprites gives
                // star, star, star_b.
                if (i < clearStageData.acquiredStar)
                {
                    this.startSprites[i].spriteName = "star";
                }
                else
                {
                    this.startSprites[i].spriteName = "star_b";
                }
            }

            // The button is re-enabled explicitly because a pooled panel may have been locked
            // while showing an earlier chapter.
            this.battleButton.enabled = true;
            this.battleButton.normalSprite = "adjust";
            this.battleButtonLabel.effectColor = CommonUtility.HexToColor("19488CFF");
        }

        /// <summary>
        /// 스테이지 팬널 설정.
        /// </summary>
        /// <param name="stageData">스테이지 데이터.</param>
        /// <param name="chapterData">챕터 데이터.</param>
        /// <param name="isActive">해당 팬널이 이번에 깨야할 스테이지</param>
        public void Setting(StageData stageData, ChapterData chapterData, bool isActive)
        {
            this.stageData = stageData;

            StringBuilder sb = new StringBuilder();
            this.stageLabel.text = sb.Append(stageData.chapterId).Append("-").Append(stageData.stageId).ToString();

            // The cube marks an uncleared stage; the other overload hides it again when the panel
            // is reused for a cleared one.
            this.cubeSprite.gameObject.SetActive(true);

            for (int i = 0; i < this.startSprites.Length; i++)
            {
                this.startSprites[i].spriteName = "star_b";

                this.battleButton.enabled = true;
                this.battleButton.normalSprite = "adjust";
                this.battleButtonLabel.effectColor = CommonUtility.HexToColor("19488CFF");
            }

            // Only the next stage to clear keeps an enabled battle button; later stages get the
            // disabled sprite and a grey outline.
            if (!isActive)
            {
                this.battleButton.enabled = false;
                this.battleButton.normalSprite = "completion_off";
                this.battleButtonLabel.effectColor = CommonUtility.HexToColor("454545FF");
            }
        }
    }
}
