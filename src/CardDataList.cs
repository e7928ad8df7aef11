using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CardDataList.asset", menuName = "Data/CardDataList")]
public class CardDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed, so duplicate ids are not prevented here.
    /// </summary>
    public List<CardData> list;
}
