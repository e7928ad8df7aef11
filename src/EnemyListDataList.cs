/*
 * Editor-creatable asset that holds the enemy spawn entries as one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyListDataList.asset", menuName = "Data/EnemyListDataList")]
public class EnemyListDataList : ScriptableObject
{
    public List<EnemyListData> list;

}
