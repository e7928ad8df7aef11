/*
 * A card skill that knocks Units away from its own position. SetStat reads the first stat value as
 * knockback power, and Use plays the Spine animation at scale 8. When that animation fires an
 * event, ShockWave plays the sound and gathers targets. Each Unit at or right of the pivot gets
 * positive power and any other Unit gets negative power. Completion returns the object to the
 * pool, and AutoUse always returns false.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;

//충격파
public class Shockwave : CardSkill
{
    public SkeletonAnimation shockwaveSpine;
    Transform pivotTr;
    float power;

    static readonly string shockwaveSound = "shockwave";
    protected override void Awake()
    {
        base.Awake();
        // The pivot is the skill's own transform, so the split point is wherever the skill object
        // was placed.
        pivotTr = transform;
    }

    void Start()
    {
        shockwaveSpine.state.Complete += State_Complete;
        shockwaveSpine.state.Event += OnSpineEvent;
    }

    private void OnDestroy()
    {
        shockwaveSpine.state.Complete -= State_Complete;
        shockwaveSpine.state.Event -= OnSpineEvent;
    }

    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
        power = stat.floatToValues[0];
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        
        shockwaveSpine.AnimationState.SetAnimation(0, "shockwave", false);
        // Scale is set on every use, so a pooled instance always plays at the same size.
        shockwaveSpine.transform.localScale = new Vector3(8, 8, 1);

    }

    void ShockWave()
    {
        if (!String.IsNullOrEmpty(shockwaveSound))
        {
            SoundManager.Instance.EffectSoundPlay(shockwaveSound);
        }

        GetTarget();
        if (skillTargets != null)
        {
            int targetCount = skillTargets.Count;
            for (int i = 0; i < targetCount; i++)
            {
                if (skillTargets[i] is Unit)
                {
                    // Example: with the pivot at x=0, a unit at x=0 gets +power and one at x=-1
                    // gets -power.
                    if (skillTargets[i].myTr.position.x >= pivotTr.position.x)
                    {
                        (skillTargets[i] as Unit).KnockBack(power);
                    }
                    else
                    {
                        (skillTargets[i] as Unit).KnockBack(-(power));
                    }
                }
            }
        }
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {
        PoolManager.ReleaseObject(gameObject);
    }

    protected virtual void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        ShockWave();
    }

    public override bool AutoUse(Team useteam)
    {
        return false;
    }

}
