using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "ScienceDataDictionary.asset", menuName = "Data/ScienceDataDictionary")]
public class ScienceDataDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_ScienceData dictionary;

    /// <summary>
    /// Concrete subclass so Unity can serialize the generic dictionary.
    /// </summary>
    [Serializable]
    public class Id_ScienceData : SerializableDictionaryBase<string, ScienceData> { }
}
