using System;
using System.Collections.Generic;

[Serializable]
public class ScienceStatDataInfo
{
    public List<ScienceStatData> scienceStatDataList = new List<ScienceStatData>();

    public ScienceStatDataInfo() { }

    public ScienceStatDataInfo(List<ScienceStatData> scienceStatDataList)
    {
        // Keeps the caller's list itself, not a copy.
        this.scienceStatDataList = scienceStatDataList;
    }
}
