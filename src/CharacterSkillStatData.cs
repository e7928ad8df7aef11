using System;

[Serializable]
public class CharacterSkillStatData
{
    public int level;
    public string[] stringToValues;
    public float[] floatToValues;

    public CharacterSkillStatData() { }

    /// <summary>
    /// The caller's arrays are kept, not copied; either may be null.
    /// </summary>
    public CharacterSkillStatData(int level, string[] stringToValues, float[] floatToValues)
    {
        this.level = level;
        this.stringToValues = stringToValues;
        this.floatToValues = floatToValues;
    }
}
