/*
 * Describes one mission with a title, content text, a type and a list of MissionData entries;
 * MissionDataInfoList assets store these records.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MissionDataInfo
{
    public string id;   // 단계까지 구분할 id
    public string missionTitle;
    public string missionContent;

    public MISSION_TYPE missionType;
    public List<MissionData> missionDataList = new List<MissionData>();

    public MissionDataInfo() {}

    /// <summary>
    /// Leaves missionDataList as the empty list from its initializer, so entries can be added
    /// without a null check.
    /// </summary>
    public MissionDataInfo(string id, string missionTitle, string missionContent, MISSION_TYPE missionType)
    {
        this.id = id;
        this.missionTitle = missionTitle;
        this.missionContent = missionContent;
        this.missionType = missionType;
    }

    /// <summary>
    /// Replaces the initializer's list with the one passed in, held by reference; a null argument
    /// leaves the field null.
    /// </summary>
    public MissionDataInfo(string id, string missionTitle, string missionContent, MISSION_TYPE missionType, List<MissionData> missionDataList)
    {
        this.id = id;
        this.missionTitle = missionTitle;
        this.missionContent = missionContent;
        this.missionType = missionType;
        this.missionDataList = missionDataList;
    }   
}
