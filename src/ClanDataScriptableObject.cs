using UnityEngine;

/// <summary>
/// Has no CreateAssetMenu entry, unlike the other data assets here.
/// </summary>
public class ClanDataScriptableObject : ScriptableObject
{
    public ClanData scriptObject;
}
