using System;

/// <summary>
/// Held as values of ScienceDataDictionary; the id field is not tied to the key.
/// </summary>
[Serializable]
public class ScienceData
{
    public string id;
    public ATTACK_TYPE attackType;
    public bool canAirAttack;
    public float range;

    public ScienceData() { }

    public ScienceData(string id, ATTACK_TYPE attackType, bool canAirAttack, float range)
    {
        this.id = id;
        this.attackType = attackType;
        this.canAirAttack = canAirAttack;
        this.range = range;
    }
}
