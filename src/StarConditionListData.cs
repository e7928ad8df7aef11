/*
 * Holds one star condition row: an int key, a condition type string and a float value. These rows
 * are stored in StarConditionListDataList assets.
 */
using UnityEngine;

[System.Serializable]
public class StarConditionListData
{
   public int key;
   public string conditionType;
   public float conditionValue;

    public StarConditionListData() { }

   public StarConditionListData(int key, string conditionType, float conditionValue)
   {
        this.key = key;
        this.conditionType = conditionType;
        this.conditionValue = conditionValue;
   }
}
