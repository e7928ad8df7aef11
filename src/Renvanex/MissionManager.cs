/*
 * Drives the mission screen. It lays out one MissionPanel for each mission group that still has
 * rewards to claim, split across the daily, regular and achievement tables, and it syncs the
 * player's mission records with the web server. Enabling the object asks the server to reset daily
 * missions. A success reply merges the returned user mission records into
 * GameData.useMissionDataDictionary and redraws through SettingMissionPanel, the method Start also
 * calls. Panels are pooled in missionPanelList and moved between tables rather than destroyed.
 * GetReward is called from outside to fade out a claimed panel, and each server request stops
 * after five attempts in a row, then resets its counter.
 */
namespace Renvanex
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// 임무 매니져
    /// </summary>
    public class MissionManager : MonoBehaviour
    {
        /// <summary>
        /// 인스턴스
        /// </summary>
        private static MissionManager instance;

        /// <summary>
        /// 인스턴스 속성값
        /// </summary>
        public static MissionManager Instance
        {
            get
            {
                // Lazy scene lookup; Unity's bool check also treats a destroyed instance as
                // missing, and null is returned when none exists.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(MissionManager)) as MissionManager;
                    if (!instance)
                    {
                        UnityEngine.Debug.Log("MailPopupManager 찾을 수 없음");
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 미션 패널 리스트
        /// </summary>
        private List<MissionPanel> missionPanelList = new List<MissionPanel>();

        /// <summary>
        /// 뒤로가기 버튼
        /// </summary>
        public UIButton backButton;

        /// <summary>
        /// 미션 패널 프리팹
        /// </summary>
        public GameObject missionPanelPrefab;

        /// <summary>
        /// 일일 미션 테이블
        /// </summary>
        public UITable dailyMissionTable;

        /// <summary>
        /// 미션 테이블
        /// </summary>
        public UITable missionTable;

        /// <summary>
        /// 달성도 테이블
        /// </summary>
        public UITable achievementTable;

        /// <summary>
        /// 데일리 임무 리셋 날짜
        /// </summary>
        private string dailyMissionResetDateStr;

        /// <summary>
        /// 데일리 임무 리셋 시도 횟수
        /// </summary>
        private int resetDailyMissionTryCount = 0;

        /// <summary>
        /// 임무 진행도 데이터 시도 횟수
        /// </summary>
        private int missionProgressDataTryCount = 0;

        /// <summary>
        /// 요청 맥스
        /// </summary>
        private const int requestMax = 5;

        /// <summary>
        /// Start is called before the first frame update
        /// </summary>
        private void Start()
        {
            // Makes sure the top menu bar is active on this screen.
            TopMenuManager.Instance.gameObject.SetActive(true);

            //// 뒤로가기 버튼
            this.backButton.onClick.Add(new EventDelegate(() =>
            {
                ////Sound Effect
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.EffectSoundPlay("Button");
                }

                // The back button loads the Lobby scene through the scene loader.
                SceneLoadManager.Instance.ChangeScene("Lobby", SceneLoadManager.SCENE_TYPE.NORMAL);
            }));

            // Start builds the panels from whatever mission data is cached; the reset reply
            // redraws them later.
            this.SettingMissionPanel();
        }

        /// <summary>
        /// Draws one panel per group still to claim; runs again once the daily reset reply lands.
        /// </summary>
        private void SettingMissionPanel()
        {
            // Counts the panels used so far; it is both the pool index for the next group and,
            // after the loop, the first panel to hide.
            int tempActivationMissionIndex = 0;

            for (int i = 0; i < GameData.missionDataInfoList.Count; i++)
            {
                // Groups with no missions are skipped and get no panel.
                if (GameData.missionDataInfoList[i].missionDataList.Count == 0)
                {
                    continue;
                }

                UserMissionData tempUserMissionDate;

                //// 유저 미션 데이터 검증
                if (GameData.useMissionDataDictionary.ContainsKey(GameData.missionDataInfoList[i].id))
                {
                    // The user's progress record for this group is looked up by the group id.
                    tempUserMissionDate = GameData.useMissionDataDictionary[GameData.missionDataInfoList[i].id];
                }
                else
                {
                    ////최초 진입
                    tempUserMissionDate = new UserMissionData(GameData.missionDataInfoList[i].id, 0, 0);
                    // A group seen for the first time gets a zeroed record, which is stored so
                    // later draws and server merges find it.
                    tempUserMissionDate.cnt = 0;
                    GameData.useMissionDataDictionary.Add(GameData.missionDataInfoList[i].id, tempUserMissionDate);
                }

                //// 모두 수령했다면 건너뛰기.
                if (tempUserMissionDate.receiveCnt >= GameData.missionDataInfoList[i].missionDataList.Count)
                {
                    // A group is skipped once every mission in it has been received; a group of 3
                    // missions with receiveCnt 3 gets no panel.
                    continue;
                }

                // When the pool is too short, a new panel is created directly under the table that
                // matches the group's type.
                if (this.missionPanelList.Count <= tempActivationMissionIndex)
                {
                    switch (GameData.missionDataInfoList[i].missionType)
                    {
                        case MISSION_TYPE.DAILY_MISSION:
                            this.missionPanelList.Add(NGUITools.AddChild(this.dailyMissionTable.gameObject, this.missionPanelPrefab).GetComponent<MissionPanel>());
                            break;

                        case MISSION_TYPE.MISSION:
                            this.missionPanelList.Add(NGUITools.AddChild(this.missionTable.gameObject, this.missionPanelPrefab).GetComponent<MissionPanel>());
                            break;

                        case MISSION_TYPE.ACHIEVEMENTS:
                            this.missionPanelList.Add(NGUITools.AddChild(this.achievementTable.gameObject, this.missionPanelPrefab).GetComponent<MissionPanel>());
                            break;
                    }
                }
                else
                {
                    // A pooled panel may have served a different type last time, so it is
                    // reactivated and moved under the matching table.
                    this.missionPanelList[tempActivationMissionIndex].gameObject.SetActive(true);

                    switch (GameData.missionDataInfoList[i].missionType)
                    {
                        case MISSION_TYPE.DAILY_MISSION:
                            this.missionPanelList[tempActivationMissionIndex].transform.SetParent(this.dailyMissionTable.transform);
                            break;

                        case MISSION_TYPE.MISSION:
                            this.missionPanelList[tempActivationMissionIndex].transform.SetParent(this.missionTable.transform);
                            break;

                        case MISSION_TYPE.ACHIEVEMENTS:
                            this.missionPanelList[tempActivationMissionIndex].transform.SetParent(this.achievementTable.transform);
                            break;
                    }
                }

                // The panel receives both the group definition and the user's progress record for
                // it.
                this.missionPanelList[tempActivationMissionIndex].Setting(GameData.missionDataInfoList[i], tempUserMissionDate);
                tempActivationMissionIndex++;
            }

            // Pooled panels beyond those used are hidden; with 6 pooled and 4 drawn, panels 4 and
            // 5 are hidden.
            for (int i = tempActivationMissionIndex; i < this.missionPanelList.Count; i++)
            {
                this.missionPanelList[i].gameObject.SetActive(false);
            }

            // All three tables are laid out again, since panels may have moved between them.
            this.dailyMissionTable.Reposition();
            this.missionTable.Reposition();
            this.achievementTable.Reposition();
        }

        /// <summary>
        /// This function is called when the object becomes enabled and active.
        /// </summary>
        private void OnEnable()
        {
            // Runs on enable, before Start on the first activation; the panels built in Start are
            // drawn again when the reset reply arrives.
            this.RequestResetDailyMissionToWebServer();
        }

        /// <summary>
        /// 패널 닫기 코루틴
        /// </summary>
        /// <param name="missionPanel">미션패널</param>
        /// <returns>코루틴 리턴 값</returns>
        private IEnumerator ClosePanel(MissionPanel missionPanel)
        {
            // The fade starts and the button is disabled at once, so the reward cannot be claimed
            // twice during the one-second wait.
            missionPanel.tweenAlpha.PlayForward();
            missionPanel.receiveButton.isEnabled = false;

            yield return new WaitForSeconds(1.0f);

            // The button is enabled again before hiding, so the pooled panel works when it is
            // reused.
            missionPanel.receiveButton.isEnabled = true;
            missionPanel.gameObject.SetActive(false);

            // Only the table that holds this panel's type is laid out again.
            switch (missionPanel.missionDataInfo.missionType)
            {
                case MISSION_TYPE.ACHIEVEMENTS:
                    this.achievementTable.Reposition();
                    break;

                case MISSION_TYPE.DAILY_MISSION:
                    this.dailyMissionTable.Reposition();
                    break;

                case MISSION_TYPE.MISSION:
                    this.missionTable.Reposition();
                    break;
            }
        }

        /// <summary>
        /// 보상 받기
        /// </summary>
        /// <param name="missionPanel">MissionPanel</param>
        public void GetReward(MissionPanel missionPanel)
        {
            // Runs the fade as a coroutine on this manager.
            this.StartCoroutine(this.ClosePanel(missionPanel));
        }

        #region 요청 및 콜백

        /// <summary>
        /// 데일리 미션 리셋 요청
        /// </summary>
        private void RequestResetDailyMissionToWebServer()
        {
            // At most requestMax (5) attempts in a row; after that the counter resets and nothing
            // is sent.
            if (this.resetDailyMissionTryCount < requestMax)
            {
                this.resetDailyMissionTryCount++;

                string apiStr = "/mission/management";

                List<WebParameter> webParameters = new List<WebParameter>();
                webParameters.Add(new WebParameter("cmd", "req_reset_daily_mission"));
                // Only the user id is sent with this request.
                webParameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));

                this.StartCoroutine(WebManager.Instance.RequestToWebServer(apiStr, webParameters, this.CallbackResetDailyMissionToWebServer));
            }
            else
            {
                ////요청 가능 횟수 초기화
                this.resetDailyMissionTryCount = 0;
            }
        }

        /// <summary>
        /// 데일리 미션 리셋 응답
        /// </summary>
        /// <param name="wwwStr">wwwStr</param>
        private void CallbackResetDailyMissionToWebServer(string wwwStr)
        {
            UnityEngine.Debug.Log(wwwStr);

            // The reply is a WebResult envelope with type-tagged JSON entries.
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            ////정상
            if (webResult.resultCode == 1)
            {
                WebResponseData responseData = null;
                List<UserMissionData> loadUserMissionDataList = null;

                int i = 0;
                // Entries are picked out by type name. The reset date is kept as the raw string
                // and is not parsed here.
                for (i = 0; i < webResult.responseData.Count; i++)
                {
                    responseData = webResult.responseData[i];

                    switch (responseData.type)
                    {
                        case "UserMissionData":
                            loadUserMissionDataList = JsonHelper.FromJson<UserMissionData>(responseData.data);
                            break;

                        case "DailyMissionResetDate":
                            this.dailyMissionResetDateStr = responseData.data;
                            break;
                    }
                }

                UserMissionData tempUserMissionData = null;
                // Each returned record replaces the stored one with the same id or is added if
                // new; null entries are skipped.
                for (i = 0; i < loadUserMissionDataList.Count; i++)
                {
                    tempUserMissionData = loadUserMissionDataList[i];
                    if (tempUserMissionData != null)
                    {
                        if (GameData.useMissionDataDictionary.ContainsKey(tempUserMissionData.id))
                        {
                            GameData.useMissionDataDictionary[tempUserMissionData.id] = tempUserMissionData;
                        }
                        else
                        {
                            GameData.useMissionDataDictionary.Add(tempUserMissionData.id, tempUserMissionData);
                        }
                    }
                }

                // The panels are redrawn so groups whose progress changed show up to date.
                this.SettingMissionPanel();
                // A successful reset restores the full attempt budget.
                this.resetDailyMissionTryCount = 0;
            }
            else if (webResult.resultCode == 4)
            {
                //// 이미 리셋함
                this.resetDailyMissionTryCount = 0;
            }
            else
            {
                //// 재요청 시도
                this.RequestResetDailyMissionToWebServer();
            }
        }

        /// <summary>
        /// 미션 진행도 데이터 요청
        /// </summary>
        private void RequestUserMissionProgressDataToWebServer()
        {
            // Same capped-retry scheme as the daily reset request, with its own counter.
            if (this.missionProgressDataTryCount < requestMax)
            {
                this.missionProgressDataTryCount++;

                string apiStr = "/mission/data";

                List<WebParameter> webParameters = new List<WebParameter>();
                webParameters.Add(new WebParameter("cmd", "req_current_mission_progress_all"));
                webParameters.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));

                this.StartCoroutine(WebManager.Instance.RequestToWebServer(apiStr, webParameters, this.CallbackUserMissionProgressDataToWebServer));
            }
            else
            {
                ////시도 횟수 초기화
                this.missionProgressDataTryCount = 0;
            }
        }

        /// <summary>
        /// 미션 진행도 데이터 콜백
        /// </summary>
        /// <param name="wwwStr">wwwStr</param>
        private void CallbackUserMissionProgressDataToWebServer(string wwwStr)
        {
            UnityEngine.Debug.Log(wwwStr);

            // Only UserMissionData entries in the reply are used.
            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            ////정상
            if (webResult.resultCode == 1)
            {
                WebResponseData responseData = null;
                List<UserMissionData> loadUserMissionDataList = null;

                int i = 0;
                for (i = 0; i < webResult.responseData.Count; i++)
                {
                    responseData = webResult.responseData[i];

                    switch (responseData.type)
                    {
                        case "UserMissionData":
                            loadUserMissionDataList = JsonHelper.FromJson<UserMissionData>(responseData.data);
                            break;
                    }
                }

                UserMissionData tempUserMissionData = null;
                // Records are merged into the shared dictionary the same way as in the reset
                // reply, but no panels are redrawn here.
                for (i = 0; i < loadUserMissionDataList.Count; i++)
                {
                    tempUserMissionData = loadUserMissionDataList[i];
                    if (tempUserMissionData != null)
                    {
                        if (GameData.useMissionDataDictionary.ContainsKey(tempUserMissionData.id))
                        {
                            GameData.useMissionDataDictionary[tempUserMissionData.id] = tempUserMissionData;
                        }
                        else
                        {
                            GameData.useMissionDataDictionary.Add(tempUserMissionData.id, tempUserMissionData);
                        }
                    }
                }

                // A success resets the attempt counter; any other result code retries.
                this.missionProgressDataTryCount = 0;
            }
            else
            {
                //// 재요청 시도
                this.RequestUserMissionProgressDataToWebServer();
            }
        }

        #endregion
    }
}
