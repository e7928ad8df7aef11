/*
 * Bundles one user's data into a single serializable object: save data, card decks, profile,
 * account, resources, basecamp bonuses, and lists of daily missions, cards, rooms, cleared stages,
 * buffs, inventory and tutorials. UserDataInfoScriptableObject wraps one instance as an asset
 * field. Neither constructor sets every field. Any field a constructor skips keeps its initializer
 * value, so the lists and userBasecampData start non-null and the other object fields start null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 로그인 후 클라이언트로 전송될 데이터
/// </summary>
public class UserDataInfoScriptableObject : ScriptableObject
{
    public UserDataInfo scriptObject;
}

[Serializable]
public class UserDataInfo
{
    public UserSaveData userSaveData;

    public CardDeckData[] cardDecks;

    public UserData userData;
    public UserAccountData userAccountData;
    public UserResourceData userResourceData;

    public List<UserDailyingData> userDailyingDataList = new List<UserDailyingData>();  // index
    public List<UserCardData> userCardDataList = new List<UserCardData>();  // userCardData
    public List<UserRoomData> userRoomDataList = new List<UserRoomData>();   // userRoomData[4] == null ? 비어 있는 방 : userRoomData[4]
    public List<ClearStageData> clearStageDataList = new List<ClearStageData>();   // 플레이어가 클리어한 스테이지 정보
    public UserBasecampData userBasecampData = new UserBasecampData();  // 출격전 보너스 수치
    public List<UserBuffData> userBuffDataList = new List<UserBuffData>();      // 유저 버프아이템 정보
    public List<UserInventoryData> userInventoryDataList = new List<UserInventoryData>();    // 유저 인벤토리 정보
    public List<UserTutorialData> userTutorialDataList = new List<UserTutorialData>();    // 유저 튜토리얼 정보

    public UserDataInfo() { }

    /// <summary>
    /// Sets the four object fields only; cardDecks stays null and every list stays the empty list
    /// from its initializer.
    /// </summary>
    public UserDataInfo(
        UserSaveData userSaveData,
        UserData userData, 
        UserAccountData userAccountData,
        UserResourceData userResourceData)
    {
        this.userSaveData = userSaveData;

        this.userData = userData;
        this.userAccountData = userAccountData;
        this.userResourceData = userResourceData;
    }

    /// <summary>
    /// The passed deck array and four lists replace the defaults by reference. userData,
    /// userAccountData and userResourceData stay null, while the buff, inventory and tutorial lists
    /// stay empty.
    /// </summary>
    public UserDataInfo(
        UserSaveData userSaveData,
        CardDeckData[] cardDecks, 
        List<UserDailyingData> userDailyingDataList, 
        List<UserCardData> userCardDataList, 
        List<UserRoomData> userRoomDataList, 
        List<ClearStageData> clearStageDataList)
    {
        this.userSaveData = userSaveData;

        this.cardDecks = cardDecks;
        this.userDailyingDataList = userDailyingDataList;
        this.userCardDataList = userCardDataList;
        this.userRoomDataList = userRoomDataList;
        this.clearStageDataList = clearStageDataList;
    }
}
