/*
 * ScriptableObject asset holding a serializable string-to-string dictionary, created from the Data
 * menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LanguageScriptObject.asset", menuName = "Data/LanguageScriptObject")]
public class LanguageScriptObject : ScriptableObject
{
    [SerializeField]
    [RotaryHeart.Lib.SerializableDictionary.DrawKeyAsProperty]
    public Key_Language languageDictionary;

    /// <summary>
    /// Ensures the dictionary starts non-null on a new instance.
    /// </summary>
    public LanguageScriptObject()
    {
        languageDictionary = new Key_Language();
    }

    [System.Serializable]
    public class Key_Language : RotaryHeart.Lib.SerializableDictionary.SerializableDictionaryBase<string, string>{}
}
