/*
 * Editor-creatable asset that maps string keys to UserMissionData records.
 */
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

[CreateAssetMenu(fileName = "UserMissionDataDictionary.asset", menuName = "Data/UserMissionDataDictionary")]
public class UserMissionDataDictionary : ScriptableObject
{
    /// <summary>
    /// This concrete serializable subclass lets Unity store the generic dictionary.
    /// </summary>
    [System.Serializable]
    public class Id_UserMissionData : SerializableDictionaryBase<string, UserMissionData> { }
    [SerializeField]
    [DrawKeyAsProperty]
    public Id_UserMissionData dictionary;
}
