using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ClanDataList.asset", menuName = "Data/ClanDataList")]
public class ClanDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed, so duplicate clanIds are not prevented.
    /// </summary>
    public List<ClanData> list;
}
