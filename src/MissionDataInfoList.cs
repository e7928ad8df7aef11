/*
 * Editor-creatable asset that holds all MissionDataInfo records in one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MissionDataInfoList.asset", menuName = "Data/MissionDataInfoList")]
public class MissionDataInfoList : ScriptableObject
{
    public List<MissionDataInfo> list;
}
