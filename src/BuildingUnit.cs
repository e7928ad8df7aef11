/*
 * Provides pooled building entities that block ground navigation, lose health once per second
 * until their lifetime runs out, and specialise into turret and utility types. Spawn shrinks the
 * obstacle collider, registers it and regenerates the ground map. SpawnState plays the build
 * animation, and StartCombat runs only when that animation completes. DeadState unregisters the
 * obstacle and releases the HP bar, and Dead returns the object to the pool. DisplayMode enlarges
 * the collider by the same amount Spawn removes and parks the building in a stopped trigger state.
 * Subclasses build their attack in OtherInit, start loops in StartCombat, and drive on/off states
 * through animation completion.
 */
using Newtonsoft.Json;
using Renvanex;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region 건물 목록
/// <summary>
/// 건물 목록
/// </summary>

public class BuildingUnit : Entity
{
    public PolyNav.PolyNavObstacle obstacle;
    public string buildAnimName;
    private float lifeTime;
    private int tickDamage;
    /// <summary>
    /// Positive infinity means no tick is due until SetStat schedules the first one.
    /// </summary>
    float tickTime = float.PositiveInfinity;
    public bool isStageBuilding = false;
    protected string buildSound = "build";

    protected override void OtherInit()
    {
        base.OtherInit();
        // The lifetime stat is truncated to a whole number before it is used as the divisor in
        // SetStat.
        lifeTime = (int)statList.stats[StatType.LifeTime].FinalValue;
        detectSize.gameObject.layer = LayerMask.NameToLayer("Obstacle");
    }

    protected override void OtherUpdate() {
        if (isStageBuilding) {
            return;
        }
        
        // Applies at most one tick per frame. After a stall, tickTime trails Time.time and the
        // missed ticks land on the frames that follow.
        if (Time.time > tickTime) {
            CurrentHealthPoint = CurrentHealthPoint - tickDamage;
            tickTime += 1;
        }
    }

    protected override void DeadState() {
        base.DeadState();
        // Pushing tickTime back to infinity stops further decay while the death animation plays.
        tickTime = float.PositiveInfinity;
        detectSize.isTrigger = false;
        detectSize.gameObject.layer = LayerMask.NameToLayer("Dead");
        SoundManager.Instance.EffectSoundPlay(buildSound);

        // Setting hpBar to null after release keeps the pooled bar from being released a second
        // time.
        if(hpBar) {
            PoolManager.ReleaseObject(hpBar.gameObject);
        }
        hpBar = null;
        // Removing the obstacle and regenerating the map reopens paths through the building's
        // footprint.
        MapManager.Instance.groundMap.RemoveObstacle(obstacle);
        MapManager.Instance.groundMap.GenerateMap();
        skeletonAnim.AnimationState.SetAnimation(0, deadAnimName, false);
    }

    /// <summary>
    /// Grows the collider by 1.5 on each axis, the same amount Spawn removes. Example: a 3 by 2 box
    /// becomes 4.5 by 3.5 here and returns to 3 by 2 on Spawn, so the two calls must alternate.
    /// </summary>
    public override void DisplayMode() {
        if(obstacle.myCollider is BoxCollider2D) {
            (obstacle.myCollider as BoxCollider2D).size += new Vector2(1.5f, 1.5f);
        }
        // Resets the animation, state, death flag and facing so that a pooled instance starts from
        // a neutral stopped state.
        skeletonAnim.AnimationState.SetEmptyAnimation(0, 0);
        state = StateType.Stop;
        isDead = false;
        detectSize.isTrigger = true;
        obstacle.enabled = false;
        skeletonAnim.skeleton.ScaleX = 1;
        direction = CombatDirection.Right;
        if (detectCollider) {
            detectCollider.FlipX(false);
        }
    }

    protected override void Dead() {
        // Clearing isStageBuilding means a reused pooled instance decays unless it is flagged
        // again.
        isStageBuilding = false;
        PoolManager.ReleaseObject(gameObject);
    }

