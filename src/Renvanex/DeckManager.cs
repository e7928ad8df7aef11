using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// Drives the deck screen: builds one panel per known card, shows the selected deck's cards in
    /// slot panels and the rest in the owned grid, and keeps the average core and total energy
    /// labels in step.
    /// </summary>
    public class DeckManager : MonoBehaviour
    {
        #region 카드 팩
        private static DeckManager instance;
        /// <summary>
        /// Looks the manager up in the scene on first access; returns null if no DeckManager
        /// exists.
        /// </summary>
        public static DeckManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(DeckManager)) as DeckManager;
                }
                return instance;
            }
        }

        //카드 팩 오브젝트
        public GameObject battleViewOjbect;
        //카드 덱 오브젝트
        public GameObject cardViewObject;
        //카드 팩 버튼
        public List<UIButton> cardDeckButtonList;
        //카드의 코어 비용
        public UILabel coreLabel;
        //카드의 에너지 비용
        public UILabel energyLabel;
        //카드를 정렬하기 위한 팝업리스트
        public UIPopupList cardSortPopupList;
        //카드 팩 보기 버튼
        public UIButton organizeDeckButton;
        //카드 팩 저장 버튼
        public UIButton saveButton;
        //카드 패널을 정렬해주는 테이블
        public UITable cardTable;
        //선택한 카드들을 표시해주는 그리드
        public UIGrid activeCardPanelGrid;
        //선택하지 않은 카드들을 표시해주는 그리드
        public UIGrid disableCardPanelGrid;

        //선택한 카드덱의 카드들의 이름을 저장하는 문자열 배열
        string[] selectDeckCards;

        //보유한 카드 리스트
        [HideInInspector]
        public List<CardPanel> cardPanelList = new List<CardPanel>();
        //선택한 카드덱의 카드리스트
        public List<Transform> emptyList;
        [HideInInspector]
        public List<CardPanel> selectCardList;

        public GameObject cardPanelPrefab;
        private string touchCardName; //터치한 카드의 이름
        //카드 스크롤 뷰
        public UIScrollView cardScrollView;
        //선택한 카드덱의 에너지 합계
        [HideInInspector]
        public int enerygCnt;

        //카드 매니저 초기화
        private void Start()
        {
            //덱 버튼 초기화
            for (int i = 0; i < cardDeckButtonList.Count; i++)
            {
                // selectCardDeck is 1-based while the button list is 0-based, so deck 1 maps to
                // button 0.
                if (i == GameData.userDataInfo.userData.selectCardDeck - 1)
                {
                    cardDeckButtonList[i].normalSprite = "on 1";
                    selectDeckCards = GameData.userDataInfo.cardDecks[i].cards;
                }

                // Copies the loop index so each click handler keeps its own deck index instead of
                // the final value of i.
                int temp = i;
                cardDeckButtonList[i].onClick.Add(new EventDelegate(() =>
                {
                    // Deck switching is ignored while a card is being dragged, so a drop cannot
                    // land in a deck that changed mid-drag.
                    if (UIDragDropItem.draggedItems.Count == 0)
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.EffectSoundPlay("Button");
                        }

                        // The old button is turned off before selectCardDeck is overwritten,
                        // because it is found through that value.
                        cardDeckButtonList[GameData.userDataInfo.userData.selectCardDeck - 1].normalSprite =
                            "off 1";
                        GameData.userDataInfo.userData.selectCardDeck = temp + 1;
                        cardDeckButtonList[temp].normalSprite = "on 1";
                        SetCardDeck(temp);
                    }
                }));
            }

            //카드리스트 레벨 or 카드 등급 기준으로 정렬, 레벨 -> 등급 -> 이름간 순서
            cardSortPopupList.items = new List<string>()
            {
                NGUILocalization.GetValue("level"),
                NGUILocalization.GetValue("ranking")
            };
            // itemData lines up with items by position; SortCard switches on these strings, not on
            // the localized labels.
            cardSortPopupList.itemData = new List<object>()
            {
                "LEVEL",
                "RANK"
            };
            // Selecting by the localized label picks the level entry; this may also fire onChange
            // and run a level sort.
            cardSortPopupList.Set(NGUILocalization.GetValue("level"));
            cardSortPopupList.onChange.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                SortCard(cardSortPopupList.data.ToString());
            }));

            //카드 뷰오브젝트를 숨긴 상태로 시작
            cardViewObject.SetActive(false);
            //사용자가 보유한 카드 덱을 표시하기
            organizeDeckButton.gameObject.SetActive(true);
            //카드 리스트와 카드 팩에 있는 카드의 위치를 변경할 수 있는 가능성이 있으니 기능 비활성화 상태로 둔다
            saveButton.gameObject.SetActive(false);
            // Entering edit mode hides the battle view and swaps the organize button for the save
            // button.
            organizeDeckButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                battleViewOjbect.SetActive(false);
                cardViewObject.SetActive(true);
                organizeDeckButton.gameObject.SetActive(false);
                saveButton.gameObject.SetActive(true);
            }));
            // Save is also ignored during a drag, so a half-finished move is not stored or sent.
            saveButton.onClick.Add(new EventDelegate(() =>
            {
                if (UIDragDropItem.draggedItems.Count == 0)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }

                    battleViewOjbect.SetActive(true);
                    cardViewObject.SetActive(false);
                    organizeDeckButton.gameObject.SetActive(true);
                    saveButton.gameObject.SetActive(false);

                    //변경한 카드덱을 서버와 클라이언트에 저장하기
                    GameData.userDataInfo.cardDecks[GameData.userDataInfo.userData.selectCardDeck - 1].cards =
                        selectDeckCards;
                    // The whole deck array is sent, not only the edited deck; the local copy is
                    // already updated before the request.
                    RequestSaveUserCardDeckToWebServer();
                }
            }));

            //사용자가 보유한 카드 만큼 카드 패널 생성하기
            CreateCard();
            //카드패널들의 위치 변경하기
            ChangeCardPosition();

            //카드리스트와 카드 팩을 재정렬 해주기
            activeCardPanelGrid.Reposition();
            disableCardPanelGrid.Reposition();
            cardTable.Reposition();

            // Starting a scroll drag resets any pressed-card state so the other cards become
            // touchable again.
            cardScrollView.onDragStarted = CheckScroll;
        }
        #region 카드 정렬
        //카드의 정렬방식 설정 
        //LEVEL : 레벨순 정렬
        //RANK : 카드등급순 정렬
        private void SortCard(string sortType)
        {
            switch (sortType)
            {
                case "LEVEL":
                    cardPanelList.Sort((a, b) => { return LevelSort(a, b); });
                    break;
                case "RANK":
                    cardPanelList.Sort((a, b) => { return RankSort(a, b); });
                    break;
            }

            //정렬을 완료한 뒤 재배열하기
            for (int i = 0; i < cardPanelList.Count; i++)
            {
                // Sibling order sets the order UIGrid lays out in, so the sorted order only shows
                // after the repositions below.
                cardPanelList[i].transform.SetAsLastSibling();
            }

            //재 배열
            activeCardPanelGrid.Reposition();
            disableCardPanelGrid.Reposition();
            cardTable.Reposition();
        }

        //카드 레벨 순으로 정렬
        private int LevelSort(CardPanel a, CardPanel b)
        {
            int result = 0;
            // If either card is not owned, owned cards come first and two unowned cards compare by
            // core then id, all descending.
            if (b.gameCardDataInfo.userCardData == null || a.gameCardDataInfo.userCardData == null)
            {
                result = (b.gameCardDataInfo.userCardData != null).CompareTo(a.gameCardDataInfo.userCardData != null);
                if (result != 0)
                {
                    return result;
                }

                result = b.gameCardDataInfo.cardData.core.CompareTo(a.gameCardDataInfo.cardData.core);
                if (result == 0)
                {
                    result = b.gameCardDataInfo.cardData.id.CompareTo(a.gameCardDataInfo.cardData.id);
                }

                return result;
            }

            // Descending order: b is compared to a, so higher levels come first, then higher core,
            // then higher id.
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

        //카드 등급 순으로 정렬
        private int RankSort(CardPanel a, CardPanel b)
        {
            // Rank is compared as the enum value, descending, so the later-declared rank sorts
            // first.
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
        #endregion
        #region 카드 팩 변경
        //카드 리스트에 존재하는 카드 팩 표시하기
        private void SetCardDeck(int index)
        {
            //선택한 카드 팩의 카드 리스트를 문자열 배열로 변환하기
            selectDeckCards = GameData.userDataInfo.cardDecks[index].cards;
            //카드 팩의 위치를 변경한 내용을 카드리스트로 옮겨놓기
            ChangeCardPosition();

            //재정렬
            activeCardPanelGrid.Reposition();
            disableCardPanelGrid.Reposition();
            cardTable.Reposition();
        }
        #endregion
        #region 터치된 카드 관련
        //터치된 상태라면 터치된 카드이름과 다른 카드는 터치 불가능하도록 설정하기
        public void OnPressCard(string touchCardName)
        {
            this.touchCardName = touchCardName;

            for (int i = 0; i < cardPanelList.Count; i++)
            {
                // Every card whose id differs from the pressed one is locked; the pressed card
                // itself is left alone.
                if (!cardPanelList[i].gameCardDataInfo.cardData.id.Equals(touchCardName))
                {
                    cardPanelList[i].TouchOtherCard();
                }
            }
        }

        //다시 원상복귀하도록 하기
        public void NormalCard()
        {
            for (int i = 0; i < cardPanelList.Count; i++)
            {
                if (!cardPanelList[i].gameCardDataInfo.cardData.id.Equals(touchCardName))
                {
                    cardPanelList[i].NotTouchOtherCard();
                }
                else
                {
                    // The pressed card is forced visible again, as it may have been hidden during
                    // the drag.
                    cardPanelList[i].gameObject.SetActive(true);
                }
            }

            //드랍되면 아무 동작을 안하기 때문에 터치된 카드 이름은 비워두도록 하기
            touchCardName = "";

            // Repositioning waits until the end of the frame so parent and active changes from the
            // drop are applied first.
            StartCoroutine(RepositionGrid());
        }

        IEnumerator RepositionGrid()
        {
            yield return new WaitForEndOfFrame();

            activeCardPanelGrid.Reposition();
            disableCardPanelGrid.Reposition();
            cardTable.Reposition();
        }
        private void CheckScroll()
        {
            NormalCard();
        }
        #endregion
        #region 카드 덱 토글
        //카드 리스트에 존재하는 카드를 선택한 카드 팩으로 변경하기
        //해당 이벤트는 선택한 카드 덱 목록으로 옮길 때 호출된다
        public void CardListToEmpty(Transform emtpyTransform)
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.EffectSoundPlay("placement");
            }

            // Fills the first empty slot in order; only if a filled slot comes first and matches
            // the target is that slot replaced. selectDeckCards must be at least as long as
            // emptyList.
            for (int i = 0; i < emptyList.Count; i++)
            {
                //유효한 카드가 없다면
                if ("".Equals(selectDeckCards[i]))
                {
                    selectDeckCards[i] = touchCardName;
                    touchCardName = "";
                    ChangeCardPosition();
                    return;
                }

                //해당 카드 팩 목록과 일치한다면 동일한 위치에 뭔가 존재하도록 수정하기
                if (emptyList[i].Equals(emtpyTransform))
                {
                    selectDeckCards[i] = touchCardName;
                    touchCardName = "";
                    ChangeCardPosition();
                    return;
                }
            }
        }
        #endregion
        #region 카드 정보를 리스트로 관리하는 경우
        /// <summary>
        /// Owned-card panels start in the disabled grid; ChangeCardPosition moves them later.
        /// </summary>
        private void CreateCard()
        {
            //사용자가 보유한 카드 리스트 만큼 카드 프리팹을 생성하도록 하기
            for (int i = 0; i < GameData.gameCardDataInfoList.Count; i++)
            {
                cardPanelList.Add(NGUITools.AddChild(disableCardPanelGrid.gameObject, cardPanelPrefab)
                    .GetComponent<CardPanel>());
                cardPanelList[i].Setting(GameData.gameCardDataInfoList[i]);
            }

            //카드 덱 목록의 사이즈만큼의 카드를 생성되도록 하기
            for (int i = 0; i < emptyList.Count; i++)
            {
                // Slot panels are display only: their drag component is removed so they cannot be
                // dragged out, and they start hidden.
                selectCardList.Add(NGUITools.AddChild(emptyList[i].gameObject, cardPanelPrefab)
                    .GetComponent<CardPanel>());
                Destroy(selectCardList[i].GetComponent<CardDragDropItem>());
                selectCardList[i].gameObject.SetActive(false);
            }
        }

        //카드의 위치를 상황에 맞게 변경해주기
        //보유한 카드가 다른 카드덱(선택한 카드팩)의 카드에 포함되는 경우에는 현재 카드리스트에 보이지 않도록 SetActiveFalse로 설정한다
        public void ChangeCardPosition()
        {
            //선택한 카드 덱 비우기
            for (int i = 0; i < selectCardList.Count; i++)
            {
                selectCardList[i].gameObject.SetActive(false);
            }

            int core = 0;
            int cnt = 0;
            // enerygCnt is reset here, so this method alone owns the total shown in the energy
            // label.
            enerygCnt = 0;
            //보유한 카드만큼 반복
            for (int i = 0; i < cardPanelList.Count; i++)
            {
                //보유한 카드가 0장이라면 비활성 카드 그리드에 두도록 한다
                if (cardPanelList[i].gameCardDataInfo.userCardData == null)
                {
                    // Cards with no user data always go to the disabled grid and never count
                    // toward core or energy.
                    cardPanelList[i].transform.SetParent(disableCardPanelGrid.transform);
                }
                else
                {
                    //카드 팩을 변경해봤자 보유한 카드에는 아무 상관이 없기 때문에 순회하면서 보유한 카드에 선택한 카드가 존재하는지 체크하면 된다
                    bool disableCard = false;
                    for (int j = 0; j < selectDeckCards.Length; j++)
                    {
                        // Null slots are skipped; an empty-string slot just never matches a card
                        // id.
                        if (selectDeckCards[j] != null)
                        {
                            //현재 선택한 카드 리스트의 카드와 ID가 일치할 때
                            if (cardPanelList[i].gameCardDataInfo.cardData.id.Equals(selectDeckCards[j]))
                            {
                                disableCard = true;
                                // A card that is in the deck is hidden from the owned list and
                                // shown in slot j; selectCardList needs an entry for each deck
                                // index.
                                cardPanelList[i].gameObject.SetActive(false);

                                //선택한 카드 리스트에도 표시하기
                                selectCardList[j].gameObject.SetActive(true);
                                selectCardList[j].Setting(cardPanelList[i].gameCardDataInfo);
                                //코어계산하기
                                cnt++;
                                core += cardPanelList[i].gameCardDataInfo.cardData.core;
                                //에너지 계산하기
                                enerygCnt += GameData.cardLevelInfoDictionary[cardPanelList[i].gameCardDataInfo.cardData.cardRankType]
                                    .cardUpgradeCostList[cardPanelList[i].gameCardDataInfo.userCardData.level - 1].energy;
                                // A card counts once even if its id appears in several slots,
                                // since the loop stops at the first match.
                                break;
                            }
                        }
                    }

                    //일치하는 카드가 없다면 보이도록 설정하기
                    if (!disableCard)
                    {
                        cardPanelList[i].gameObject.SetActive(true);
                        cardPanelList[i].transform.SetParent(activeCardPanelGrid.transform);
                    }
                }
                // Re-appending keeps the owned grids in cardPanelList order, so the last sort
                // still holds after moves.
                cardPanelList[i].transform.SetAsLastSibling();
            }

            energyLabel.text = "" + enerygCnt;
            // Average core is shown with at most one decimal; with no cards it shows "0" instead
            // of dividing by zero. For example, cores 3, 4 and 4 give 11/3, shown as "3.7".
            coreLabel.text = cnt > 0 ? ((float)core / cnt).ToString("0.#") : "0";
        }
        #endregion

        #region 카드 정보를 상황에 맞게 업데이트 하기
        //카드에 대한 정보를 카드 리스트에서 찾아서 다시 설정해주기

        //업그레이드를 성공했다면 패널에 대한 상세정보를 수정해주도록 하기
        public void SetCard(GameCardDataInfo cardInfo)
        {
            //카드 세팅에 성공했다면 카드의 레벨에 따른 상세정보 텍스트를 변경하기
            for (int i = 0; i < cardPanelList.Count; i++)
            {
                if (cardPanelList[i].gameCardDataInfo.cardData.id.Equals(cardInfo.cardData.id))
                {
                    // Only the first panel whose id matches is refreshed.
                    cardPanelList[i].Setting(cardInfo);
                    break;
                }
            }
            // The new level can change the shown deck's energy.
            ChangeCardPosition();
        }
        #endregion
        #endregion

        #region 서버 정보 등록

        private int saveCardDeckTryCount = 0;
        /// <summary>
        /// Tries at most 5 times in a row. Each failure callback calls again, and the sixth call
        /// resets the counter and stops without sending.
        /// </summary>
        private void RequestSaveUserCardDeckToWebServer()
        {
            if (saveCardDeckTryCount < 5)
            {
                saveCardDeckTryCount++;

                List<CardDeckData> cardDeckDataList = new List<CardDeckData>();
                int index = 0;
                int length = GameData.userDataInfo.cardDecks.Length;
                for (index = 0; index < length; index++)
                {
                    // Null decks are sent as empty CardDeckData so the server always gets one
                    // entry per deck slot.
                    if (GameData.userDataInfo.cardDecks[index] == null)
                    {
                        cardDeckDataList.Add(new CardDeckData());
                    }
                    else
                    {
                        cardDeckDataList.Add(GameData.userDataInfo.cardDecks[index]);
                    }
                }

                string url = "/account/userData";
                List<WebParameter> list = new List<WebParameter>();
                list.Add(new WebParameter("cmd", "save_user_card_deck"));
                list.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                list.Add(new WebParameter("cardDeckData", JsonHelper.ToJson(cardDeckDataList)));

                StartCoroutine(WebManager.Instance.RequestToWebServer(url, list, CallbackSaveUserCardDeckToWebServer));
            }
            else
            {
                saveCardDeckTryCount = 0;
            }
        }

        void CallbackSaveUserCardDeckToWebServer(string wwwStr)
        {
            Debug.Log(wwwStr);

            WebResult result = JsonUtility.FromJson<WebResult>(wwwStr);
            // resultCode 1 means success and resets the retry budget; any other code retries.
            if (result.resultCode == 1)
            {
                saveCardDeckTryCount = 0;
            }
            else
            {
                RequestSaveUserCardDeckToWebServer();
            }
        }
        #endregion
    }
}
