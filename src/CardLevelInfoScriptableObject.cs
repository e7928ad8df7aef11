/*
 * ScriptableObject wrapper that holds a single CardLevelInfo as its serialized field.
 */
using UnityEngine;

public class CardLevelInfoScriptableObject : ScriptableObject
{
    public CardLevelInfo scriptObject;
}
