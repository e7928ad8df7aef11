/*
 * Runs a stage's enemy spawn schedule as a coroutine. StageInit gathers the enemy list rows
 * matching the stage key and picks the normal or test routine, StartStage runs it, and the
 * battleEnd event stops it. Each step, SetSpawnCard copies one row into the spawn fields. It also
 * turns the row's spawnTime into a wait counted in tenths, measured from the previous row's time
 * held in flowTime. SpawnEnemy then places the unit or fires the skill, and after the last row the
 * schedule can jump back to a loop segment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Renvanex;

public class BattleStageManager : Singleton<BattleStageManager>
{
    private int loopStart;
    private int loopEnd; 
    private int dataCount;
    private int spawnIndex;
    private int timeCount;
    private int flowTime;

    private IEnumerator stageRoutine;

    private float spawnTime;
    private Vector2 spawnPos;
    private string spawnUnit;
    private int spawnLevel;

    /// <summary>
    /// Filled by StageInit in list order; rows are appended without clearing, so another StageInit
    /// call adds the matching rows again.
    /// </summary>
    List<EnemyListData> enemyListData;

    private void Awake()
    {
        // Subscribed here and removed in OnDestroy, so a destroyed manager stops receiving the
        // battle end callback.
        BattleSceneManager.battleEnd += EndStage;
        enemyListData = new List<EnemyListData>();
    }
    private void OnDestroy()
    {
        BattleSceneManager.battleEnd -= EndStage;
    }

    public void StageInit()
    {
        BattleStageData stageData = BattleSceneManager.StageData;
        int targetKey = stageData.enemyListKey;

        for(int i = 0; i< GameData.enemyListDatas.Count; i++)
        {
            if(GameData.enemyListDatas[i].key == targetKey)
            {
                enemyListData.Add(GameData.enemyListDatas[i]);
            }
        }

        loopStart = stageData.repeatStart;
        loopEnd = stageData.repeatEnd;

        if (TestPlay.IsTest)
        {
            stageRoutine = TestBattleStart();
        }
        else
        {
            stageRoutine = StageBattleStart();
        }
    }
    public void StartStage()
    {
        // stageRoutine is only assigned in StageInit, so that call has to come first.
        StartCoroutine(stageRoutine);
    }

	private void EndStage(Team team)
	{
        StopCoroutine(stageRoutine);
	}

	private IEnumerator StageBattleStart()
	{
        dataCount = enemyListData.Count; // 적 리스트의 개수, 최대
        flowTime = 0; 
        spawnIndex = 0; // 현재 적의 인덱스

        while (true)
        {
            SetSpawnCard(enemyListData[spawnIndex]);

            // Waits timeCount ticks of CombatUtils.msUpdateInterval; a zero or negative count
            // spawns at once.
            for (int i = 0; i < timeCount; i++)
            {
                yield return CombatUtils.msUpdateInterval;
            }
            SpawnEnemy();

            /* 반복에 사용될 index는 -1 하여 사용
             * 실제 spawnIndex는 1이 증가 됨.
             */

            spawnIndex++;

            // 몬스터 소환이 끝났을 때 분기 문
            if(spawnIndex >= dataCount)
            {
                // Looping needs loopStart above zero and not after loopEnd; otherwise the
                // coroutine ends after the last row.
                if(loopStart > 0 && loopEnd >= loopStart)
                {
                    spawnIndex = loopStart;
                    yield return null;
                    // flowTime is reset to the time of the row just before the loop start, so the
                    // first looped wait is that row's gap. With loopStart 3 and loopEnd 5, row 2
                    // is used; times 4.0 and 5.5 in rows 2 and 3 give a next wait of 55 - 40 = 15
                    // ticks.
                    int value = Mathf.Clamp(loopStart - 1, 0, loopEnd - 1);
                    int checkPoint = (int)(enemyListData[value].spawnTime * 10f);
                    flowTime = checkPoint;
                }
                else
                {
                    break;
                }
            }
        }
    }

    private IEnumerator TestBattleStart()
    {
        List<BattleStageTempData> stageDatas = TestPlay.StageEnemys;
        loopStart = TestPlay.LoopStart;
        loopEnd = TestPlay.LoopEnd;

        dataCount = stageDatas.Count;
        flowTime = 0;
        spawnIndex = 0;

        while (true)
        {
            // The test routine has no loopStart check, so this exit is what ends it when loopStart
            // points past the list.
            if (stageDatas.Count <= spawnIndex)
            {
                break;
            }

            SetSpawnCard(stageDatas[spawnIndex]);

            for (int i = 0; i < timeCount; i++)
            {
                yield return CombatUtils.msUpdateInterval;
            }
            SpawnEnemy();
            spawnIndex++;

            if (spawnIndex >= dataCount)
            {
                spawnIndex = loopStart; // 토막 난 구간에서 시작
                yield return null;
                int value = Mathf.Clamp(loopStart - 1, 0, loopEnd - 1);
                int checkPoint = (int)(stageDatas[value].spawnTime * 10f);
                flowTime = checkPoint;
            }
        }
    }

    private void SpawnEnemy()
    {
        // The pooled prefab is only peeked to learn its kind. An Entity is spawned through
        // GeneratorManager, with buildings taking their own call; anything else is treated as a
        // card skill and used for the enemy side at once.
        Entity unit = PoolManager.PeekObject(spawnUnit).GetComponent<Entity>();
        if (unit != null)
        {
            if (unit is BuildingUnit)
            {
                GeneratorManager.Instance.SpawnStageBuilding(spawnUnit, Team.Enemy, spawnPos, spawnLevel);
            }
            else
            {
                GeneratorManager.Instance.SpawnEntity(spawnUnit, Team.Enemy, spawnPos, spawnLevel);
            }
        }
        else
        {
            GameObject skillObject = PoolManager.SpawnObject(spawnUnit, spawnPos, Quaternion.identity);
            CardSkill cardSkill = ComponentPool.Instance.TryGetComponent<CardSkill>(skillObject);
            cardSkill.Use(Team.Enemy, spawnLevel, true); 
        }
    }

    private void SetSpawnCard(EnemyListData spawnData)
    {
        spawnTime = spawnData.spawnTime;
        spawnPos.x = spawnData.spawnX;
        spawnPos.y = spawnData.spawnY;
        spawnUnit = spawnData.unitId;
        spawnLevel = spawnData.unitLevel;

        // Time is scaled by ten and truncated: with flowTime 15, spawnTime 2.37 gives target 23
        // and timeCount 8, and flowTime becomes 23. A time earlier than flowTime gives a negative
        // count and pulls flowTime back to that time.
        int targetTime = (int)(spawnTime * 10);
        timeCount = targetTime - flowTime;
        flowTime += timeCount;
    }

    /// <summary>
    /// Same timing rule as the overload above, for rows from the test play list.
    /// </summary>
    private void SetSpawnCard(BattleStageTempData testData)
    {
        spawnTime = testData.spawnTime;
        spawnPos.x = testData.spawnX;
        spawnPos.y = testData.spawnY;
        spawnUnit = testData.unitId;
        spawnLevel = testData.unitLevel;

        int targetTime = (int)(spawnTime * 10);
        timeCount = targetTime - flowTime;
        flowTime += timeCount;
    }
}
