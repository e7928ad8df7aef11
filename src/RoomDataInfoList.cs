/*
 * Editor-creatable asset that holds RoomDataInfo records as one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RoomDataInfoList.asset", menuName = "Data/RoomDataInfoList")]
public class RoomDataInfoList : ScriptableObject
{
   public List<RoomDataInfo> list;
}
