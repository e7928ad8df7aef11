using System;

[Serializable]
public class ScienceStatData
{
    public int level;
    public float attackDamage;
    public string[] stringToValues;
    public float[] floatToValues;

    public ScienceStatData() { }

    /// <summary>
    /// Leaves both value arrays null; use the four-argument form when a level needs them.
    /// </summary>
    public ScienceStatData(int level, float attackDamage)
    {
        this.level = level;
        this.attackDamage = attackDamage;
    }

    public ScienceStatData(int level, float attackDamage, string[] stringToValues, float[] floatToValues)
    {
        this.level = level;
        this.attackDamage = attackDamage;
        this.stringToValues = stringToValues;
        this.floatToValues = floatToValues;
    }
}
