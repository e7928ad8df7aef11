/*
 * One card in the room-build list. It shows a room's name, build time, picture, description and
 * gem and coin prices, and it starts a purchase when a price button is pressed. RoomBuildManager
 * creates the card, calls Setting to attach the RoomDataInfo, then calls EnableSetting or
 * DisableSetting to style it by the user's level. A purchase posts the chosen cost type to the
 * server. The callback writes the new balance and room data into GameData, has ShelterManager
 * create the room, and has the manager remove this card.
 */
using System.Text;
using UnityEngine;

namespace Renvanex
{
    public class RoomBuildPanel : MonoBehaviour
    {
        public UISprite bgSprite;
        public UILabel roomNameLabel;
        public UILabel roomBuildTimeLabel;
        public UISprite roomSprite;
        public UISprite roomOutLineSprite;
        public UILabel roomDescriptionLabel;

        public UITable gemTable;
        public UILabel gemCntLabel;
        public UILabel immediatelyLabel;
        public UIButton gemButton;

        public UITable coinTable;
        public UILabel coinCntLabel;
        public UILabel buildLabel;
        public UIButton coinButton;

        public UILabel limitLevelLabel;

        /// <summary>
        /// Set by Setting. EnableSetting, DisableSetting and both button handlers read it, so
        /// Setting must be called first.
        /// </summary>
        [HideInInspector] public RoomDataInfo roomDataInfo;
        /// <summary>
        /// Remembers which currency the last valid request used, because the NotEnoughGoods branch
        /// of the callback needs it to open the matching shop prompt.
        /// </summary>
        private string buyCostType;

        private void Start()
        {
            // Clicks are ignored while isCheckWebMessage is true. The request sets the flag and
            // the callback clears it, so a second purchase cannot start while one is in flight.
            gemButton.onClick.Add(new EventDelegate(() =>
            {
                if (!GameData.isCheckWebMessage)
                {
                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.EffectSoundPlay("Button");
                    }


                    // The local gem check only saves a needless request. The server can still
                    // answer NotEnoughGoods, and the callback handles that case.
                    if (GameData.userDataInfo.userResourceData.gem < roomDataInfo.needGem)
                    {
                        PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>()
                            .ShowCheckPopup("GEM", NGUILocalization.GetValue("DNHEG"),
                                TopMenuManager.Instance.GoShopGem);
                    }
                    else
                    {
                        RequestStartBuildingRoomToWebServer(roomDataInfo.id, REWARD_TYPE.GEM.ToString());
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

                    // Same flow as the gem button, but priced in coins, and a shortage leads to
                    // the coin shop instead.
                    if (GameData.userDataInfo.userResourceData.coin < roomDataInfo.needCoin)
                    {
                        PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>()
                            .ShowCheckPopup("COIN", NGUILocalization.GetValue("DNHEC"),
                                TopMenuManager.Instance.GoShopCoin);
                    }
                    else
                    {
                        RequestStartBuildingRoomToWebServer(roomDataInfo.id, REWARD_TYPE.COIN.ToString());
                    }
                }
            }));
        }

        public void Setting(RoomDataInfo roomDataInfo)
        {
            this.roomDataInfo = roomDataInfo;
        }

        /// <summary>
        /// EnableSetting and DisableSetting write the same set of widgets, so either one fully
        /// replaces the other's look. They differ in sprite names, gray-scaling, label colors, and
        /// whether the description or the level requirement is shown.
        /// </summary>
        public void EnableSetting()
        {
            bgSprite.spriteName = "b_shelter_plus";

            roomNameLabel.text = NGUILocalization.GetValue(roomDataInfo.id);
            roomBuildTimeLabel.text = CommonUtility.RemainingTime(roomDataInfo.buildTime, "");
            roomSprite.spriteName = roomDataInfo.id;
            roomSprite.GrayScale(false);
            roomSprite.color = CommonUtility.HexToColor("FFFFFFFF");

            roomOutLineSprite.spriteName = "s_card";
            roomDescriptionLabel.gameObject.SetActive(true);

            // The description key is the room id with "Description" appended. For example, the id
            // "roomA" reads the key "roomADescription".
            StringBuilder sb = new StringBuilder(roomDataInfo.id).Append("Description");
            roomDescriptionLabel.text = NGUILocalization.GetValue(sb.ToString());
            limitLevelLabel.gameObject.SetActive(false);

            gemCntLabel.text = roomDataInfo.needGem.ToString();
            gemCntLabel.effectColor = CommonUtility.HexToColor("FF7900FF");
            immediatelyLabel.effectColor = CommonUtility.HexToColor("FF7900FF");
            gemButton.normalSprite = "main_button_on";
            // The tables are repositioned after the count text changes, so the layout follows the
            // new text width.
            gemTable.Reposition();

            coinCntLabel.text = roomDataInfo.needCoin.ToString();
            coinCntLabel.effectColor = CommonUtility.HexToColor("19488CFF");
            buildLabel.effectColor = CommonUtility.HexToColor("19488CFF");
            coinButton.normalSprite = "button";
            coinTable.Reposition();
        }

