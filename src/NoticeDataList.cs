using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NoticeDataList.asset", menuName = "Data/NoticeDataList")]
public class NoticeDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed; duplicate noticeIds are not prevented.
    /// </summary>
    public List<NoticeData> list;
}
