using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MailDataList.asset", menuName = "Data/MailDataList")]
public class MailDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed; duplicate mailIds are not prevented.
    /// </summary>
    public List<MailData> list;
}