        public void DisableSetting()
        {
            bgSprite.spriteName = "b_shelter_plus2";

            roomNameLabel.text = NGUILocalization.GetValue(roomDataInfo.id);
            roomBuildTimeLabel.text = CommonUtility.RemainingTime(roomDataInfo.buildTime, "");
            roomSprite.spriteName = roomDataInfo.id;
            roomSprite.GrayScale(true);
            roomSprite.color = CommonUtility.HexToColor("969696FF");

            roomOutLineSprite.spriteName = "s_card2";
            roomDescriptionLabel.gameObject.SetActive(false);
            limitLevelLabel.gameObject.SetActive(true);
            // The localized "upgradeCondition" string is a format string whose {0} receives
            // needUserLevel.
            limitLevelLabel.text = string.Format(NGUILocalization.GetValue("upgradeCondition"), roomDataInfo.needUserLevel);

            gemCntLabel.text = roomDataInfo.needGem.ToString();
            gemCntLabel.effectColor = CommonUtility.HexToColor("454545FF");
            immediatelyLabel.effectColor = CommonUtility.HexToColor("454545FF");
            gemButton.normalSprite = "main_button_off";
            gemTable.Reposition();

            coinCntLabel.text = roomDataInfo.needCoin.ToString();
            coinCntLabel.effectColor = CommonUtility.HexToColor("454545FF");
            buildLabel.effectColor = CommonUtility.HexToColor("454545FF");
            coinButton.normalSprite = "main_button_off";
            coinTable.Reposition();
        }

        /// <summary>
        /// WebServer에 새로운방 생성을 요청합니다.
        /// </summary>
        private void RequestStartBuildingRoomToWebServer(string roomId = "", string costType = "")
        {
            GameData.isCheckWebMessage = true;

            if (string.IsNullOrEmpty(roomId))
            {
                Debug.LogError("방 ID 없음! / Function = RequestStartBuildingRoomToWebServer");
                return;
            }

            if (string.IsNullOrEmpty(costType))
            {
                Debug.LogError("구매에 사용할 비용타입이 없음! / Function = RequestStartBuildingRoomToWebServer");
                return;
            }

            // Only the GEM and COIN names of REWARD_TYPE are accepted. Any other cost type logs an
            // error and sends nothing.
            if (!costType.Equals(REWARD_TYPE.GEM.ToString()) && !costType.Equals(REWARD_TYPE.COIN.ToString()))
            {
                Debug.LogError("비용타입이 잘못됨 / Function = RequestStartBuildingRoomToWebServer");
                return;
            }

            // Stored only after every check passes, so a rejected call keeps the cost type of the
            // earlier request.
            buyCostType = costType;

            string url = "/room/buy";
            var paramList = new System.Collections.Generic.List<WebParameter>();
            paramList.Add(new WebParameter("cmd", "req_user_buy_room_start"));
            paramList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            paramList.Add(new WebParameter("roomId", roomId));
            paramList.Add(new WebParameter("costType", costType));

            StartCoroutine(
                WebManager.Instance.RequestToWebServer(url, paramList, CallbackStartBuildingRoomToWebServer));
        }

