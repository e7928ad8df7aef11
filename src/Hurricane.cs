/*
 * A card skill that pulls Units toward a center point. SetStat grows range from a base of 6 by 0.2
 * for each card level above 1. Use scales centerTr by that factor, shows the front and back
 * objects and plays the background animation. A Spine event from that animation starts a coroutine
 * that draws each Unit target to the center over about a quarter second. Completion hides the
 * objects and returns the skill to the pool. AutoUse always returns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

//핸디캡 핵토네이도
public class Hurricane : CardSkill
{
    public GameObject hurricaneF;
    public GameObject hurricaneB;
    public SkeletonAnimation hurricaneAnim;
    public Transform centerTr;

    float baseRange;
    float range;
    Vector3 baseScale;


    protected override void Awake()
    {
        base.Awake();
        baseRange = 6;
        range = baseRange;
        baseScale = centerTr.localScale;
    }

    void Start()
    {
        hurricaneAnim.state.Complete += State_Complete;
        hurricaneAnim.state.Event += OnSpineEvent;

        hurricaneF.SetActive(false);
        hurricaneB.SetActive(false);
        // All visuals start hidden and are shown only by Use.
        hurricaneAnim.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        hurricaneAnim.state.Complete -= State_Complete;
        hurricaneAnim.state.Event -= OnSpineEvent;
    }

    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
        float tempRange = baseRange;
        // Example: card level 6 gives 6 + 0.2 × 5 = 7, so centerTr is scaled to seven times its
        // original size.
        tempRange += (float)(0.2 * (cardLevel - 1));
        range = tempRange;
    }

    public override bool AutoUse(Team useTeam)
    {
        return true;
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        // localScale is set from the original scale, so a pooled instance used again keeps the
        // same scale each use.
        centerTr.localScale = baseScale * range;
        hurricaneF.SetActive(true);
        hurricaneB.SetActive(true);
        hurricaneAnim.gameObject.SetActive(true);
        hurricaneAnim.AnimationState.SetAnimation(0, "3.hurricane_bg", false);
        SoundManager.Instance.EffectSoundPlay("hurricane");
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {
        hurricaneF.SetActive(false);
        hurricaneB.SetActive(false);
        PoolManager.ReleaseObject(gameObject);
    }

    protected virtual void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        StartCoroutine(HurricaneAction());
    }

    IEnumerator HurricaneAction()
    {
        GetTarget();
        float time = 0;
        // Targets are gathered once when the coroutine starts, and the same list is moved on every
        // frame.
        int tagetCount = skillTargets.Count;
        while (time < 1)
        {
            // Advancing by deltaTime × 4 reaches 1 after roughly 0.25 seconds.
            time += Time.deltaTime * 4;
            for (int i = 0; i < tagetCount; i++)
            {
                if (skillTargets[i] is Unit)
                {
                    // Each frame lerps from the unit's current position, so the pull speeds up
                    // over time. Vector2.Lerp clamps t to 1, which puts the unit exactly on the
                    // center on the last frame. Assigning a Vector2 sets z to 0.
                    Vector2 vec = Vector2.Lerp(skillTargets[i].myTr.position, centerTr.position, time);
                    skillTargets[i].myTr.position = vec;
                }
            }

            yield return null;
        }
    }
}
