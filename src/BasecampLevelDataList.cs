using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BasecampLevelDataList.asset", menuName = "Data/BasecampLevelDataList")]
public class BasecampLevelDataList : ScriptableObject
{
    /// <summary>
    /// Nothing here orders entries by level or rejects duplicate levels.
    /// </summary>
    public List<BasecampLevelData> list;
}
