/*
 * Editor-creatable asset that holds the obstacle placement entries as one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "ObstacleListDataList.asset", menuName = "Data/ObstacleListDataList")]
public class ObstacleListDataList : ScriptableObject
{
    public List<ObstacleListData> list;
}
