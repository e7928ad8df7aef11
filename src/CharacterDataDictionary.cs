using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "CharacterDataDictionary.asset", menuName = "Data/CharacterDataDictionary")]
public class CharacterDataDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_CharacterData dictionary;

    /// <summary>
    /// Non-generic subclass so Unity can serialize the string-keyed dictionary.
    /// </summary>
    [Serializable]
    public class Id_CharacterData : SerializableDictionaryBase<string, CharacterData> { }
}
