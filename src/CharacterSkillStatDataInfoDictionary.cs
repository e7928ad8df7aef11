using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "CharacterSkillStatDataInfoDictionary.asset", menuName = "Data/CharacterSkillStatDataInfoDictionary")]
public class CharacterSkillStatDataInfoDictionary : ScriptableObject
{
    [SerializeField, DrawKeyAsProperty]
    public Id_CharacterSkillStatDataInfo dictionary;

    /// <summary>
    /// Concrete subclass of the generic base, needed for Unity to serialize the string-keyed
    /// dictionary.
    /// </summary>
    [Serializable]
    public class Id_CharacterSkillStatDataInfo : SerializableDictionaryBase<string, CharacterSkillStatDataInfo> { }
}
