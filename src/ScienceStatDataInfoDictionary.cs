using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "ScienceStatDataInfoDictionary.asset", menuName = "Data/ScienceStatDataInfoDictionary")]
public class ScienceStatDataInfoDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_ScienceStatDataInfo dictionary;

    /// <summary>
    /// Non-generic subclass of the base so Unity can serialize the dictionary field.
    /// </summary>
    [Serializable]
    public class Id_ScienceStatDataInfo : SerializableDictionaryBase<string, ScienceStatDataInfo> { }
}
