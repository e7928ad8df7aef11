/*
 * Shows the current stage of one mission, with its progress, its reward and a receive button, and
 * claims that stage's reward from the web server. Setting picks the stage from the user's claimed
 * count and builds the localized texts. It turns the button on only once the goal is met. A click
 * raises the shared GameData.isCheckWebMessage flag and sends the claim. The callback lowers the
 * flag and writes back gems, inventory and mission progress. It then shows the next stage, or
 * hands the panel to MissionManager when no stage is left.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Renvanex
{
    public class MissionPanel : MonoBehaviour
    {
        public UILabel titleLabel;
        public UILabel contentLabel;
        public UILabel missionCntLabel;
        public UISlider missionSlider;
        public UISprite rewardIconSprite;
        public UILabel rewardCntLabel;
        public UIButton receiveButton;
        public UILabel receiveLabel;

        [HideInInspector]
        public MissionDataInfo missionDataInfo;
        public TweenAlpha tweenAlpha;

        private void Start()
        {
            receiveButton.onClick.Add(new EventDelegate(() =>
            {
                // While any request that uses the shared flag is waiting for its reply, clicks are
                // ignored.
                if (GameData.isCheckWebMessage) return;
                if (SoundManager.Instance != null) SoundManager.Instance.EffectSoundPlay("Button");
                RequestMissionRewardReceiveToWebServer();
            }));
        }

        public void Setting(MissionDataInfo missionDataInfo, UserMissionData userMissionData)
        {
            this.missionDataInfo = missionDataInfo;
            // receiveCnt counts the stages already claimed and also serves as the index of the
            // current stage, so it must be below missionDataList.Count.
            MissionData missionData = missionDataInfo.missionDataList[userMissionData.receiveCnt];

            // The title is given a goal of 0, so a "g" token in a title shows 0. The content is
            // given the stage's real goal.
            titleLabel.text = MissionContents(missionDataInfo.missionTitle.Split('_'), 0);
            contentLabel.text = MissionContents(missionDataInfo.missionContent.Split('_'), missionData.goalCnt);

            missionCntLabel.text = new StringBuilder().Append(userMissionData.cnt).Append("/").Append(missionData.goalCnt).ToString();
            // Float division gives the fill: 3 of 10 is 0.3, and counts past the goal give values
            // above 1.
            missionSlider.value = (float)userMissionData.cnt / (float)missionData.goalCnt;

            rewardIconSprite.spriteName = missionData.rewardType.ToString();
            rewardIconSprite.MakePixelPerfect();
            rewardCntLabel.text = new StringBuilder("X").Append(missionData.rewardCnt).ToString();

            // A met goal moves the panel to the front of its siblings and enables the button.
            // Otherwise the button is disabled and greyed out.
            if (missionData.goalCnt <= userMissionData.cnt)
            {
                transform.SetAsFirstSibling();
                receiveButton.enabled = true;
                receiveButton.normalSprite = "main_button_on";
                receiveLabel.effectColor = CommonUtility.HexToColor("FF7900FF");
            }
            else
            {
                receiveButton.enabled = false;
                receiveButton.normalSprite = "main_button_off";
                receiveLabel.effectColor = CommonUtility.HexToColor("454545FF");
            }
        }

        /// <summary>
        /// Builds text from '_'-separated tokens. The first token is a localization key for a
        /// format string, and the rest fill its placeholders in order. A token containing "$" is
        /// localized after every "$" is removed, "g" becomes goalCnt, and any other token is used
        /// as written. For example, "key_$item_g" with a goal of 10 formats the "key" string with
        /// the localized "item" text and "10".
        /// </summary>
        string MissionContents(string[] missionKeyArray, int goalCnt)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string[] missionArguArray = new string[missionKeyArray.Length - 1];
            for (int i = 1; i < missionKeyArray.Length; i++)
            {
                if (missionKeyArray[i].Contains("$"))
                {
                    missionArguArray[i - 1] = NGUILocalization.GetValue(missionKeyArray[i].Replace("$", ""));
                }
                else
                {
                    if ("g".Equals(missionKeyArray[i]))
                    {
                        missionArguArray[i - 1] = goalCnt.ToString();
                    }
                    else
                    {
                        missionArguArray[i - 1] = missionKeyArray[i];
                    }
                }
            }
            Debug.Log("미션 데이터" + missionKeyArray[0]);

            stringBuilder.Append(string.Format(NGUILocalization.GetValue(missionKeyArray[0]), missionArguArray));

            return stringBuilder.ToString();
        }

        private void RequestMissionRewardReceiveToWebServer()
        {
            // The flag is raised before sending, so further clicks are ignored until the callback
            // lowers it.
            GameData.isCheckWebMessage = true;
            string url = "/mission/management";
            List<WebParameter> webParameters = new List<WebParameter>
            {
                new WebParameter("cmd", "req_receive_mission_reward"),
                new WebParameter("userId", GameData.userDataInfo.userData.id),
                new WebParameter("missionId", missionDataInfo.id)
            };
            StartCoroutine(WebManager.Instance.RequestToWebServer(url, webParameters, CallbackMissionRewardReceiveToWebServer));
        }

        private void CallbackMissionRewardReceiveToWebServer(string wwwStr)
        {
            // The flag is lowered first, on success and on failure alike, so the button can be
            // used again.
            GameData.isCheckWebMessage = false;
            Debug.Log(wwwStr);
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == 1)  //정상처리
            {
                WebResponseData webResponse = null;
                UserMissionData tempUserMissionData = null;
                RewardResourceData rewardResourceData = null;
                UserInventoryData userInventoryData = null;
                int tempInt = 0;
                int webResposneCount = webResult.responseData.Count;
                tempInt = 0;
                // Each response entry is decoded according to its type name. Unknown types are
                // skipped, and when a type repeats, the last entry wins.
                for (; tempInt < webResposneCount; ++tempInt)
                {
                    webResponse = webResult.responseData[tempInt];
                    switch (webResponse.type)
                    {
                        case "UserMissionData":
                            tempUserMissionData = JsonUtility.FromJson<UserMissionData>(webResponse.data);
                            break;
                        case "GetResourceData":
                            rewardResourceData = JsonUtility.FromJson<RewardResourceData>(webResponse.data);
                            break;
                        case "UserInventoryData":
                            userInventoryData = JsonUtility.FromJson<UserInventoryData>(webResponse.data);
                            break;
                    }
                }
                if (rewardResourceData != null)
                {
                    // Only gem rewards touch the cached resources. The gem count is replaced by
                    // the server's total, and the change is animated from the reward icon's
                    // position.
                    if (rewardResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = rewardResourceData.currentAmount;
                        Vector2 gemPos = rewardIconSprite.transform.position;
                        Debug.Log("획득한 보석수 : " + rewardResourceData.changeAmount);
                        TopMenuManager.Instance.GetResource(gemPos, "GEM", rewardResourceData.changeAmount);
                    }
                }
                if (userInventoryData != null)
                {
                    tempInt = -1;
                    // An inventory entry matches only when id, reward type and reward count all
                    // agree. A match takes the new count; anything else is appended as a new
                    // entry.
                    tempInt = GameData.userDataInfo.userInventoryDataList.FindIndex(tempData => tempData.id.Equals(userInventoryData.id) && tempData.rewardType == userInventoryData.rewardType && tempData.rewardCnt == userInventoryData.rewardCnt);

                    if (tempInt >= 0)
                    {
                        GameData.userDataInfo.userInventoryDataList[tempInt].cnt = userInventoryData.cnt;
                    }
                    else
                    {
                        GameData.userDataInfo.userInventoryDataList.Add(userInventoryData);
                    }
                }

                // The reply must include UserMissionData, because its fields are read here without
                // a null check.
                GameData.useMissionDataDictionary[tempUserMissionData.id] = tempUserMissionData;
                // The new receiveCnt is the index of the next stage. With 2 stages, a receiveCnt
                // of 1 shows the second stage, while 2 passes the panel to MissionManager.
                if (missionDataInfo.missionDataList.Count > tempUserMissionData.receiveCnt)
                {
                    Setting(missionDataInfo, tempUserMissionData);
                }
                else
                {
                    MissionManager.Instance.GetReward(this);
                }
            }
            else
            {
                string failMessage = "";
                // Codes 2 to 5 choose a message. Any other code opens the popup with an empty
                // message.
                switch (webResult.resultCode)
                {
                    case 2:
                        failMessage = NGUILocalization.GetValue("serverResponseError");
                        break;
                    case 3:
                    case 4:
                        failMessage = NGUILocalization.GetValue("serverRequestError");
                        break;
                    case 5:
                        failMessage = NGUILocalization.GetValue("ownedGemOverflow");
                        break;
                }
                GameObject popupGameObject = PopupManager.Instance.OpenPopup("ConfirmPopup");
                ConfirmPopupManager confirmPopupManager = popupGameObject.GetComponent<ConfirmPopupManager>();
                confirmPopupManager.ShowConfirmPopup(failMessage);
            }
        }
    }
}
