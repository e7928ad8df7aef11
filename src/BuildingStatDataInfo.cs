using System;
using System.Collections.Generic;

[Serializable]
public class BuildingStatDataInfo
{
    public List<BuildingStatData> buildingStatDataList = new List<BuildingStatData>();

    public BuildingStatDataInfo() { }

    public BuildingStatDataInfo(List<BuildingStatData> buildingStatDataList)
    {
        // Keeps the caller's list itself, not a copy; null stays null.
        this.buildingStatDataList = buildingStatDataList;
    }
}
