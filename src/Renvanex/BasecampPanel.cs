/*
 * Shows one base upgrade stat (attack, health or core production speed) and switches the panel
 * between its upgrade, instant-complete and complete button states. Setting reads the user's level
 * for the chosen stat, looks up that level's row in the shared level table, fills the current and
 * next values and the price, then picks the max-level, locked or available state. The other public
 * methods are state setters meant to be called from outside as an upgrade starts, counts down in
 * gems and finishes; each one decides which of the three buttons is visible. basecampLevelData and
 * upgradeCost are kept in public fields so other code can read the row and price that were chosen.
 */
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// 기지 UI
    /// </summary>
    public class BasecampPanel : MonoBehaviour
    {
        /// <summary>
        /// 기지 타입
        /// </summary>
        public BasecampPopupManager.BASECAMP_UPGRADE_TYPE basecampType;

        /// <summary>
        /// 기지 레벨
        /// </summary>
        public UILabel levelLabel;
        /// <summary>
        /// 현재 포인트 및 다음 포인트 그리드
        /// </summary>
        public UITable table;
        /// <summary>
        /// 현재 포인트
        /// </summary>
        public UILabel nowPointLabel;
        /// <summary>
        /// 포인트 화살표
        /// </summary>
        public GameObject nextArrow;
        /// <summary>
        /// 다음 포인트
        /// </summary>
        public UILabel nextPointLabel;
        /// <summary>
        /// 기지 업그레이드 버튼
        /// </summary>
        public UIButton upgradeButton;
        /// <summary>
        /// 기지 업그레이드 레이블
        /// </summary>
        public UILabel upgradeLabel;
        /// <summary>
        /// 코어비용 및 업그레이드 버튼, 레이블 그리드
        /// </summary>
        public UITable upgradeTable;

        /// <summary>
        /// 코어비용
        /// </summary>
        public UILabel priceLabel;

        /// <summary>
        ///  기지 즉시완료 버튼
        /// </summary>
        public UIButton immediatelyButton;

        /// <summary>
        /// 기지 즉시완료 그리드
        /// </summary>
        public UITable immediatelyTable;

        /// <summary>
        /// 잼 비용
        /// </summary>
        public UILabel gemLabel;

        /// <summary>
        /// 기지 완료 버튼
        /// </summary>
        public UIButton completeButton;

        /// <summary>
        /// 기지 완료버튼 라벨
        /// </summary>
        public UILabel completeLabel;

        /// <summary>
        /// 기지 레벨 데이터(줄어든 인증시간에 따른 비용 계산을 위해 사용)
        /// </summary>
        [HideInInspector]
        public BasecampLevelData basecampLevelData;

        /// <summary>
        /// 기지 업그레이드 비용
        /// 항목 업그레이드 비용 * 단축시간 / 최대 건설시간(응답값)
        /// </summary>
        [HideInInspector]
        public int upgradeCost;

        /// <summary>
        /// typeIndex picks the stat: 0 attack, 1 health, 2 core production speed. Any other value
        /// leaves nowLevel at 1 and basecampLevelData unchanged, so only the level label and the
        /// buttons are updated.
        /// </summary>
        public void Setting(int roomLevel, int typeIndex)
        {
            // 현재 기지 레벨
            int nowLevel = 1;

            // Each case indexes basecampLevelDataList directly by the level number, so the last
            // element is the max level. With 11 entries, level 10 is max and only its current
            // value is shown.
            switch (typeIndex)
            {
                // 공격
                case 0:
                    nowLevel = GameData.userDataInfo.userBasecampData.attackPointLevel;
                    basecampLevelData = GameData.basecampLevelDataList[nowLevel];

                    // 만렙일때 마지막 리스트값을 가지고 있게됨
                    if (nowLevel == (GameData.basecampLevelDataList.Count - 1))
                    {
                        nowPointLabel.text = basecampLevelData.attackPoint.ToString();
                        // -1 marks the max level for the shared check below. upgradeCost and
                        // priceLabel are written only in the other branch, so here they keep
                        // whatever values they had before.
                        nowLevel = -1;
                    }
                    else
                    {
                        nowPointLabel.text = basecampLevelData.attackPoint.ToString();
                        nextPointLabel.text = GameData.basecampLevelDataList[nowLevel + 1].attackPoint.ToString();
                        // The price is taken from the current level's row, so it is the cost of
                        // going from this level to the next one.
                        upgradeCost = basecampLevelData.attackPointPrice;
                        priceLabel.text = basecampLevelData.attackPointPrice.ToString("n0");
                        // Re-lay out the price row after its text changes so the button and label
                        // spacing follows the new width.
                        upgradeTable.Reposition();
                    }
                    break;
                case 1:
                    nowLevel = GameData.userDataInfo.userBasecampData.healthPointLevel;
                    basecampLevelData = GameData.basecampLevelDataList[nowLevel];

                    if (nowLevel == (GameData.basecampLevelDataList.Count - 1))
                    {
                        nowPointLabel.text = basecampLevelData.healthPoint.ToString();
                        nowLevel = -1;
                    }
                    else
                    {
                        nowPointLabel.text = basecampLevelData.healthPoint.ToString();
                        nextPointLabel.text = GameData.basecampLevelDataList[nowLevel + 1].healthPoint.ToString();
                        upgradeCost = basecampLevelData.healthPointPrice;
                        priceLabel.text = basecampLevelData.healthPointPrice.ToString("n0");
                        upgradeTable.Reposition();
                    }
                    break;
                case 2:
                    nowLevel = GameData.userDataInfo.userBasecampData.coreProduceSpeedLevel;
                    basecampLevelData = GameData.basecampLevelDataList[nowLevel];

                    if (nowLevel == (GameData.basecampLevelDataList.Count - 1))
                    {
                        nowPointLabel.text = basecampLevelData.coreProduceSpeed.ToString();
                        nowLevel = -1;
                    }
                    else
                    {
                        nowPointLabel.text = basecampLevelData.coreProduceSpeed.ToString();
                        nextPointLabel.text = GameData.basecampLevelDataList[nowLevel + 1].coreProduceSpeed.ToString();
                        upgradeCost = basecampLevelData.coreProduceSpeedPrice;
                        priceLabel.text = basecampLevelData.coreProduceSpeedPrice.ToString("n0");
                        upgradeTable.Reposition();
                    }
                    break;
            }

            // 만렙의 경우
            if (nowLevel == -1)
            {
                // At max level there is no next value, so the arrow and the next label are hidden;
                // the table is laid out again at the end of the method as well.
                nextArrow.gameObject.SetActive(false);
                nextPointLabel.gameObject.SetActive(false);
                table.Reposition();
                levelLabel.text = new StringBuilder("Lv.Max").ToString();
                HideButton();
            }
            else
            {
                // 기지 레벨보다 아이템 레벨이 큰 경우
                if (nowLevel >= roomLevel)
                {
                    // The stat level cannot pass roomLevel. With roomLevel 3, a stat at level 3
                    // shows "Lv.3(" plus the localized needToUpgradeLab text and ")" with a
                    // disabled button, while level 2 shows "Lv.2" and an enabled one.
                    levelLabel.text = new StringBuilder("Lv.").Append(nowLevel).Append("(").Append(NGUILocalization.GetValue("needToUpgradeLab")).Append(")").ToString();
                    DisableButton();
                }
                else
                {
                    levelLabel.text = new StringBuilder("Lv.").Append(nowLevel).ToString();
                    EnableButton();
                }
            }
            table.Reposition();
        }

        /// <summary>
        /// 버튼 감추기
        /// </summary>
        public void HideButton()
        {
            // Max-level state: only the complete button stays visible, and it is disabled with the
            // off sprite and the dim effect color, so nothing on the panel can be pressed.
            upgradeButton.gameObject.SetActive(false);
            immediatelyButton.gameObject.SetActive(false);
            completeButton.gameObject.SetActive(true);
            completeButton.enabled = false;
            completeButton.normalSprite = "completion_off";
            completeLabel.effectColor = CommonUtility.HexToColor("454545FF");
        }

        /// <summary>
        /// 버튼 비활성화
        /// </summary>
        public void DisableButton()
        {
            // Locked state: the upgrade button stays visible so the price can still be read, but
            // it is disabled and both of its labels get the dim effect color.
            upgradeButton.gameObject.SetActive(true);
            immediatelyButton.gameObject.SetActive(false);
            completeButton.gameObject.SetActive(false);
            upgradeButton.enabled = false;
            upgradeButton.normalSprite = "completion_off";
            priceLabel.effectColor = CommonUtility.HexToColor("454545FF");
            upgradeLabel.effectColor = CommonUtility.HexToColor("454545FF");
        }

        /// <summary>
        /// 버튼 활성화
        /// </summary>
        public void EnableButton()
        {
            // Available state: the same objects as in DisableButton are shown, but the button is
            // enabled and the "adjust" sprite and the active effect color are restored.
            upgradeButton.gameObject.SetActive(true);
            immediatelyButton.gameObject.SetActive(false);
            completeButton.gameObject.SetActive(false);
            upgradeButton.enabled = true;
            upgradeButton.normalSprite = "adjust";
            priceLabel.effectColor = CommonUtility.HexToColor("19488CFF");
            upgradeLabel.effectColor = CommonUtility.HexToColor("19488CFF");
        }

        /// <summary>
        /// 업그레이드 버튼 클릭
        /// </summary>
        public void StartUpgrade()
        {
            // While an upgrade runs, only the instant-complete button is visible; its gem price is
            // filled in afterwards through UpgradingBaseCamp.
            upgradeButton.gameObject.SetActive(false);
            immediatelyButton.gameObject.SetActive(true);
            completeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// 현재 건설중인 기지 잼 계산
        /// </summary>
        /// <param name="gemCnt"></param>
        public void UpgradingBaseCamp(int gemCnt)
        {
            // Writes the gem count with group separators ("n0", for example 12500 becomes "12,500"
            // in a culture that groups with commas), then re-lays out the table because the label
            // width changes.
            gemLabel.text = gemCnt.ToString("n0");
            immediatelyTable.Reposition();
        }

        /// <summary>
        /// 기지 완료
        /// </summary>
        public void CompletedUpdate()
        {
            upgradeButton.gameObject.SetActive(false);
            immediatelyButton.gameObject.SetActive(false);
            completeButton.gameObject.SetActive(true);
            // Restyling happens only when the button is disabled, for example after HideButton.
            // Later calls just keep it visible.
            if (completeButton.enabled == false)
            {
                completeButton.enabled = true;
                completeButton.normalSprite = "adjust";
                completeLabel.effectColor = CommonUtility.HexToColor("19488CFF");
            }
        }
    }
}
