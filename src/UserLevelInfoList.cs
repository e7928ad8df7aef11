using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 유저 레벨에 따른 필요 경험치, 동일 index가 레벨이 됨
/// </summary>
[CreateAssetMenu(fileName = "UserLevelInfoList.asset", menuName = "Data/UserLevelInfoList")]
public class UserLevelInfoList : ScriptableObject
{
    /// <summary>
    /// The index of each entry is the level, so inserting or removing a row shifts the level of
    /// every row after it.
    /// </summary>
    public List<UserLevelInfo> list;
}
