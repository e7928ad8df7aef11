/*
 * Editor-creatable asset that maps each CARD_RANK_TYPE to its CardLevelInfo.
 */
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

/// <summary>
/// 카드 타입별 레벨 정보
/// </summary>
[CreateAssetMenu(fileName = "CardLevelInfoDictionary.asset", menuName = "Data/CardLevelInfoDictionary")]
public class CardLevelInfoDictionary : ScriptableObject
{
    /// <summary>
    /// This concrete serializable subclass gives Unity a non-generic type it can store for the
    /// dictionary.
    /// </summary>
    [System.Serializable]
    public class CARD_RANK_TYPE_CardLevelInfo : SerializableDictionaryBase<CARD_RANK_TYPE, CardLevelInfo> { }
    [SerializeField]
    [DrawKeyAsProperty]
    public CARD_RANK_TYPE_CardLevelInfo dictionary;
}
