using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "BuildingStatDataInfoDictionary.asset", menuName = "Data/BuildingStatDataInfoDictionary")]
public class BuildingStatDataInfoDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_BuildingStatDataInfo dictionary;

    /// <summary>
    /// Concrete subclass of the generic base so Unity can serialize it; keyed by string.
    /// </summary>
    [Serializable]
    public class Id_BuildingStatDataInfo : SerializableDictionaryBase<string, BuildingStatDataInfo> { }
}
