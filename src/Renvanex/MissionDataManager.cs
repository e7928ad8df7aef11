/*
 * Sends mission progress changes to the web server and folds the server's saved counts back into
 * GameData.useMissionDataDictionary. MissionDataMessage turns each change into an absolute
 * currentValue, records it in pendingMissionValues while replies are outstanding, and starts the
 * request. The callback counts replies down, clears the pending values once none remain, and on
 * success updates the dictionary and runs the stored action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class MissionDataManager : MonoBehaviour
    {
        private static MissionDataManager instance;
        public static MissionDataManager Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject container = new GameObject();
                    container.name = "MissionDataManager";
                    DontDestroyOnLoad(container);
                    instance = container.AddComponent(typeof(MissionDataManager)) as MissionDataManager;

                    if (!instance)
                    {
                        Debug.Log("MissionDataManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Each MissionDataMessage call replaces this action, so with several requests in flight
        /// every successful reply runs the latest caller's action.
        /// </summary>
        private Action callBackAction;
        // Last currentValue sent per mission while replies are still outstanding.
        private Dictionary<string, int> pendingMissionValues = new Dictionary<string, int>();
        /// <summary>
        /// Number of requests sent and not yet answered; pending values are dropped only when this
        /// returns to zero.
        /// </summary>
        private int pendingRequestCount;
        //업적 효과 먹은 메세지 보내기
        public void MissionDataMessage(List<MissionMessageData> missionDatas, Action action)
        {
            int missionCount = 0;
            int missionDataCount = missionDatas.Count;
            int missionIndex = 0;

            //콜백 액션 저장
            callBackAction = action;

            for (missionCount = 0; missionCount < missionDataCount; missionCount++)
            {
                missionIndex = 0;
                if (GameData.useMissionDataDictionary.ContainsKey(missionDatas[missionCount].missionId))
                {
                    missionIndex = GameData.useMissionDataDictionary[missionDatas[missionCount].missionId].cnt;
                }
                // A pending value takes priority over the stored count. With a stored cnt of 3, a
                // change of 2 sends 5, and a change of 1 sent before that reply arrives sends 6
                // rather than 4.
                if (pendingMissionValues.ContainsKey(missionDatas[missionCount].missionId))
                {
                    missionIndex = pendingMissionValues[missionDatas[missionCount].missionId];
                }
                missionIndex += missionDatas[missionCount].changeValue;
                pendingMissionValues[missionDatas[missionCount].missionId] = missionIndex;

                MissionMessageData missionMessageData = missionDatas[missionCount];
                missionMessageData.currentValue = missionIndex;

                // Written back so the list serialized below carries currentValue; this changes the
                // caller's list in place.
                missionDatas[missionCount] = missionMessageData;
            }

            string url = "/mission/management";

            List<WebParameter> whdp = new List<WebParameter>();
            whdp.Add(new WebParameter("cmd", "req_save_mission_progress"));
            whdp.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
            whdp.Add(new WebParameter("missionProgressData", JsonHelper.ToJson<MissionMessageData>(missionDatas)));
            
            pendingRequestCount++;
            StartCoroutine(WebManager.Instance.RequestToWebServer(url, whdp, CallbackSaveMissionProgressToWebServer));
        }

        public void CallbackSaveMissionProgressToWebServer(string wwwStr)
        {
            // Counted down before the result is checked, so a failed reply also releases pending
            // values. On failure there is no retry and the action does not run.
            pendingRequestCount--;
            if (pendingRequestCount <= 0)
            {
                pendingRequestCount = 0;
                pendingMissionValues.Clear();
            }

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == 1)
            {
                //유저 미션 데이터 세팅
                List<UserMissionData> userMissionDatas = JsonHelper.FromJson<UserMissionData>(webResult.responseData[0].data);
                UserMissionData userMissionData = null;
                int checkCount = 0;
                int missionDataCount = userMissionDatas.Count;

                //넣어주기
                for (checkCount = 0; checkCount < missionDataCount; checkCount++)
                {
                    userMissionData = userMissionDatas[checkCount];

                    //미션쪽에 딕셔너리 변경 처리
                    if (GameData.useMissionDataDictionary.ContainsKey(userMissionData.id))
                    {
                        // Existing entries take only the new cnt; ids not yet known are added as
                        // the server's object.
                        GameData.useMissionDataDictionary[userMissionData.id].cnt = userMissionData.cnt;
                    }
                    else
                    {
                        GameData.useMissionDataDictionary.Add(userMissionData.id, userMissionData);
                    }
                }

                //미션 다 보내고 호출
                if (callBackAction != null)
                {
                    callBackAction();
                }
            }
        }

    }
}
