/*
 * Burns an area over time. Use scales both Spine animations to 5 by 3, starts the damage coroutine
 * and plays the start clips. The coroutine plays the fire sound, then on each of damageCount ticks
 * re-gathers targets and damages each one through one DamageEffect, waiting half an update
 * interval between ticks, and finally switches both animations to their end clips. Only the zone
 * animation's completions drive the state: its start clip leads into the looping clips, and its
 * end clip shrinks both animations to zero and returns the object to the pool.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flamezone : CardSkill
{
    static readonly string flameStart = "start";
    static readonly string flameZoneStart = "start_badag";

    static readonly string flameLoop = "loop";
    static readonly string flameZoneLoop = "loop_badag";

    static readonly string flameEnd = "end";
    static readonly string flameZoneEnd = "end_badag";

    static readonly string fireSound = "fire_area";

    public SkeletonAnimation flameAnimation;                                     // 화염 스파인
    public SkeletonAnimation flameZoneAnimation;                                 // 화염 장판 스파인

    DamageEffect damageEffect;

    // 변수 설정
    int flameDamage; // 화염 피해량
    int damageCount;

    protected override void Awake()
    {
        base.Awake();
        // Defaults that hold until SetStat replaces flameDamage with the level's attack stat; the
        // tick count stays 6.
        flameDamage = 20;
        damageCount = 6;
        damageEffect = new DamageEffect();
    }

    void Start()
    {
        flameZoneAnimation.state.Complete += State_Complete;
    }

    private void OnDestroy()
    {
        flameZoneAnimation.state.Complete -= State_Complete;
    }

    // 카드 레벨에 따른 스탯 설정
    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
        // The cast truncates, e.g. an attackDamage of 37.8 deals 37 per tick.
        flameDamage = (int)stat.attackDamage;
    }

    public Flamezone()
    {
    }    

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        // Restores the size that State_Complete sets to zero when the previous use ended.
        flameAnimation.transform.localScale = new Vector2(5f, 3f);
        flameZoneAnimation.transform.localScale = new Vector2(5f, 3f);
        StartCoroutine(FlamezonePlay());
        FlameStart();
    }

    IEnumerator FlamezonePlay()
    {

        if (!string.IsNullOrEmpty(fireSound))
        {
            SoundManager.Instance.EffectSoundPlay(fireSound);
        }

        // With 6 ticks there are 5 waits: damage lands at once and then after each half interval,
        // with no wait after the last tick.
        for (int i = 1; i <= damageCount; ++i)
        {
            // Targets are re-gathered every tick, so units that enter or leave the area during the
            // burn are counted from the next tick.
            GetTarget();
            FlamezoneDamage();

            if (i != damageCount)
            {
                yield return CombatUtils.halfUpdateInterval;
            }
        }

        FlameEnd();
    }

    void FlamezoneDamage()
    {
        if (skillTargets != null)
        {
            for (int i = 0, count = skillTargets.Count; i < count; ++i)
            {
                damageEffect.Apply(flameDamage, skillTargets[i]);
            }
        }
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {
        // Only flameZoneAnimation is subscribed, so its clip timing also decides when
        // flameAnimation switches to loop and when the object is released.
        if (trackEntry.Animation.Name.Equals(flameZoneStart))
        {
            FlameLoop();
        }
        else if (trackEntry.Animation.Name.Equals(flameZoneEnd))
        {
            flameAnimation.transform.localScale = new Vector2(0f, 0f);
            flameZoneAnimation.transform.localScale = new Vector2(0f, 0f);
            PoolManager.ReleaseObject(gameObject);
        }
    }

    void FlameStart()
    {
        flameAnimation.AnimationState.SetAnimation(0, flameStart, false);
        flameZoneAnimation.AnimationState.SetAnimation(0, flameZoneStart, false);
    }

    void FlameLoop()
    {
        flameAnimation.AnimationState.SetAnimation(0, flameLoop, true);
        flameZoneAnimation.AnimationState.SetAnimation(0, flameZoneLoop, true);
    }

    void FlameEnd()
    {
        flameAnimation.AnimationState.SetAnimation(0, flameEnd, false);
        flameZoneAnimation.AnimationState.SetAnimation(0, flameZoneEnd, false);
    }

    public override bool AutoUse(Team useTeam)
    {
        // Candidates come from GeneratorManager.allys whatever useTeam is; an empty list means the
        // skill is not used.
        List<Entity> targets = GeneratorManager.Instance.allys;

        if(targets.Count == 0)
        {
            return false;
        }

        targetLayer = GetTargetLayer(useTeam);

        // Random.Range with ints excludes the upper bound, so every index of the list can be
        // chosen and none past it.
        int select = Random.Range(0, targets.Count);

        BattleAi.DetectcCollider.transform.position = targets[select].myTr.position;
        // Moves the shared collider onto the chosen unit; GetTarget reads this same collider for
        // an enemy user outside stage mode and clears and refills skillTargets on every tick.
        CombatUtils.OverlapCollider(BattleAi.DetectcCollider.Collider, targetLayer, out skillTargets);

        if (skillTargets.Count > 0)
        {
            return true;
        }

        return false;
    }     
}
