/*
 * Drives a Spine-animated combatant through spawning, detection, attack, skill, hit and death.
 * Spawn sets stats, team layers and a gauge bar, and then SpawnTimer fades the skeleton in and
 * calls StartCombat, which starts the Detect coroutine. On each detect tick, DetectAction picks a
 * state through ChangeState, which plays the matching animation. Spine Complete and Event
 * callbacks then return the entity to Idle, fire Attack or SpecialAction, or call Dead after the
 * death animation. Every health change goes through CurrentHealthPoint, which caps the value,
 * updates the bar and enters Dead at zero. HitEffect and HandleBuffs run alongside as per-entity
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Entity : MonoBehaviour
{
    public Spine.Unity.SkeletonAnimation skeletonAnim;
    public MeshRenderer skeletonMesh;

    /// <summary>
    /// One block is shared by every entity, and each Awake replaces it. For that reason, every
    /// write sets both fill properties before SetPropertyBlock instead of relying on earlier
    /// contents.
    /// </summary>
    protected static MaterialPropertyBlock mpb;
    protected static readonly string fillPhaseProperty = "_FillPhase";
    protected static readonly string fillColorProperty = "_FillColor";
    /// <summary>
    /// Shader property IDs for the two names above. Awake resolves them, and HitEffect and
    /// Unit.SetColor use them.
    /// </summary>
    protected int fillPhaseName;
    protected int fillColorName;
    /// <summary>
    /// The fill colour and phase that HitEffect restores after each flash. Awake starts them at
    /// white and zero, and Unit.SetColor replaces them.
    /// </summary>
    protected Color originColor;
    protected float originFillPhase;

    /******************** 체력바 ********************/
    public Transform myTr;
    public Transform hpDisplayPos;

    /******************** gauge Bar ********************/
    public GaugeBar hpBar;
    /****************** 팀 여부 *******************/
    public Team team;

    /// <summary> 상태 확인 </summary>
    [HideInInspector] public StateType state;
    /// <summary> 방향 확인 </summary>
    [HideInInspector] public CombatDirection direction;
    /// <summary> SO가 가진 데이터를 참조하는 entityID </summary>
    public string entityID;
    /// <summary> 레벨 </summary>
    public int entityLevel;
    /// <summary> 실제 스탯 저장 </summary>
    [HideInInspector] public StatList statList;
    /// <summary> 상태이상 </summary>
    [HideInInspector] public EffectStateList effectStateList;
    /// <summary> 버프 관리 </summary>
    public Buffs buffs;
    /// <summary> 공격 형식 저장 </summary>
    protected IAttack attack;
    /// <summary> 특수스킬 </summary>
    protected SkillData[] skillData;
    /// <summary> 사용할 특수스킬 ID </summary>
    protected int skillActionID;
    /// <summary> 현재 체력 </summary>
    protected int currentHealthPoint;
    /// <summary> 현재 방어력 </summary>
    protected int currentShieldPoint;
    /// <summary> 공격가능 쿨타임 </summary>
    private float lastAttackTime;
    /// <summary> Detect 코루틴 </summary>
    protected IEnumerator detect;
    /// <summary> SpawnTimer 코루틴 </summary>
    protected IEnumerator spawnTimer;

    /// <summary> 경계상자 </summary>
    public Collider2D detectSize;
    /// <summary> 경계상자 안에 물체가 들어왔는지 확인 </summary>
    public DetectCollider2D detectCollider;
    /// <summary> 공격받는 물체가 충돌되는 경계상자 </summary>
    public HitBox hitBox;

    /// <summary> 타격 애니 끄기 </summary>
    public bool canHitAnim = true;
    /// <summary> 지상공격 여부 </summary>
    public bool canGroundAttack = true;
    /// <summary> 공중공격 여부 </summary>
    public bool canAirAttack;
    /// <summary> targetLayer </summary>
    [HideInInspector] public LayerMask targetLayer;
    /// <summary> detectRange안에 들어온 물체 </summary>
    [HideInInspector] public Entity targetEntity;

    /// <summary> 공격 애니메이션의 이름 </summary>
    public string attackAnimName = "battle_attack";
    public string attackStartSound;
    /// <summary> 공격 이벤트때의 이름 </summary>
    public string attackEventSound;
    /// <summary> 유닛의 평상시 애니메이션의 이름 </summary>
    public string idleAnimName = "battle_idle";
    /// <summary> 유닛의 이동할때의 애니메이션 이름 </summary>
    public string walkAnimName = "battle_walk";
    /// <summary> 유닛의 죽을때의 애니메이션 이름 </summary>
    public string deadAnimName = "battle_die";
    /// <summary> 체력바와 실드바가 있는 GaugeBar 오브젝트</summary>
    private GameObject gaugeBar;
    /// <summary> 죽음상태 확인 </summary>
    [HideInInspector] public bool isDead;
    /// <summary> 피격상태 확인 </summary>
    [HideInInspector] public bool isOnHit;
    /// <summary> hpbar 출력 확인 </summary>
    private bool onHpbar;

    /// <summary> 공격입력시 나오는 이펙트 </summary>
    public string attackEffect;
    /// <summary>
    /// Reading this property consumes the cooldown: a true result stamps lastAttackTime, so read it
    /// only when an attack will really start. The delay is 5 minus the final AttackSpeed, so
    /// AttackSpeed 3 gives a 2 second wait. At AttackSpeed 5 or more, the delay is zero or negative
    /// and every check passes.
    /// </summary>
    public virtual bool CanAttack
    {
        get
        {
            float attackdelay = 5f - statList.stats[StatType.AttackSpeed].FinalValue;

            if ((lastAttackTime + attackdelay) < Time.time)
            {
                lastAttackTime = Time.time;
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// False while attacking, being hit, casting, stunned, knocked back, or with no detect
    /// collider. Detect skips the tick in those cases and StartCombat does not start detection.
    /// </summary>
    public bool CanDetect
    {
        get
        {
            if (state == StateType.Attack || state == StateType.Hit || state == StateType.Special ||
                effectStateList[EffectStateType.Stun].InEffect ||
                effectStateList[EffectStateType.Knockback].InEffect || detectCollider == null)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// The same rule as CanDetect without the collider check. Silence does not block movement.
    /// </summary>
    public virtual bool CanMove
    {
        get
        {
            if (state == StateType.Attack || state == StateType.Hit || state == StateType.Special ||
                effectStateList[EffectStateType.Stun].InEffect ||
                effectStateList[EffectStateType.Knockback].InEffect)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Silence blocks abilities, but unlike CanMove, stun and knockback do not.
    /// </summary>
    public bool CanAbility
    {
        get
        {
            if (state == StateType.Attack || state == StateType.Hit || state == StateType.Special ||
                effectStateList[EffectStateType.Silence].InEffect)
            {
                return false;
            }
            return true;
        }
    }
    public virtual int CurrentHealthPoint
    {
        get { return currentHealthPoint; }
        set
        {
            currentHealthPoint = value;
            // Caps the value at the final HealthPoint stat: with a max of 100, setting 80 + 30
            // stores 100. Values below zero pass through here and are handled further down.
            currentHealthPoint = currentHealthPoint > statList.stats[StatType.HealthPoint].FinalValue ? (int)statList.stats[StatType.HealthPoint].FinalValue : currentHealthPoint;

            /* 체력바가 없을 때 */
            if (onHpbar == false)
            {
                /************ set HPbar ************/
                hpBar = ComponentPool.Instance.TryGetComponent<GaugeBar>(gaugeBar);
                // While onHpbar is false (at first, and again after DeadState), the GaugeBar
                // component is fetched from the pooled gaugeBar object and re-parented under
                // hpDisplayPos before use.
                hpBar.transform.SetParent(hpDisplayPos);
                hpBar.OnGaugeBar();
                onHpbar = true;
            }
            /* 체력바 update */
            if (hpBar)
            {
                hpBar.UpdateGauge(HealthPointRatio);
            }
            /* 사망상태 */
            if (currentHealthPoint <= 0)
            {
                // Zero or below is stored as zero and enters Dead. ChangeState ignores a repeated
                // Dead, so later hits do not run DeadState again.
                currentHealthPoint = 0;
                ChangeState(StateType.Dead);
            }
        }
    }
    public int CurrentShieldPoint
    {
        get { return currentShieldPoint; }
        set
        {
            currentShieldPoint = value;
        }
    }
    /// <summary> 체력 퍼센트 확인 (0~1)</summary>
    public float HealthPointRatio { get { return currentHealthPoint / statList.stats[StatType.HealthPoint].FinalValue; } }



    private void Awake()
    {
        // InitEntity runs before mpb and the property IDs are set, so anything reached from
        // InitEntity or OtherInit sees the previous entity's block or none at all.
        InitEntity();

        mpb = new MaterialPropertyBlock();
        fillPhaseName = Shader.PropertyToID(fillPhaseProperty);
        fillColorName = Shader.PropertyToID(fillColorProperty);

        originColor = Color.white;
        originFillPhase = 0;
    }
    protected virtual void Start()
    {
        // The Spine event hooks are attached only when a skeleton is assigned. OnDestroy detaches
        // them.
        if (skeletonAnim != null)
        {
            skeletonAnim.state.Event += OnSpineEvent;
            skeletonAnim.state.Complete += State_Complete;
        }
    }

    void OnDestroy()
    {
        skeletonAnim.state.Event -= OnSpineEvent;
        skeletonAnim.state.Complete -= State_Complete;
    }

    private void FixedUpdate()
    {
        // Gives subclasses a physics-step hook. Unit uses it to refresh its depth each step.
        OtherUpdate();
    }
    public int GetHealthRatio(float ratio)
    {
        // Converts a fraction of max HP to whole points by clamping to 0..1 and truncating, so a
        // max of 150 at 0.33 gives 49.
        float tempRatio = Mathf.Clamp(ratio, 0, 1);
        int amount = (int)(statList.stats[StatType.HealthPoint].FinalValue * tempRatio);
        return amount;
    }
    public void SetHealthRatio(float ratio)
    {
        float tempRatio = Mathf.Clamp(ratio, 0, 1);
        // Uses the same conversion, then assigns through CurrentHealthPoint so the bar updates. A
        // ratio of 0 therefore kills the entity.
        int amount = (int)(statList.stats[StatType.HealthPoint].FinalValue * tempRatio);
        CurrentHealthPoint = amount;
    }

    protected virtual void InitEntity()
    {
        // Builds the coroutine instances and fresh stat, effect and buff containers. OtherInit
        // must run after this, because it writes into statList.
        detect = Detect();
        spawnTimer = SpawnTimer();

        /* 스탯 및 상태 초기화 */
        statList = new StatList();
        effectStateList = new EffectStateList();
        buffs = new Buffs(this);

        OtherInit();
    }
    protected virtual void OtherInit()
    {
        // Seeds move, attack-speed, range and lifetime base values from the data tables keyed by
        // entityID. HP and damage depend on the level and are set later, in SetStat. A missing
        // entityID key makes the dictionary indexer throw.
        if (this is Unit)
        {
            CharacterData characterComponent = Renvanex.GameData.characterDataDictionary[entityID];
            statList[StatType.MoveSpeed][StatValueType.BaseValue] = characterComponent.moveSpeed;
            statList[StatType.AttackSpeed][StatValueType.BaseValue] = characterComponent.attackSpeed;
            statList[StatType.MaxAttackRange][StatValueType.BaseValue] = characterComponent.attackRange;
        }
        if (this is BuildingUnit)
        {
            BuildingData semiObjectComponent = Renvanex.GameData.buildingDataDictionary[entityID];
            statList[StatType.MaxAttackRange][StatValueType.BaseValue] = semiObjectComponent.attackRange;
            statList[StatType.AttackSpeed][StatValueType.BaseValue] = semiObjectComponent.attackSpeed;
            statList[StatType.LifeTime][StatValueType.BaseValue] = semiObjectComponent.maintenanceTime;
        }
    }

    public virtual void DisplayMode()
    {
        // Writing Stop straight into state clears even a Dead state, and it ensures
        // ChangeState(Drag) is not ignored as a repeat. The half-transparent skeleton and trigger
        // collider mark the preview.
        isDead = false;
        state = StateType.Stop;
        ChangeState(StateType.Drag);

        skeletonAnim.skeleton.SetColor(new Color(1, 1, 1, 0.5f));
        detectSize.isTrigger = true;

        FlipX(false);
    }

    public void UpdateZ()
    {
        // Copies y into z, so depth follows screen height: an entity at y 2 gets z 2.
        myTr.position = new Vector3(myTr.position.x, myTr.position.y, myTr.position.y);
    }
    public virtual void StartCombat()
    {
        // Switching to Idle first matters, because CanDetect is false during Attack, Hit and
        // Special. The range is pushed to the detect collider before the first tick so that tick
        // already sees the final MaxAttackRange.
        ChangeState(StateType.Idle);
        skeletonAnim.skeleton.SetColor(Color.white);

        if (CanDetect && isDead == false)
        {
            detectCollider.SetRange(statList.stats[StatType.MaxAttackRange].FinalValue);
            StartCoroutine(detect);
        }
    }
    protected virtual void OtherUpdate()
    {

    }

    public virtual void OnDamage(int amount)
    {
        // Ignored once dead. Otherwise it subtracts through the property, so the cap, the bar
        // update and the death check all apply, and it sets isOnHit so that HitEffect flashes.
        if (isDead == true) return;

        CurrentHealthPoint -= amount;
        isOnHit = true;
    }
    public virtual void OnHeal(int amount)
    {
        if (isDead == true) return;

        // Heals through the property, so overheal is capped at max HP and a dead entity is
        // skipped.
        CurrentHealthPoint += amount;
    }

    protected virtual void Attack()
    {
        // Called from the Spine event during the attack animation, not when the state starts. The
        // hit lands on whatever targetEntity the last detect tick found.
        if (!string.IsNullOrEmpty(attackEventSound))
            SoundManager.Instance.EffectSoundPlay(attackEventSound);
        attack.Attack(this, targetEntity);
    }
    protected virtual void Move()
    {

    }
    protected virtual void SpecialAction()
    {
        // Stamps the use time of the skill ReadySkill chose, which starts that skill's cooldown.
        skillData[skillActionID].onTime = Time.time;
    }

    /// <summary> 스킬을 사용할 수 있는지 체크 </summary>
    protected virtual bool ReadySkill()
    {
        if (skillData == null)
            return false;

        /* 한가지 ability만 사용 */
        for (int i = 0; i < skillData.Length; i++)
        {
            // The first skill off cooldown wins. Because onTime starts at 0, a skill with cooldown
            // 3 becomes ready once Time.time passes 3.
            if (Time.time > skillData[i].onTime + skillData[i].cooldown)
            {
                skillActionID = i;
                return true;
            }
        }
        return false;
    }

    protected virtual IEnumerator Detect()
    {
        while (true)
        {
            // Keeps looping until DeadState or Unit.WinState stops it, waiting the shared detect
            // interval between ticks.
            if (isDead == false && CanDetect == true)
            {
                DetectAction();
            }
            yield return CombatUtils.detectInterval;
        }
    }

    protected virtual void DetectAction()
    {
        // The priority is skill, then an attack on a target in range, then Idle while the attack
        // cools down, then movement. A ready skill switches to Special even when no target is in
        // range.
        if (ReadySkill() == true)
        {
            ChangeState(StateType.Special);
            return;
        }

        // The out parameter overwrites targetEntity on every call, whether or not a target is
        // found.
        if (CombatUtils.OverlapColliderNear(detectCollider.Collider, targetLayer, out targetEntity) == true)
        {
            // CanAttack is read only here, so the cooldown is consumed only when an attack state
            // actually starts.
            if (CanAttack == true)
            {
                ChangeState(StateType.Attack);
                return;
            }
            ChangeState(StateType.Idle);
            return;
        }
        if (CanMove == true)
        {
            ChangeState(StateType.Move);
            Move();
        }
    }

    protected void ChangeState(StateType state)
    {
        // Re-entering the current state is ignored, so a looping animation does not restart on
        // every tick. Dead is final here; in this document only DisplayMode leaves it, by writing
        // state directly.
        if (this.state == state || this.state == StateType.Dead) return;

        this.state = state;

        switch (state)
        {
            case StateType.Idle:
                IdleState();
                break;
            case StateType.Move:
                MoveState();
                break;
            case StateType.Attack:
                AttackState();
                break;
            case StateType.Hit:
                HitState();
                break;
            case StateType.Dead:
                DeadState();
                break;
            case StateType.Special:
                SpecialActionState();
                break;
            case StateType.Stop:
                StopState();
                break;
            case StateType.Drag:
                DragState();
                break;
        }
    }
    protected virtual void IdleState()
    {
        skeletonAnim.AnimationState.SetAnimation(0, idleAnimName, true);
    }
    protected virtual void MoveState()
    {
        skeletonAnim.AnimationState.SetAnimation(0, walkAnimName, true);
    }
    protected virtual void AttackState()
    {
        // Speeds up the attack animation only above AttackSpeed 5: a final value of 6.5 gives a
        // timeScale of 2.5, while 5 or below keeps 1. State_Complete resets it to 1 afterwards.
        if (statList.stats[StatType.AttackSpeed].FinalValue > 5f)
        {
            skeletonAnim.timeScale = 1 + (statList.stats[StatType.AttackSpeed].FinalValue - 5f);
        }
        else
        {
            skeletonAnim.timeScale = 1f;
        }

        if (!string.IsNullOrEmpty(attackEventSound))
            SoundManager.Instance.EffectSoundPlay(attackStartSound);
        skeletonAnim.AnimationState.SetAnimation(0, attackAnimName, false);
    }

    protected virtual void HitState()
    {

    }
    public virtual void OnHitAnim()
    {
        // A hit interrupts only movement. An entity that is idle, attacking or casting keeps its
        // current animation.
        if (!canHitAnim) return;
        if (state == StateType.Move)
        {
            ChangeState(StateType.Hit);
        }
    }
    protected virtual void SpecialActionState()
    {
        // Plays the chosen skill's animation once. Its Spine event calls SpecialAction, and its
        // completion returns the entity to Idle.
        skeletonAnim.AnimationState.SetAnimation(0, skillData[skillActionID].animName, false);
    }
    protected virtual void DeadState()
    {
        // Marks the entity dead, returns the bar to the pool and stops detection. Clearing onHpbar
        // makes a later health change fetch a bar component again.
        isDead = true;
        onHpbar = false;
        if (hpBar != null)
            PoolManager.ReleaseObject(hpBar.gameObject);

        StopCoroutine(detect);
    }
    protected virtual void Dead()
    {
        // Runs only after the death animation completes, via State_Complete. It then fades the
        // entity out and releases it to the pool.
        if (team == Team.Ally)
        {
            if (this is Unit)
                BattleSceneManager.DieAlly++;
        }
        else if (this is Unit)
            BattleSceneManager.DieEnemy++;

        // Removes the entity from the generator's team list; unit deaths also bump DieAlly or DieEnemy.
        if (team == Team.Ally)
            GeneratorManager.Instance.allys.Remove(this);
        else if (team == Team.Enemy)
            GeneratorManager.Instance.enemys.Remove(this);

        StartCoroutine(DeadFadeOut());
    }
    protected virtual void StopState()
    {

    }
    protected virtual void DragState()
    {

    }
    public virtual IEnumerator DeadFadeOut()
    {
        // Alpha falls linearly from 1 to 0 over about one second of frame time. The skeleton is
        // left on the idle animation before the object goes back to the pool.
        float lerpTime = 0;

        while (lerpTime <= 1)
        {
            lerpTime += Time.deltaTime;
            skeletonAnim.skeleton.A = Mathf.Lerp(1f, 0f, lerpTime);

            yield return null;
        }
        skeletonAnim.AnimationState.SetAnimation(0, idleAnimName, true);
        yield return CombatUtils.detectInterval;
        PoolManager.ReleaseObject(gameObject);
    }


    /// Events ///
    protected virtual void State_Complete(Spine.TrackEntry trackEntry)
    {
        // Any animation that finishes while in Special, or the attack animation finishing, resets
        // timeScale and returns to Idle. The death animation finishing calls Dead instead.
        if (state == StateType.Special || trackEntry.Animation.Name.Equals(attackAnimName))
        {
            if (skeletonAnim.timeScale != 1)
            {
                skeletonAnim.timeScale = 1;
            }

            ChangeState(StateType.Idle);
        }
        else if (trackEntry.Animation.Name.Equals(deadAnimName))
        {
            Dead();
        }
    }
    protected virtual void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // Every Spine event is treated as the action frame. In Special it runs SpecialAction; in
        // Attack it plays the start sound and calls Attack. An animation with two events therefore
        // acts twice.
        if (state == StateType.Special)
        {
            SpecialAction();
        }
        else if (state == StateType.Attack)
        {
            SoundManager.Instance.EffectSoundPlay(attackStartSound);

            Attack();
        }
    }

    public virtual void FlipX(bool isFlip)
    {
        // True means facing left: the skeleton is mirrored, the direction is recorded, and the
        // detect collider is mirrored to match.
        skeletonAnim.skeleton.ScaleX = isFlip == true ? -1 : 1;
        direction = isFlip == true ? CombatDirection.Left : CombatDirection.Right;
        if (detectCollider)
            detectCollider.FlipX(isFlip);
    }

    protected virtual IEnumerator HitEffect()
    {
        while (true)
        {
            // Polls isOnHit every frame. A hit gives three white flashes, each lasting one hit
            // interval on and one off, and then clears the flag, so hits during the flashes do not
            // extend them.
            if (isOnHit == true)
            {
                for (int i = 0; i < 3; i++)
                {
                    mpb.SetColor(fillColorName, Color.white);
                    mpb.SetFloat(fillPhaseName, 1);
                    skeletonMesh.SetPropertyBlock(mpb);

                    yield return CombatUtils.hitEffectnterval;

                    mpb.SetColor(fillColorName, originColor);
                    mpb.SetFloat(fillPhaseName, originFillPhase);
                    skeletonMesh.SetPropertyBlock(mpb);

                    yield return CombatUtils.hitEffectnterval;
                }
                isOnHit = false;
            }
            yield return null;
        }
    }

    /// <summary> 버프 상태 처리 코루틴 </summary>
    protected virtual IEnumerator HandleBuffs()
    {
        while (true)
        {
            // While any buff is active, UpdateBuff runs once per update interval. Otherwise the
            // loop only checks again each frame.
            if (buffs.OnBuff == true)
            {
                yield return CombatUtils.updateInterval;
                buffs.UpdateBuff();
            }
            yield return null;
        }
    }

    public virtual void Spawn(Team team)
    {
        // Order matters. SetStat fills max HP before the bar and health use it, SetTeam sets
        // layers before detection runs, and SpawnState starts the fade-in that later calls
        // StartCombat.
        SetStat();
        SetTeam(team);
        SetHealthBar(team);
        UpdateZ();
        SpawnState();
    }
    public void SetHealthBar(Team team)
    {
        // Takes a GaugeBar from the pool at hpDisplayPos and keeps the pooled object in gaugeBar.
        // CurrentHealthPoint later reuses that object to fetch the component again.
        gaugeBar = Singleton<PoolManager>.Instance.spawnObject("GaugeBar", hpDisplayPos.position, Quaternion.identity);
        hpBar = ComponentPool.Instance.TryGetComponent<GaugeBar>(gaugeBar);
        hpBar.transform.SetParent(hpDisplayPos);

        hpBar.InitGaugeBar(team, entityLevel);
    }
    public virtual void SetTeam(Team team)
    {
        this.team = team;

        // Allies face right and target the Enemy layer, while enemies face left and target Ally.
        // targetLayer is assigned fresh only when canGroundAttack is true; the air bit is ORed
        // onto whatever value it already holds.
        if (team == Team.Ally)
        {
            FlipX(false);
            detectSize.gameObject.layer = LayerMask.NameToLayer("Ally");

            if (canGroundAttack == true)
            {
                targetLayer = 1 << LayerMask.NameToLayer("Enemy");
            }
            if (canAirAttack == true)
            {
                targetLayer |= 1 << LayerMask.NameToLayer("AirEnemy");
            }
        }
        else
        {
            FlipX(true);
            detectSize.gameObject.layer = LayerMask.NameToLayer("Enemy");

            if (canGroundAttack == true)
            {
                targetLayer = 1 << LayerMask.NameToLayer("Ally");
            }
            if (canAirAttack == true)
            {
                targetLayer |= 1 << LayerMask.NameToLayer("AirAlly");
            }
        }
    }

    public virtual void SetStat()
    {
        if (this is Unit)
        {
            CharacterData characterComponent = Renvanex.GameData.characterDataDictionary[entityID];
            // The level indexes the stat list from 1, so entityLevel 1 reads element 0. Level 0,
            // or a level past the end of the list, throws.
            CharacterStatData characterData = Renvanex.GameData.characterStatDataInfoDictionary[entityID].characterStatDataList[entityLevel - 1];

            statList[StatType.HealthPoint][StatValueType.BaseValue] = characterData.healthPoint;
            statList[StatType.AttackDamage][StatValueType.BaseValue] = characterData.attackDamage;
            statList[StatType.MoveSpeed][StatValueType.BaseValue] = characterComponent.moveSpeed;
            statList[StatType.AttackSpeed][StatValueType.BaseValue] = characterComponent.attackSpeed;
            statList[StatType.MaxAttackRange][StatValueType.BaseValue] = characterComponent.attackRange;
        }
        if (this is BuildingUnit)
        {
            BuildingData semiObjectComponent = Renvanex.GameData.buildingDataDictionary[entityID];
            BuildingStatData semiObjectData = Renvanex.GameData.buildingStatDataInfoDictionary[entityID].buildingStatDataList[entityLevel - 1];

            statList[StatType.HealthPoint][StatValueType.BaseValue] = semiObjectData.healthPoint;
            statList[StatType.AttackDamage][StatValueType.BaseValue] = semiObjectData.attackDamage;
            statList[StatType.MaxAttackRange][StatValueType.BaseValue] = semiObjectComponent.attackRange;
            statList[StatType.AttackSpeed][StatValueType.BaseValue] = semiObjectComponent.attackSpeed;
            statList[StatType.LifeTime][StatValueType.BaseValue] = semiObjectComponent.maintenanceTime;
        }

        // Writes full HP directly, bypassing the setter, so no bar fetch or death check runs here.
        currentHealthPoint = (int)statList.stats[StatType.HealthPoint].FinalValue;
    }
    /// <summary> Spawn 후 일정정도 스폰 애니메이션 출력 </summary>
    protected virtual void SpawnState()
    {
        // The flash and buff coroutines start on every spawn. Clones skip the fade-in and start
        // fighting at once; all other entities get a fresh SpawnTimer.
        StartCoroutine(HitEffect());
        StartCoroutine(HandleBuffs());

        if (effectStateList[EffectStateType.Clone].InEffect)
        {
            StartCombat();
            return;
        }

        spawnTimer = SpawnTimer();
        StartCoroutine(spawnTimer);
    }
    protected LayerMask GetTargetLayer(Team team, bool includeAir)
    {
        switch (team)
        {
            case Team.Ally:
                if (includeAir == false)
                {
                    return this.team == Team.Ally ? 1 << LayerMask.NameToLayer("Ally")
                                             : 1 << LayerMask.NameToLayer("Enemy");
                }
                return this.team == Team.Ally ? 1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("AirAlly")
                                         : 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("AirEnemy");
            case Team.Enemy:
                if (includeAir == false)
                {
                    return this.team == Team.Enemy ? 1 << LayerMask.NameToLayer("Enemy")
                                              : 1 << LayerMask.NameToLayer("Ally");
                }
                return this.team == Team.Enemy ? 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("AirEnemy")
                                          : 1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("AirAlly");
            // Team.All combines all four ground and air layers. Any other team value yields only
            // the Default layer.
            case Team.All:
                return 1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("AirAlly") |
                       1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("AirEnemy");
            default:
                return 1 << LayerMask.NameToLayer("Default");
        }
    }

    private IEnumerator SpawnTimer()
    {
        // Fades alpha from 0 to 0.5 over about one second, waits one update interval, and then
        // starts combat. StartCombat sets the colour back to opaque white.
        float lerpTime = 0;
        while (lerpTime < 1)
        {
            lerpTime += Time.deltaTime;
            skeletonAnim.skeleton.SetColor(new Color(1, 1, 1, Mathf.Lerp(0f, 0.5f, lerpTime)));

            yield return null;
        }
        yield return CombatUtils.updateInterval;
        StartCombat();
    }
}
