using System;
using UnityEngine;

/// <summary>
/// Progress through the daily mission steps along with whether the reward was claimed.
/// </summary>
[Serializable]
public class UserDailyingData 
{
    // 데일리 미션 단계
    public int index;
    
    // 리워드 획득 여부
    public bool rewardCheck; // true : 수령을 했다 / false : 수령을 하지 못했다.

    public UserDailyingData() {}

    public UserDailyingData(int index, bool rewardCheck) 
    {
        this.index = index;
        this.rewardCheck = rewardCheck;
    }
}
