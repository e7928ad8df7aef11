/*
 * Sends battle progress to the web server and applies its replies to the game data. Mission
 * progress deltas are added up per mission id until SendData flushes them. Single or list sends
 * are also accepted directly. Before each post, every delta is turned into a new running count
 * using the locally cached count. A won stage is reported to the stage-clear endpoint, and a
 * failed reply sends it again. The reply updates cleared stages, coins, level, experience and
 * inventory, then opens the result UI.
 */
using LitJson;
using Newtonsoft.Json;
using Renvanex;
using System.Collections.Generic;
using UnityEngine;
using static DB_Mission;
using static DB_Skill;
using static DB_Unit;
using static DB_Upgrade;

[System.Serializable]
public struct MissionMessageData
{
    public string missionId;
    /// <summary>
    /// changeValue is the delta. currentValue stays 0 until MissionDataMessage works out the new
    /// total.
    /// </summary>
    public int changeValue;
    public int currentValue;

    public MissionMessageData(string missionId, int changeValue)
    {
        this.missionId = missionId;
        this.changeValue = changeValue;
        this.currentValue = 0;
    }
}

public class BattleDataMessage : Singleton<BattleDataMessage>
{
    /// <summary>
    /// Shared scratch list. SendData and the single-item overload both clear and refill it, so each
    /// call replaces what was there.
    /// </summary>
    List<MissionMessageData> missionDatas = new List<MissionMessageData>();
    /// <summary>
    /// Running deltas keyed by mission id, held until SendData flushes them.
    /// </summary>
    Dictionary<string, int> missionChangeData = new Dictionary<string, int>();

    /// <summary>
    /// Counts stage-clear requests for the current result and is reset on success or after the
    /// third attempt.
    /// </summary>
    int stageClearResultTryCount;

    void SendData()
    {
        // missionChangeData is cleared once its totals are copied, so each send carries only new deltas.
        missionDatas.Clear();

        foreach (string missionId in missionChangeData.Keys)
        {
            missionDatas.Add(new MissionMessageData(missionId, missionChangeData[missionId]));
        }

        missionChangeData.Clear();

        MissionDataMessage(missionDatas);
    }

    void AddData(string missionId, int changeValue)
    {
        // Repeated adds for one id are summed, so adding 2 and then 3 leaves a pending delta of 5.
        if (missionChangeData.ContainsKey(missionId))
        {
            missionChangeData[missionId] += changeValue;
        }
        else
        {
            missionChangeData.Add(missionId, changeValue);
        }
    }

    //미션 수행 처리 계산
    void MissionDataMessage(MissionMessageData missionData)
    {
        missionDatas.Clear();
        missionDatas.Add(missionData);

        MissionDataMessage(missionDatas);
    }

    //미션 수행 처리 계산
    void MissionDataMessage(List<MissionMessageData> missionDatas)
    {
        // The parameter hides the field of the same name, and the caller's own list gets its
        // currentValue entries written in place.
        int i = 0;
        int count = missionDatas.Count;
        int oldVal = 0;

        for (i = 0; i < count; i++)
        {
            oldVal = 0;

            if (GameData.useMissionDataDictionary.ContainsKey(missionDatas[i].missionId))
            {
                oldVal = GameData.useMissionDataDictionary[missionDatas[i].missionId].cnt;
            }

            // The cached count plus the delta gives the new total, e.g. a cached cnt of 3 and a
            // change of 2 send 5. An uncached id sends just its delta.
            oldVal += missionDatas[i].changeValue;

            var getMissionData = missionDatas[i];

            getMissionData.currentValue = oldVal;

            // MissionMessageData is a struct, so the edited copy has to be written back into the
            // list.
            missionDatas[i] = getMissionData;
        }

        string url = "/mission/management";

        List<WebParameter> list = new List<WebParameter>();
        list.Add(new WebParameter("cmd", "req_save_mission_progress"));
        list.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
        list.Add(new WebParameter("missionProgressData", JsonHelper.ToJson(missionDatas)));

        StartCoroutine(WebManager.Instance.RequestToWebServer(url, list, CallbackSaveMissionProgressToWebServer));
    }

    void SendBattleResult(string battleResult)
    {
        GameData.prevResult = battleResult;

        if (!string.IsNullOrEmpty(battleResult) && "win".Equals(battleResult))
        {
            // Allows at most three requests. After that the counter resets and the result UI shows
            // without sending.
            if (stageClearResultTryCount < 3)
            {
                stageClearResultTryCount++;

                // A difficulty below 1 is raised to 1 before being sent.
                if (GameData.selectDifficulty < 1)
                {
                    GameData.selectDifficulty = 1;
                }

                string url = "/battle/stageClear";

                List<WebParameter> list = new List<WebParameter>();
                list.Add(new WebParameter("cmd", "req_stage_clear_result"));
                list.Add(new WebParameter("userId", GameData.userDataInfo.userData.id));
                list.Add(new WebParameter("chapterId", GameData.selectStageData.chapterId.ToString()));
                list.Add(new WebParameter("stageId", GameData.selectStageData.stageId.ToString()));
                list.Add(new WebParameter("difficultyValue", GameData.selectDifficulty.ToString()));
                list.Add(new WebParameter("acquiredStar", BattleSceneManager.StarCount.ToString()));

                StartCoroutine(WebManager.Instance.RequestToWebServer(url, list, CallbackStageClearResultToWebServer));
            }
            else
            {
                stageClearResultTryCount = 0;
                BattleSceneManager.Instance.BattleResultUI();
            }
        }
        else
        {
            BattleSceneManager.Instance.BattleResultUI();
        }
    }

