/*
 * Editor-creatable asset that maps string keys to RoomDataInfo records.
 */
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

[CreateAssetMenu(fileName = "RoomDataInfoDictionary.asset", menuName = "Data/RoomDataInfoDictionary")]
public class RoomDataInfoDictionary : ScriptableObject
{
   /// <summary>
   /// This concrete serializable subclass lets Unity store the generic dictionary.
   /// </summary>
   [System.Serializable]
   public class Id_RoomDataInfo : SerializableDictionaryBase<string, RoomDataInfo> { }
   [SerializeField]
   [DrawKeyAsProperty]
   public Id_RoomDataInfo dictionary;
}
