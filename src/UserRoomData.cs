/*
 * Holds the state of one built room: its kind id and level, a roomIndex, an upgrade timer, what it
 * produces and how many, a production timer and the characters placed in it. Instances make up
 * UserDataInfo.userRoomDataList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UserRoomData
{
    public string id;                   // 방 종류
    public int level;                   // 방 레벨
    public int roomIndex;

    public TimerData upgradeTimerData;  // 업그레이드 타이머 

    public string productName;          // 생산중인 대상 (3, 1512412451231234 : 카드, 0 : 에너지)
    public int productCnt;              // 생산 개수
    public TimerData productTimerData;  // 생산하는 타이머
    public List<string> roomCharacterList;   // 방에 배치된 캐릭터

    public UserRoomData() {}

    /// <summary>
    /// Takes every field except roomIndex, which stays 0 until it is assigned or copied in by
    /// CopyUserRoomData.
    /// </summary>
    public UserRoomData(string id, int level, TimerData upgradeTimerData, string productName, int productCnt, TimerData productTimerData, List<string> roomCharacterList) 
    {
        this.id = id;
        this.level = level;
        this.upgradeTimerData = upgradeTimerData;

        this.productName = productName;
        this.productCnt = productCnt;
        this.productTimerData = productTimerData;

        this.roomCharacterList = roomCharacterList;
    }

    /// <summary>
    /// Copies all eight fields from another room. The two TimerData objects and the character list
    /// are assigned by reference, so both rooms then share them and a change made through one shows
    /// in the other. A null argument throws NullReferenceException.
    /// </summary>
    public void CopyUserRoomData(UserRoomData userRoomData)
    {
        this.id = userRoomData.id;
        this.level = userRoomData.level;
        this.roomIndex = userRoomData.roomIndex;
        this.upgradeTimerData = userRoomData.upgradeTimerData;

        this.productName = userRoomData.productName;
        this.productCnt = userRoomData.productCnt;
        this.productTimerData = userRoomData.productTimerData;

        this.roomCharacterList = userRoomData.roomCharacterList;
    }
}