    public override void Spawn(Team team) {
        obstacle.enabled = true;
        if (obstacle.myCollider is BoxCollider2D) {
            (obstacle.myCollider as BoxCollider2D).size -= new Vector2(1.5f, 1.5f);
        }
        // The obstacle is registered and the map regenerated before base.Spawn runs.
        MapManager.Instance.groundMap.AddObstacle(obstacle);
        MapManager.Instance.groundMap.GenerateMap();
        base.Spawn(team);
    }

    public override void SetStat() {
        base.SetStat();
        // Example: 600 health and a lifetime of 60 give 10 damage per tick, which empties health
        // in about 60 seconds; the division truncates toward zero.
        tickDamage = (int)(currentHealthPoint / lifeTime);
        tickTime = Time.time + 1;
    }

    protected override void State_Complete(TrackEntry trackEntry)
    {
        base.State_Complete(trackEntry);
        if (trackEntry.Animation.Name.Equals(buildAnimName)) {
            StartCombat();
        }
    }

    protected override void SpawnState()
    {
        SoundManager.Instance.EffectSoundPlay(buildSound);
        skeletonAnim.AnimationState.SetAnimation(0, buildAnimName, false);
        StartCoroutine(HitEffect());
        StartCoroutine(HandleBuffs());
    }

    protected override void DetectAction() {
        // The skill takes priority, and a normal attack is checked only when no skill is ready.
        if (ReadySkill()) {
            ChangeState(StateType.Special);
        } else if (CombatUtils.OverlapColliderNear(detectCollider.Collider, targetLayer, out targetEntity)) {
            if (CanAttack) {
                ChangeState(StateType.Attack);
            }
        }
    }

    protected override void IdleState() {
    }
}
#endregion

#region 대공 터렛
public class Antiaircraft : BuildingUnit
{
    public Transform[] firePos;
    public Transform rangeRoot;
    public DetectCollider2D aoeCollider;

    AoeEffect AoeEffect;
    int attackCount;

    float minPosX;
    float minPosY;
    float maxPosX;
    float maxPosY;

    protected override void OtherInit() {
        base.OtherInit();
        // The AOE is built once here with whatever targetLayer holds when OtherInit runs.
        attack = new ProjectileAttack("AntiaircraftMissile", 
            new AoeEffect(new DamageEffect(), aoeCollider, targetLayer, TargetType.Unit, true));
    }

    public override void FlipX(bool isFlip) {
        skeletonAnim.skeleton.ScaleX = isFlip ? -1 : 1;
        direction = isFlip ? CombatDirection.Left : CombatDirection.Right;
        // rangeRoot is mirrored along with the skeleton so that whatever hangs under it follows
        // the facing.
        rangeRoot.localScale = isFlip ? new Vector2(-1, 1) : new Vector2(1, 1);
    }

    /// <summary>
    /// Cycles through the fire points in order. Example: with three points, shots leave from 0, 1,
    /// 2 and then 0 again.
    /// </summary>
    protected override void Attack() {
        (attack as ProjectileAttack).SetFirePos(firePos[attackCount]);

        base.Attack();
        attackCount++;
        if (attackCount >= firePos.Length) {
            attackCount = 0;
        }
    }
    protected override void IdleState() {
        base.IdleState();
        // Going idle resets the cycle, so each new engagement starts from the first fire point.
        attackCount = 0;
    }
}
#endregion
#region 블리자드 발전기
public class Blizzardgenerator : BuildingUnit {
    public DetectCollider2D aoeDetectCollider;
    public SkeletonAnimation effectBack;
    public GameObject effectUp;

    bool isOn = false;
    bool turningOn = false;

    AoeEffect aoeDebuffEffect;
    /// <summary>
    /// CanAttack mirrors isOn, so DetectAction reads it as the on/off flag; this class never enters
    /// the Attack state itself.
    /// </summary>
    public override bool CanAttack => isOn;

    protected override void OtherInit() {
        base.OtherInit();
        aoeDebuffEffect = new AoeEffect(new AddBuffEffect(new SlowDebuff(2f, 0.5f)),
            aoeDetectCollider, targetLayer, TargetType.Unit, false);
    }

    public override void StartCombat() {
        base.StartCombat();
        StartCoroutine(DebuffLoop());
        ChangeState(StateType.Idle);
        isOn = false;
        turningOn = false;
    }

