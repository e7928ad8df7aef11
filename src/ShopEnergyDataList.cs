using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopEnergyDataList.asset", menuName = "Data/ShopEnergyDataList")]
public class ShopEnergyDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed; duplicate energyIds are not prevented.
    /// </summary>
    public List<ShopEnergyData> list;
}
