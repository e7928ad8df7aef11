/*
 * Editor-creatable asset that maps a string key to a RoomUpgradeCostDataInfo, which carries a room
 * id and its per-level cost list.
 */
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "RoomUpgradeCostDataInfoDictionary.asset", menuName = "Data/RoomUpgradeCostDataInfoDictionary")]
public class RoomUpgradeCostDataInfoDictionary : ScriptableObject
{
    /// <summary>
    /// This concrete subclass gives Unity a serializable, non-generic dictionary type.
    /// </summary>
    [System.Serializable]
    public class Id_RoomUpgradeCostDataInfo : SerializableDictionaryBase<string, RoomUpgradeCostDataInfo> { }
    [SerializeField]
    [DrawKeyAsProperty]
    public Id_RoomUpgradeCostDataInfo dictionary;
}
