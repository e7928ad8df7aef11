/*
 * Holds a reward type, reward id, reward count and goal count. Both counts default to 0, and the
 * constructor copies all four as given.
 */
using UnityEngine;

[System.Serializable]
public class MissionData
{
    public REWARD_TYPE rewardType;
    public string rewardId;
    public int rewardCnt = 0;
    public int goalCnt = 0;

    public MissionData() {}
    public MissionData(REWARD_TYPE rewardType, string rewardId, int rewardCnt, int goalCnt)
    {
        this.rewardType = rewardType;
        this.rewardId = rewardId;
        this.rewardCnt = rewardCnt;
        this.goalCnt = goalCnt;
    }
}
