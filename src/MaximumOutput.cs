/*
 * A card skill that gives each Unit among its targets a 10-tick attack damage StatBuff. SetStat
 * rebuilds the buff with a bonus of 0.5 plus 0.05 per card level. Use shows the animation and the
 * raised object, then hands the buff to each target's Buffs, which store a clone. Completion hides
 * the raised object and returns the skill to the pool. AutoUse always returns false.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

//맥시멈 아웃풋(기계부대)
public class MaximumOutput : CardSkill
{
    public SkeletonAnimation maximumAnim;
    public GameObject maximumUp;
    StatBuff maximumBuff;
    float upValue;

    void Start()
    {
        maximumAnim.state.Complete += State_Complete;
        maximumUp.SetActive(false);
        maximumAnim.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        maximumAnim.state.Complete -= State_Complete;
    }

    public override bool AutoUse(Team useTeam)
    {
        return false;
    }

    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
        // Example: card level 3 gives 0.50 + 0.15 = 0.65.
        upValue = 0.50f + (cardLevel * 0.05f);
        maximumBuff = new StatBuff(10f, StatType.AttackDamage, StatValueType.BaseBounusPersent, upValue, "AttackDamageUp");
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        maximumAnim.gameObject.SetActive(true);
        maximumUp.SetActive(true);
        maximumAnim.state.SetAnimation(0, "2.Maximum_output_bg", false);
        MaximumBuff();
    }

    void MaximumBuff()
    {
        GetTarget();

        int tagetCount = skillTargets.Count;
        for (int i = 0; i < tagetCount; i++)
        {
            if (skillTargets[i] is Unit)
            {
                // Only the one template exists; each unit gets its own clone, and a unit already
                // holding an equal buff is skipped.
                skillTargets[i].buffs.AddBuff(maximumBuff);
            }
        }
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {
        maximumUp.SetActive(false);
        PoolManager.ReleaseObject(gameObject);
    }
}
