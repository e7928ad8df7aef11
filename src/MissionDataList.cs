/*
 * Editor-creatable asset that holds MissionData entries as one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MissionDataList.asset", menuName = "Data/MissionDataList")]
public class MissionDataList : ScriptableObject
{
    public List<MissionData> list;
}
