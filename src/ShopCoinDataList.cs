using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopCoinDataList.asset", menuName = "Data/ShopCoinDataList")]
public class ShopCoinDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed; duplicate coinIds are not prevented.
    /// </summary>
    public List<ShopCoinData> list;
}
