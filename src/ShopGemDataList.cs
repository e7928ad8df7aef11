using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopGemDataList.asset", menuName = "Data/ShopGemDataList")]
public class ShopGemDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed; duplicate gemIds are not prevented.
    /// </summary>
    public List<ShopGemData> list;
}
