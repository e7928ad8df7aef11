/*
 * Editor-creatable asset that holds the star condition rows as one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StarConditionListDataList.asset", menuName = "Data/StarConditionListDataList")]
public class StarConditionListDataList : ScriptableObject
{
   public List<StarConditionListData> list;
}
