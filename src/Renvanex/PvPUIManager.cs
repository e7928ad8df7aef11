/*
 * Shows the player's PvP card keys and cube state when the scene starts, and wires the cube-open
 * and PvP match buttons. Opening the cube sends a request to the web server, and the callback
 * parses the typed response entries. It then updates the shared GameData save and card records,
 * builds mission and achievement messages from the ranks of the drawn cards, shows the result
 * popup and registers newly owned cards. The request method and the callback share one try
 * counter, so retries after failed results continue the same count until success, code 4 or the
 * cap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class PvPUIManager : MonoBehaviour
    {
        //PvP 큐브를 위한 오픈 정보를 받을 타이머 레이블
        public UILabel timer;
        //카드 키 활성화 여부를 알기 위한 카드 키 오브젝트
        public GameObject cardKeyObject;
        //카드 키 스프라이트
        public List<UISprite> uiSpriteList;
        //큐브 스프라이트
        public UISprite cubeSprite;
        //큐브 열기 레이블
        public UILabel uiLabel;
        //큐브 열기 버튼
        public UIButton cubeOpenButton;
        //pvp 시작 버튼
        public UIButton pvpButton;

        private void Start()
        {
            for (int i = 0; i < uiSpriteList.Count; i++)
            {
                // A key sprite is lit when its position is below the saved key count; for example,
                // a count of 3 with five sprites lights sprites 0 to 2 and dims 3 and 4.
                if (i < GameData.userDataInfo.userSaveData.cardKeyCnt)
                {
                    uiSpriteList[i].spriteName = "key_on";
                }
                else
                {
                    uiSpriteList[i].spriteName = "key_off";
                }
            }

            // The cube is shown as openable and its button enabled only when the count is exactly
            // 5; every other count takes the dimmed branch.
            if (GameData.userDataInfo.userSaveData.cardKeyCnt == 5)
            {
                cubeSprite.spriteName = "box_on";
                cubeOpenButton.normalSprite = "open_on";
                uiLabel.effectColor = CommonUtility.HexToColor("57A72FFF");
                cubeOpenButton.enabled = true;
            }
            else
            {
                cubeSprite.spriteName = "box_off";
                cubeOpenButton.normalSprite = "open_off";
                uiLabel.effectColor = CommonUtility.HexToColor("454545FF");
                cubeOpenButton.enabled = false;
            }

            // Clicking the enabled cube button starts a fresh request chain with the current try
            // count.
            cubeOpenButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }
                Debug.Log("PvP 큐브 오픈");
                RequestOpenPvpCubeToWebServer();
            }));

            pvpButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // Matching is handed to a popup opened by name; this manager does nothing further
                // for the match.
                PopupManager.Instance.OpenPopup("MatchingLoadingPopup");
            }));
        }

        #region 서버 정보 등록
        //서버로 PvP 큐브 요청하기
        private int openPvpCubeTryCount = 0;
        /// <summary>
        /// Cap shared by the first request and every retry the callback issues.
        /// </summary>
        private const int requestWebTryMaxCount = 5;
        private void RequestOpenPvpCubeToWebServer()
        {
            // Each call that sends a request increments the counter. Suppose five requests all
            // fail: the sixth call finds the count at 5, resets it to 0 and sends nothing, so the
            // chain stops and a later click starts counting from zero.
            if (openPvpCubeTryCount < requestWebTryMaxCount)
            {
                // Raised while a cube request is outstanding and lowered at the start of the
                // callback; a retry raises it again.
                GameData.isCheckWebMessage = true;
                openPvpCubeTryCount++;

                string url = "/battle/pvpCube";
                List<WebParameter> list = new List<WebParameter>();
                list.Add(new WebParameter("cmd", "req_open_pvp_cube"));
                list.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));

                StartCoroutine(WebManager.Instance.RequestToWebServer(url, list, CallbackOpenPvpCubeToWebServer));
            }
            else
            {
                openPvpCubeTryCount = 0;
            }
        }

        /// <summary>
        /// PvP 큐브 오픈 결과를 처리하기
        /// <para>- 획득한 카드 정보 업데이트</para>
        /// <para>- 미션/업적 업데이트</para>
        /// </summary>
        private void CallbackOpenPvpCubeToWebServer(string wwwStr)
        {
            // Lowered before any parsing, so it is already false when the result code leads to no
            // further request.
            GameData.isCheckWebMessage = false;
            //여기서부터는 데이터 잡기
            Debug.Log(wwwStr);

            WebResult result = JsonUtility.FromJson<WebResult>(wwwStr);
            // Response entries are read only for code 1; code 4 stops the chain and any other code
            // retries.
            switch (result.resultCode)
            {
                //요청 성공
                case 1:
                    // Each list stays null unless the response holds an entry of the matching
                    // type; entries of any other type are ignored.
                    WebResponseData responseData = null;
                    List<CardData> openCardDataList = null;
                    List<UserCardData> userCardDataList = null;
                    List<UserCardData> newUserCardDataList = null;

                    int index = 0;
                    int length = result.responseData.Count;
                    for (index = 0; index < length; index++)
                    {
                        // Entries are matched by their type string, and each payload is a JSON
                        // string parsed into the target type. A later entry of the same type
                        // replaces an earlier one.
                        responseData = result.responseData[index];
                        switch (responseData.type)
                        {
                            case "UserSaveData":
                                GameData.userDataInfo.userSaveData = JsonUtility.FromJson<UserSaveData>(responseData.data);
                                break;
                            case "CubeOpenResultDataList":
                                openCardDataList = JsonHelper.FromJson<CardData>(responseData.data);
                                break;
                            case "UserCardDataList":
                                userCardDataList = JsonHelper.FromJson<UserCardData>(responseData.data);
                                break;
                            case "UserNewCardDataList":
                                newUserCardDataList = JsonHelper.FromJson<UserCardData>(responseData.data);
                                break;
                        }
                    }

                    //전달된 카드 정보가 있는 경우(뽑힌 카드가 있는 경우)에는 팝업을 통해 결과를 알리기
                    if (openCardDataList != null)
                    {
                        //업데이트할 미션 정보
                        List<MissionMessageData> useMissionMessageList = new List<MissionMessageData>();
                        //최초 큐브 개방 미션을 처리하기
                        if (!(GameData.useMissionDataDictionary.ContainsKey("m_a_firstOpenCube")) ||
                            (GameData.useMissionDataDictionary.ContainsKey("m_a_firstOpenCube") &&
                             GameData.useMissionDataDictionary["m_a_firstOpenCube"].cnt == 0))
                        {
                            // The first-open mission is sent only when the player has no record
                            // for it or its count is still 0, so it is reported once.
                            useMissionMessageList.Add(new MissionMessageData("m_a_firstOpenCube", 1));
                        }

                        //업적 - 보물 찾기(큐브 열기 횟수)
                        if (!(GameData.useMissionDataDictionary.ContainsKey("a_a_treasureHunter")))
                        {
                            // Both branches add the same message with an increment of 1, so each
                            // successful open counts once toward this achievement whether or not a
                            // record already exists.
                            useMissionMessageList.Add(new MissionMessageData("a_a_treasureHunter", 1));
                        }
                        else
                        {
                            useMissionMessageList.Add(new MissionMessageData("a_a_treasureHunter",
                                1));
                        }

                        //전달된 리스트의 카드 이름(ID) 검사하기
                        //보유한 카드 정보 업데이트하기
                        length = userCardDataList.Count;
                        // Pairs entries by position: the server entry at index n updates the card
                        // info at index n only when their ids match. The null-conditional call
                        // skips infos that have no owned-card data, and new cards are handled
                        // later.
                        for (index = 0; index < length; index++)
                        {
                            // Assumes the card info list has at least as many entries as the
                            // server's user card list, since it is indexed with the same position.
                            if (GameData.gameCardDataInfoList[index].cardData.id.Equals(userCardDataList[index].id))
                            {
                                GameData.gameCardDataInfoList[index].userCardData?.CopyUserCardData(userCardDataList[index]);
                            }
                        }

                        //카드의 등급별 카운트 정보를 저장할 정수 배열
                        int[] cardRankCount = new int[4];
                        // Tallies drawn cards into four rank slots; for example, a draw of normal,
                        // normal, epic gives [2, 0, 1, 0].
                        length = openCardDataList.Count;
                        //normal, rare, epic, legendary 순 인덱스로 저장하기
                        for (index = 0; index < length; index++)
                        {
                            switch (openCardDataList[index].cardRankType)
                            {
                                case CARD_RANK_TYPE.NORMAL:
                                    cardRankCount[0]++;
                                    break;
                                case CARD_RANK_TYPE.RARE:
                                    cardRankCount[1]++;
                                    break;
                                case CARD_RANK_TYPE.EPIC:
                                    cardRankCount[2]++;
                                    break;
                                case CARD_RANK_TYPE.LEGENDARY:
                                    cardRankCount[3]++;
                                    break;
                            }
                        }

                        //정보가 있는 등급에 대하여 업적을 업데이트하기
                        //카드 등급별 수집가 업적과 미션 - 카드를 획득한 횟수 증가
                        string missionName = "";

                        // Each rank with a nonzero tally adds its collector achievement with that
                        // tally. It also sets the first-get mission name for that rank.
                        length = cardRankCount.Length;
                        for (index = 0; index < length; index++)
                        {
                            if (cardRankCount[index] > 0)
                            {
                                // Tracing [2, 0, 1, 0]: the normal collector gets 2 and the epic
                                // collector gets 1. Rare and legendary add nothing.
                                switch (index)
                                {
                                    //normal
                                    case 0:
                                        useMissionMessageList.Add(new MissionMessageData("a_a_normalCollector", cardRankCount[index]));//업적
                                        missionName = "m_a_firstGetCard_normal";
                                        break;
                                    //rare
                                    case 1:
                                        useMissionMessageList.Add(new MissionMessageData("a_a_rareCollector", cardRankCount[index]));//업적
                                        missionName = "m_a_firstGetCard_rare";
                                        break;
                                    //epic
                                    case 2:
                                        useMissionMessageList.Add(new MissionMessageData("a_a_epicCollector", cardRankCount[index]));//업적
                                        missionName = "m_a_firstGetCard_epic";
                                        break;
                                    //legendary
                                    case 3:
                                        useMissionMessageList.Add(new MissionMessageData("a_a_legendaryCollector", cardRankCount[index]));//업적
                                        missionName = "m_a_firstGetCard_legendary";
                                        break;
                                }

                                //새로운 카드가 존재할 경우 해당 미션을 달성을 완료하기
                                if (!(GameData.useMissionDataDictionary.ContainsKey(missionName)) ||
                                    (GameData.useMissionDataDictionary.ContainsKey(missionName) &&
                                    GameData.useMissionDataDictionary[missionName].cnt == 0))
                                {
                                    // The first-get mission for a rank is sent only when it has no
                                    // record or a count of 0, mirroring the first-open check.
                                    useMissionMessageList.Add(new MissionMessageData(missionName, 1));
                                }
                            }
                        }

                        //큐브 오픈 팝업 노출하기
                        PopupManager.Instance.OpenPopup("CubeOpenPopup").GetComponent<CubeOpenPopup>().SettingPopup(openCardDataList, newUserCardDataList);

                        //업적 업데이트하기
                        MissionDataManager.Instance.MissionDataMessage(useMissionMessageList, null);
                    }

                    //전달된 첫 획득 카드를 보유한 카드 리스트에 추가하기
                    //전달된 리스트의 카드 이름(ID) 검사하기
                    int serverCardIndex = 0;
                    int userCardIndex = 0;
                    int infoIndex = 0;
                    length = userCardDataList.Count;
                    for (index = 0; index < length; index++)
                    {
                        UserCardData data = userCardDataList[index];
                        // Looks up the server card by id in the player's owned list; a negative
                        // index means the card was not owned before.
                        serverCardIndex = GameData.userDataInfo.userCardDataList.FindIndex(
                            (UserCardData tempData) => { return (tempData.id.Equals(userCardDataList[index].id)); });

                        if (serverCardIndex < 0)
                        {
                            // New cards are appended as the same instance that is attached to the
                            // card info below, so later edits through either reference reach the
                            // same object.
                            GameData.userDataInfo.userCardDataList.Add(data);

                            //새로받은 카드가 존재한다면 대표 정보도 새로 만들어 주기
                            infoIndex = GameData.gameCardDataInfoList.Count;
                            // The scan does not stop at the first match, so every card info entry
                            // with this id gets the new owned-card data.
                            for (userCardIndex = 0; userCardIndex < infoIndex; userCardIndex++)
                            {
                                if (GameData.gameCardDataInfoList[userCardIndex].cardData.id.Equals(data.id))
                                {
                                    GameData.gameCardDataInfoList[userCardIndex].userCardData = data;
                                }
                            }
                        }
                        //이미 보유한 카드라면 정보만 업데이트 하기
                        else
                        {
                            // For a card already owned, only the count is copied here; level data
                            // for position-matched entries was copied earlier, and only when cards
                            // were drawn.
                            GameData.userDataInfo.userCardDataList[serverCardIndex].cnt =
                                data.cnt;
                        }
                    }

                    // Success ends the chain, so the next click gets the full number of tries.
                    openPvpCubeTryCount = 0;
                    break;
                //사용자 데이터 명령 확인 불가능
                case 4:
                    // Code 4 ends the chain without a retry and resets the counter, leaving save
                    // and card data unchanged.
                    openPvpCubeTryCount = 0;
                    break;
                //첫 요청에 실패하거나 서버 연결이 불안정한 경우
                default:
                    // Any other code, including a failed first request, retries through the capped
                    // request method. Once the cap is hit, that call resets the counter instead of
                    // sending.
                    RequestOpenPvpCubeToWebServer();
                    break;
            }
        }
        #endregion
    }
}
