using System;
using System.Collections.Generic;

[Serializable]
public class CharacterStatDataInfo
{
    /// <summary>
    /// Carries its own id besides the dictionary key; nothing keeps the two equal.
    /// </summary>
    public string id;
    public List<CharacterStatData> characterStatDataList = new List<CharacterStatData>();

    public CharacterStatDataInfo() { }

    public CharacterStatDataInfo(string id, List<CharacterStatData> characterStatDataList)
    {
        this.id = id;
        this.characterStatDataList = characterStatDataList;
    }
}
