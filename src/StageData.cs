/*
 * Holds per-stage settings keyed by chapterId and stageId: a difficulty value, experience and coin
 * gained, and four independent bool flags. The constructor takes the flags in declaration order:
 * isLobbyBeforeStory, isBattleBeforeStory, isBattleAfterStory, isLobbyAfterStory. Because all four
 * are bool, swapping two arguments still compiles, so call sites need care.
 */
using UnityEngine;

[System.Serializable]
public class StageData
{
    public int chapterId = 0;
    
    public int stageId = 0;
    public int difficultyValue;
    public int getExp = 0;
    public int getCoin = 0;
    public bool isLobbyBeforeStory;
    public bool isBattleBeforeStory;
    public bool isBattleAfterStory;
    public bool isLobbyAfterStory;

    public StageData() {}    
    
    public StageData(int chapterId, int stageId, int difficultyValue, int getExp, int getCoin, bool isLobbyBeforeStory, bool isBattleBeforeStory, bool isBattleAfterStory, bool isLobbyAfterStory)
    {
        this.chapterId = chapterId;
        this.stageId = stageId;
        this.difficultyValue = difficultyValue;
        this.getExp = getExp;
        this.getCoin = getCoin;
        this.isLobbyBeforeStory = isLobbyBeforeStory;
        this.isBattleBeforeStory = isBattleBeforeStory;
        this.isBattleAfterStory = isBattleAfterStory;
        this.isLobbyAfterStory = isLobbyAfterStory;
    }
}
