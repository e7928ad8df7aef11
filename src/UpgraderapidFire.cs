/*
 * A card skill that gives each of its targets a 10-tick attack speed StatBuff; unlike
 * MaximumOutput, it does not filter targets to Units. SetStat turns the first stat value, a
 * percentage, into the bonus. Use shows the animation and raised object, applies the buff and
 * plays the sound. Completion hides the raised object and returns the skill to the pool, and
 * AutoUse always returns true.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

//업그레이드 래피드파이어
public class UpgraderapidFire : CardSkill
{
    public SkeletonAnimation upgradeAnim;
    public GameObject upgradeUp;
    StatBuff upgradeBuff;
    float upValue;

    void Start()
    {
        upgradeAnim.state.Complete += State_Complete;
        upgradeUp.SetActive(false);
        upgradeAnim.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        upgradeAnim.state.Complete -= State_Complete;
    }

    public override bool AutoUse(Team useTeam)
    {
        return true;
    }

    protected override void SetStat(int cardLevel)
    {
        base.SetStat(cardLevel);
        // There is no int cast here, so fractions survive. Example: 12.5 gives 0.125.
        upValue = (stat.floatToValues[0] * 0.01f);
        upgradeBuff = new StatBuff(10f, StatType.AttackSpeed, StatValueType.BaseBounusPersent, upValue, "AttackSpeedUp");
    }

    public override void Use(Team useTeam, int level, bool isStage)
    {
        base.Use(useTeam, level, isStage);
        upgradeAnim.gameObject.SetActive(true);
        upgradeUp.SetActive(true);
        upgradeAnim.state.SetAnimation(0, "2.Upgrade_speed_bg", false);
        UpgradeBuff();
        SoundManager.Instance.EffectSoundPlay("upgradefire");
    }

    void UpgradeBuff()
    {
        GetTarget();

        int tagetCount = skillTargets.Count;
        for (int i = 0; i < tagetCount; i++)
        {
            // Every target, not just Units, receives a clone through its Buffs.
            skillTargets[i].buffs.AddBuff(upgradeBuff);
        }
    }

    protected virtual void State_Complete(TrackEntry trackEntry)
    {
        upgradeUp.SetActive(false);
        PoolManager.ReleaseObject(gameObject);
    }
}
