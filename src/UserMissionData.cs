/*
 * Tracks one mission's progress by id; the count arguments default to 0, so new
 * UserMissionData(id) starts with both counts at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class UserMissionData
{
    public string id;           // 미션 id
    public int cnt = 0;         // 현재 진행도

    public int receiveCnt = 0;  // 보상 받은 횟수
    
    public UserMissionData() {}

    public UserMissionData(string id, int cnt = 0, int receiveCnt = 0) 
    {
        this.id = id;
        this.cnt = cnt;
        this.receiveCnt = receiveCnt;
    }
}
