/*
 * Stores one battle stage's settings as a plain serializable record, kept in the list of a
 * BattleStageDataList asset. Fields whose names end in Key hold ints only, and nothing here
 * resolves them to other records.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleStageData
{
    public string id;
    public int chapterId = 0;
    public int stageId = 0;
    public int baseLevel;
    public string stageType;
    public int mapSize = 0;
    public int limitTime = 0;
    public int enemyListKey = 0;
    public int obstacleListKey = 0;
    public int[] starCondition;
    public int repeatStart = 0;
    public int repeatEnd = 0;
    public bool isStory;


    /// <summary>
    /// Leaves every field at its default: 0 for the ints, null for the strings and the array, and
    /// false for isStory.
    /// </summary>
    public BattleStageData() {}

    /// <summary>
    /// Sets every field except starCondition, which stays null.
    /// </summary>
    public BattleStageData(string id, int chapterId, int stageId, int baseLevel, string stageType, int mapSize, int limitTime, int enemyListKey, int obstacleListKey, int repeatStart, int repeatEnd, bool isStory)
    {
        this.id = id;
        this.chapterId = chapterId;
        this.stageId = stageId;
        this.baseLevel = baseLevel;
        this.stageType = stageType;
        this.mapSize = mapSize;
        this.limitTime = limitTime;
        this.enemyListKey = enemyListKey;
        this.obstacleListKey = obstacleListKey;
        this.repeatStart = repeatStart;
        this.repeatEnd = repeatEnd;
        this.isStory = isStory;
    }

    /// <summary>
    /// Sets starCondition but not repeatStart, repeatEnd or isStory, so those stay 0, 0 and false.
    /// </summary>
    public BattleStageData(string id, int chapterId, int stageId, int baseLevel, string stageType, int mapSize, int limitTime, int enemyListKey, int obstacleListKey, int[] starCondition)
    {
        this.id = id;
        this.chapterId = chapterId;
        this.stageId = stageId;
        this.baseLevel = baseLevel;
        this.stageType = stageType;
        this.mapSize = mapSize;
        this.limitTime = limitTime;
        this.enemyListKey = enemyListKey;
        this.obstacleListKey = obstacleListKey;

        this.starCondition = starCondition;
    }
}
