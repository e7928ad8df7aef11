using System;

/// <summary>
/// Has no id or day field, so entries are told apart only by list position.
/// </summary>
[Serializable]
public class DailyingAttendanceEventData
{
    public REWARD_TYPE rewardType;
    public string rewardId;
    public int rewardCnt;

    public DailyingAttendanceEventData() { }

    public DailyingAttendanceEventData(REWARD_TYPE rewardType, string rewardId, int rewardCnt)
    {
        this.rewardType = rewardType;
        this.rewardId = rewardId;
        this.rewardCnt = rewardCnt;
    }
}
