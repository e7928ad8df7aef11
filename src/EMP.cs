/*
 * Stuns units in the skill's area in time with the background Spine animation. Use only starts the
 * animation, upAnim and sound; the stun is applied when the animation raises an event. EMPAction
 * then gives each Unit target the shared buff, whose start callback raises the Stun count and
 * stuns the unit and whose end callback undoes both. Completion hides upAnim and returns the
 * object to the pool, and OnDestroy detaches the handlers attached in Awake.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class EMP : CardSkill
{
    public GameObject upAnim;
    public SkeletonAnimation bgAnim;

    ActionBuff empBuff;
    float empDuration;

    protected override void Awake()
    {
        base.Awake();
        bgAnim.gameObject.SetActive(true);
        bgAnim.state.Complete += State_Complete;
        bgAnim.state.Event += OnSpineEvent;
        bgAnim.gameObject.SetActive(false);
        empBuff = new ActionBuff(5, EmpStart, EmpEnd, "EMPOn", true);
    }

    private void OnDestroy()
    {
        bgAnim.state.Complete -= State_Complete;
        bgAnim.state.Event -= OnSpineEvent;
    }

    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        bgAnim.gameObject.SetActive(true);
        upAnim.SetActive(true);
        bgAnim.state.SetAnimation(0, "2.EMP_bg", false);
        SoundManager.Instance.EffectSoundPlay("emp");
    }

    public override bool AutoUse(Team useTeam)
    {
        return false;
    }

    private void EMPAction()
    {
        GetTarget();

        if (skillTargets != null)
        {
            for(int i = 0, count = skillTargets.Count; i < count; ++i )
            {
                if (skillTargets[i] is Unit)
                {
                    skillTargets[i].buffs.AddBuff(empBuff);
                }
            }
        }
    }

    void EmpStart(Entity target)
    {
        if (target != null)
        {
            // Raised here and lowered in EmpEnd, so the Stun count stays balanced when a buff's
            // start and end both run.
            target.effectStateList[EffectStateType.Stun].stateCount += 1;
            if (target is Unit)
            {
                (target as Unit).SetStun(true);
            }         
        }       
    }

    void EmpEnd(Entity target)
    {
        if (target != null)
        {
            target.effectStateList[EffectStateType.Stun].stateCount -= 1;
            if (target is Unit)
            {
                (target as Unit).SetStun(false);
            }
        }
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {
        upAnim.SetActive(false);
        PoolManager.ReleaseObject(gameObject);
    }

    protected virtual void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        // Any Spine event on bgAnim triggers targeting, so an animation with several events
        // applies the buff once per event.
        EMPAction();
    }
}
