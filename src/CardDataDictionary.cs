using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "CardDataDictionary.asset", menuName = "Data/CardDataDictionary")]
public class CardDataDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_CardData dictionary;

    /// <summary>
    /// Concrete subclass so Unity can serialize the string-keyed card dictionary.
    /// </summary>
    [Serializable]
    public class Id_CardData : SerializableDictionaryBase<string, CardData> { }
}
