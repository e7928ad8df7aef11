/*
 * A card skill that switches the team of one unit. Use plays a background Spine animation and a
 * sound, then gathers targets. It gives the Unit with the highest HealthPointRatio an ActionBuff
 * lasting 10 ticks. HackingOn is both the apply and the remove delegate, so the switch happens on
 * apply and is undone on removal. Completion of the background animation hides the illustration
 * and returns the skill object to the pool. AutoUse always returns false.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

//해킹
public class Hacking : CardSkill
{
    public GameObject upAnim; //일러스트스파인
    public SkeletonAnimation bgAnim; //애니메이션스파인
    int hackingDuration;
    ActionBuff hackingBuff;

    protected override void Awake()
    {
        // The background object is enabled while the Complete handler is subscribed and disabled
        // again, so it stays hidden until Use turns it on.
        bgAnim.gameObject.SetActive(true);
        bgAnim.state.Complete += State_Complete;
        bgAnim.gameObject.SetActive(false);
    }

    public override bool AutoUse(Team useTeam)
    {
        return false;
    }

    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
        hackingDuration = 10;
        // One method works for both delegates because HackingOn toggles: a second call flips the
        // unit back to its previous team.
        hackingBuff = new ActionBuff(hackingDuration, HackingOn, HackingOn, "HackingOn", false);
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        bgAnim.gameObject.SetActive(true);
        upAnim.SetActive(true);
        bgAnim.state.SetAnimation(0, "2.Hacking_bg", false);
        SoundManager.Instance.EffectSoundPlay("hacking");
        HackingAction();
    }

    void HackingAction()
    {
        GetTarget();
        //가장 HP가 높은 유닛슬롯에 
        int tagetCount = skillTargets.Count;
        float maxhp = 0;
        Unit target = null;

        for (int i = 0; i < tagetCount; i++)
        {
            if (skillTargets[i] is Unit)
            {
                // Because the test is <=, ties go to the later target. Example: ratios 0.5, 0.9
                // and 0.9 pick the third. Since maxhp starts at 0, a Unit at ratio 0 can still be
                // chosen.
                if (maxhp <= skillTargets[i].HealthPointRatio)
                {
                    maxhp = skillTargets[i].HealthPointRatio;
                    target = skillTargets[i] as Unit;
                }
            }           
        }
        if (target != null)
        {
            // Buffs stores a clone of this template. A unit already holding an equal buff from the
            // same skill instance is skipped, so it is not flipped back early.
            target.buffs.AddBuff(hackingBuff);
        }
    }

    void HackingOn(Entity unit)
    {
        if (unit is Unit)
        {
            if (unit.team == Team.Enemy)
            {
                unit.team = Team.Ally;
                unit.detectSize.gameObject.layer = LayerMask.NameToLayer("Ally");
                // The mask is cleared first, so a unit with neither ground nor air attack ends
                // with no target layers.
                unit.targetLayer = 0;
                if (unit.canGroundAttack)
                {
                    // Plain assignment resets the mask, so the air bit below is OR'ed onto a fresh
                    // value. A unit with only air attack starts from an empty mask.
                    unit.targetLayer = 1 << LayerMask.NameToLayer("Enemy");
                }
                if (unit.canAirAttack)
                {
                    unit.targetLayer |= 1 << LayerMask.NameToLayer("AirEnemy");
                }
            }
            else
            {
                unit.team = Team.Enemy;
                unit.detectSize.gameObject.layer = LayerMask.NameToLayer("Enemy");
                unit.targetLayer = 0;
                if (unit.canGroundAttack)
                {
                    unit.targetLayer = 1 << LayerMask.NameToLayer("Ally");
                }
                if (unit.canAirAttack)
                {
                    unit.targetLayer |= 1 << LayerMask.NameToLayer("AirAlly");
                }
            }
            // The HP bar color is refreshed after either branch, so the gauge matches the new
            // team.
            unit.hpBar.SetGaugeColor(unit.team);
        }
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {
        upAnim.SetActive(false);
        PoolManager.ReleaseObject(gameObject);
    }
}
