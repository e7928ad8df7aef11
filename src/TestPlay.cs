/*
 * Inspector-set settings for test battles. Each spawn entry gives a time, a position, a unit id
 * and a level, and entries are grouped per stage. The TestPlay singleton exposes its fields
 * through static getters that read the singleton instance on every access.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One scheduled spawn: when and where it happens, which unit, and at what level.
/// </summary>
[System.Serializable]
public class BattleStageTempData
{
    public float spawnTime;
    public float spawnX;
    public float spawnY;
    public string unitId;
    public int unitLevel;
}

[System.Serializable]
public class BattleStageGroup
{
    public List<BattleStageTempData> battleStageDatas;
}

public class TestPlay : Singleton<TestPlay>
{
    [SerializeField]
    private bool isTest;
    [SerializeField]
    private StageType stageType;
    [SerializeField]
    private MapSize mapSize;
    [SerializeField]
    private int timer;
    [SerializeField]
    private List<BattleStageGroup> stageEnemys;
    [SerializeField]
    private int loopStart;
    [SerializeField]
    private int loopEnd;
    [SerializeField]
    private int chapter;
    [SerializeField]
    private int obstacleKey;
    [SerializeField]
    private int enemyBaseLevel;

    public static bool IsTest
    {
        get
        {
            // Returns false whatever value isTest holds.
            return false;
        }
    }
    public static int Timer
    {
        get
        {
            return Singleton<TestPlay>.Instance.timer;
        }
    }
    public static List<BattleStageTempData> StageEnemys
    {
        get
        {
            // Only the first group is returned, and an empty stageEnemys list throws
            // ArgumentOutOfRangeException.
            return Singleton<TestPlay>.Instance.stageEnemys[0].battleStageDatas;
        }
    }

    public static int LoopStart
    {
        get
        {
            return Singleton<TestPlay>.Instance.loopStart;
        }
    }
    public static int LoopEnd
    {
        get
        {
            return Singleton<TestPlay>.Instance.loopEnd;
        }
    }
    public static StageType StageType
    {
        get
        {
            return Singleton<TestPlay>.Instance.stageType;
        }
    }
    public static MapSize MapSize
    {
        get
        {
            return Singleton<TestPlay>.Instance.mapSize;
        }
    }
    public static int Chapter
    {
        get
        {
            return Singleton<TestPlay>.Instance.chapter;
        }
    }
    public static int ObstacleKey
    {
        get
        {
            return Singleton<TestPlay>.Instance.obstacleKey;
        }
    }
    public static int EnemyBaseLevel
    {
        get
        {
            return Singleton<TestPlay>.Instance.enemyBaseLevel;
        }
    }
}
