/*
 * Pairs a character id with a talk id for one entry in a StoryData talk list.
 */
using System;
using UnityEngine;

[Serializable]
public class TalkData
{
    public string characterId;
    public string talkId;

    public TalkData() {}
    public TalkData(string characterId, string talkId) 
    {
        this.characterId = characterId;
        this.talkId = talkId;
    }
}
