/*
 * Shows a card's detail popup: name, rank, type, illustration, pooled stat rows, a skill or
 * description panel, and an upgrade button. Setting fills all of these from a GameCardDataInfo and
 * runs again after each successful upgrade. An upgrade goes UpgradeButton →
 * RequestCardUpgradeToWebServer → CallbackCardUpgradeToWebServer. GameData.isCheckWebMessage is
 * set while a request is pending, and BackButton and UpgradeButton ignore clicks during that time.
 * The callback writes the returned coin, card and user level into GameData, reports missions,
 * refreshes other views and replays the level-up effect. Stat and skill rows are created once,
 * reused, and hidden when not needed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Renvanex
{
    public class DetailPopupManager : MonoBehaviour
    {
        public UIButton backButton;

        public CardPanel cardPanel;
        /// <summary>
        /// The caller's card panel; the upgrade callback refreshes it alongside this popup's own
        /// cardPanel.
        /// </summary>
        private CardPanel selectCardPanel;

        public UILabel cardNameLabel;
        public UILabel cardRnakLabel;
        public UILabel cardTypeLabel;

        public UIButton upgradeButton;
        public UILabel upgradePriceLabel;
        public UILabel upgradeLabel;
        
        public UIScrollView statScrollView;
        public UIGrid uigrid;
        public GameObject statInfoPrefab;
        /// <summary>
        /// Pooled stat rows. statIndex counts the rows filled in the current Setting call, and rows
        /// at or beyond it are hidden.
        /// </summary>
        private List<StatPanel> statPanelList = new List<StatPanel>();
        private int statIndex = 0;
        
        public UITexture illustTexture;
        /// <summary>
        /// Spine illustration obtained for unit cards whose illust[0] is 1; BackButton hides it and
        /// may hand it back to the lobby.
        /// </summary>
        private IllustSpine illustSpine;

        public Transform rightTransform;
        public Transform rightContentTransform;

        public GameObject cardSkillPrefab;
        public UITable cardSkillTable;
        public UILabel skillTitleLabel;
        

        /// <summary>
        /// Pooled skill rows, grown on demand by SetSkillPanel and never removed.
        /// </summary>
        private List<SkillPanel> skillPanelList = new List<SkillPanel>();

        public GameObject storyPanelObject;
        public UILabel characterStoryLabel;

        public UIButton storyTabButton;
        public TweenPosition storyTab;


        public UITable upgradeCostTable;
        public GameObject coinSpriteGameObject;
       
        /// <summary>
        /// Coin cost of the next level, set by Setting and compared by UpgradeButton. It is not
        /// updated when the card is already at max level.
        /// </summary>
        int upgradeCoin;

        /// <summary>
        /// Popup reopened by BackButton; it is cleared after reopening so a later back does not
        /// reopen it again.
        /// </summary>
        string beforePopupName;

        public GameObject cardLevelUpEffectObejct;
        public Animator levelLabelAnimation;
       
        GameCardDataInfo gameCardDataInfo;

        
        private void OnDisable()
        {
            // Hides the level-up effect whenever the popup is disabled, so the next open does not
            // start with it shown.
            cardLevelUpEffectObejct.SetActive(false); 
        }

        private void Start()
        {
            backButton.onClick.Add(new EventDelegate(BackButton));
            upgradeButton.onClick.Add(new EventDelegate(UpgradeButton));

            // The story tab starts reset. isTab is captured by the click delegate and flips on
            // each click, alternating PlayForward and PlayReverse.
            storyTab.ResetToBeginning();
            bool isTab = false;
            storyTabButton.onClick.Add(new EventDelegate(delegate ()
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                if(isTab == false)
                {
                    isTab = true;
                    storyTab.PlayForward();
                    return; 
                }
                isTab = false;
                storyTab.PlayReverse();
                
            }));
        }

        private void BackButton()
        {
            // Ignores the click while an upgrade request is pending.
            if (GameData.isCheckWebMessage)
            {
                return;
            }

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            if (illustSpine != null)
            {
                illustSpine.gameObject.SetActive(false);
                // In the Lobby, if this Spine is the lobby's main illustration, it is handed back.
                // It is set up with 3001, reparented to LobbyManager, stored as its illustSpine,
                // and moved x - 185, which undoes the +185 applied in Setting.
                if ("Lobby".Equals(SceneManager.GetActiveScene().name) && illustSpine.name.Equals(LobbyManager.Instance.mainIllustSpineName))
                {
                    illustSpine.SettingIllustSpine(3001);
                    illustSpine.transform.SetParent(LobbyManager.Instance.transform);
                    LobbyManager.Instance.illustSpine = illustSpine.GetComponent<Spine.Unity.SkeletonAnimation>();
                    Vector2 pos = illustSpine.transform.localPosition;
                    pos.x = pos.x - 185.0f;
                    illustSpine.transform.localPosition = pos;
                }
            }

            // Closes this popup, then reopens beforePopupName unless it is empty.
            PopupManager.Instance.ClosePopup();
            if (!"".Equals(beforePopupName))
            {
                PopupManager.Instance.OpenPopup(beforePopupName);
                beforePopupName = "";
            }
        }

        private void UpgradeButton()
        {
            if (GameData.isCheckWebMessage)
            {
                return;
            }

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("Button");
            }

            // With enough coin the upgrade request is sent; otherwise a check popup offers
            // GoShopCoin.
            if (GameData.userDataInfo.userResourceData.coin >= upgradeCoin)
            {
                RequestCardUpgradeToWebServer();
                return;
            }

            PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("COIN", NGUILocalization.GetValue("DNHECTLUTC"), TopMenuManager.Instance.GoShopCoin);
        }

        public void Setting(CardPanel selectCardPanel,GameCardDataInfo gameCardDataInfo,string beforePopupName)
        {
            this.beforePopupName = beforePopupName;
            this.gameCardDataInfo = gameCardDataInfo;
            this.selectCardPanel = selectCardPanel;
            cardPanel.Setting(gameCardDataInfo);
            cardNameLabel.text = NGUILocalization.GetValue(gameCardDataInfo.cardData.id);
            cardRnakLabel.text = NGUILocalization.GetValue(gameCardDataInfo.cardData.cardRankType.ToString().ToLower());

          
            // Max level is level >= cost list count - 1. With 5 cost entries, level 4 or higher is
            // max, while level 3 reads entry [3] for its cost. At max, the coin icon is hidden and
            // the button is switched off with the "maxLvel" text.
            if ( gameCardDataInfo.userCardData.level >= (GameData.cardLevelInfoDictionary[gameCardDataInfo.cardData.cardRankType].cardUpgradeCostList.Count - 1))
            {
                coinSpriteGameObject.SetActive(false);
                upgradeButton.enabled = false;
                upgradeButton.normalSprite = "completion_off";
                upgradePriceLabel.effectColor = CommonUtility.HexToColor("525252FF");
                upgradeLabel.effectColor = CommonUtility.HexToColor("525252FF");
                upgradePriceLabel.text = NGUILocalization.GetValue("maxLvel");
            }
            else
            {
                coinSpriteGameObject.SetActive(true);
                upgradeCostTable.Reposition();
                // The cost entry indexed by the current level gives both the coin price and the
                // card count required.
                upgradeCoin = GameData.cardLevelInfoDictionary[gameCardDataInfo.cardData.cardRankType].cardUpgradeCostList[gameCardDataInfo.userCardData.level].coin;
                upgradePriceLabel.text = upgradeCoin.ToString();
                int cnt = GameData.cardLevelInfoDictionary[gameCardDataInfo.cardData.cardRankType].cardUpgradeCostList[gameCardDataInfo.userCardData.level].cardCnt;
                // Only the card count decides the button style here; coin is checked when
                // UpgradeButton is clicked.
                if (gameCardDataInfo.userCardData.cnt >= cnt)
                {
                    upgradeButton.enabled = true;
                    upgradeButton.normalSprite = "button";
                    upgradePriceLabel.effectColor = CommonUtility.HexToColor("054590FF");
                    upgradeLabel.effectColor = CommonUtility.HexToColor("054590FF");
                }
                else
                {
                    upgradeButton.enabled = false;
                    upgradeButton.normalSprite = "completion_off";
                    upgradePriceLabel.effectColor = CommonUtility.HexToColor("525252FF");
                    upgradeLabel.effectColor = CommonUtility.HexToColor("525252FF");
                }
            }
            // Reposition runs again after the price text is set, so the table fits the final label
            // width.
            upgradeCostTable.Reposition();
           

            // Reset so UnitStat fills stat rows from the first one again.
            statIndex = 0;

            switch (gameCardDataInfo.cardData.cardType)
            {
                case CARD_TYPE.UNIT:
                    skillTitleLabel.text = NGUILocalization.GetValue("skill");
                    cardTypeLabel.text = NGUILocalization.GetValue("character");
                    // illust[0] picks the illustration form: 1 uses a Spine and 2 uses a texture.
                    // Any other value leaves both as they were.
                    switch (GameData.characterDataDictionary[gameCardDataInfo.cardData.id].illust[0])
                    {
                        case 1:
                      
                            if (illustTexture.gameObject.activeSelf)
                            {
                                illustTexture.gameObject.SetActive(false);
                            }
                            illustSpine = IllustSpineMnager.Instance.GetIllustSpine(gameObject, gameCardDataInfo.cardData.id, 3550);
                            // The +185 shift is undone by BackButton's -185 when the Spine goes
                            // back to the lobby.
                            Vector2 pos = illustSpine.transform.localPosition;
                            pos.x = pos.x + 185.0f;
                            illustSpine.transform.localPosition = pos;

                            break;

                        case 2:
                            if (!illustTexture.gameObject.activeSelf)
                            {
                                illustTexture.gameObject.SetActive(true);
                            }
                            IllustSpineMnager.Instance.GetIllusttexture(illustTexture, gameCardDataInfo.cardData.id);
                            pos = illustTexture.transform.localPosition;
                            pos.x = pos.x + 185.0f;
                            illustTexture.transform.localPosition = pos;
                            break;
                    }
                    UnitStat("CharacterData", GameData.characterDataDictionary[gameCardDataInfo.cardData.id]);
                    // Stat lists are indexed by level - 1, so level 1 reads entry 0;
                    // userCardData.level must be at least 1 here.
                    UnitStat("CharacterStatData", GameData.characterStatDataInfoDictionary[gameCardDataInfo.cardData.id].characterStatDataList[gameCardDataInfo.userCardData.level - 1]);

                    // The story text key is the card id followed by "Story".
                    characterStoryLabel.text = NGUILocalization.GetValue(new StringBuilder(gameCardDataInfo.cardData.id).Append("Story").ToString());
                    storyPanelObject.SetActive(true);

                    // Unit cards keep the right content under rightTransform next to the story
                    // panel. Building and science cards move it up to the parent at (0, -15).
                    rightContentTransform.SetParent(rightTransform);
                    rightContentTransform.localPosition = new Vector2(-113.0f, -36.0f);
                    // Units list their skills; buildings and science pass their card id as a
                    // single description entry.
                    SetSkillPanel(GameData.characterDataDictionary[gameCardDataInfo.cardData.id].skillIdList);
                    break;
                case CARD_TYPE.BUILDING:
                    skillTitleLabel.text = NGUILocalization.GetValue("description");
                    cardTypeLabel.text = NGUILocalization.GetValue("building");

                    UnitStat("BuildingData", GameData.buildingDataDictionary[gameCardDataInfo.cardData.id]);
                    UnitStat("BuildingStatData", GameData.buildingStatDataInfoDictionary[gameCardDataInfo.cardData.id].buildingStatDataList[gameCardDataInfo.userCardData.level - 1]);

                    illustTexture.gameObject.SetActive(false);
                    storyPanelObject.SetActive(false);

                    rightContentTransform.SetParent(rightTransform.parent);
                    rightContentTransform.localPosition = new Vector2(0.0f, -15.0f);
                    SetSkillPanel(gameCardDataInfo.cardData.id);
                    break;
                case CARD_TYPE.SCIENCE_AND_TECHNOLOGY:
                    skillTitleLabel.text = NGUILocalization.GetValue("description");
                    cardTypeLabel.text = NGUILocalization.GetValue("technology");

                    UnitStat("ScienceData", GameData.scienceDataDictionary[gameCardDataInfo.cardData.id]);
                    UnitStat("ScienceStatData", GameData.scienceStatDataInfoDictionary[gameCardDataInfo.cardData.id].scienceStatDataList[gameCardDataInfo.userCardData.level - 1]);

                    illustTexture.gameObject.SetActive(false);
                    storyPanelObject.SetActive(false);

                    rightContentTransform.SetParent(rightTransform.parent);
                    rightContentTransform.localPosition = new Vector2(0.0f, -15.0f);

                    SetSkillPanel(gameCardDataInfo.cardData.id);
                    break; 
            }
            
            // Hides rows left over from a previous card: if the last card used 6 rows and this one
            // fills 4, rows 4 and 5 are hidden.
            statScrollView.ResetPosition();
            for (int i = 0; i < statPanelList.Count; i++)
            {
                if (i >= statIndex)
                {
                    statPanelList[i].gameObject.SetActive(false);
                }
            }
            uigrid.Reposition();
        }

        /// <summary>
        /// A null list hides every skill row. If the first name is empty, the method returns and
        /// leaves the rows as they were. Otherwise rows are reused or created in order, extra ones
        /// are hidden, and the table is repositioned.
        /// </summary>
        private void SetSkillPanel(List<string> skillNameLIst)
        {
            if (skillNameLIst == null)
            {
                for (int i = 0; i < skillPanelList.Count; i ++)
                {
                   skillPanelList[i].gameObject.SetActive(false);
                }
                return; 
            }

            if (string.IsNullOrEmpty(skillNameLIst[0]))
            {
                return; 
            }

            for (int i = 0; i < skillNameLIst.Count; i++)
            {
                if (skillPanelList.Count <= i)
                {
                    skillPanelList.Add(NGUITools.AddChild(cardSkillTable.gameObject, cardSkillPrefab).GetComponent<SkillPanel>());
                }
                else
                {
                    skillPanelList[i].gameObject.SetActive(true);
                }
              
                skillPanelList[i].Setting(skillNameLIst[i]);
              
            }
            
            for (int i = skillNameLIst.Count; i < skillPanelList.Count; i++)
            {
                skillPanelList[i].gameObject.SetActive(false);
            }
          
            cardSkillTable.Reposition();
        }

        /// <summary>
        /// Shows exactly one row, filled from id, and hides all other pooled rows.
        /// </summary>
        private void SetSkillPanel(string id)
        {
            if (skillPanelList.Count <= 0)
            {
                skillPanelList.Add(NGUITools.AddChild(cardSkillTable.gameObject, cardSkillPrefab).GetComponent<SkillPanel>());
            }
            else
            {
                skillPanelList[0].gameObject.SetActive(true);
            }

            skillPanelList[0].Setting(id);

            for (int i = 1; i < skillPanelList.Count; i ++)
            {
                skillPanelList[i].gameObject.SetActive(false);
            }
            cardSkillTable.Reposition();
        }

        /// <summary>
        /// Looks up the type named typeString and walks its public and non-public instance fields.
        /// For each field name that equals one of the card's iconTagList entries, it fills the next
        /// stat row. Rows follow field order first, then tag order.
        /// </summary>
        private void UnitStat(string typeString, object obj)
        {

            string statString = "";
            var type = System.Type.GetType(typeString);
            var saveField = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            for (int j = 0; j < saveField.Length; j ++)
            {
                for (int i = 0; i < gameCardDataInfo.cardData.iconTagList.Count; i++)
                {
                    if (gameCardDataInfo.cardData.iconTagList[i].Equals(saveField[j].Name))
                    {
                        // attackDamage and defensivePower use the card's attack or defend type as
                        // the icon name, taken from whichever data dictionary holds the card id.
                        // If none holds it, the tag is skipped and no row is added.
                        if(saveField[j].Name.Equals("attackDamage"))
                        {
                            if(GameData.characterDataDictionary.ContainsKey(gameCardDataInfo.cardData.id))
                            {
                                statString = GameData.characterDataDictionary[gameCardDataInfo.cardData.id].attackType.ToString();
                            }
                           else if(GameData.buildingDataDictionary.ContainsKey(gameCardDataInfo.cardData.id))
                            {
                                statString = GameData.buildingDataDictionary[gameCardDataInfo.cardData.id].attackType.ToString();
                            }
                           else if(GameData.scienceDataDictionary.ContainsKey(gameCardDataInfo.cardData.id))
                            {
                                statString = GameData.scienceDataDictionary[gameCardDataInfo.cardData.id].attackType.ToString();
                            }
                            else
                            {
                                continue; 
                            }
                        }
                        else if(saveField[j].Name.Equals("defensivePower"))
                        {
                            if (GameData.characterDataDictionary.ContainsKey(gameCardDataInfo.cardData.id))
                            {
                                statString = GameData.characterDataDictionary[gameCardDataInfo.cardData.id].defendType.ToString();
                            }
                            else if (GameData.buildingDataDictionary.ContainsKey(gameCardDataInfo.cardData.id))
                            {
                                statString = GameData.buildingDataDictionary[gameCardDataInfo.cardData.id].defendType.ToString();
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            statString = gameCardDataInfo.cardData.iconTagList[i];
                        }
                        // The maintenanceTime icon is shown under the sprite name "time".
                        if(statString.Equals("maintenanceTime"))
                        {
                            statString = "time"; 
                        }
                        
                        // Reuses the row at statIndex, or creates one if the pool is that short.
                        if (statPanelList.Count <= statIndex)
                        {
                            statPanelList.Add(NGUITools.AddChild(uigrid.gameObject, statInfoPrefab).GetComponent<StatPanel>());
                        }
                        else
                        {
                            statPanelList[statIndex].gameObject.SetActive(true);
                        }

                        // The value is read from obj by field name. Only non-string values are
                        // written to the row, converted to int.
                        var value = type.GetField(gameCardDataInfo.cardData.iconTagList[i]).GetValue(obj);
                        if (value.GetType() != typeof(string))
                        {
                            statPanelList[statIndex].Setting(statString, NGUILocalization.GetValue(gameCardDataInfo.cardData.iconTagList[i]), System.Convert.ToInt32(value));
                        }
                      
                      
                        // Advances once for each matched tag that reaches this point, including
                        // string-valued ones.
                        statIndex++;
                    }

                   
                    
                }
            }
       
        }

        private void RequestCardUpgradeToWebServer()
        {
            // Set before sending, so BackButton and UpgradeButton ignore clicks until the callback
            // clears it.
            GameData.isCheckWebMessage = true; 
            string url = "/card/upgrade";

            List<WebParameter> paraList = new List<WebParameter>();
            paraList.Add(new WebParameter("cmd", "req_card_upgrade"));
            paraList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            paraList.Add(new WebParameter("cardId", gameCardDataInfo.cardData.id));

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, paraList, CallbackCardUpgradeToWebServer));
        }
     
        private void CallbackCardUpgradeToWebServer(string wwwStr)
        {
            // Cleared first, so the popup accepts input again whatever the result.
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            // 1 is success and 4 shows the coin shop prompt. Any other code shows a confirm popup:
            // 2 gives a response error, 3 and 5 give a request error, 6 gives the max-level
            // notice, and any other code gives an empty message.
            if (webResult.resultCode == 1)
            {
                WebResponseData webResponseData = null;

                RewardResourceData useRewardResourceData = null;
                UserCardData userCardData = null;
                UserData userData = null;

                // Collects each response part by its type string; the parts can arrive in any
                // order.
                for (int i = 0, count = webResult.responseData.Count; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];
                    switch (webResponseData.type)
                    {
                        case "UseResourceData":
                            useRewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;

                        case "UserCardData":
                            userCardData = JsonUtility.FromJson<UserCardData>(webResponseData.data);
                            break;

                        case "UserChangeExpData":
                            RewardResourceData rewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;

                        case "UserCurrentLevelData":
                            userData = JsonUtility.FromJson<UserData>(webResponseData.data);
                            break;
                    }
                }

                // Coin in GameData is updated only when the spent resource is COIN.
                if (useRewardResourceData.resourceType.Equals("COIN"))
                {
                    GameData.userDataInfo.userResourceData.coin = useRewardResourceData.currentAmount;
                }
               
                GameCardDataInfo gameCardDataInfo = null;

                // Finds the local card entry with the id of the returned card.
                for (int i = 0; i < GameData.gameCardDataInfoList.Count; i ++)
                {
                    if (GameData.gameCardDataInfoList[i].cardData.id.Equals(userCardData.id))
                    {
                        gameCardDataInfo = GameData.gameCardDataInfoList[i];
                        break;
                    }
                }

                // An existing user card is updated in place. Otherwise the returned card is added
                // to the user's list and attached to the entry.
                if(gameCardDataInfo.userCardData != null)
                {
                    gameCardDataInfo.userCardData.cnt = userCardData.cnt;
                    gameCardDataInfo.userCardData.level = userCardData.level;
                }
                else
                {
                    GameData.userDataInfo.userCardDataList.Add(userCardData);
                    gameCardDataInfo.userCardData = userCardData; 
                }

                GameData.userDataInfo.userData.level = userData.level;
                GameData.userDataInfo.userData.experience = userData.experience;

                List<MissionMessageData> missionMessageDataList = new List<MissionMessageData>();

                // Reports the first-upgrade mission when it has no record yet or its count is 0.
                if (!GameData.useMissionDataDictionary.ContainsKey("m_a_firstCardUpgrade") ||
                    (GameData.useMissionDataDictionary.ContainsKey("m_a_firstCardUpgrade") && GameData.useMissionDataDictionary["m_a_firstCardUpgrade"].cnt == 0))
                {
                    missionMessageDataList.Add(new MissionMessageData("m_a_firstCardUpgrade", 1));
                }
                
                // Same max-level test as Setting; it reports a per-rank mission keyed
                // "a_a_maxLevel_" plus the rank.
                if (gameCardDataInfo.userCardData.level >= (GameData.cardLevelInfoDictionary[gameCardDataInfo.cardData.cardRankType].cardUpgradeCostList.Count - 1))
                {
                    string maxLevelCntString = new StringBuilder("a_a_maxLevel_").Append(gameCardDataInfo.cardData.cardRankType).ToString();
                    missionMessageDataList.Add(new MissionMessageData(maxLevelCntString, 1));
                }

                if (missionMessageDataList.Count > 0)
                {
                    MissionDataManager.Instance.MissionDataMessage(missionMessageDataList, null);
                }
             
                // Refreshes the room card popup when it is active; otherwise it updates the deck
                // view if one exists.
                if(RoomCardPopupManager.Instance != null && RoomCardPopupManager.Instance.gameObject.activeSelf)
                {
                    RoomCardPopupManager.Instance.CardLevelChange();
                }
                else if(DeckManager.Instance != null)
                {
                    DeckManager.Instance.SetCard(gameCardDataInfo);
                }
                // Turning the effect off and on again restarts it, even if it is still showing
                // from a previous upgrade.
                cardLevelUpEffectObejct.SetActive(false);
                cardLevelUpEffectObejct.SetActive(true);
               
                levelLabelAnimation.CrossFade("cardlevelup_ani",0.0f);
                // Redraws this popup with the new level and cost, then refreshes the caller's
                // panel and the top menu resources.
                Setting(selectCardPanel,gameCardDataInfo,beforePopupName);
                selectCardPanel.Setting(gameCardDataInfo); 
                TopMenuManager.Instance.UseResource(); 
            }
            else if(webResult.resultCode == 4)
            {
                PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup("COIN", NGUILocalization.GetValue("DNHECTLUTC"), TopMenuManager.Instance.GoShopCoin);
            }
            else
            {
                string failMessage = "";

                switch (webResult.resultCode)
                {
                    case 2:
                        failMessage = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case 3:
                        failMessage = NGUILocalization.GetValue("serverRequestError");
                        break;

                    case 5:
                        failMessage = NGUILocalization.GetValue("serverRequestError");
                        break;

                    case 6:
                        failMessage = NGUILocalization.GetValue("upgradeMaxNotice");
                        break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(failMessage);
            }
            return; 
        }
      
    }
}
