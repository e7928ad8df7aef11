/*
 * Records one cleared stage, identified by difficulty, chapter number and stage number, along with
 * the stars acquired. Instances are collected in UserDataInfo.clearStageDataList.
 */
using System;
using UnityEngine;


/// <summary>
/// 플레이어가 클리어한 스테이지 저장
/// </summary>
[Serializable]
public class ClearStageData
{
    public int difficulty;
    public int chapterNumber;
    public int stageNumber;
    public int acquiredStar;

    public ClearStageData() { }

    public ClearStageData(int difficulty, int chapterNumber, int stageNumber, int acquiredStar)
    {
        this.difficulty = difficulty;
        this.chapterNumber = chapterNumber;
        this.stageNumber = stageNumber;
        this.acquiredStar = acquiredStar;
    }
}