    protected override void DetectAction() {
        if(isOn) {
            // While on, an empty AOE area starts the shutdown animation even if detectCollider
            // still holds a target.
            if (!CombatUtils.OverlapColliderNear(aoeDetectCollider.Collider, targetLayer,out targetEntity )) {
                isOn = false;
                turningOn = true;
                effectBack.gameObject.SetActive(false);
                skeletonAnim.AnimationState.SetAnimation(0, "3-3.att_end", false);
            }
        }

        // While a start or end animation plays, detection is skipped until State_Complete clears
        // turningOn.
        if (turningOn) {
            return;
        }

        // Example: a target enters while off, so "3-1.att_start" plays. Its completion turns the
        // generator on, and the debuff then applies until no target remains and "3-3.att_end"
        // plays.
        if (CombatUtils.OverlapColliderNear(detectCollider.Collider, targetLayer, out targetEntity)) {
            if (CanAttack) {
                isOn = true;
            } else {
                turningOn = true;
                skeletonAnim.AnimationState.SetAnimation(0, "3-1.att_start", false);
            }
        } else {
            if (CanAttack) {
                isOn = false;
                turningOn = true;
                effectBack.gameObject.SetActive(false);
                skeletonAnim.AnimationState.SetAnimation(0, "3-3.att_end", false);
            }
        }
    }

    protected override void State_Complete(TrackEntry trackEntry) {
        base.State_Complete(trackEntry);

        if (trackEntry.Animation.Name.Equals("3-1.att_start")) {
            turningOn = false;
            skeletonAnim.AnimationState.SetAnimation(0, "3-2.att_loop", true);
            effectBack.gameObject.SetActive(true);
            // Places the back effect at the target that detection found last.
            effectBack.transform.position = targetEntity.myTr.position;
            isOn = true;
        } else if(trackEntry.Animation.Name.Equals("3-3.att_end")) {
            turningOn = false;
            ChangeState(StateType.Idle);
        }
    }

    /// <summary>
    /// While on, the slow is applied once per updateInterval plus one frame; while off, the flag is
    /// polled every frame.
    /// </summary>
    IEnumerator DebuffLoop() {
        while (true) {
            if (isOn) {
                aoeDebuffEffect.Apply(this, null);
                yield return CombatUtils.updateInterval;
            }
            yield return null;
        }
    }

    protected override void DeadState() {
        base.DeadState();
        isOn = false;
    }

    protected override void IdleState() {
        // Loops the idle animation, which the empty BuildingUnit version does not do.
        skeletonAnim.AnimationState.SetAnimation(0, idleAnimName, true);
    }
}
#endregion
#region 벙커
public class Bunker : BuildingUnit
{
    /// <summary>
    /// Set when the "open" animation completes and cleared when "close" completes; it gates all
    /// attacks.
    /// </summary>
    private bool isOpen = false;
    private DamageEffect damageEffect;
    public override bool CanAttack => isOpen;

    private const string openAnimName = "open";
    private const string closeAnimName = "close";
    private const string leftAttackName = "att_b";
    private const string rightAttackName = "att_f";
    private const string buildUpName = "buildup";

    protected override void OtherInit() {
        base.OtherInit();
        damageEffect = new DamageEffect();
        damageEffect.hitAnim = false;
        attack = new NomalAttack(damageEffect);
    }

    protected override void AttackState() {
        if (isOpen && targetEntity != null) {
            // Picks the animation by horizontal side; a target at exactly the same x leaves the
            // current animation unchanged.
            if(myTr.position.x > targetEntity.myTr.position.x) {
                skeletonAnim.AnimationState.SetAnimation(0, leftAttackName, true);
            } else if (myTr.position.x < targetEntity.myTr.position.x) {
                skeletonAnim.AnimationState.SetAnimation(0, rightAttackName, true);
            }
        }
    }

