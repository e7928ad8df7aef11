using System;
using UnityEngine;

/// <summary>
/// 유저 레벨에 따른 필요 경험치
/// </summary>
[Serializable]
public class UserLevelInfo
{
    /// <summary>
    /// Read by its list index, not by a stored level number, since the class holds no level of its
    /// own.
    /// </summary>
    public int experience;
}
