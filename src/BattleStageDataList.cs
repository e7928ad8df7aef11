/*
 * Editor-creatable asset that holds the battle stage table as one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BattleStageDataList.asset", menuName = "Data/BattleStageDataList")]
public class BattleStageDataList : ScriptableObject
{
    public List<BattleStageData> list;
}
