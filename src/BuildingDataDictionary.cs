using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "BuildingDataDictionary.asset", menuName = "Data/BuildingDataDictionary")]
public class BuildingDataDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_BuildingData dictionary;

    /// <summary>
    /// A concrete non-generic subclass so Unity can serialize the dictionary field.
    /// </summary>
    [Serializable]
    public class Id_BuildingData : SerializableDictionaryBase<string, BuildingData> { }
}
