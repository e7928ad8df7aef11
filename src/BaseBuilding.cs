/*
 * Acts as one team's home base: its health drives the battle HUD, and its death ends the battle.
 * Start sets the target mask from the team and the air-attack flag, then loads level-based stats.
 * For the ally side, Start also launches a coroutine that slides the base right while it floats
 * with no enemy in front, and declares an ally win when it reaches the guard goal. FloatMode only
 * plays the float or landing animation; isFloat turns true when the float animation completes.
 * RailGun plays the skill animation, whose Spine events fire two projectiles, and blocks normal
 * attacks until that animation completes.
 */
using Newtonsoft.Json;
using Renvanex;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class BaseBuilding : Entity
{
    public ProjectileAttack skillAttack;
    public Transform skillFirePos;
    public DetectCollider2D enemyDetectCollider;
    public DetectCollider2D skillDetectCollider;
    AoeEffect skillAoeEffect;

    private const string skillSound = "veronica_normal";

    #region 기본 비행시전시 특수행동에 의해 재정의 된 변수 및 메서드
    /// <summary>
    /// findTarget is written only by the floating branch of DetectAction, so an enemy inside
    /// enemyDetectCollider halts the advance.
    /// </summary>
    public override bool CanMove => isFloat && !findTarget;

    /// <summary>
    /// isAction is set by RailGun and cleared when the "skill" animation completes, so normal
    /// attacks pause for the whole skill.
    /// </summary>
    public override bool CanAttack => base.CanAttack && !isAction;

    /// <summary>
    /// Writes the field directly, clamps it to the range 0 to max, and pushes the new ratio to the
    /// HUD on every assignment.
    /// </summary>
    public override int CurrentHealthPoint { 
        get => base.CurrentHealthPoint; 
        set {
            currentHealthPoint = value;
            // Example: with a max of 1000, assigning 1200 stores 1000, and assigning -50 stores 0
            // and enters the Dead state.
            if(currentHealthPoint > statList.stats[StatType.HealthPoint].FinalValue) {
                currentHealthPoint = (int)statList.stats[StatType.HealthPoint].FinalValue;
            }
            if(currentHealthPoint <= 0) {
                currentHealthPoint = 0;
                ChangeState(StateType.Dead);
            }
            // Only the ally base also publishes its ratio to BattleSceneManager.BaseHealthRatio;
            // the enemy base only updates its HUD bar.
            if(team == Team.Ally) {
                BattleUIMaster.Instance.UpdateAllyHp(HealthPointRatio);
                BattleSceneManager.BaseHealthRatio = HealthPointRatio;
            } else if(team == Team.Enemy) {
                BattleUIMaster.Instance.UpdateEnemyHp(HealthPointRatio);
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        if (team == Team.Ally) {
            BattleSceneManager.BaseHealthRatio = HealthPointRatio;
        }

        StartCoroutine(HitEffect());
        StartCombat();

        if (team == Team.Ally) {
            // Each layer index n adds bit 1 << n to the mask, so the mask matches the opposing
            // ground layer plus its air layer when canAirAttack is set.
            targetLayer = 1 << LayerMask.NameToLayer("Enemy");
            if (canAirAttack) {
                targetLayer = targetLayer | 1 << LayerMask.NameToLayer("AirEnemy");
            }
        } else if (team == Team.Enemy) {
            targetLayer = 1 << LayerMask.NameToLayer("Ally");
            if (canAirAttack) {
                targetLayer = targetLayer | 1 << LayerMask.NameToLayer("AirAlly");
            }
        }

        SetStat();
        if(team == Team.Ally) {
            // The enumerator is kept in moveEvent so that MoveMode can stop itself on arrival.
            moveEvent = MoveMode();
            StartCoroutine(moveEvent);
        }
    }
    #endregion

    #region 특수행동 관련 변수 및 메서드
    /// <summary>
    /// 이하 특수 행동 관련 변수 및 메서드
    /// </summary>
    IEnumerator moveEvent;
    float guardGoalPos;
    private bool isFloat = false;
    private bool findTarget = false;
    private bool isAction = false;

    /// <summary>
    /// When floating, this lands at once by clearing isFloat. Otherwise it plays "float" and caches
    /// the goal x; isFloat turns true only when that animation completes.
    /// </summary>
    public void FloatMode() {
        if(isFloat) {
            isFloat = false;
            skeletonAnim.AnimationState.SetAnimation(0, "landing", false);
        }else {
            skeletonAnim.AnimationState.SetAnimation(0, "float", false);
            guardGoalPos = MapManager.Instance.guardGoalPos;
            
        }
    }

    IEnumerator MoveMode() {
        // Progress is measured against the map width less 18. Example: a width of 118 gives a
        // range of 100, so at 3 units per second the gauge fills after about 33 seconds of
        // movement.
        float gaugeRange = MapManager.Instance.MapWidth - 18f;
        float totalMoveRange = 0;
        while (true) {
            if(CanMove) {
                float pos = Time.deltaTime * 3f;
                totalMoveRange += pos;
                // The gauge counts only distance moved while CanMove held, not the absolute x
                // position.
                float movePersent = totalMoveRange / gaugeRange;
                myTr.position += Vector3.right * pos;
                BattleUIMaster.Instance.UpdateGuardGauge(movePersent);

                // guardGoalPos is cached in FloatMode before isFloat can turn true, so it is set
                // whenever this branch runs.
                if (myTr.position.x >= guardGoalPos) {
                    BattleSceneManager.Instance.BattleFinish(Team.Ally);
                    StopCoroutine(moveEvent);
                }
            }
            yield return null;
        }
    }
    #endregion

    public override void SetStat() {
        // The level table is loaded from Resources once and shared through GameData. Levels index
        // it as level - 1, so they are 1-based, and a level of 0 would index -1 and throw.
        if(GameData.basecampLevelDataList.Count == 0) {
            GameData.basecampLevelDataList = Resources.Load<BasecampLevelDataList>("BasecampLevelDataList").list;
        }

        if(team == Team.Ally) {
            UserBasecampData userBasecampData = GameData.userDataInfo.userBasecampData;
            powerLevel = userBasecampData.attackPointLevel;
            healthLevel = userBasecampData.healthPointLevel;
            coreSpeedLevel = userBasecampData.coreProduceSpeedLevel;
            entityLevel = GameData.userDataInfo.userData.level;
            BattleUIMaster.CoreRegenSpeed = GameData.basecampLevelDataList[coreSpeedLevel - 1].coreProduceSpeed;

        } else {
            // The enemy base uses one level for attack, health and the displayed level; test play
            // replaces the stage's base level.
            int enemyLevel = 1;
            if (TestPlay.IsTest) {
                enemyLevel = TestPlay.EnemyBaseLevel;
            } else {
                enemyLevel = BattleSceneManager.StageData.baseLevel;
            }
            powerLevel = enemyLevel;
            healthLevel = enemyLevel;
            entityLevel = enemyLevel;
        }
        
        BattleUIMaster.Instance.SetLevelInfo(team, entityLevel);

        // Example: a powerLevel of 3 reads the attackPoint of table row 2.
        statList.stats[StatType.AttackDamage][StatValueType.BaseValue] = GameData.basecampLevelDataList[powerLevel - 1].attackPoint;
        statList[StatType.HealthPoint][StatValueType.BaseValue] = GameData.basecampLevelDataList[healthLevel - 1].healthPoint; 
        // Assigns the field rather than the property, so the clamp, the Dead check and the HUD
        // update in the setter do not run here.
        currentHealthPoint = (int)statList.stats[StatType.HealthPoint].FinalValue;
    }

    protected override void OtherInit() {
        base.OtherInit();
        
        statList.stats[StatType.MaxAttackRange][StatValueType.BaseValue] = 25f;
        attack = new NomalAttack(new DamageEffect());

        MapManager.Instance.groundMap.GenerateMap();

        DamageEffect effect = new DamageEffect();
        effect.damageBounsPoint = 10000;
        skillAoeEffect = new AoeEffect(effect, skillDetectCollider, targetLayer, TargetType.All, false);

        // This projectile carries the skill AOE and is fired twice per skill Spine event in
        // OnSpineEvent.
        skillAttack = new ProjectileAttack("SuperCannonBall", skillAoeEffect);
        skillAttack.SetFirePos(skillFirePos);
    }

    #region Base State 관련 메서드
    /// <summary>
    /// 이하 Base State 관련 메서드 
    /// </summary>
    private int powerLevel; //공격력 레벨
    private int healthLevel; // 체력 레벨
    private int coreSpeedLevel; // 코어 생성 속도 레벨

    /// <summary>
    /// While floating, detection only sets findTarget, which stops movement, and no attack starts.
    /// On the ground, a target inside detectCollider starts the Attack state when CanAttack allows
    /// it.
    /// </summary>
    protected override void DetectAction() {
        if (isFloat) {
            if (CombatUtils.OverlapColliderNear(enemyDetectCollider.Collider, targetLayer, out targetEntity)) {
                findTarget = true;
            } else {
                findTarget = false;
            }
        } else {
            if (CombatUtils.OverlapColliderNear(detectCollider.Collider, targetLayer, out targetEntity)) {

                if (CanAttack) {
                    ChangeState(StateType.Attack);
                }
            }
        }
    }

    protected override bool ReadySkill() {
        // The overlap check also assigns targetEntity as a side effect, even when base readiness
        // fails after it.
        if(base.ReadySkill() && CombatUtils.OverlapColliderNear(detectCollider.Collider, targetLayer, out targetEntity)) {
            return true;
        }
        return false;
    }

    protected override void AttackState() {
        if (!string.IsNullOrEmpty(attackEventSound)) {
            SoundManager.Instance.EffectSoundPlay(attackStartSound);
        }

        // Only Unit targets get an attack animation. A floating base plays none, and flying units
        // get "att2".
        if(targetEntity is Unit) {
            if (isFloat) {
                return;
            }

            if ((targetEntity as Unit).isFly) {
                skeletonAnim.AnimationState.SetAnimation(0, airAttackAnimName, false);
            } else {
                skeletonAnim.AnimationState.SetAnimation(0, attackAnimName, false);
            }
        }
    }

    private const string airAttackAnimName = "att2";

    protected override void State_Complete(TrackEntry trackEntry)
    {
        base.State_Complete(trackEntry);

        // Completing an air attack returns to Idle here; completing a ground attack is left to the
        // base handler.
        if (trackEntry.Animation.Name.Equals(airAttackAnimName)) {
            ChangeState(StateType.Idle);
        }

        // isFloat is set only here, which enables CanMove and the floating branch of DetectAction.
        if (trackEntry.Animation.Name.Equals("float")) {
            skeletonAnim.AnimationState.SetAnimation(0, "move", true);
            isFloat = true;
        }

        if (trackEntry.Animation.Name.Equals("skill")) {
            isAction = false;
        }
     }

    protected override void DeadState() {
        SoundManager.Instance.EffectSoundPlay("base_destroy");
        isFloat = false;
        // Moving the detect collider to the Dead layer takes it out of the Ally, Enemy and air
        // masks that targeting uses.
        detectSize.gameObject.layer = LayerMask.NameToLayer("Dead");
        skeletonAnim.AnimationState.SetAnimation(0, deadAnimName, false);
    }

    protected override void Dead() {
        // Does nothing once the battle has stopped; otherwise the opposing team is declared the
        // winner.
        if (!BattleSceneManager.Instance.isPlay) {
            return;
        }

        if(team == Team.Ally) {
            BattleSceneManager.Instance.BattleFinish(Team.Enemy);
        } else if (team == Team.Enemy) {
            BattleSceneManager.Instance.BattleFinish(Team.Ally);
        }
    }

    protected override void IdleState()
    {
    }

    public void RailGun() {
        skeletonAnim.AnimationState.SetAnimation(0, "skill", false);
        isAction = true;
    }

    #endregion

    #region 스파인 이벤트 관련 메소드
    /// <summary>
    /// 이하 스파인 이벤트 관련 메소드 정의
    /// </summary>
    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e) {
        base.OnSpineEvent(trackEntry, e);
        if ((trackEntry.Animation.Name.Equals("skill"))) {
            // Each Spine event of the skill animation fires two shots at points 20 units right of
            // the base and 3 units above and below it.
            skillAttack.Attack(this, (Vector2)(myTr.localPosition + new Vector3(20, 3)));
            skillAttack.Attack(this, (Vector2)(myTr.localPosition + new Vector3(20, -3)));
        }
    }
    #endregion
}
