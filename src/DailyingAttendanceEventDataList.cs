using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DailyingAttendanceEventDataList.asset", menuName = "Data/DailyingAttendanceEventDataList")]
public class DailyingAttendanceEventDataList : ScriptableObject
{
    /// <summary>
    /// List order is the only identity each reward entry has.
    /// </summary>
    public List<DailyingAttendanceEventData> list;
}
