/*
 * Shows a room's details popup: name, level, description, the gem and coin upgrade buttons, and a
 * lower section chosen by room id that shows storage, resource production or card production
 * figures. Setting fills all of it from a RoomManager. Depending on the room, it also registers
 * UpgradeCheck and ResrouceTimeCheck with TimerManager, so the remaining upgrade time, gem price
 * and stored count refresh each tick; OnDisable unregisters both. The buttons wired in Start pass
 * upgrades to ShelterManager or open the shop prompt. HideCoinButton switches the open popup to
 * its upgrading layout, and UpgradeCompletedChangeRoomState rebuilds it when the shown room
 * finishes.
 */
using System;
using UnityEngine;

namespace Renvanex
{
    public class RoomInfoPopupManager : MonoBehaviour
    {
        private static RoomInfoPopupManager instance;
        /// <summary>
        /// Finds and caches the scene's popup on first use, searching again if the cached one was
        /// destroyed. It logs when none exists and then returns null.
        /// </summary>
        public static RoomInfoPopupManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(RoomInfoPopupManager)) as RoomInfoPopupManager;
                    if (!instance)
                    {
                        Debug.Log("RoomInfoPopupManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        public UIButton closeButton;
        public UISprite roomNameBgSprite;
        public UITable labelTable;
        public UILabel roomNameLabel;
        public UILabel roomLevelLabel;
        public UILabel roomDescriptionLabel;
        public UILabel roomConditionLabel;

        public UITable createRoomTable;
        public GameObject createUIObject;
        public UISprite productIcon01Sprite;
        public UILabel productCntLabe;
        public UISprite productIcon02Sprite;
        public UILabel productSaveCntLabel;
        public UIProgressBar productSaveCntProgressBar;

        public GameObject cardUIObject;
        public UILabel[] cardProductionTimeLabels;
        public UILabel[] cardProductionCntLabels;

        public UITable buttonTable;
        public GameObject timeLabelGameObject;
        public UITable upgradeTimeLabelTable;
        public UILabel upgradeTimeLabel;
        public UIButton gemButton;
        public UITable gemUITable;
        public UILabel gemCntLabel;
        public UILabel gmeTextLabel;
        public UITable coinUITable;
        public UIButton coinButton;
        public UILabel coinCntLabel;
        public UILabel coinTextLabel;
        public GameObject upgradParticle;

        RoomManager roomManager;
        /// <summary>
        /// Gem price charged by the gem button. After Setting it holds the cost row's gem value;
        /// while the room is upgrading, UpgradeCheck replaces it each tick with a price derived
        /// from the remaining time.
        /// </summary>
        int gemCnt;

        /// <summary>
        /// Delegate instances are kept so TimerManager.RemoveAction receives the same objects that
        /// were added.
        /// </summary>
        Action resourceTimeCheck;
        Action upgradeTimeCheck;

        private void Start()
        {
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                // Presses are ignored while GameData.isCheckWebMessage is set; the gem and coin
                // buttons use the same guard.
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    PopupManager.Instance.ClosePopup();
                }
            }));

            gemButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    Debug.Log("보석 업그레이드 버튼");
                    // Fewer gems than the cost open the shop prompt; an exact balance is enough.
                    if (GameData.userDataInfo.userResourceData.gem < gemCnt)
                    {
                        PopupManager.Instance.OpenPopup("CheckPopup")
                            .GetComponent<CheckPopupManager>().ShowCheckPopup(
                            "GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                    }
                    else
                    {
                        // The current gemCnt is sent, so during an upgrade the price is whatever
                        // UpgradeCheck computed on its last tick.
                        ShelterManager.Instance.ImmediatelyUpgrade(roomManager, gemCnt);
                    }
                }
            }));

            coinButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    Debug.Log("코인 업그레이드 버튼");

                    // Fewer coins than the upgrade cost open the shop prompt; an exact balance is
                    // enough.
                    if (GameData.userDataInfo.userResourceData.coin < roomManager.gameRoomDataInfo.roomUpgradeCostData.coin)
                    {
                        PopupManager.Instance.OpenPopup("CheckPopup")
                            .GetComponent<CheckPopupManager>().ShowCheckPopup(
                            "COIN", NGUILocalization.GetValue("DNHECTU"), TopMenuManager.Instance.GoShopCoin);
                    }
                    else
                    {
                        ShelterManager.Instance.UseACoinToStartUpgrade(roomManager);
                    }
                }
            }));
        }

        public void Setting(RoomManager roomManager)
        {
            // Re-enables all three buttons because an earlier opening may have left the gem or
            // coin button disabled in the level-locked branch.
            closeButton.enabled = true;
            gemButton.enabled = true;
            coinButton.enabled = true;

            this.roomManager = roomManager;

            roomNameBgSprite.color = CommonUtility.HexToColor(roomManager.gameRoomDataInfo.roomDataInfo.bgColor);
            roomNameLabel.effectColor = CommonUtility.HexToColor(roomManager.gameRoomDataInfo.roomDataInfo.color);
            roomLevelLabel.effectColor = CommonUtility.HexToColor(roomManager.gameRoomDataInfo.roomDataInfo.color);

            roomNameLabel.text = NGUILocalization.GetValue(roomManager.gameRoomDataInfo.roomDataInfo.id);
            // Both branches below append to this builder, giving for example Lv.3 or Lv.Max.
            System.Text.StringBuilder roomLevelText = new System.Text.StringBuilder("Lv.");

            labelTable.Reposition();
            System.Text.StringBuilder roomDescriptionLangId = new System.Text.StringBuilder(roomManager.gameRoomDataInfo.roomDataInfo.id).Append("Description");
            roomDescriptionLabel.text = NGUILocalization.GetValue(roomDescriptionLangId.ToString());

            // A room whose level equals the number of upgrade cost rows for its id is at maximum.
            // With 5 rows, level 5 shows Lv.Max and the maximum-level text, and the upgrade
            // buttons are hidden.
            if (roomManager.gameRoomDataInfo.userRoomData.level == GameData.roomUpgradeCostDataDictionary[roomManager.gameRoomDataInfo.userRoomData.id].roomUpgradeCostDataList.Count)
            {
                roomConditionLabel.text = NGUILocalization.GetValue("maximumLevel");
                roomLevelLabel.text = roomLevelText.Append("Max").ToString();
                buttonTable.gameObject.SetActive(false);
            }
            else
            {
                roomLevelLabel.text = roomLevelText.Append(roomManager.gameRoomDataInfo.userRoomData.level).ToString();
                buttonTable.gameObject.SetActive(true);

                // A room under construction (level 0) has no cost row yet; it is in the UPGRADE
                // state, and only the gem finish applies to it.
                if (roomManager.gameRoomDataInfo.roomUpgradeCostData == null || GameData.userDataInfo.userData.level >= roomManager.gameRoomDataInfo.roomUpgradeCostData.needUerLevel)
                {
                    gemButton.enabled = true;
                    gemButton.normalSprite = "button2";
                    gemCntLabel.effectColor = CommonUtility.HexToColor("D46700FF");
                    gmeTextLabel.effectColor = CommonUtility.HexToColor("D46700FF");

                    // While upgrading, the time label sits above the gem button and the coin
                    // button is hidden. The gem price and remaining time are left to UpgradeCheck,
                    // which is registered further down.
                    if (roomManager.roomState.Equals(RoomManager.ROOM_STATE.UPGRADE))
                    {
                        roomConditionLabel.text = NGUILocalization.GetValue("upgradeing");
                        timeLabelGameObject.transform.SetParent(gemButton.transform);
                        timeLabelGameObject.transform.localPosition = new Vector3(0, 45);
                        timeLabelGameObject.SetActive(true);

                        coinButton.gameObject.SetActive(false);

                        buttonTable.Reposition();
                    }
                    else
                    {
                        // When the room is not upgrading, the time label sits above the coin
                        // button and shows the full upgrade duration from the cost row's seconds;
                        // a value of 3600 is passed on as a one-hour TimeSpan.
                        roomConditionLabel.text = NGUILocalization.GetValue("upgradePossible");
                        timeLabelGameObject.transform.SetParent(coinButton.transform);
                        timeLabelGameObject.transform.localPosition = new Vector3(0, 45);
                        timeLabelGameObject.SetActive(true);
                        coinButton.gameObject.SetActive(true);
                        coinButton.normalSprite = "button";
                        coinButton.enabled = true;
                        coinCntLabel.effectColor = CommonUtility.HexToColor("054590FF");
                        coinTextLabel.effectColor = CommonUtility.HexToColor("054590FF");

                        TimeSpan restTime = TimeSpan.FromSeconds(roomManager.gameRoomDataInfo.roomUpgradeCostData.time);
                        upgradeTimeLabel.text = CommonUtility.RemainingTime(restTime);

                        gemCnt = roomManager.gameRoomDataInfo.roomUpgradeCostData.gem;

                        // n0 formats with group separators and no decimals, so 12000 shows as
                        // 12,000 in cultures that group with commas.
                        gemCntLabel.text = gemCnt.ToString("n0");
                        gemUITable.Reposition();

                        coinCntLabel.text = roomManager.gameRoomDataInfo.roomUpgradeCostData.coin.ToString("n0");
                        coinUITable.Reposition();

                        upgradeTimeLabelTable.Reposition();

                        buttonTable.Reposition();
                    }
                }
                else
                {
                    // The user's level is below needUerLevel. The condition text is formatted with
                    // that level, both buttons are greyed and disabled, and the time label is
                    // hidden, while both costs are still shown.
                    roomConditionLabel.text = string.Format(NGUILocalization.GetValue("upgradeCondition"), roomManager.gameRoomDataInfo.roomUpgradeCostData.needUerLevel);
                    timeLabelGameObject.SetActive(false);
                    gemButton.normalSprite = "completion_off";
                    gemButton.enabled = false;
                    gemCntLabel.effectColor = CommonUtility.HexToColor("4A4A4AFF");
                    gmeTextLabel.effectColor = CommonUtility.HexToColor("4A4A4AFF");
                    
                    coinButton.gameObject.SetActive(true);
                    coinButton.normalSprite = "completion_off";
                    coinButton.enabled = false;
                    coinCntLabel.effectColor = CommonUtility.HexToColor("4A4A4AFF");
                    coinTextLabel.effectColor = CommonUtility.HexToColor("4A4A4AFF");

                    gemCnt = roomManager.gameRoomDataInfo.roomUpgradeCostData.gem;

                    gemCntLabel.text = gemCnt.ToString("n0");
                    gemUITable.Reposition();
                    
                    coinCntLabel.text = roomManager.gameRoomDataInfo.roomUpgradeCostData.coin.ToString("n0");
                    coinUITable.Reposition();

                    buttonTable.Reposition();
                }
            }

            // Room ids not listed leave the lower section as the previous opening left it. A room
            // under construction has no cost row to draw it from, and hides it.
            switch (roomManager.gameRoomDataInfo.roomUpgradeCostData == null ? null : roomManager.gameRoomDataInfo.roomDataInfo.id)
            {
                case null:
                    HideMenu();
                    break;
                case "energyStorage":
                    SettingStorage(roomManager.gameRoomDataInfo, "ENERGY", GameData.userDataInfo.userResourceData.energy);
                    break;
                case "energyProduction":
                    SettingResourcesProduct(roomManager.gameRoomDataInfo, "ENERGY");
                    break;
                case "coinStorage":
                    SettingStorage(roomManager.gameRoomDataInfo, "COIN", GameData.userDataInfo.userResourceData.coin);
                    break;
                case "coinProduction":
                    SettingResourcesProduct(roomManager.gameRoomDataInfo, "COIN");
                    break;
                case "subletting":
                    HideMenu();
                    break;
                case "reinforceCharacter":
                    SettingCard(roomManager.gameRoomDataInfo);
                    break;
                case "itemStorage":
                    HideMenu();
                    break;
                case "itemProduction":
                    HideMenu();
                    break;
                case "buildingLab":
                    SettingCard(roomManager.gameRoomDataInfo);
                    break;
                case "scienceLab":
                    SettingCard(roomManager.gameRoomDataInfo);
                    break;
            }

            // Upgrading rooms get a per-tick refresh of the remaining time and gem price. It also
            // runs once immediately, so the labels are filled before the first tick.
            if (roomManager.roomState.Equals(RoomManager.ROOM_STATE.UPGRADE))
            {
                upgradeTimeCheck = new Action(UpgradeCheck);
                TimerManager.AddTimerAction(upgradeTimeCheck);
                UpgradeCheck();
            }

            // Production rooms also refresh their stored count each tick, since ResrouceTimeCheck
            // reads roomManager.resourceCnt on every call.
            if ("energyProduction".Equals(roomManager.gameRoomDataInfo.roomDataInfo.id) || "coinProduction".Equals(roomManager.gameRoomDataInfo.roomDataInfo.id))
            {
                resourceTimeCheck = new Action(ResrouceTimeCheck);
                TimerManager.AddTimerAction(resourceTimeCheck);
                ResrouceTimeCheck();
            }
        }

        /// <summary>
        /// Unregisters both timer callbacks and resets the top menu depth raised in OnEnable.
        /// </summary>
        private void OnDisable()
        {
            TopMenuManager.Instance.topUiPanel.depth = 9;
            TimerManager.RemoveAction(resourceTimeCheck);
            TimerManager.RemoveAction(upgradeTimeCheck);
        }
                       
        /// <summary>
        /// Unregisters itself as soon as the room leaves the UPGRADE state. Otherwise it subtracts
        /// TimerManager.nowDateTime from the parsed endTime, so an end 90 seconds ahead shows 90
        /// seconds remaining, and prices gemCnt from that span through GemForRemainderTime. Once
        /// the remainder goes negative, it unregisters after updating the labels one last time.
        /// </summary>
        void UpgradeCheck()
        {
            if (!RoomManager.ROOM_STATE.UPGRADE.Equals(roomManager.roomState))
            {
                TimerManager.RemoveAction(upgradeTimeCheck);
            }
            else
            {
                TimerData timerData = roomManager.gameRoomDataInfo.userRoomData.upgradeTimerData;
                TimeSpan restTime = DateTime.Parse(timerData.endTime) - TimerManager.nowDateTime;
                var total = DateTime.Parse(timerData.endTime) - DateTime.Parse(timerData.startTime);
                upgradeTimeLabel.text = CommonUtility.RemainingTime(restTime, NGUILocalization.GetValue("remain"));
                gemCnt = CommonUtility.GemForRemainderTime(restTime);

                gemCntLabel.text = gemCnt.ToString("n0");
                gemUITable.Reposition();
                upgradeTimeLabelTable.Reposition();

                if (restTime.TotalSeconds < 0)
                {
                    TimerManager.RemoveAction(upgradeTimeCheck);
                }
            }
        }

        /// <summary>
        /// Shows roomManager.resourceCnt over the cost row's valuse[1] and fills the bar with their
        /// ratio: 40 and 200 give 40/200 and 0.2. A count of 0 sets the bar to 0 without dividing.
        /// </summary>
        void ResrouceTimeCheck()
        {
           System.Text.StringBuilder productSaveCntLabelSB = new System.Text.StringBuilder();
             productSaveCntLabel.text = productSaveCntLabelSB.Append(roomManager.resourceCnt).Append("/").Append(roomManager.gameRoomDataInfo.roomUpgradeCostData.valuse[1]).ToString();
             float productSaveCnt = roomManager.resourceCnt == 0 ? 0 : Convert.ToSingle(roomManager.resourceCnt) / roomManager.gameRoomDataInfo.roomUpgradeCostData.valuse[1];
             productSaveCntProgressBar.value = productSaveCnt;
        }

        /// <summary>
        /// Switches an open popup to the upgrading layout: the time label moves above the gem
        /// button, the coin button is hidden, and UpgradeCheck is registered and run. roomState
        /// must already be UPGRADE, otherwise the first UpgradeCheck call removes itself. For a
        /// coin storage room, the storage figures are redrawn from the current coin balance.
        /// </summary>
        public void HideCoinButton()
        {
            roomConditionLabel.text = NGUILocalization.GetValue("upgradePossible");
            timeLabelGameObject.transform.SetParent(gemButton.transform);
            timeLabelGameObject.transform.localPosition = new Vector3(0, 45);

            if ("coinStorage".Equals(roomManager.gameRoomDataInfo.roomDataInfo.id))
            {
                SettingStorage(roomManager.gameRoomDataInfo, "COIN", GameData.userDataInfo.userResourceData.coin);
            }
            coinButton.gameObject.SetActive(false);
            buttonTable.Reposition();

            upgradeTimeCheck = new Action(UpgradeCheck);
            TimerManager.AddTimerAction(upgradeTimeCheck);
            UpgradeCheck();
        }


        /// <summary>
        /// Hides all three lower sections, leaving only the header and the upgrade area.
        /// </summary>
        private void HideMenu() {
            cardUIObject.SetActive(false);
            createRoomTable.gameObject.SetActive(false);
            createUIObject.SetActive(false);
        }

        /// <summary>
        /// Shows the storage section: the user's resource count over the cost row's valuse[0], with
        /// the bar at their ratio. The float casts matter: 250 over 1000 gives 0.25, where integer
        /// division would give 0.
        /// </summary>
        private void SettingStorage(GameRoomDataInfo gameRoomDataInfo, string iconName, int userResourcesCnt) {
            cardUIObject.SetActive(false);
            createRoomTable.gameObject.SetActive(true);
            createUIObject.SetActive(false);
            createRoomTable.Reposition();
            productIcon02Sprite.spriteName = iconName;
            var productSaveCntLabelSB = new System.Text.StringBuilder();
            productSaveCntLabel.text = productSaveCntLabelSB.Append(userResourcesCnt).Append("/").Append(gameRoomDataInfo.roomUpgradeCostData.valuse[0]).ToString();
            float productSaveCnt = (float)userResourcesCnt / (float)gameRoomDataInfo.roomUpgradeCostData.valuse[0];
            productSaveCntProgressBar.value = productSaveCnt;
        }

        /// <summary>
        /// Shows both production rows. The first label is valuse[0] multiplied by 60 and formatted
        /// with group separators, so 25 shows as 1,500. The second is the stored count over
        /// valuse[1], which ResrouceTimeCheck keeps refreshing.
        /// </summary>
        private void SettingResourcesProduct(GameRoomDataInfo gameRoomDataInfo, string iconName) {
            cardUIObject.SetActive(false);
            createRoomTable.gameObject.SetActive(true);
            createUIObject.SetActive(true);
            createRoomTable.Reposition();

            productIcon01Sprite.spriteName = iconName;
            productCntLabe.text = (gameRoomDataInfo.roomUpgradeCostData.valuse[0] * 60).ToString("#,##0");

            productIcon02Sprite.spriteName = iconName;
            var productSaveCntLabelSB = new System.Text.StringBuilder();
            productSaveCntLabel.text = productSaveCntLabelSB.Append(roomManager.resourceCnt).Append("/").Append(gameRoomDataInfo.roomUpgradeCostData.valuse[1]).ToString();
            float productSaveCnt = roomManager.resourceCnt == 0 ? 0 : Convert.ToSingle(roomManager.resourceCnt) / gameRoomDataInfo.roomUpgradeCostData.valuse[1];
            productSaveCntProgressBar.value = productSaveCnt;
        }

        /// <summary>
        /// Reads valuse as pairs, a duration in seconds followed by a count, one pair per label
        /// index; index 1 uses entries 2 and 3. With three time labels, the cost row needs six
        /// values and the count label array at least three entries.
        /// </summary>
        public void SettingCard(GameRoomDataInfo gameRoomDataInfo) {
            cardUIObject.SetActive(true);
            createRoomTable.gameObject.SetActive(false);
            createUIObject.SetActive(false);

            for (int i = 0; i < cardProductionTimeLabels.Length; i++) {
                int indexOffset = i * 2;

                TimeSpan time = TimeSpan.FromSeconds(gameRoomDataInfo.roomUpgradeCostData.valuse[indexOffset]);

                cardProductionTimeLabels[i].text = CommonUtility.RemainingTime(time);
                
                cardProductionCntLabels[i].text = gameRoomDataInfo.roomUpgradeCostData.valuse[indexOffset + 1].ToString();
            }
        }

        /// <summary>
        /// Notifications for other rooms are ignored. Only when the finished room is the one shown
        /// does Setting rebuild the popup, which registers timer callbacks again according to the
        /// room's new state.
        /// </summary>
        public void UpgradeCompletedChangeRoomState(RoomManager upgradeCompletedRoomManger) {
            if (roomManager.Equals(upgradeCompletedRoomManger)) {
                Debug.Log("test");
                Setting(roomManager);
            }
        }

        /// <summary>
        /// Raises the top menu panel depth while the popup is open; OnDisable sets it back to 9.
        /// </summary>
        public void OnEnable() {
            TopMenuManager.Instance.topUiPanel.depth = 11;
        }
    }
}
