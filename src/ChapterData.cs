using System;
using System.Collections.Generic;

[Serializable]
public class ChapterData
{
    public string id;
    public string color;
    /// <summary>
    /// No constructor sets outLineColor; it keeps its default unless set elsewhere.
    /// </summary>
    public string outLineColor;
    public string bgColor;
    public List<StageData> stageDataList = new List<StageData>();

    public ChapterData() { }

    /// <summary>
    /// Leaves stageDataList as the empty list from its initializer.
    /// </summary>
    public ChapterData(string id, string color, string bgColor)
    {
        this.id = id;
        this.color = color;
        this.bgColor = bgColor;
    }

    public ChapterData(string id, string color, string bgColor, List<StageData> stageDataList)
    {
        this.id = id;
        this.color = color;
        this.bgColor = bgColor;
        this.stageDataList = stageDataList;
    }
}
