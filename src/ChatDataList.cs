using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ChatDataList.asset", menuName = "Data/ChatDataList")]
public class ChatDataList : ScriptableObject
{
    /// <summary>
    /// Kept in list order; nothing here sorts entries by sendTime.
    /// </summary>
    public List<ChatData> list;
}
