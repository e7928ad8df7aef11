using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ChapterDataList.asset", menuName = "Data/ChapterDataList")]
public class ChapterDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed; duplicate chapter ids are not prevented.
    /// </summary>
    public List<ChapterData> list;
}
