/*
 * Shows a room's card list and its single production slot as a popup. Setting takes the
 * RoomManager. CardSetting then builds or reuses a CardPanel for each card of the room's card type
 * and places it in the active grid or the disabled grid. The slot is drawn as empty, producing or
 * completed, based on the room's productName and roomManager.isProduction. While producing,
 * CardProduction is registered with TimerManager and copies the room's timer label and progress
 * bar each tick until production ends. Pressing a card records it through OnPressCard, SetCard
 * asks ShelterManager to start producing it, and server results come back through GetComPletedCard
 * and CancelProduction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class RoomCardPopupManager : MonoBehaviour
    {
        private static RoomCardPopupManager instance;
        /// <summary>
        /// Finds the popup in the scene on first use and caches it. Unity's overloaded bool test
        /// treats a destroyed instance as missing, so a later call searches again; the result is
        /// null if no popup exists.
        /// </summary>
        public static RoomCardPopupManager Instance
        {
            get
            {
                if (!instance) { 
                instance = FindObjectOfType(typeof(RoomCardPopupManager)) as RoomCardPopupManager;
                }
                return instance;
            }
        }

        public UIButton closeButton;
        public UILabel roomNameLabel;
        public UIPopupList cardPopupList;

        public GameObject emptyCardObject;

        public UIButton productCardButton;
        public UISprite productCardSprite;
        public UILabel productCntLabel;
        public GameObject timerObject;
        public UITable timerTable;
        public UILabel timerLabel;
        public UIProgressBar roomProgressBar;
        public GameObject descriptionObject;
        public UIButton cancelButton;
        public UIButton completedButton;

        public GameObject cardPanelPrefab;

        public UIPanel scrollPanel;
        public UITable cardTable;
        public UIGrid activeCardListGrid;
        public UIGrid disableCardListGrid;
        public UIScrollView cardScrollView;
        /// <summary>
        /// Panels persist across Setting calls. CardSetting reuses a panel whose card data equals
        /// an entry of GameData.gameCardDataInfoList and instantiates only for new entries, so this
        /// list grows but is never cleared here.
        /// </summary>
        private List<CardPanel> cardPanelList = new List<CardPanel>();

        RoomManager roomManager;
        /// <summary>
        /// selectCardPanel is the card in, or headed for, the production slot; touchCardPanel is
        /// the card currently pressed and is cleared by NormalCard.
        /// </summary>
        CardPanel selectCardPanel;
        CardPanel touchCardPanel;

        bool isProduction;

        /// <summary>
        /// Holds the timer callback registered by StartProduction so the same delegate instance can
        /// be passed to TimerManager.RemoveAction later.
        /// </summary>
        private Action cardProdution;
        private void Awake()
        {          
            // Presses are ignored while GameData.isCheckWebMessage is set or any UIDragDropItem is
            // being dragged; the cancel and completed buttons use the same guard.
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage && UIDragDropItem.draggedItems.Count == 0)
                {

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                Debug.Log("닫기 버튼 ");
                PopupManager.Instance.ClosePopup();
                }
            }));

            // items and itemData are parallel lists, so the localized level entry yields data
            // LEVEL and the ranking entry yields RANK, the two keys SortCard switches on.
            cardPopupList.items = new List<string>() { NGUILocalization.GetValue("level"), NGUILocalization.GetValue("ranking") };
            cardPopupList.itemData = new List<object>() { "LEVEL", "RANK" };
            // The initial selection is set before the onChange handler below is added, so this
            // handler does not sort for it.
            cardPopupList.Set(NGUILocalization.GetValue("level"));

            cardPopupList.onChange.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                SortCard(cardPopupList.data.ToString());
            }));

            cancelButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage && UIDragDropItem.draggedItems.Count == 0)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    ShelterManager.Instance.RequestProduceCardCancelToWebServer(roomManager.gameRoomDataInfo.userRoomData);
                }
            }));

            completedButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage && UIDragDropItem.draggedItems.Count == 0)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    ShelterManager.Instance.RequestProduceCardEndToWebServer("TIME", roomManager.gameRoomDataInfo.userRoomData);
                }
            }));
            // Starting a drag on the scroll view restores every card from its pressed state
            // through CheckScroll and NormalCard.
            cardScrollView.onDragStarted = CheckScroll;
        }

        public void Setting(RoomManager roomManager)
        {     
            this.roomManager = roomManager;
            roomNameLabel.text = NGUILocalization.GetValue(roomManager.gameRoomDataInfo.roomDataInfo.id);

            // CardSetting can already switch the slot to producing or completed when a card
            // matches productName, so the empty layout is applied only when productName is empty.
            CardSetting();

            activeCardListGrid.Reposition();
            disableCardListGrid.Reposition();
            cardTable.Reposition();

            if ("".Equals(roomManager.gameRoomDataInfo.userRoomData.productName)) {
                Debug.Log("생산중인 카드가 없을 경우");
                isProduction = false;
                ProductionUIEmpty();
            }

            // Resets the card table position and the scroll panel's position and clip offset, so
            // each opening starts from the same scroll position rather than where the previous one
            // left off.
            cardTable.transform.localPosition = new Vector3(-280, 200);
            scrollPanel.transform.localPosition = new Vector3(0, 0);
            scrollPanel.clipOffset = new Vector2(0f, 0f);
        }

        /// <summary>
        /// Sorts the shared panel list, then moves each panel to the end of its parent's children
        /// in sorted order, so the children under each grid follow that order before the grids and
        /// table are repositioned. A sortType other than LEVEL or RANK leaves the list order
        /// unchanged but still reapplies it.
        /// </summary>
        void SortCard(string sortType)
        {
            switch (sortType)
            {
                case "LEVEL":
                    cardPanelList.Sort((CardPanel a, CardPanel b) => { return LevelSort(a, b); });
                    break;
                case "RANK":
                    cardPanelList.Sort((CardPanel a, CardPanel b) => { return RankSort(a, b); });
                    break;
            }

            for (int i = 0; i < cardPanelList.Count; i++)
            {             
                cardPanelList[i].transform.SetAsLastSibling();
            }
            activeCardListGrid.Reposition();
            disableCardListGrid.Reposition();
            cardTable.Reposition();
        }

        /// <summary>
        /// Orders descending by cardRankType, then core, then id, because each comparison is b
        /// against a. For example, rank types 3 and 1 put the 3 first; equal ranks with core 5 and
        /// 2 put the core 5 card first.
        /// </summary>
        int RankSort(CardPanel a, CardPanel b)
        {
            int result = b.gameCardDataInfo.cardData.cardRankType.CompareTo(a.gameCardDataInfo.cardData.cardRankType);
            if (result == 0)
            {
                result = b.gameCardDataInfo.cardData.core.CompareTo(a.gameCardDataInfo.cardData.core);
                if (result == 0)
                {
                    result = b.gameCardDataInfo.cardData.id.CompareTo(a.gameCardDataInfo.cardData.id);
                }
            }
            return result;
        }

        /// <summary>
        /// Two owned cards compare by level, then core, then id, all descending; owned levels 7 and
        /// 4 put the level 7 card first.
        /// </summary>
        int LevelSort(CardPanel a, CardPanel b)
        {
            int result = 0;

            // An unowned card sorts after an owned one; if both are unowned there is no level to
            // compare, so the pair falls back to core then id, descending.
            if (a.gameCardDataInfo.userCardData == null && b.gameCardDataInfo.userCardData != null) return 1;
            if (a.gameCardDataInfo.userCardData != null && b.gameCardDataInfo.userCardData == null) return -1;
            if (b.gameCardDataInfo.userCardData == null || a.gameCardDataInfo.userCardData == null)
            {
                result = b.gameCardDataInfo.cardData.core.CompareTo(a.gameCardDataInfo.cardData.core);
                if (result == 0)
                {
                    result = b.gameCardDataInfo.cardData.id.CompareTo(a.gameCardDataInfo.cardData.id);
                }
                return result;
            }

            result = b.gameCardDataInfo.userCardData.level.CompareTo(a.gameCardDataInfo.userCardData.level);
            if (result == 0)
            {
                result = b.gameCardDataInfo.cardData.core.CompareTo(a.gameCardDataInfo.cardData.core);
                if (result == 0)
                {
                    result = b.gameCardDataInfo.cardData.id.CompareTo(a.gameCardDataInfo.cardData.id);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the room id to the card type it shows; any other id keeps the UNIT default. Panels
        /// of other types are hidden first. Then each card of the chosen type is matched to an
        /// existing panel or instantiated, placed under the disabled grid if the user does not own
        /// it or the active grid if they do, and refreshed.
        /// </summary>
        private void CardSetting()
        {  
            CARD_TYPE cardType = CARD_TYPE.UNIT;

            switch (roomManager.gameRoomDataInfo.roomDataInfo.id)
            {
                case "reinforceCharacter":
                    cardType = CARD_TYPE.UNIT;
                    break;
                case "buildingLab":
                    cardType = CARD_TYPE.BUILDING;
                    break;
                case "scienceLab":
                    cardType = CARD_TYPE.SCIENCE_AND_TECHNOLOGY;
                    break;
            }

            for (int i = 0; i < cardPanelList.Count; i++) {
                if (cardPanelList[i].gameCardDataInfo.cardData.cardType != cardType) {
                    cardPanelList[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < GameData.gameCardDataInfoList.Count; i++)
            {
                if (GameData.gameCardDataInfoList[i].cardData.cardType == cardType)
                {
                    CardPanel cardPanel = null;

                    for (int j = 0; j < cardPanelList.Count; j++) {
                        // Matching uses Equals on the GameCardDataInfo objects. A matched panel is
                        // reactivated because the loop above may have hidden it during an earlier
                        // pass for another room type.
                        if (GameData.gameCardDataInfoList[i].Equals(cardPanelList[j].gameCardDataInfo)) {
                            cardPanel = cardPanelList[j];
                            cardPanel.gameObject.SetActive(true);
                        }
                    }                      

                    if (cardPanel == null)
                    {
                        // A new panel is instantiated under this popup and added to the shared
                        // list, then moved into one of the grids below.
                        cardPanel = NGUITools.AddChild(gameObject, cardPanelPrefab).GetComponent<CardPanel>();
                        cardPanelList.Add(cardPanel);
                    }

                    if (cardPanel != null)
                    {
                        if (GameData.gameCardDataInfoList[i].userCardData == null)
                        {
                            // Unowned cards get a disabled button and go to the disabled grid.
                            // Reparenting here also moves an existing panel between grids when
                            // ownership changed, as when CardLevelChange reruns this method.
                            cardPanel.cardButton.isEnabled = false;
                            cardPanel.transform.SetParent(disableCardListGrid.transform);
                        }
                        else
                        {
                            cardPanel.cardButton.isEnabled = true;
                            cardPanel.transform.SetParent(activeCardListGrid.transform);
                        }

                        cardPanel.Setting(GameData.gameCardDataInfoList[i]);
                        cardPanel.gameObject.name = GameData.gameCardDataInfoList[i].cardData.id;

                        // The card currently in the room's production slot becomes
                        // selectCardPanel. The slot then shows it as completed or still running
                        // depending on roomManager.isProduction, with the timer text copied first.
                        if (GameData.gameCardDataInfoList[i].cardData.id.Equals(roomManager.gameRoomDataInfo.userRoomData.productName))
                        {
                            timerLabel.text = roomManager.upgradeProgressBarTimeLabel.text;
                            timerTable.Reposition();
                            selectCardPanel = cardPanel;
                            if (!roomManager.isProduction)
                            {
                                CreateCompleted();
                            }
                            else
                            {
                                StartProduction();
                            }
                        }
                    }
                }
            }
        }

        public void OnPressCard(CardPanel touchCardPanel)
        {
            // Pressing a card also makes it the one SetCard will request, unless a card is already
            // in the room's production slot.
            if ("".Equals(roomManager.gameRoomDataInfo.userRoomData.productName))
            {
                selectCardPanel = touchCardPanel;
            }
            this.touchCardPanel = touchCardPanel;

            // Every other panel gets TouchOtherCard; the pressed panel itself is left unchanged.
            for (int i = 0; i < cardPanelList.Count; i++) {
                if (!cardPanelList[i].Equals(touchCardPanel))
                {
                    cardPanelList[i].TouchOtherCard();
                }
            }         
        }

        /// <summary>
        /// Undoes OnPressCard: other panels get NotTouchOtherCard, the touched panel is made active
        /// again, and the touch is cleared. The grids are repositioned through a coroutine, which
        /// can only be started while this object is active.
        /// </summary>
        public void NormalCard()
        {
            for (int i = 0; i < cardPanelList.Count; i++)
            {
                if (!cardPanelList[i].Equals(touchCardPanel))
                {
                    cardPanelList[i].NotTouchOtherCard();
                }
                else
                {
                    cardPanelList[i].gameObject.SetActive(true);
                }
            }

            touchCardPanel = null;

            StartCoroutine(RepositionGrid());
        }

        /// <summary>
        /// Waits until the end of the current frame before repositioning the two grids and the
        /// table.
        /// </summary>
        IEnumerator RepositionGrid() {
            yield return new WaitForEndOfFrame();
            activeCardListGrid.Reposition();
            disableCardListGrid.Reposition();
            cardTable.Reposition();
        }

        void CheckScroll()
        {
            NormalCard();
        }

        /// <summary>
        /// Relies on an earlier OnPressCard made while the slot was empty, since that is what sets
        /// selectCardPanel. The request sends that card's id and the room id; with a card already
        /// in production, nothing is requested.
        /// </summary>
        public void SetCard()
        {
            if ("".Equals(roomManager.gameRoomDataInfo.userRoomData.productName))
            {
                ShelterManager.Instance.RequestProduceCardStartToWebServer(selectCardPanel.gameCardDataInfo.cardData.id, roomManager.gameRoomDataInfo.roomDataInfo.id);
            }
            else
            {
                Debug.Log("생산 되고 있는 카드가 있음");
            }
        }

        /// <summary>
        /// Unregisters the production timer callback and restores the top menu panel depth that
        /// OnEnable raised to 11.
        /// </summary>
        private void OnDisable()
        {
            TimerManager.RemoveAction(cardProdution);
            TopMenuManager.Instance.topUiPanel.depth = 9;
        }

        /// <summary>
        /// Switches the slot to the running layout for selectCardPanel, which must already be set.
        /// The count label prefixes X to productCnt, so a count of 3 shows X3. CardProduction is
        /// registered with TimerManager and also called once immediately, so the timer and bar are
        /// filled without waiting for the first tick.
        /// </summary>
        public void StartProduction()
        {
            productCardButton.gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(true);
            timerObject.SetActive(true);
            emptyCardObject.SetActive(false);
            descriptionObject.SetActive(false);

            productCardButton.normalSprite = selectCardPanel.gameCardDataInfo.cardData.id;
            productCardSprite.spriteName = selectCardPanel.gameCardDataInfo.cardData.id;
            productCardSprite.MakePixelPerfect();
            productCntLabel.text = new System.Text.StringBuilder("X").Append(roomManager.gameRoomDataInfo.userRoomData.productCnt).ToString();

            cancelButton.gameObject.SetActive(true);
            completedButton.gameObject.SetActive(false);
            isProduction = true;

            cardProdution = new Action(CardProduction);
            TimerManager.AddTimerAction(cardProdution);
            CardProduction();
        }

        /// <summary>
        /// Mirrors the RoomManager's timer label and progress bar while it reports production. The
        /// first tick after roomManager.isProduction turns false unregisters this callback and
        /// switches to the completed layout.
        /// </summary>
        void CardProduction()
        {
            if (roomManager.isProduction)
            {
                timerLabel.text = roomManager.upgradeProgressBarTimeLabel.text;
                roomProgressBar.value = roomManager.upgradeProgressBar.value;

                timerTable.Reposition();
            }
            else
            {
                if (!roomManager.isProduction) {
                    TimerManager.RemoveAction(cardProdution);
                    CreateCompleted();
                }
            }
        }

        /// <summary>
        /// Shows the selected card as finished: the same sprite and count as while running, the
        /// timer label replaced by the localized complete text, and the completed button in place
        /// of the cancel button.
        /// </summary>
        public void CreateCompleted()
        {
            emptyCardObject.SetActive(false);
            productCardButton.gameObject.SetActive(true);
            productCardButton.normalSprite = selectCardPanel.gameCardDataInfo.cardData.id;
            productCardSprite.spriteName = selectCardPanel.gameCardDataInfo.cardData.id;
            productCardSprite.MakePixelPerfect();
             productCntLabel.text = new System.Text.StringBuilder("X").Append(roomManager.gameRoomDataInfo.userRoomData.productCnt).ToString();
             timerLabel.text = NGUILocalization.GetValue("complete");

             cancelButton.gameObject.SetActive(false);
             completedButton.gameObject.SetActive(true);
            isProduction = false;
        }

        /// <summary>
        /// Takes the card data returned for a finished production: it stops the timer callback,
        /// stores the new user card data on the selected panel, refreshes that panel and empties
        /// the slot. The panel stays in its current grid until CardSetting runs again.
        /// </summary>
        public void GetComPletedCard(UserCardData userCardData)
        {
            TimerManager.RemoveAction(cardProdution);
            selectCardPanel.gameCardDataInfo.userCardData = userCardData;
            selectCardPanel.Setting(selectCardPanel.gameCardDataInfo);
            ProductionUIEmpty();
            isProduction = false;
        }

        /// <summary>
        /// Stops the timer callback and returns the slot to its empty layout; the panel list is
        /// left as it is.
        /// </summary>
        public void CancelProduction()
        {
            TimerManager.RemoveAction(cardProdution);
            isProduction = false;
            ProductionUIEmpty();
        }

        /// <summary>
        /// In the empty layout, only the empty-card placeholder and the description remain visible
        /// in the slot.
        /// </summary>
        public void ProductionUIEmpty() {
            productCardButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            timerObject.SetActive(false);
            completedButton.gameObject.SetActive(false);
            emptyCardObject.SetActive(true);
            descriptionObject.SetActive(true);
        }

        /// <summary>
        /// Rebuilds the card panels, so changed ownership or level data moves panels between grids
        /// and refreshes them.
        /// </summary>
        public void CardLevelChange()
        {
            CardSetting();
        }

        /// <summary>
        /// Raises the top menu panel's depth while this popup is shown; OnDisable sets it back to
        /// 9.
        /// </summary>
        public void OnEnable() {
            TopMenuManager.Instance.topUiPanel.depth = 11;
        }
    }
}
