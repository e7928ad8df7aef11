/*
 * Displays one card in a card list or deck and opens its detail popup when tapped. Setting fills
 * the panel from a GameCardDataInfo. Cards the user lacks are greyed out and disabled, and owned
 * cards show core, position, rank, level and a count bar toward the next upgrade. The
 * CardDragDropItem on the same object is switched off for deck slots and on for list entries.
 * TouchOtherCard and NotTouchOtherCard swap the animator state and toggle the button.
 */
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class CardPanel : MonoBehaviour
    {
        [HideInInspector]
        public bool isSelect = false; //카드 터치 여부 덱 구성 때 사용

        public UIButton cardButton;
        public UISprite cardSprite;

        public UILabel coreLabel;
        public UISprite positionTypeSprite;
        public UISprite rankLabelSprite;
        public UILabel levelLabel;
        public UILabel cardCntLabel;
        public UIProgressBar cardCntProgressBar;
        public UISprite barForegroundSprite;
        public GameObject upgradeArrowGameObject;
        public GameObject cardSpriteGameObject;

        private CardDragDropItem cardDragDropItem; //드래그드롭
        [HideInInspector]
        public GameCardDataInfo gameCardDataInfo;

        public Animator cardAnimation;
        bool isAnimationStart = false;
        public void Awake()
        {
            // Cached here so that SetDeckCard and SetCardList, which only toggle it, work when
            // called any time after Awake.
            cardDragDropItem = GetComponent<CardDragDropItem>();
        }

        void Start()
        {
            cardButton.onClick.Add(new EventDelegate(delegate ()
            {
                // A tap that ends a drag would also fire onClick, so the detail popup opens only
                // when no NGUI drag item is active.
                if (UIDragDropItem.draggedItems.Count == 0)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    // When the room card popup is showing, it is closed first and its name is
                    // passed to the detail popup; otherwise an empty string is passed.
                    if (RoomCardPopupManager.Instance != null && RoomCardPopupManager.Instance.gameObject.activeSelf)
                    {
                        PopupManager.Instance.ClosePopup();
                        PopupManager.Instance.OpenPopup("CardDetailPopup").GetComponent<DetailPopupManager>().Setting(this, gameCardDataInfo, "RoomCardPopup");
                    }
                    else
                    {
                        PopupManager.Instance.OpenPopup("CardDetailPopup").GetComponent<DetailPopupManager>().Setting(this, gameCardDataInfo, "");
                    }
                }
            }));
        }

        public void SetDeckCard()
        {
            cardDragDropItem.enabled = false;
        }

        public void SetCardList()
        {
            cardDragDropItem.enabled = true;
        }

        public void Setting(GameCardDataInfo gameCardDataInfo)
        {
            this.gameCardDataInfo = gameCardDataInfo;

            cardButton.normalSprite = gameCardDataInfo.cardData.id;

            // A null userCardData means the card is not owned: the art is greyed with a fixed
            // tint, the button is disabled, and the core, level, position and count widgets are
            // hidden.
            if (gameCardDataInfo.userCardData == null)
            {
                cardSprite.GrayScale(true);
                cardSprite.color = CommonUtility.HexToColor("969696FF");
                cardButton.isEnabled = false;

                coreLabel.transform.parent.gameObject.SetActive(false);
                levelLabel.transform.parent.gameObject.SetActive(false);
                positionTypeSprite.gameObject.SetActive(false);
                cardCntProgressBar.gameObject.SetActive(false);
            }
            else
            {
                coreLabel.text = gameCardDataInfo.cardData.core.ToString();

                StringBuilder stringBuilder = new StringBuilder("type_").Append(gameCardDataInfo.cardData.position);
                positionTypeSprite.spriteName = stringBuilder.ToString();
                rankLabelSprite.spriteName = new StringBuilder("card_level_").Append(gameCardDataInfo.cardData.cardRankType).ToString();

                int maxCnt = 0;
                // Max level is reached when level is at least the last index of the rank's upgrade
                // cost list; e.g. with five cost entries, level 4 shows Lv.Max and the count is
                // shown out of 100.
                if (gameCardDataInfo.userCardData.level >= GameData.cardLevelInfoDictionary[gameCardDataInfo.cardData.cardRankType].cardUpgradeCostList.Count - 1)
                {
                    maxCnt = 100;
                    levelLabel.text = "Lv.Max";
                }
                else
                {
                    // Below max level, the level itself indexes the cost list to get the number of
                    // cards the next upgrade needs.
                    maxCnt = GameData.cardLevelInfoDictionary[gameCardDataInfo.cardData.cardRankType].cardUpgradeCostList[gameCardDataInfo.userCardData.level].cardCnt;
                    levelLabel.text = new StringBuilder("Lv.").Append(gameCardDataInfo.userCardData.level).ToString();
                }

                StringBuilder cardCntLabelTextBuilder = new StringBuilder().Append(gameCardDataInfo.userCardData.cnt).Append("/").Append(maxCnt);
                cardCntLabel.text = cardCntLabelTextBuilder.ToString();
                // The ratio can exceed 1, e.g. 12 cards against a cost of 10 gives 1.2; at max
                // level it is forced to 1 just below.
                cardCntProgressBar.value = (float)gameCardDataInfo.userCardData.cnt / maxCnt;
                if (gameCardDataInfo.userCardData.level >= GameData.cardLevelInfoDictionary[gameCardDataInfo.cardData.cardRankType].cardUpgradeCostList.Count - 1)
                {
                    cardCntProgressBar.value = 1.0f;
                    upgradeArrowGameObject.SetActive(false);
                    // cardSpriteGameObject is shown only at max level and is hidden in both
                    // lower-level branches.
                    cardSpriteGameObject.SetActive(true);
                    barForegroundSprite.spriteName = "max_gage";
                }
                else
                {
                    // Having enough cards for the upgrade shows the arrow and the second gauge
                    // sprite; e.g. 7/10 keeps gage01 with no arrow, while 10/10 switches to
                    // gage02.
                    if (gameCardDataInfo.userCardData.cnt >= maxCnt)
                    {
                        upgradeArrowGameObject.SetActive(true);
                        cardSpriteGameObject.SetActive(false);
                        barForegroundSprite.spriteName = "card_cnt_gage02";
                    }
                    else
                    {
                        upgradeArrowGameObject.SetActive(false);
                        cardSpriteGameObject.SetActive(false);
                        barForegroundSprite.spriteName = "card_cnt_gage01";
                    }
                }
            }
        }

        public void TouchOtherCard()
        {
            isAnimationStart = true;
            // CrossFade with zero duration jumps straight to the state, and disabling the button
            // component stops this panel from reacting to clicks while that state is active.
            cardAnimation.CrossFade("CardPanel", 0);
            cardButton.enabled = false; 
        }

        public void NotTouchOtherCard()
        {
            isAnimationStart = false;
            // Reverses TouchOtherCard: returns to the empty animator state and re-enables the
            // button.
            cardAnimation.CrossFade("CardPanelEmpty", 0);
            cardButton.enabled = true;

        }
    }
}
