/*
 * Collects buffs used during play into a per-id tally, sends that tally to the web server's item
 * management endpoint, and copies the server's returned buff and gem figures into GameData.
 * AddBuffUseData adds to useBuffDataList. Either ProcessUseBuffData overload resets the retry
 * count and starts a request. The web callback then either applies the response, clears the tally
 * and runs the stored action, or sends again. A failing save goes out at most five times, after
 * which the stored action runs anyway and the tally is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class BuffDataManager : MonoBehaviour
    {
        private static BuffDataManager instance;
        /// <summary>
        /// Creates the manager on first access, on a new object kept across scene loads. Unity's
        /// null check also treats a destroyed instance as missing, so a fresh one is made.
        /// </summary>
        public static BuffDataManager Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject container = new GameObject();
                    container.name = "BuffDataManager";
                    DontDestroyOnLoad(container);
                    instance = container.AddComponent(typeof(BuffDataManager)) as BuffDataManager;

                    if (!instance)
                    {
                        Debug.Log("BuffDataManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        //사용한 버프 리스트
        public List<UserBuffData> useBuffDataList;
        /// <summary>
        /// Counts the sends made in the current save attempt and is checked against
        /// requestTryMaxCount.
        /// </summary>
        private int processUseBuffTryCount;
        private const int requestTryMaxCount = 5;

        /// <summary>
        /// Action run when the save ends, whether it succeeded or the retries ran out; the
        /// parameterless overload clears it.
        /// </summary>
        private Action callbackAction;

        private void Awake()
        {
            useBuffDataList = new List<UserBuffData>();
        }

        //버프 데이터 메니저 초기화
        public void ResetBuffDataManager()
        {
            if (!ReferenceEquals(useBuffDataList, null))
            {
                useBuffDataList.Clear();
            }
        }

        //사용한 버프 추가
        public void AddBuffUseData(string buffId, int buffCnt)
        {
            // Merges entries by id: AddBuffUseData("a", 2) followed by AddBuffUseData("a", 3)
            // leaves one entry for "a" with cnt 5. This relies on Awake having created the list,
            // which happens during AddComponent in Instance.
            UserBuffData userBuffData = useBuffDataList.Find(data => data.id == buffId);

            if (userBuffData != null)
            {
                userBuffData.cnt += buffCnt;
            }
            else
            {
                UserBuffData addBuffData = new UserBuffData();
                addBuffData.id = buffId;
                addBuffData.cnt = buffCnt;
                useBuffDataList.Add(addBuffData);
            }

        }

        //버프 리스트 값 DB 저장 요청
        public void ProcessUseBuffData()
        {
            processUseBuffTryCount = 0;
            // No action runs after this save, and with an empty tally no request is sent at all.
            callbackAction = null;

            if (useBuffDataList.Count > 0)
            {
                RequestProcessUseBuffToWebServer();
            }
        }

        //전장 시작 시 버프 사용을 예외처리 할 경우 (전장에 진입해도 버프가 바로 사용되지 않도록)
        public void ProcessUseBuffData(List<UserBuffData> useBuffData, Action action)
        {
            processUseBuffTryCount = 0;
            // The manager now holds the caller's list itself, so later AddBuffUseData calls and
            // the Clear after a successful save both act on the caller's list.
            useBuffDataList = useBuffData;
            callbackAction = action;

            if (useBuffData.Count > 0)
            {
                RequestProcessUseBuffToWebServer();
            }
            else if (useBuffData.Count <= 0)
            {
                // With nothing to report the action runs at once, so the caller carries on exactly
                // as it would after a save.
                callbackAction?.Invoke();
            }
        }

        //사용한 버프 리스트 값 DB 저장 요청
        private void RequestProcessUseBuffToWebServer()
        {
            // Trace: the count starts at 0 and a send happens at 0, 1, 2, 3 and 4. After the fifth
            // failure it is 5, so the else branch resets it and runs the action without clearing
            // the tally.
            if (processUseBuffTryCount < requestTryMaxCount)
            {
                processUseBuffTryCount++;

                string url = "/inventory/itemManagement";

                List<WebParameter> whdp = new List<WebParameter>();
                whdp.Add(new WebParameter("cmd", "req_process_use_item"));
                whdp.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                // Sends the whole accumulated tally, not only what was added since the previous
                // call.
                whdp.Add(new WebParameter("useBuffItemData", JsonHelper.ToJson<UserBuffData>(useBuffDataList)));

                StartCoroutine(WebManager.Instance.RequestToWebServer(url, whdp, CallbackProcessUseBuffToWebServer));
            }
            else
            {
                processUseBuffTryCount = 0;
                callbackAction?.Invoke();
            }
        }

        //사용한 버프 리스트 DB 저장 요청 결과
        private void CallbackProcessUseBuffToWebServer(string wwwStr)
        {
            // Each responseData entry is matched by its type string. Unknown types are skipped,
            // and if a type appears twice the last one parsed is kept.
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);
            if (webResult.resultCode == 1)
            {
                //데이터 세팅
                List<UserBuffData> userBuffData = null;
                RewardResourceData useResourceData = null;
                WebResponseData webResponseData = null;

                int i = 0;
                int count = webResult.responseData.Count;

                for (i = 0; i < count; i++)
                {
                    webResponseData = webResult.responseData[i];
                    switch (webResponseData.type)
                    {
                        case "UserBuffData":
                            userBuffData = JsonHelper.FromJson<UserBuffData>(webResponseData.data);
                            break;

                        case "UseResourceData":
                            useResourceData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                            break;
                    }
                }

                //버프 정보 변경
                if (!ReferenceEquals(userBuffData, null))
                {
                    UserBuffData tempUserBuffData = null;
                    int index = 0;

                    count = userBuffData.Count;

                    for (i = 0; i < count; i++)
                    {
                        tempUserBuffData = userBuffData[i];

                        // A server entry replaces the local entry with the same id as a whole
                        // object, and ids not yet in the user's list are appended.
                        index = GameData.userDataInfo.userBuffDataList.FindIndex(tempData => tempData.id.Equals(tempUserBuffData.id));

                        if (index >= 0)
                        {
                            //기존 버프 정보 변경
                            GameData.userDataInfo.userBuffDataList[index] = tempUserBuffData;
                        }
                        else
                        {
                            //버프 신규 구입시 (정보 없을 경우)
                            GameData.userDataInfo.userBuffDataList.Add(tempUserBuffData);
                        }
                    }
                }

                //재화 정보 변경 (현재 버프 사용에 재화가 들어가지 않음)
                if (!ReferenceEquals(useResourceData, null))
                {
                    // Only a gem result is applied, as an absolute currentAmount rather than a
                    // difference; other resource types are ignored.
                    if (useResourceData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = useResourceData.currentAmount;
                    }
                }

                // Saved: a later send (the battle's exit) must not report the same buffs again.
                useBuffDataList.Clear();
                callbackAction?.Invoke();
            }
            else
            {
                //저장 실패시 다시 요청
                RequestProcessUseBuffToWebServer();
            }

        }
    }
}
