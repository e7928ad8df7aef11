using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "CharacterStatDataInfoDictionary.asset", menuName = "Data/CharacterStatDataInfoDictionary")]
public class CharacterStatDataInfoDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_CharacterStatDataInfo dictionary;

    /// <summary>
    /// Non-generic subclass so Unity can serialize this string-keyed dictionary.
    /// </summary>
    [Serializable]
    public class Id_CharacterStatDataInfo : SerializableDictionaryBase<string, CharacterStatDataInfo> { }
}
