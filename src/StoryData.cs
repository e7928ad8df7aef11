/*
 * Holds a story as an id plus an ordered list of TalkData lines; StoryDataScriptableObject wraps
 * one StoryData in a field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryDataScriptableObject : ScriptableObject
{
    public StoryData scriptObject;
}

[Serializable]
public class StoryData : ScriptableObject
{
    public string id;
    public List<TalkData> talkDataList = new List<TalkData>();

    public StoryData() { }

    public StoryData(string id, List<TalkData> talkDataList) 
    {
        this.id = id;
        this.talkDataList = talkDataList;
    }
}