        /// <summary>
        /// RequestStartBuildingRoomToWebServer()의 CallbackFunction입니다.
        /// 소비한 자원에 대한 UseResourceData를 받아 반영
        /// 생성한 방의 UserRoomData를 저장
        /// 매니저에게 방 생성을 요청
        /// </summary>
        private void CallbackStartBuildingRoomToWebServer(string wwwStr)
        {
            // Cleared first, on every result, so the price buttons respond again whatever the
            // server answered.
            GameData.isCheckWebMessage = false;

            Debug.Log(wwwStr);

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == (int) RESULT_CODE.Succeed)
            {
                RewardResourceData useResourceData = null;
                UserRoomData userRoomData = null;

                WebResponseData webResponseData;
                // Each response entry is tagged by its type. Unknown types are skipped, and if a
                // type repeats, the last entry wins.
                int length = webResult.responseData.Count;
                for (int i = 0; i < length; i++)
                {
                    webResponseData = webResult.responseData[i];

                    switch (webResponseData.type)
                    {
                        case "UseResourceData":
                            useResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;

                        case "UserRoomData":
                            userRoomData = JsonUtility.FromJson<UserRoomData>(webResponseData.data);
                            break;
                    }
                }

                if (useResourceData != null)
                {
                    // currentAmount is stored as the new total rather than subtracted, so the
                    // local balance equals the server's. TopMenuManager.UseResource then runs
                    // after either currency is updated.
                    if (useResourceData.resourceType.Equals(REWARD_TYPE.COIN.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.coin = useResourceData.currentAmount;
                    }
                    else if (useResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = useResourceData.currentAmount;
                    }
                    TopMenuManager.Instance.UseResource();
                }

                if (userRoomData != null)
                {
                    // 유저 UserRoomDataList에 UserRoomData 추가
                    int index = GameData.userDataInfo.userRoomDataList.FindIndex((UserRoomData tempData) =>
                    {
                        return tempData.id.Equals(userRoomData.id);
                    });

                    if (index >= 0)
                    {
                        GameData.userDataInfo.userRoomDataList[index] = userRoomData;
                    }
                    else
                    {
                        GameData.userDataInfo.userRoomDataList.Add(userRoomData);
                    }

                    // gameRoomDataInfoList의 userRoomData 업데이트
                    index = GameData.gameRoomDataInfoList.FindIndex((GameRoomDataInfo tempdata) =>
                    {
                        return tempdata.roomDataInfo.id.Equals(userRoomData.id);
                    });

                    if (index >= 0)
                    {
                        GameData.gameRoomDataInfoList[index].userRoomData = userRoomData;
                    }

                    // CreateRoom runs before ClosePopup because ClosePopup destroys this panel's
                    // GameObject.
                    ShelterManager.Instance.CreateRoom(GameData.gameRoomDataInfoList[index]);
                    RoomBuildManager.Instance.ClosePopup(this);
                }
            }
            else if (webResult.resultCode == (int) RESULT_CODE.NotEnoughGoods)
            {
                // The cost type stored when the request was sent decides which shop prompt opens.
                // Overlapping requests are blocked by isCheckWebMessage, so it belongs to the
                // request this response answers.
                if (buyCostType.Equals(REWARD_TYPE.COIN.ToString()))
                {
                    PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup(
                        "COIN", NGUILocalization.GetValue("DNHEC"), TopMenuManager.Instance.GoShopCoin);
                }
                else if (buyCostType.Equals(REWARD_TYPE.GEM.ToString()))
                {
                    PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<CheckPopupManager>().ShowCheckPopup(
                        "GEM", NGUILocalization.GetValue("DNHEG"), TopMenuManager.Instance.GoShopGem);
                }
            }
            else
            {
                string message = "";

                // Codes other than these leave message empty, so an empty confirm popup appears
                // for them.
                switch (webResult.resultCode)
                {
                    case (int) RESULT_CODE.ServerError:
                        message = NGUILocalization.GetValue("serverResponseError");
                        break;

                    case (int) RESULT_CODE.ClientError:
                    case (int) RESULT_CODE.WrongRequest:
                        message = NGUILocalization.GetValue("serverRequestError");
                        break;
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>()
                    .ShowConfirmPopup(message);
            }
        }
    }
}
