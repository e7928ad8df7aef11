/*
 * Runs the event popup's tabs and its daily attendance list. Each time the popup is enabled it
 * sends three requests: claim today's reward, fetch the reward list, and fetch the time until the
 * next reward. Each request counts its attempts and is resent on retryable result codes, at most
 * five times, then its counter resets. Start wires the close and tab buttons, shows the remembered
 * tab, and builds one row per event entry from GameData. The claim reply updates gems, inventory,
 * the claimed day's flag and row check, and sends a visit mission message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Renvanex
{
    public class EventPopupManager : MonoBehaviour
    {
        /// <summary>
        /// Paired with contentsList by index: tab n shows contentsList[n], so that list needs at
        /// least as many entries.
        /// </summary>
        public List<TabButton> tabButtonList = new List<TabButton>();
        public List<GameObject> contentsList = new List<GameObject>();

        private static EventPopupManager instance;
        public static EventPopupManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(EventPopupManager)) as EventPopupManager;

                    if (!instance)
                    {
                        Debug.Log("EventPopupManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        public UIButton closeButton;

        /// <summary>
        /// Static, so the last chosen tab is shown again when the popup is opened later.
        /// </summary>
        private static int selectTabIndex = 0;
        private TabButton selectTabButton;

        public UILabel remainingTimeLabel;
        public Transform dailyingAttendanceListParent;
        public GameObject dailyingAttendanceEventObejct;
        public UIButton shortcutsButton;

        /// <summary>
        /// Attempt counters, one per request, each capped at five sends before it resets.
        /// </summary>
        private int rewardReceiveTryCount;
        private int rewardDataTryCount;
        private int nextTimeTryCount;

        private void OnEnable()
        {
            RequestDailyRewardReceiveToWebServer();
            RequestDailyRewardDataToWebServer();
            RequestNextDailyRewardTimeToWebServer();
        }

        private void Start()
        {
            closeButton.onClick.Add(new EventDelegate(() =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                PopupManager.Instance.ClosePopup();
            }));

            for (int index = 0; index < tabButtonList.Count; index++)
            {
                // Copied per iteration so each click lambda keeps its own tab index rather than
                // the shared loop variable.
                int menuIndex = index;

                tabButtonList[index].GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                 {
                     // Clicking the tab that is already selected does nothing.
                     if (selectTabButton != tabButtonList[menuIndex])
                     {
                         if (SoundManager.Instance != null)
                         {
                             SoundManager.Instance.EffectSoundPlay("Button");
                         }

                         contentsList[selectTabIndex].SetActive(false);
                         contentsList[menuIndex].SetActive(true);
                         selectTabIndex = menuIndex;
                         SettingTab(tabButtonList[menuIndex]);
                     }
                 }));

                // Every content is hidden first and only the remembered tab's content is shown.
                contentsList[index].SetActive(false);

                if (index == selectTabIndex)
                {
                    contentsList[index].SetActive(true);
                    SettingTab(tabButtonList[index]);
                }
            }

            // Rows are built from whatever GameData holds when Start runs; userDailyingDataList
            // needs at least as many entries as the event list, and day numbers start at 1.
            for (int index = 0; index < GameData.dailyingAttendanceEventDataList.Count; index++)
            {
                Transform listTransform = Instantiate<GameObject>(dailyingAttendanceEventObejct).transform;
                listTransform.SetParent(dailyingAttendanceListParent);
                // SetParent keeps the world scale by default, so the local scale is set back to 1
                // under the new parent.
                listTransform.localScale = new Vector3(1f, 1f, 1f);
                listTransform.GetComponent<DailyingAttendancePanel>().Setting(index + 1, GameData.dailyingAttendanceEventDataList[index], GameData.userDataInfo.userDailyingDataList[index].rewardCheck);
            }
        }

        /// <summary>
        /// The previous tab goes back to the off sprite at 200x75 with a grey outline; the new one
        /// gets the on sprite, 220x80 and its own outline color.
        /// </summary>
        private void SettingTab(TabButton tabButton)
        {
            if (selectTabButton != null)
            {
                selectTabButton.buttonSprite.spriteName = "main_button_off";
                selectTabButton.buttonSprite.SetDimensions(200, 75);
                selectTabButton.buttonLabel.effectColor = new Color(0.272f, 0.272f, 0.272f, 1f);
            }

            tabButton.buttonSprite.spriteName = "main_button_on";
            tabButton.buttonSprite.SetDimensions(220, 80);
            tabButton.buttonLabel.effectColor = new Color(0.574f, 0.262f, 0f, 1f);

            selectTabButton = tabButton;
        }

        /// <summary>
        /// Writes the label once with the passed value, since the post-decrement hands over the
        /// original, then waits one second.
        /// </summary>
        IEnumerator TemainingTime(int timeValue)
        {
            remainingTimeLabel.text = CommonUtility.RemainingTime(timeValue--, NGUILocalization.GetValue("remain"));
            yield return new WaitForSeconds(1f);
        }

        #region 데일리 출석

        /// <summary>
        /// Example: if every reply asks for a retry, five requests go out and the sixth call only
        /// resets the counter to 0 without sending.
        /// </summary>
        private void RequestDailyRewardReceiveToWebServer()
        {
            if (rewardReceiveTryCount < 5)
            {
                rewardReceiveTryCount++;

                string url = "/daily/reward";
                List<WebParameter> paraList = new List<WebParameter>();
                paraList.Add(new WebParameter("cmd", "req_reward_receive"));
                paraList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, paraList, CallbackDailyRewardReceiveToWebServer));
            }
            else
            {
                rewardReceiveTryCount = 0;
            }
        }

        /// <summary>
        /// Codes 1 and 4 both apply the reply's resource and inventory data; only code 1 marks the
        /// day claimed and sends the mission message.
        /// </summary>
        private void CallbackDailyRewardReceiveToWebServer(string wwwStr)
        {
            WebResult w = JsonUtility.FromJson<WebResult>(wwwStr);
            if (w.resultCode == 1 || w.resultCode == 4)
            {
                RemainingTimeData rt = null;
                RewardResourceData r = null;
                UserInventoryData itemData = null;

                int i = 0;
                int endPoint = w.responseData.Count;
                WebResponseData wr;

                // Entries are picked by their type string; unknown types are ignored and a later
                // entry of the same type replaces an earlier one.
                for (i = 0; i < endPoint; i++)
                {
                    wr = w.responseData[i];
                    switch (wr.type)
                    {
                        case "RemainingTimeData":
                            rt = JsonUtility.FromJson<RemainingTimeData>(wr.data);
                            break;
                        case "GetResourceData":
                            r = JsonUtility.FromJson<RewardResourceData>(wr.data);
                            break;
                        case "UserInventoryData":
                            itemData = JsonUtility.FromJson<UserInventoryData>(wr.data);
                            break;
                    }
                }

                if (r != null)
                {
                    // Only gems are updated, and the server's current amount replaces the local
                    // value rather than being added to it.
                    if (r.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = r.currentAmount;
                    }
                }

                if (itemData != null)
                {
                    i = GameData.userDataInfo.userInventoryDataList.FindIndex(delegate (UserInventoryData tempData)
                    {
                        return tempData.id.Equals(itemData.id) && tempData.rewardType == itemData.rewardType && tempData.rewardCnt == itemData.rewardCnt;
                    });

                    // An entry matches on id, reward type and reward count together. New items are
                    // added, and for a known entry the count is replaced with the server total, not
                    // added to it.
                    if (i < 0)
                    {
                        GameData.userDataInfo.userInventoryDataList.Add(itemData);
                    }
                    else
                    {
                        GameData.userDataInfo.userInventoryDataList[i].cnt = itemData.cnt;
                    }
                }

                if (w.resultCode == 1)
                {
                    // A code-1 reply must carry a RemainingTimeData entry, since rt is read here,
                    // and the user's list must hold a day with that index.
                    i = GameData.userDataInfo.userDailyingDataList.FindIndex(delegate (UserDailyingData tempData)
                    {
                        return tempData.index == rt.index;
                    });
                    GameData.userDataInfo.userDailyingDataList[i].rewardCheck = true;
                    // The rows were drawn in Start, before this reply; the claimed day's row gets
                    // its check here.
                    dailyingAttendanceListParent.GetChild(i).GetComponent<DailyingAttendancePanel>().checkImageObject.SetActive(true);

                    // 일일 출석 미션
                    List<MissionMessageData> messageList = new List<MissionMessageData>();
                    messageList.Add(new MissionMessageData("m_a_visit", 1));
                    // Reports one visit to the mission system.
                    MissionDataManager.Instance.MissionDataMessage(messageList, null);
                }

                rewardReceiveTryCount = 0;
            }
            else if (w.resultCode == 2 || w.resultCode == 3)
            {
                // Codes 2 and 3 resend through the capped request; any other code ends with no
                // retry.
                RequestDailyRewardReceiveToWebServer();
            }
        }

        private void RequestDailyRewardDataToWebServer()
        {
            if (rewardDataTryCount < 5)
            {
                rewardDataTryCount++;

                string url = "/daily/rewardList";
                List<WebParameter> paraList = new List<WebParameter>();
                paraList.Add(new WebParameter("cmd", "req_reward_list_data"));
                paraList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, paraList, CallbackDailyRewardDataToWebServer));
            }
            else
            {
                rewardDataTryCount = 0;
            }
        }

        /// <summary>
        /// Only the first response entry is read, and the list is replaced only when that entry has
        /// the expected type.
        /// </summary>
        private void CallbackDailyRewardDataToWebServer(string wwwStr)
        {
            WebResult w = JsonUtility.FromJson<WebResult>(wwwStr);
            if (w.resultCode == 1)
            {
                // 데이터 갱신
                WebResponseData wr = w.responseData[0];
                if (wr.type.Equals("DailyingAttendanceEventData"))
                {
                    List<DailyingAttendanceEventData> dailyList = JsonHelper.FromJson<DailyingAttendanceEventData>(wr.data);
                    // Clear empties the old list object before the new one is assigned, so any
                    // other holder of the old reference also sees it empty.
                    GameData.dailyingAttendanceEventDataList.Clear();
                    GameData.dailyingAttendanceEventDataList = dailyList;
                }

                rewardDataTryCount = 0;
            }
            else if (w.resultCode == 2 || w.resultCode == 3)
            {
                RequestDailyRewardDataToWebServer();
            }
        }

        /// <summary>
        /// Uses the same endpoint as the reward claim, with a different command.
        /// </summary>
        private void RequestNextDailyRewardTimeToWebServer()
        {
            if (nextTimeTryCount < 5)
            {
                nextTimeTryCount++;

                string url = "/daily/reward";
                List<WebParameter> paraList = new List<WebParameter>();
                paraList.Add(new WebParameter("cmd", "req_next_reward_time"));
                paraList.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                StartCoroutine(WebManager.Instance.RequestToWebServer(url, paraList, CallbackNextDailyRewardTimeToWebServer));
            }
            else
            {
                nextTimeTryCount = 0;
            }
        }

        /// <summary>
        /// Unlike the other two callbacks, every code other than 1 resends, still bounded by
        /// nextTimeTryCount.
        /// </summary>
        private void CallbackNextDailyRewardTimeToWebServer(string wwwStr)
        {
            WebResult w = JsonUtility.FromJson<WebResult>(wwwStr);
            if (w.resultCode == 1)
            {
                RemainingTimeData rt = null;
                WebResponseData wr = w.responseData[0];
                if (wr.type.Equals("RemainingTimeData"))
                {
                    rt = JsonUtility.FromJson<RemainingTimeData>(wr.data);
                    Debug.Log("NextDailyRewardTime > " + rt.timeValue);
                    StartCoroutine(TemainingTime(rt.timeValue));
                }

                nextTimeTryCount = 0;
            }
            else
            {
                RequestNextDailyRewardTimeToWebServer();
            }
        }
        #endregion

    }
}
