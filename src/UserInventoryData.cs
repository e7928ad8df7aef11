/*
 * Holds one inventory entry: an id and count, plus a reward count and reward type; both counts
 * default to 0.
 */
using UnityEngine;

/// <summary>
/// 유저 인벤토리 정보
/// </summary>
[System.Serializable]
public class UserInventoryData
{
    public string id;
    public int cnt = 0;

    public int rewardCnt = 0;
    public REWARD_TYPE rewardType;

    public UserInventoryData() {}

    public UserInventoryData(string id, int cnt, int rewardCnt, REWARD_TYPE rewardType) 
    {
        this.id = id;
        this.cnt = cnt;

        this.rewardCnt = rewardCnt;
        this.rewardType = rewardType;
    }
}