    /// <summary>
    /// Fires on every Spine event while in the Attack state and skips the base handler.
    /// </summary>
    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e) {
        if(state == StateType.Attack) {
            SoundManager.Instance.EffectSoundPlay("bunkershot");
            attack.Attack(this, targetEntity);
        }
    }

    /// <summary>
    /// Replaces the base handler, so build and death completions are handled here directly.
    /// </summary>
    protected override void State_Complete(TrackEntry trackEntry) {
        if (trackEntry.Animation.Name.Equals(openAnimName)) {
            isOpen = true;
        } else if(trackEntry.Animation.Name.Equals(closeAnimName)) {
            isOpen = false;
            ChangeState(StateType.Idle);
        } else if(trackEntry.Animation.Name.Equals(buildAnimName)) {
            StartCombat();
        } else if(trackEntry.Animation.Name.Equals(deadAnimName)) {
            Dead();
        }
    }
    /// <summary>
    /// Replaces DetectAction-based detection with its own loop. With a target present, it attacks
    /// once open and otherwise restarts the open animation on each pass. With no target, it closes
    /// if open.
    /// </summary>
    protected override IEnumerator Detect() {
        while (!isDead) {
            if (CombatUtils.OverlapColliderNear(detectCollider.Collider, targetLayer, out targetEntity)) {
                if (CanAttack) {
                    ChangeState(StateType.Attack);
                } else {
                    skeletonAnim.AnimationState.SetAnimation(0, openAnimName, false);
                }
            } else {
                if (isOpen) {
                    skeletonAnim.AnimationState.SetAnimation(0, closeAnimName, false);
                }
            }
            yield return CombatUtils.detectInterval;
        }
    }

    /// <summary>
    /// Left empty so the bunker never mirrors; the attack side is chosen per target in AttackState.
    /// </summary>
    public override void FlipX(bool isFlip) {
    }
}
#endregion
#region 캐논포
public class Cannon : BuildingUnit
{
    public Transform firePos;
    public Transform rangeRoot;
    public DetectCollider2D aoeCollider;

    protected override void OtherInit() {
        base.OtherInit();
        // Unlike Antiaircraft, this uses one fire point, set once at init.
        attack = new ProjectileAttack("CannonBall", 
            new AoeEffect(new DamageEffect(), aoeCollider, targetLayer, TargetType.Unit, true));
        (attack as ProjectileAttack).SetFirePos(firePos);
    }

    public override void FlipX(bool isFlip) {
        skeletonAnim.skeleton.ScaleX = isFlip ? -1 : 1;
        direction = isFlip ? CombatDirection.Left : CombatDirection.Right;
        rangeRoot.localScale = isFlip ? new Vector2(-1, 1) : new Vector2(1, 1);
    }

}
#endregion
#region 코어 팩토리
public class Corefactory : BuildingUnit
{

    public int coreRegenTime;

    public override void StartCombat() {
        base.StartCombat();
        StartCoroutine(CoreRegenLoop());
    }

    IEnumerator CoreRegenLoop() {
        while (true) {
            // Adds one core to the HUD value after every 5 update intervals.
            for (int i = 0; i < 5; i++) {
                yield return CombatUtils.updateInterval;
            }
            BattleUIMaster.Instance.CoreValue += 1f;
        }
    }

}
#endregion
#region 건 방
public class Gunlab : BuildingUnit
{

    private Vector2 spawnPos;
    IEnumerator spawnLoop;
    int spawnTime;

    protected override void OtherInit() {
        base.OtherInit();
        spawnLoop = SpawnUnit();
        // Spawning stops when the battle ends; the handler is removed in OnDestroy so a destroyed
        // instance is not invoked.
        BattleSceneManager.battleEnd += WinState;
    }

    private void OnDestroy()
    {
        BattleSceneManager.battleEnd -= WinState;
    }

    public override void SetStat() {
        base.SetStat();
        spawnTime = GameData.buildingDataDictionary[entityID].createTime;
    }

    public override void StartCombat() {
        base.StartCombat();
        // Units appear at the building's front edge: the right side for allies, the left side for
        // enemies, at vertical centre.
        spawnPos = team == Team.Ally ? new Vector2(detectSize.bounds.max.x, detectSize.bounds.center.y)
            : new Vector2(detectSize.bounds.min.x, detectSize.bounds.center.y) ;
        StartCoroutine(spawnLoop);
    }

