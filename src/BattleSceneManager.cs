/*
 * Runs one battle scene from setup to result. Awake registers the singleton and reads the selected
 * stage's data, and Start loads the stage and map, then either hands off to the pre-battle story
 * or shows the mode effect. BattleStart arms the play timer, places and activates the bases for
 * the stage type and fills the star check slots. BattleFinish stops the timers and records the
 * winner, and BattleEnd either routes an ally win through the post-battle story or sends the
 * result at once. Star counters live in one float array reached through static properties, and
 * pause and double speed both drive Time.timeScale.
 */
using Renvanex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleSceneManager : MonoBehaviour
{
    /// <summary>
    /// 인스턴스
    /// </summary>
    static BattleSceneManager instance;

    /// <summary>
    /// 인스턴스
    /// </summary>
    public static BattleSceneManager Instance
    {
        get
        {
            // Lazily resolves the singleton: Awake normally sets it, and the scene search only
            // runs while it is still unset; when no manager exists the getter logs and returns
            // null.
            if (!instance)
            {
                instance = GameObject.FindObjectOfType<BattleSceneManager>();
                if (!instance)
                {
                    Debug.Log("BattleSceneManager 찾을 수 없음");
                }
            }
            return instance;
        }
    }

    // 전투 종료시 발생하는 액션
    public static Action<Team> battleEnd;

    // 페이드에 사용되는 스프라이트
    public UI2DSprite fadeBackground;

    // 아군 기지 유닛
    public BaseBuilding allyBase;

    // 적 기지 유닛
    public BaseBuilding enemyBase;

    public GameObject uiRoot;

    #region 버프 UI
    public GameObject buffUIRoot;
    #endregion

    #region 배틀 이펙트
    public GameObject battleStartEffect;
    public GameObject battleFinishEffect;

    public GameObject nomalModeEffect;
    public GameObject defenceModeEffect;
    public GameObject guardModeEffect;
    #endregion

    /// <summary>
    /// Remembers whether double speed is on, so BattlePause resumes at 2 rather than 1.
    /// </summary>
    bool playSpeedUp = false;
    public UIButton speedUpButton;
    public UIButton pauseUpButton;

    private void Awake()
    {
        // Assigned before InitManager runs, so Instance and the static properties already point at
        // this object during setup.
        instance = this;
        InitManager();
    }

    bool isTimeLimit;
    bool isPause;
    bool isStoryProgress;

    Team winTeam;
    StageType stageType;
    BattleStageData stageData;

    /// <summary>
    /// True from BattleStart until BattleFinish; BattlePause ignores input while it is false.
    /// </summary>
    public bool isPlay;
    public bool isClear;
    public bool canCoreRegen;
    /// <summary>
    /// Starts at the stage's limitTime or the test timer and counts down once per tick in Defense
    /// stages.
    /// </summary>
    int defenseLimitTime;
    int playTime;
    int coreDoubleTime;
    int defenseTime;

    public int currentLevel;
    public int currentExp;

    /// <summary>
    /// The static properties read the instance field directly, so unlike Instance they do no scene
    /// search and need Awake to have run first.
    /// </summary>
    public static bool IsClear
    {
        get
        {
            return instance.isClear;
        }
        set
        {
            instance.isClear = value;
        }
    }

    /// <summary>
    /// Star counters are stored in starConditionValue, indexed by StarConditionType constants;
    /// these properties give other code static read and write access to each slot.
    /// </summary>
    public static float DieAlly
    {
        get
        {
            return instance.starConditionValue[StarConditionType.DieAlly];
        }
        set
        {
            instance.starConditionValue[StarConditionType.DieAlly] = value;
        }
    }

    public static float DieEnemy
    {
        get
        {
            return instance.starConditionValue[StarConditionType.DieEnemy];
        }
        set
        {
            instance.starConditionValue[StarConditionType.DieEnemy] = value;
        }
    }

    public static float SpawnUnit
    {
        get
        {
            return instance.starConditionValue[StarConditionType.SpawnUnit];
        }
        set
        {
            instance.starConditionValue[StarConditionType.SpawnUnit] = value;
        }
    }

    public static float UseBuffCount
    {
        get
        {
            return instance.starConditionValue[StarConditionType.UseBuffCount];
        }
        set
        {
            instance.starConditionValue[StarConditionType.UseBuffCount] = value;
        }
    }

    /// <summary>
    /// Reading returns the ally base's live health ratio, while writing stores into the array slot;
    /// StarConditionLogic only reads it.
    /// </summary>
    public static float BaseHealthRatio
    {
        get
        {
            return instance.allyBase.HealthPointRatio;
        }
        set
        {
            instance.starConditionValue[StarConditionType.BaseHealthRatio] = value;
        }
    }

    /// <summary>
    /// One slot per condition type, sized by StarConditionType.Count; starCheckDatas holds up to
    /// three checks that SetStarCondition fills and StarConditionCheck evaluates.
    /// </summary>
    private float[] starConditionValue = new float[StarConditionType.Count];
    private StarCheckData[] starCheckDatas = new StarCheckData[3];

    public static int StarCount
    {
        get
        {
            // Sums the check flags written by StarConditionCheck, e.g. results true, false, true
            // give 2; the count is only meaningful after that check has run.
            int sum = 0;
            for (int i = 0; i < instance.starCheckDatas.Length; ++i)
            {
                if (instance.starCheckDatas[i].check)
                {
                    sum += 1;
                }
            }
            return sum;
        }
    }

    public static StarCheckData[] StarCheckDatas
    {
        get
        {
            return instance.starCheckDatas;
        }
    }

    public static BattleStageData StageData
    {
        get
        {
            return instance.stageData;
        }
    }

    public static StageType StageType
    {
        get
        {
            return instance.stageType;
        }
    }

    public static int CurrentLevel
    {
        get
        {
            return instance.currentLevel;
        }
    }

    public static int CurrentExp
    {
        get
        {
            return instance.currentExp;
        }
    }

    private void InitManager()
    {
        BuffDataManager.Instance.ResetBuffDataManager();

        // Tick count at which core regeneration doubles in Nomal stages.
        coreDoubleTime = 60;

        canCoreRegen = true;

        // Level and experience are snapshotted from the user data at scene start.
        currentLevel = GameData.userDataInfo.userData.level;
        currentExp = GameData.userDataInfo.userData.experience;

        // Falls back to a default stage when the scene is entered without a selection, so the key
        // below still has ids to use.
        if (GameData.selectStageData == null)
        {
            GameData.selectStageData = new StageData(1, 1, 1, 10, 10, false, false, false, false);
        }

        // E.g. chapter 2, stage 5 builds "StageBattleData_2_5", which must match an id in
        // GameData.battleStageDatas.
        string key = "StageBattleData_" + GameData.selectStageData.chapterId + "_" + GameData.selectStageData.stageId;

        // Linear search that stops at the first match; a match is required, since limitTime is
        // read right after the loop.
        for (int i = 0; i < GameData.battleStageDatas.Count; ++i)
        {
            if (GameData.battleStageDatas[i].id.Equals(key))
            {
                stageData = GameData.battleStageDatas[i];
                break;
            }
        }

        defenseLimitTime = stageData.limitTime;

        // Maps the stage's type string to the enum; an unlisted string leaves stageType at its
        // default value.
        switch (stageData.stageType)
        {
            case "nomal":
                stageType = global::StageType.Nomal;
                break;
            case "defense":
                stageType = global::StageType.Defense;
                break;
            case "guard":
                stageType = global::StageType.Guard;
                break;
        }

        // Test play overrides both the stage type and the timer after the data-driven values are
        // set.
        if (TestPlay.IsTest)
        {
            stageType = TestPlay.StageType;
            defenseLimitTime = TestPlay.Timer;
        }

        // Shows the starting limit before play; the countdown itself only starts in BattleStart
        // for Defense stages.
        BattleUIMaster.Instance.DefenseTimerUpdate(defenseLimitTime);
        MapManager.Instance.InitMapSize();
    }

    private void Start()
    {
        Application.targetFrameRate = 60;

        BattleStageManager.Instance.StageInit();
        MapManager.Instance.MapLoad();
        SoundManager.Instance.MusicSoundPlay("siege");
        StoryProgress("BB");
    }

    public void BattleModeEffect()
    {
        switch (stageType)
        {
            case global::StageType.Nomal:
                nomalModeEffect.SetActive(true);
                break;
            case global::StageType.Defense:
                defenceModeEffect.SetActive(true);
                break;
            case global::StageType.Guard:
                guardModeEffect.SetActive(true);
                break;
        }
    }

    public void BattleStartEffect()
    {
        // Mirrors the finish effect's position: with a widget width of 1000, x is -(1000 - 472) /
        // 2 = -264 here and +264 in BattleFinishEffect, both at y 190.
        float x = -((BattleUIMaster.Instance.resultUIwidget.width - 472) / 2 );
        battleStartEffect.transform.localPosition = new Vector2(x, 190);
        // The battle begins before the start effect is shown, so timers and bases are already live
        // while it plays.
        BattleStart();
        battleStartEffect.SetActive(true);
    }

    public void BattleFinishEffect()
    {
        float x = (BattleUIMaster.Instance.resultUIwidget.width - 472) / 2;
        battleFinishEffect.transform.localPosition = new Vector2(x, 190);        
        battleFinishEffect.SetActive(true);
    }

    /// <summary>
    /// Kept so BattleFinish can stop the exact coroutines started in BattleStart; defenseTimerLoop
    /// stays null unless a Defense stage has started.
    /// </summary>
    IEnumerator timerLoop;
    IEnumerator defenseTimerLoop;
    /// <summary>
    /// 배틀 시작
    /// </summary>
    public void BattleStart()
    {
        isPlay = true;      

        timerLoop = TimerUpdate();
        StartCoroutine(timerLoop);

        // Grants 3 core at the start of each battle.
        BattleUIMaster.Instance.CoreValue += 3;

        // Only a positive limit sets isTimeLimit; zero or less leaves it false.
        if (defenseLimitTime > 0)
        {
            isTimeLimit = true;
        }

        // Resets timeScale to 1, so play starts at normal speed whatever value it held.
        InitBattle();

        Instance.SetActiveUI(true);

        BattleStageManager.Instance.StartStage();

        // The bases are moved to the map's positions before they are activated below, so they
        // appear already in place.
        allyBase.transform.position = MapManager.Instance.AllyBasePos;
        enemyBase.transform.position = MapManager.Instance.EnemyBasePos;

        // Nomal shows both bases; Defense hides the enemy base and starts the countdown that ends
        // in an ally win; Guard activates only the ally base in float mode and hides the buff UI,
        // leaving the enemy base as it was.
        switch (stageType)
        {
            case global::StageType.Nomal:
                allyBase.gameObject.SetActive(true);
                enemyBase.gameObject.SetActive(true);
                break;
            case global::StageType.Defense:
                allyBase.gameObject.SetActive(true);
                enemyBase.gameObject.SetActive(false);

                defenseTimerLoop = DefenseTimerUpdate();
                StartCoroutine(defenseTimerLoop);
                break;
            case global::StageType.Guard:
                allyBase.gameObject.SetActive(true);
                allyBase.FloatMode();
                buffUIRoot.SetActive(false);
                break;
        }

        // Star checks are rebuilt at each battle start from the stage's condition keys.
        SetStarCondition();

        ScreenHandler.Instance.ResetCamera();
    }

    public void BattleFinish(Team winTeam)
    {
        // Clears the play flags first, so BattlePause ignores input from this point on.
        canCoreRegen = false;
        isPlay = false;

        BattleUIMaster.Instance.coreMaxEffect.SetActive(false);

        if (timerLoop != null)
        {
            StopCoroutine(timerLoop);
        }

        if (defenseTimerLoop != null)
        {
            StopCoroutine(defenseTimerLoop);
        }

        isTimeLimit = false;
        // Restores normal speed, so a paused or doubled battle ends at scale 1; playSpeedUp itself
        // is not reset here.
        Time.timeScale = 1;

        // Subscribers are notified before winTeam and isClear are updated, so they learn the
        // winner only through the argument.
        battleEnd(winTeam);

        this.winTeam = winTeam;

        // Only an ally win marks the stage cleared; a loss or draw leaves isClear as it was.
        if (winTeam == Team.Ally )
        {
            isClear = true;
        }

        BattleFinishEffect();
    }

    public void BattleEnd()
    {
        // An ally win locks the camera and goes through the post-battle story, and StoryProgress
        // calls BattleEndRequest itself when there is no story; losses and draws send at once.
        if (winTeam == Team.Ally)
        {
            ScreenHandler.Instance.CanMove = false;
            StoryProgress("BA");
        }
        else
        {
            BattleEndRequest();
        }
    }

    public void BattleEndRequest()
    {
        // Any winTeam other than Ally or Enemy counts as a draw.
        if (winTeam == Team.Ally)
        {
            SendBattleData("win");
        }
        else if (winTeam == Team.Enemy)
        {
            SendBattleData("lose");
        }
        else //draw
        {
            SendBattleData("draw");
        }
    }

    void SetStarCondition()
    {
        // Slot i receives the list entry whose key matches the stage's i-th condition key; with
        // duplicate keys the last match wins, and an unmatched key leaves the slot unchanged.
        for (int i = 0 ; i < stageData.starCondition.Length; ++i)
        {
            for (int j = 0; j < GameData.starConditionListDatas.Count; ++j)
            {
                if (stageData.starCondition[i] == GameData.starConditionListDatas[j].key)
                {
                    StarConditionListData starConditionListData = GameData.starConditionListDatas[j];
                    starCheckDatas[i] = new StarCheckData(starConditionListData.conditionType, starConditionListData.conditionValue);
                }
            }
        }
    }

    /// <summary>
    /// 게임 종료 UI
    /// </summary>
    public void BattleResultUI()
    {
        BattleUIMaster.Instance.BattleResult(winTeam);
    }

    void InitBattle()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// 배틀의 성공, 패배, 무승부 결과 데이터를 전송 및 그에따른 데이터 처리
    /// </summary>
    /// <param name="battleResult">승리, 패배, 무승부</param>
    public void SendBattleData(string battleResult)
    {
        // Only a win evaluates stars and sends per-card missions; "lose" is sent for both losses
        // and draws.
        if (battleResult.Equals("win"))
        {
            //승리에따른 데이터 전송
            int deckCount = GameData.userDataInfo.cardDecks[GameData.userDataInfo.userData.selectCardDeck - 1].cards.Length;
            // Stars are evaluated here, so StarCount below sees fresh check flags.
            StarConditionCheck();
            BattleDataMessage.SendBattleResultData("win");

            // Adds one story-clear mission entry per card id in the selected deck; selectCardDeck
            // is 1-based, so deck 1 is index 0.
            for (int i = 0; i < deckCount; ++i)
            {
                BattleDataMessage.AddMissionData("m_b_storyClear_" + GameData.userDataInfo.cardDecks[GameData.userDataInfo.userData.selectCardDeck - 1].cards[i], 1);
            }

            // The triple-star mission is only added for stage ids 1, 6 and 12, keyed by chapter
            // and stage, e.g. "m_b_triplestart_2_6".
            if (StarCount >= 3)
            {
                if ((GameData.selectStageData.stageId == 1 || GameData.selectStageData.stageId == 6
                    || GameData.selectStageData.stageId == 12))
                {
                    BattleDataMessage.AddMissionData("m_b_triplestart_" + GameData.selectStageData.chapterId + "_" + GameData.selectStageData.stageId, 1);
                }
            }

            BattleDataMessage.AddMissionData("d_a_playStoryMode", 1);      

        }
        else
        {
            //패배 또는 무승부에 따른 데이터 전송
            BattleDataMessage.SendBattleResultData("lose");
        }

        // Buff usage and the queued mission data are processed for every result, after the result
        // message.
        BuffDataManager.Instance.ProcessUseBuffData();
        BattleDataMessage.SendMissionData();
    }

    /// <summary>
    /// Tests one star check against the current counters and, on success only, fills its
    /// conditionDesc with localized text formatted with conditionValue; an unknown checkType
    /// returns false.
    /// </summary>
    bool StarConditionLogic(ref StarCheckData starCheckData)
    {
        switch (starCheckData.checkType)
        {
            case "stageclear":
                if (isClear)
                {
                    // The text is chosen by stage type; a clear still returns true even if
                    // stageType matched none of the three.
                    if (stageType == global::StageType.Nomal)
                    {
                        starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_stageclear_nomarl"),
                        starCheckData.conditionValue.ToString());
                    }
                    else if (stageType == global::StageType.Defense)
                    {
                        starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_stageclear_defense"),
                        starCheckData.conditionValue.ToString());
                    }
                    else if (stageType == global::StageType.Guard)
                    {
                        starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_stageclear_guard"),
                        starCheckData.conditionValue.ToString());
                    }

                    return true;
                }

                return false;

            case "deadally":
                // A cap: passes when ally deaths are at or below the value, e.g. 3 deaths against
                // a value of 5 passes.
                if (DieAlly <= starCheckData.conditionValue)
                {
                    starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_deadally"),
                        starCheckData.conditionValue.ToString());

                    return true;
                }

                return false;

            case "killenemy":
                // Passes at or above the target, e.g. 10 kills against a value of 10 passes.
                if (DieEnemy >= starCheckData.conditionValue)
                {
                    starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_killenemy"),
                        starCheckData.conditionValue.ToString());

                    return true;
                }

                return false;

            case "spawnunit":
                if (SpawnUnit >= starCheckData.conditionValue)
                {
                    starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_spawnunit"),
                        starCheckData.conditionValue.ToString());

                    return true;
                }

                return false;

            case "basehp":
                // Compared as a ratio but displayed as a percentage, e.g. 0.5 is shown as "50".
                if(BaseHealthRatio >= starCheckData.conditionValue)
                {
                    starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_basehp"),
                        (starCheckData.conditionValue * 100f).ToString());

                    return true;
                }
                return false;

            case "nobuff":
                // Passes only when no buff was used; conditionValue only feeds the text.
                if(UseBuffCount <= 0)
                {
                    starCheckData.conditionDesc =
                        string.Format(NGUILocalization.GetValue("star_nobuff"),
                        starCheckData.conditionValue.ToString());

                    return true;
                }
                return false;
        }

        return false;
    }

    /// <summary>
    /// 별이 몇개인지 체크
    /// </summary>
    void StarConditionCheck()
    {
        // Each result is written back into its slot's check flag, which StarCount sums.
        for (int i = 0; i < starCheckDatas.Length; ++i)
        {
            starCheckDatas[i].check = StarConditionLogic(ref starCheckDatas[i]);
        }
    }

    /// <summary>
    /// 스토리 종류 처리         
    /// </summary>
    /// <param name="activePlace">BB=전투전, BA=전투후</param>
    public void StoryProgress(string activePlace)
    {
        // When the stage has a story flagged for this point, StoryManager takes over; otherwise
        // the mode effect or the result request runs directly.
        if (activePlace == "BB")
        {
            if (GameData.selectStageData.isBattleBeforeStory)
            {
                StoryManager.Instance.Setting(GameData.selectStageData, activePlace, false);
            }
            else
            {
                BattleModeEffect();
            }
        }
        else if (activePlace == "BA")
        {
            if (GameData.selectStageData.isBattleAfterStory)
            {
                StoryManager.Instance.Setting(GameData.selectStageData, activePlace, false);
            }
            else
            {
                BattleEndRequest();
            }
        }           
    }

    public void PlaySpeedUp()
    {
        // While paused, speed-up is blocked.
        if (isPause)
        {
            return;
        }

        if (playSpeedUp == false)
        {
            // This changes Time.timeScale directly. Pausing sets it to 0, and unpausing restores
            // the speed playSpeedUp holds.
            Time.timeScale = 2;
            playSpeedUp = true;

            UnityEngine.Color color = CommonUtility.HexToColor("FF7900FF");

            speedUpButton.defaultColor = color;
            speedUpButton.pressed = color;
            speedUpButton.hover = color;
        }
        else
        {
            Time.timeScale = 1;
            playSpeedUp = false;

            speedUpButton.defaultColor = UnityEngine.Color.white;
            speedUpButton.pressed = UnityEngine.Color.white;
            speedUpButton.hover = UnityEngine.Color.white;

            // Turning double speed off also resets the pause button's visual state.
            pauseUpButton.state = UIButtonColor.State.Normal;
        }
    }

    public void BattlePause()
    {
        // Ignored outside active play, including after BattleFinish.
        if (!isPlay)
        {
            return;
        }

        if (isPause == false)
        {
            BattleUIMaster.Instance.SetActivePauseUI(true);

            // A zero time scale halts time-scaled updates; the camera is also locked and music
            // paused until resume.
            Time.timeScale = 0;
            ScreenHandler.Instance.CanMove = false;
            SoundManager.Instance.MusicSoundPause(true);

            isPause = true;

            pauseUpButton.defaultColor = CommonUtility.HexToColor("FF7900FF");
            pauseUpButton.pressed = CommonUtility.HexToColor("FF7900FF");
            pauseUpButton.hover = CommonUtility.HexToColor("FF7900FF");
            pauseUpButton.state = UIButtonColor.State.Normal;
        }
        else
        {
            BattleUIMaster.Instance.SetActivePauseUI(false);

            SoundManager.Instance.MusicSoundPause(false);
            Time.timeScale = playSpeedUp ? 2 : 1;
            ScreenHandler.Instance.CanMove = true;
            isPause = false;

            pauseUpButton.defaultColor = UnityEngine.Color.white;
            pauseUpButton.pressed = UnityEngine.Color.white;
            pauseUpButton.hover = UnityEngine.Color.white;
            pauseUpButton.state = UIButtonColor.State.Normal;
        }
    }

    public void SetActiveUI(bool flag)
    {
        uiRoot.SetActive(flag);
    }

    /// <summary>
    /// 게임 진행 시간 흐름 체크
    /// </summary>
    IEnumerator TimerUpdate()
    {
        // Counts ticks from zero each battle; CombatUtils.updateInterval sets the tick length.
        playTime = 0;

        while (true)
        {
            yield return CombatUtils.updateInterval;
            playTime++;

            // The equality test fires once, at tick 60 with the default coreDoubleTime, and only
            // in Nomal stages.
            if (playTime == coreDoubleTime && stageType == global::StageType.Nomal)
            {
                BattleUIMaster.Instance.CoreRegenDouble();
            }

            BattleUIMaster.Instance.TimerUpdate(playTime);          
        }
    }

    IEnumerator DefenseTimerUpdate()
    {
        while (true)
        {
            yield return CombatUtils.updateInterval;
            // E.g. a limit of 3 shows 2, 1, 0 and ends the battle on the third tick; BattleFinish
            // then stops this coroutine through defenseTimerLoop.
            defenseLimitTime--;
            BattleUIMaster.Instance.DefenseTimerUpdate(defenseLimitTime);

            if (defenseLimitTime <= 0)
            {
                if (stageType == global::StageType.Defense)
                {
                    BattleFinish(Team.Ally);
                }
            }
        }
    }
}
