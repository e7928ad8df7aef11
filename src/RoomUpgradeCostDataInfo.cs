using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 특정 방 종류가 레벨업 하는데 필요한 재화 정보
/// </summary>
[System.Serializable]
public class RoomUpgradeCostDataInfo
{
    /// <summary>
    /// Meant to match a key in RoomUpgradeCostDataInfoDictionary.
    /// </summary>
    public string roomId;
    public List<RoomUpgradeCostData> roomUpgradeCostDataList = new List<RoomUpgradeCostData>();

    public RoomUpgradeCostDataInfo() {}

    /// <summary>
    /// Stores the caller's list reference as given.
    /// </summary>
    public RoomUpgradeCostDataInfo(string roomId, List<RoomUpgradeCostData> roomUpgradeCostDataList) 
    {
        this.roomId = roomId;
        this.roomUpgradeCostDataList = roomUpgradeCostDataList;
    }
}
