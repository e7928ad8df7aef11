using System;
using UnityEngine;

/// <summary>
/// Every level starts at 0 on a new profile.
/// </summary>
[Serializable]
public class UserBasecampData
{
    public int attackPointLevel = 0;   // 전장에 있는 카드 공격력 보너스 수치
    public int healthPointLevel = 0;   // 코어 HP 보너스 수치
    public int coreProduceSpeedLevel = 0; // 코어 생산량 보너스 수치
}
