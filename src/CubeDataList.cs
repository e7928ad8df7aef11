using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CubeDataList.asset", menuName = "Data/CubeDataList")]
public class CubeDataList : ScriptableObject
{
    /// <summary>
    /// Ordered and unkeyed, so duplicate cubeIds are not prevented.
    /// </summary>
    public List<CubeData> list;
}
