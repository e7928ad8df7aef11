using System;
using System.Collections.Generic;

[Serializable]
public class CharacterSkillStatDataInfo
{
    public List<CharacterSkillStatData> characterSkillStatDataList = new List<CharacterSkillStatData>();

    public CharacterSkillStatDataInfo() { }

    public CharacterSkillStatDataInfo(List<CharacterSkillStatData> characterSkillStatDataList)
    {
        // Keeps the caller's list, not a copy, so later edits to it show here.
        this.characterSkillStatDataList = characterSkillStatDataList;
    }
}
