/*
 * Shows one inventory entry (coin, energy or cube) as a button and, when tapped, asks for
 * confirmation before sending a use-item request to the web server. Setting must run before any
 * tap, because the tap routing, the request fields and the response matching all read
 * userInventoryData. The callback reads the typed response sections and updates the inventory
 * entry and resources in GameData. For a cube it also counts the extracted cards by rank into
 * mission messages and plays the open effect. It then merges the user card data and asks the
 * inventory popup to rebuild. GameData.isCheckWebMessage works as a busy flag shared with other
 * screens.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Renvanex {
    public class InventoryItemPanel : MonoBehaviour {
        //버튼
        public UIButton button;
        //글자
        public UILabel itmeLabel;
        //스프라이트
        public UISprite sprite;
        //갯수 레이블
        public UILabel cntLabel;

        /// <summary>
        /// Filled by Setting and read by every later step: tap routing, the request parameters, and
        /// matching the server's reply back to a list entry.
        /// </summary>
        public UserInventoryData userInventoryData;

        /// <summary>
        /// The listener is added once in Start rather than in Setting, so calling Setting again on
        /// a reused panel does not stack handlers. Taps are ignored while
        /// GameData.isCheckWebMessage marks a request in flight.
        /// </summary>
        private void Start()
        {
            button.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }
                    ButtonTouch();  //버튼 터치
                }
            }));
        }

        public void Setting(UserInventoryData userInventoryData)
        {
            this.userInventoryData = userInventoryData; //인벤토리 데이터 셋팅
            // The label is hidden by default and only the non-"CUBE" cube branch turns it back on,
            // so a reused panel does not keep a stale label.
            itmeLabel.gameObject.SetActive(false);  //아이템 라벨 비활성화
            // A reward type other than these three leaves sprite and button sprite as they were
            // from the previous Setting call.
            switch (userInventoryData.rewardType)
            {
                case REWARD_TYPE.COIN:
                    sprite.spriteName = "COIN";
                    button.normalSprite = "box";
                    break;
                case REWARD_TYPE.ENERGY:
                    sprite.spriteName = "ENERGY";
                    button.normalSprite = "box";
                    break;
                case REWARD_TYPE.CUBE:
                    sprite.spriteName = "in_cube";
                    // Only the exact id "CUBE" gets the generic box. Any other cube id must
                    // contain an underscore, because idKind[1] is read below.
                    if ("CUBE".Equals(userInventoryData.id))
                    {
                        button.normalSprite = "box";
                    }
                    else
                    {
                        itmeLabel.gameObject.SetActive(true);       //아이디 라벨 활성화
                        // For example, id "A_7" splits into {"A","7"}, which gives label "7ch" and
                        // button sprite "inventory7". Only the second piece is used.
                        string[] idKind = userInventoryData.id.Split('_');
                        itmeLabel.text = new StringBuilder(idKind[1]).Append("ch").ToString();
                        button.normalSprite = new StringBuilder("inventory").Append(idKind[1]).ToString();
                    }
                    break;
            }
            // Runs after spriteName is changed, so the sprite takes the native size of the new
            // image.
            sprite.MakePixelPerfect();  //스프라이트 사이즈 셋팅
            // The count label is hidden for cubes but its text is still written. For example,
            // rewardCnt 3 gives "x3".
            cntLabel.gameObject.SetActive(userInventoryData.rewardType != REWARD_TYPE.CUBE);    //큐브가 아닐때 true
            cntLabel.text = new StringBuilder("x").Append(userInventoryData.rewardCnt).ToString();
        }

        //버튼
        private void ButtonTouch()
        {
            // Each branch only opens a confirm popup. The web request is sent only when the user
            // confirms, through the callback passed in.
            switch (userInventoryData.rewardType)
            {
                case REWARD_TYPE.COIN:
                    // The comparison is strict. With max 1000 and coin 950, a reward of 50 (total
                    // 1000) goes straight to the use confirm. A reward of 51 (total 1001) sends
                    // confirmation through ResourceCheck first.
                    if(GameData.coinStorageMax < (GameData.userDataInfo.userResourceData.coin + userInventoryData.rewardCnt))
                    {
                        //코인저장소 부족
                        PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString()).
                            GetComponent<ConfirmPopupManager>().ShowConfirmPopup("", userInventoryData.rewardType.ToString(), new StringBuilder("X").Append(userInventoryData.rewardCnt).ToString(), ResourceCheck);

                    }
                    else
                    {
                        //유저 인벤토리 아이템 사용 요청
                        PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString()).
                            GetComponent<ConfirmPopupManager>().ShowConfirmPopup("", userInventoryData.rewardType.ToString(),
                            new StringBuilder("X").Append(userInventoryData.rewardCnt).ToString(), RequestUserInventoryUseItemToWebServer);
                    }
                    break;
                case REWARD_TYPE.ENERGY:
                    if (GameData.energyStorageMax < (GameData.userDataInfo.userResourceData.energy + userInventoryData.rewardCnt))
                    {
                        //자원저장소 부족
                        PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString()).
                            GetComponent<ConfirmPopupManager>().ShowConfirmPopup("", userInventoryData.rewardType.ToString(), new StringBuilder("X").Append(userInventoryData.rewardCnt).ToString(), ResourceCheck);

                    }
                    else
                    {
                        //유저 인벤토리 아이템 사용 요청
                        PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString()).
                            GetComponent<ConfirmPopupManager>().ShowConfirmPopup("", userInventoryData.rewardType.ToString(),
                            new StringBuilder("X").Append(userInventoryData.rewardCnt).ToString(), RequestUserInventoryUseItemToWebServer);
                    }
                    break;
                // Cubes skip the storage check. The popup gets the item id and a localized title
                // instead of an "X" count.
                case REWARD_TYPE.CUBE:
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("box");
                    }
                    //유저 인벤토리 아이템 사용 요청
                    PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString()).
                        GetComponent<ConfirmPopupManager>().ShowConfirmPopup(userInventoryData.id, userInventoryData.rewardType.ToString(),
                        NGUILocalization.GetValue("openCubeTitle"), RequestUserInventoryUseItemToWebServer);
                    break;
            }
        }

        //자원 확인 요청
        public void ResourceCheck()
        {
            // Closes the confirm popup before opening the check popup, so the warning replaces it.
            // Confirming there sends the same use-item request.
            PopupManager.Instance.ClosePopup();
            PopupManager.Instance.OpenPopup(PopupManager.PopupName.CheckPopup.ToString()).
            GetComponent<CheckPopupManager>().ShowCheckPopup(NGUILocalization.GetValue("resourceCheck"), RequestUserInventoryUseItemToWebServer);
        }

        private void OpenCube()
        {
            Debug.Log("큐브 열기");
        }

        private void AddResource()
        {
            Debug.Log("자원 추가");
        }

        //유저 인벤토리 아이템 사용 요청
        private void RequestUserInventoryUseItemToWebServer()
        {
            // Set here rather than on tap, so the busy flag covers only the time from confirmation
            // to the response.
            GameData.isCheckWebMessage = true;
            string url = "/inventory/management";
            // POST 필드 체성
            List<WebParameter> param = new List<WebParameter>();
            param.Add(new WebParameter("cmd", "req_inventory_use_item_result"));
            param.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));   //유저 ID
            // Type, id and amount together identify the stack. The response is later matched on
            // the same id, type and reward count.
            param.Add(new WebParameter("itemType", userInventoryData.rewardType.ToString()));   //아이템 타입
            param.Add(new WebParameter("itemId", userInventoryData.id)); //아이템 ID
            param.Add(new WebParameter("itemAmount", userInventoryData.rewardCnt.ToString()));  //아이템 수량

            StartCoroutine(WebManager.Instance.RequestToWebServer(url, param, CallbackUserInventoryUseItemToWebServer));
        }

        //유저 인벤토리 아이템 사용 응답
        private void CallbackUserInventoryUseItemToWebServer(string wwwStr)
        {
            // Cleared before parsing, so every resultCode, and any exception thrown later in this
            // handler, leaves taps enabled again.
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            if (webResult.resultCode == 1)
            {
                UserInventoryData newUserInventoryData = null;
                RewardResourceData rewardResourceData = null;
                List<CardData> cardDataExtractionList = null;   //큐브에서 추출된 카드
                List<UserCardData> usercardDataList = null;   //유저 카드 데이터 리스트
                List<UserCardData> userNewCardDataList = null;    //유저 카드 데이터 리스트
                WebResponseData responseData = null;

                int jj = 0;
                int jLength = webResult.responseData.Count;
                // Sections may arrive in any order and in any subset. A type with no section
                // leaves its variable null, which is what the later null checks on resources, cube
                // cards and user cards test.
                for (jj = 0; jj < jLength; jj++)
                {
                    responseData = webResult.responseData[jj];
                    switch (responseData.type)
                    {
                        case "UserInventoryData":
                            newUserInventoryData = JsonUtility.FromJson<UserInventoryData>(responseData.data);
                            break;
                        case "GetResourceData": //바뀐 자원, 그 자원의 갯수
                            rewardResourceData = JsonUtility.FromJson<RewardResourceData>(responseData.data);
                            break;
                        case "CubeOpenResultDataList":  //큐브에서 추출된 카드
                            cardDataExtractionList = JsonHelper.FromJson<CardData>(responseData.data);
                            break;
                        case "UserCardDataList":    //유저 카드 데이터 리스트
                            usercardDataList = JsonHelper.FromJson<UserCardData>(responseData.data);
                            break;
                        case "UserNewCardDataList": //유저 카드 데이터 리스트
                            userNewCardDataList = JsonHelper.FromJson<UserCardData>(responseData.data);
                            break;
                    }
                }

                //인벤토리 갯수 바꿔주기.
                int index = GameData.userDataInfo.userInventoryDataList.FindIndex((UserInventoryData tempData) =>
                             tempData.id.Equals(newUserInventoryData.id) && tempData.rewardType == newUserInventoryData.rewardType && tempData.rewardCnt == newUserInventoryData.rewardCnt);
                // The entry is found by id, rewardType and rewardCnt all matching, so stacks that
                // share an id but differ in reward count stay separate. cnt is the remaining
                // quantity. At 0 or below the entry is removed, so the next PopupSetting drops its
                // panel.
                if (newUserInventoryData.cnt <= 0)  //가지고 있는 수량이 0일경우
                {
                    GameData.userDataInfo.userInventoryDataList.RemoveAt(index);    //다음 셋팅에 사라지도록 데이터 삭제
                }
                else
                {
                    GameData.userDataInfo.userInventoryDataList[index] = newUserInventoryData;
                }
                
                // Only the COIN and ENERGY resource types update GameData. Any other resourceType
                // string is ignored.
                if(rewardResourceData != null)  //바뀐 자원, 그 자원의 갯수
                {
                    //자원 셋팅
                    if(rewardResourceData.resourceType.Equals(REWARD_TYPE.COIN.ToString()))
                    {
                        // The effect count uses integer division, (changeAmount + 10) / 10. A
                        // changeAmount of 25 gives 3, and 0 or 5 gives 1, so at least one effect
                        // plays for any non-negative change.
                        GameData.userDataInfo.userResourceData.coin = rewardResourceData.currentAmount;
                        //자원획득 이펙트 실행
                        TopMenuManager.Instance.GetResource(new Vector2(0, 0.1f),"COIN", (rewardResourceData.changeAmount + 10) / 10);
                    }else if (rewardResourceData.resourceType.Equals(REWARD_TYPE.ENERGY.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.energy = rewardResourceData.currentAmount;
                        //자원획득 이펙트 실행
                        TopMenuManager.Instance.GetResource(new Vector2(0, 0.1f), "ENERGY", (rewardResourceData.changeAmount + 10) / 10);
                    }
                }

                // Present only when a cube was opened. Every mission message from this result is
                // gathered into one list and sent in a single MissionDataMessage call at the end.
                if(cardDataExtractionList != null)  //큐브에서 추출된 카드
                {
                    List<MissionMessageData> missionConditionKeyDataList = new List<MissionMessageData>();

                    // The first-time key is added when it is absent from the dictionary or present
                    // with cnt 0. Once its cnt is above 0 it is not sent again.
                    if (!GameData.useMissionDataDictionary.ContainsKey("m_a_firstOpenCube") ||
                            (GameData.useMissionDataDictionary.ContainsKey("m_a_firstOpenCube") && GameData.useMissionDataDictionary["m_a_firstOpenCube"].cnt == 0))
                    {
                        //보물 상자를 여는 미션(최초 1회 미션)
                        missionConditionKeyDataList.Add(new MissionMessageData("m_a_firstOpenCube", 1));
                    }

                    // In either branch the collection achievement gets a count of 1, so each
                    // opened cube adds one.
                    if (!GameData.useMissionDataDictionary.ContainsKey("a_a_treasureHunter"))
                    {
                        //보물 상자 수집업적 최초 1회
                        missionConditionKeyDataList.Add(new MissionMessageData("a_a_treasureHunter", 1));
                    }
                    else
                    {
                        //보물 상자 수집업적
                        missionConditionKeyDataList.Add(new MissionMessageData("a_a_treasureHunter",
                                                       1));
                    }

                    // This loop pairs the two lists by position. Entry n of usercardDataList is
                    // compared with entry n of gameCardDataInfoList, and data is copied only when
                    // both ids match and userCardData is non-null. gameCardDataInfoList must have
                    // at least as many entries as usercardDataList, or the indexing throws.
                    int count = 0;
                    //게임 카드 데이터 정보리스트 유저카드 데이터로 넣어주기
                    for (count = 0; count < usercardDataList.Count; count++)
                    {
                        //데이터가 일치하는 카드
                        if (GameData.gameCardDataInfoList[count].cardData.id.Equals(usercardDataList[count].id)) {
                            GameData.gameCardDataInfoList[count].userCardData?.CopyUserCardData(usercardDataList[count]);    //카드 정보 셋팅
                        }
                    }

                    //등급별 리스트 만들어 주기.(사이즈 : 4)
                    int[] amountByRank = new int[4] { 0, 0, 0, 0 };
                    //추출된 카드 리스트의 사이즈만큼 반복
                    for (count = 0; count < cardDataExtractionList.Count; count++)
                    {
                        //카드 등급에 따른 수집 갯수를 증가
                        switch (cardDataExtractionList[count].cardRankType)
                        {
                            // Indexes 0 to 3 stand for NORMAL, RARE, EPIC and LEGENDARY. Other
                            // rank values are not counted. For example, two NORMAL cards and one
                            // EPIC card give {2,0,1,0}.
                            case CARD_RANK_TYPE.NORMAL:
                                amountByRank[0]++;
                                break;
                            case CARD_RANK_TYPE.RARE:
                                amountByRank[1]++;
                                break;
                            case CARD_RANK_TYPE.EPIC:
                                amountByRank[2]++;
                                break;
                            case CARD_RANK_TYPE.LEGENDARY:
                                amountByRank[3]++;
                                break;
                        }
                    }

                    //등급별 갯수가 0보다 크면 미션에 추가해줌.
                    string missionConditionKey = "";
                    // For each nonzero rank, adds the collector achievement with that rank's count
                    // and, if not yet done, that rank's first-card mission with 1. With {2,0,1,0}
                    // this gives normalCollector 2 and epicCollector 1, plus up to two first-card
                    // keys.
                    for (count = 0; count < amountByRank.Length; count++)
                    {
                        if (amountByRank[count] > 0)
                        {
                            // missionConditionKey is overwritten on each nonzero pass, so the
                            // first-time check just below always tests the current rank's key.
                            switch (count)
                            {
                                case 0: //일반
                                    missionConditionKeyDataList.Add(new MissionMessageData("a_a_normalCollector", amountByRank[count]));
                                    missionConditionKey = "m_a_firstGetCard_normal";
                                    break;
                                case 1: //레어
                                    missionConditionKeyDataList.Add(new MissionMessageData("a_a_rareCollector", amountByRank[count]));
                                    missionConditionKey = "m_a_firstGetCard_rare";
                                    break;
                                case 2: //에픽
                                    missionConditionKeyDataList.Add(new MissionMessageData("a_a_epicCollector", amountByRank[count]));
                                    missionConditionKey = "m_a_firstGetCard_epic";
                                    break;
                                case 3: //전설
                                    missionConditionKeyDataList.Add(new MissionMessageData("a_a_legendaryCollector", amountByRank[count]));
                                    missionConditionKey = "m_a_firstGetCard_legend";
                                    break;
                            }

                            //최초 1회 미션중 하나일 경우
                            if (!GameData.useMissionDataDictionary.ContainsKey(missionConditionKey) || 
                                (GameData.useMissionDataDictionary.ContainsKey(missionConditionKey) && GameData.useMissionDataDictionary[missionConditionKey].cnt == 0))
                            {
                                missionConditionKeyDataList.Add(new MissionMessageData(missionConditionKey, 1));
                            }
                        }
                    }

                    //큐브 오픈 이펙트
                    CubeOpenEffect.Instance.Setting("box_un", cardDataExtractionList, userNewCardDataList, 0);

                    //미션 체킹 메시지 요청
                    MissionDataManager.Instance.MissionDataMessage(missionConditionKeyDataList, null);
                }

                // Merges cards into the player's collection. An id not yet owned is appended and
                // linked into every matching gameCardDataInfoList entry. An owned id only has its
                // cnt replaced by the server's value, not added to. This runs after the cube
                // block, so the positional copy above runs before new cards are linked.
                if(usercardDataList != null) //유저 카드 데이터 리스트
                {
                    int userCardIndex = 0;
                    jLength = usercardDataList.Count;
                    for (jj = 0; jj < jLength; jj++)
                    {
                        UserCardData userCardData = usercardDataList[jj];
                        userCardIndex = GameData.userDataInfo.userCardDataList.FindIndex((UserCardData tempData) => tempData.id.Equals(userCardData.id));
                        if (userCardIndex < 0)  //유저카드 데이터가 없을 경우
                        {
                            GameData.userDataInfo.userCardDataList.Add(userCardData);   //유저 카드 데이터 셋팅

                            for (int gameDataIndex = 0; gameDataIndex < GameData.gameCardDataInfoList.Count; gameDataIndex++)
                            {
                                //카드 정보가 일치하는 경우
                                if (GameData.gameCardDataInfoList[gameDataIndex].cardData.id.Equals(userCardData.id))
                                {
                                    GameData.gameCardDataInfoList[gameDataIndex].userCardData = userCardData;   //유저 카드 정보 바꾸기
                                }
                            }
                        }
                        else
                        {
                            GameData.userDataInfo.userCardDataList[userCardIndex].cnt = userCardData.cnt;  //유저 카드 데이터 수 변경
                        }
                    }
                }

                // Runs on every success, so removed or changed inventory entries appear in the
                // rebuilt popup.
                InventoryPopupManager.Instance.PopupSetting();  //팝업내 아이템들 재정렬
            }
            else
            {
                // Codes other than 2 and 3 still open the popup, with an empty message.
                var messageStr = "";
                switch (webResult.resultCode)
                {
                    case 2: //서버 응답 에러
                        messageStr = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case 3: //서버 요청 에러
                        messageStr = NGUILocalization.GetValue("serverRequestError");
                        break;
                }

                PopupManager.Instance.OpenPopup(PopupManager.PopupName.ConfirmPopup.ToString()).
                GetComponent<ConfirmPopupManager>().ShowConfirmPopup(messageStr);
            }
        }
    }
}