    IEnumerator SpawnUnit() {
        // Spawns immediately, then waits spawnTime update intervals. When spawnTime is 0 or less,
        // a one-frame yield keeps the loop from spinning within a single frame.
        while (!isDead) {
            GeneratorManager.Instance.SpawnEntity(GameData.buildingDataDictionary[entityID].unit, team, spawnPos, entityLevel);
            for (int i = 0; i < spawnTime; i++) {
                yield return CombatUtils.updateInterval;
            }
            if (spawnTime <= 0) {
                yield return null;
            }
        }
    }

    void WinState(Team winTeam) {
        StopCoroutine(spawnLoop);
    }
}
#endregion
#region 수리소
public class RepairableStation : BuildingUnit
{
    private string loopAnimName = "2-1.idle_loop";
    private string healAnimName = "healbuff";
    public SkeletonAnimation healAnim;
    public SkeletonAnimation healGround;

    public DetectCollider2D aoeHealDetectCollider;

    LayerMask healTargetLayer;
    List<Entity> healTargets;

    HealEffect healEffect;

    int baseHealAmount;
    int healAmount;

    protected override void OtherInit() {
        base.OtherInit();
        healEffect = new HealEffect();
        baseHealAmount = 32;
        healGround.gameObject.SetActive(false);
        healAnim.gameObject.SetActive(false);
    }

    public override void SetStat() {
        base.SetStat();
        // Compounds 10% per level with truncation. Example: level 2 goes 32 to 35 to 38, and level
        // 0 stays at 32.
        int healAmount = baseHealAmount;
        for (int i = 0; i < entityLevel; i++) {
            healAmount += (int)(healAmount * 0.1f);
        }
        this.healAmount = healAmount;
        healEffect.healAmount = healAmount;
    }
    
    public override void StartCombat() {
        base.StartCombat();
        healGround.gameObject.SetActive(true);
        healAnim.gameObject.SetActive(true);
        StartCoroutine(HealLoop());
        skeletonAnim.AnimationState.SetAnimation(0, loopAnimName, true);
    }

    IEnumerator HealLoop() {
        ChangeState(StateType.Idle);
        healTargetLayer = GetTargetLayer(Team.Ally, true);
        while (!isDead) {
            // Each cycle plays the heal animation, waits 4 detect intervals, heals, then waits
            // half an update interval.
            healAnim.AnimationState.SetAnimation(0, healAnimName, false);
            for (int i = 0; i < 4; i++) {
                yield return CombatUtils.detectInterval;
            }

            UnitHeal();

            yield return CombatUtils.halfUpdateInterval;
        }
    }
    void UnitHeal() {
        // Only Unit instances are healed. Flying units get the rising effect at their bottom
        // pivot, and both effects are parented to the target so they follow it.
        if (CombatUtils.OverlapCollider(aoeHealDetectCollider.Collider, healTargetLayer, out healTargets)) {
            int count = healTargets.Count;
            for (int i = 0; i < count; i++) {
                if (healTargets[i] is Unit) {
                    GameObject buffUpEffect;
                    if ((healTargets[i] as Unit).isFly) {
                        buffUpEffect = PoolManager.SpawnObject("HealBuffUp",healTargets[i].hitBox.BottomPivot,Quaternion.identity);
                    } else {
                        buffUpEffect = PoolManager.SpawnObject("HealBuffUp", healTargets[i].hitBox.Pivot, Quaternion.identity);
                    }
                    GameObject buffFloorEffect = PoolManager.SpawnObject("HealBuffFloor", healTargets[i].hitBox.Pivot,Quaternion.identity);
                    buffFloorEffect.transform.SetParent(healTargets[i].transform);
                    buffUpEffect.transform.SetParent(healTargets[i].myTr);
                    healEffect.Apply(null, healTargets[i]);
                }
            }
        }
    }

    protected override void DeadState() {
        base.DeadState();
        healGround.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Hides both effects on disable so that a pooled instance does not show them when reused.
        healGround.gameObject.SetActive(false);
        healAnim.gameObject.SetActive(false);
    }
}
#endregion
#region 스킬용 건물
public class SpawnBuilding : BuildingUnit
{
}
#endregion