    void CallbackSaveMissionProgressToWebServer(string wwwStr)
    {
        WebResult result = JsonUtility.FromJson<WebResult>(wwwStr);

        // Only a result code of 1 updates anything. The first response entry is read as a mission
        // list, and ids not already in the local dictionary are ignored.
        if (result.resultCode == 1)
        {
            List<UserMissionData> getDataList = JsonHelper.FromJson<UserMissionData>(result.responseData[0].data);

            UserMissionData tempData = null;

            for (int i = 0; i < getDataList.Count; i++)
            {
                tempData = getDataList[i];

                if (GameData.useMissionDataDictionary.ContainsKey(tempData.id))
                {
                    GameData.useMissionDataDictionary[tempData.id].cnt = tempData.cnt;
                }
            }
        }
    }

    void CallbackStageClearResultToWebServer(string wwwStr)
    {
        Debug.Log("스테이지 클리어 결과 콜백 "+wwwStr);

        WebResult result = JsonUtility.FromJson<WebResult>(wwwStr);

        if (result.resultCode == 1)
        {
            ClearStageData getClearStageData = null;
            RewardResourceData resultResourceData1 = null;
            RewardResourceData resultResourceData2 = null;
            UserData getUserData = null;
            List<UserInventoryData> getUserInventoryDataList = null;
            string getCubeId = "";

            WebResponseData tempData = null;

            int i = 0;
            int count = result.responseData.Count;

            // Each response entry is parsed by its type tag. Unknown tags are skipped, and a later
            // entry with the same tag overwrites an earlier one.
            for (i = 0; i < count; i++)
            {
                tempData = result.responseData[i];

                switch (tempData.type)
                {
                    case "ClearStageData":
                        getClearStageData = JsonUtility.FromJson<ClearStageData>(tempData.data);
                        break;
                    case "GetResourceData":
                        resultResourceData1 = JsonUtility.FromJson<RewardResourceData>(tempData.data);
                        break;
                    case "UserChangeExpData":
                        resultResourceData2 = JsonUtility.FromJson<RewardResourceData>(tempData.data);
                        break;
                    case "UserCurrentLevelData":
                        getUserData = JsonUtility.FromJson<UserData>(tempData.data);
                        break;
                    case "UserInventoryData":
                        getUserInventoryDataList = JsonHelper.FromJson<UserInventoryData>(tempData.data);
                        break;
                    case "GetCubeId":
                        getCubeId = tempData.data;
                        break;
                }
            }

            // A cleared stage is matched by chapter, stage number and difficulty, then replaced if
            // found or appended if not.
            int findIndex = GameData.userDataInfo.clearStageDataList.FindIndex((stageData) => (stageData.chapterNumber == getClearStageData.chapterNumber && stageData.stageNumber == getClearStageData.stageNumber && stageData.difficulty == getClearStageData.difficulty));

            if (findIndex < 0)
            {
                GameData.userDataInfo.clearStageDataList.Add(getClearStageData);
            }
            else
            {
                GameData.userDataInfo.clearStageDataList[findIndex] = getClearStageData;
            }

            if (resultResourceData1 != null)
            {
                // Coins are updated only for a COIN resource, but resultGold takes the change
                // amount whatever the type.
                if (resultResourceData1.resourceType.Equals(REWARD_TYPE.COIN.ToString()))
                {
                    GameData.userDataInfo.userResourceData.coin = resultResourceData1.currentAmount;
                }

                GameData.resultGold = resultResourceData1.changeAmount;
            }

            // Level and experience come from the level entry, but they are applied only when the
            // experience-change entry was also present.
            if (resultResourceData2 != null)
            {
                GameData.userDataInfo.userData.level = getUserData.level;
                GameData.userDataInfo.userData.experience = getUserData.experience;

                GameData.resultExp = resultResourceData2.changeAmount;
            }

            // The inventory list is replaced as a whole, and the cube id is stored only together
            // with it.
            if (getUserInventoryDataList != null)
            {
                GameData.userDataInfo.userInventoryDataList = getUserInventoryDataList;
                GameData.getCubeId = getCubeId;
            }

            stageClearResultTryCount = 0;

            if (GameData.prevResult.Equals("lose"))
            {
                GameData.selectStageData = null;
            }

            BattleSceneManager.Instance.BattleResultUI();
        }
        else
        {
            // A failed reply goes back through SendBattleResult: counts 1 and 2 lead to new
            // requests, and at 3 the counter resets and the UI opens without another send.
            SendBattleResult("win");
        }
    }

    /// <summary>
    /// Static entry points that forward to the singleton instance.
    /// </summary>
    public static void SendMissionData()
    {
        BattleDataMessage.Instance.SendData();
    }

    public static void AddMissionData(string missionId, int changeValue)
    {
        BattleDataMessage.Instance.AddData(missionId, changeValue);
    }

    public static void SendMissionData(MissionMessageData missionData)
    {
        BattleDataMessage.Instance.MissionDataMessage(missionData);
    }

    public static void SendMissionDatas(List<MissionMessageData> missionDatas)
    {
        BattleDataMessage.Instance.MissionDataMessage(missionDatas);
    }

    public static void SendBattleResultData(string battleResult)
    {
        BattleDataMessage.Instance.SendBattleResult(battleResult);
    }
}
