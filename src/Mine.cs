/*
 * A card skill that applies a DamageEffect to each Unit among its targets. Use only starts the
 * background animation and the sound. The effect is applied when that animation fires a Spine
 * event, and completion returns the object to the pool. AutoUse always returns false.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

//지뢰
public class Mine : CardSkill
{
    public GameObject upAnim; //일러스트스파인
    public SkeletonAnimation bgAnim; //애니메이션스파인
    DamageEffect damageEffect;
    int mineDamage;

    protected override void Awake()
    {
        base.Awake();
        // The background object is enabled for the handler subscriptions and disabled again, so it
        // stays hidden until Use.
        bgAnim.gameObject.SetActive(true);
        bgAnim.state.Complete += State_Complete;
        bgAnim.state.Event += OnSpineEvent;
        bgAnim.gameObject.SetActive(false);
    }

    private void Start()
    {
        // damageEffect must exist before the animation's event triggers MineAction.
        damageEffect = new DamageEffect();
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
        bgAnim.AnimationState.SetAnimation(0, "2.Landmine_bg", false);
        SoundManager.Instance.EffectSoundPlay("mine");
    }

    public override bool AutoUse(Team useTeam)
    {
        return false;
    }

    void MineAction()
    {
        GetTarget();
        int tagetCount = skillTargets.Count;
        for (int i = 0; i < tagetCount; i++)
        {
            if (skillTargets[i] is Unit)
            {
                // A fixed 100 is passed whatever the card level, since SetStat adds nothing beyond
                // the base call.
                damageEffect.Apply(100, skillTargets[i]);
            }
        }
    }

    private void State_Complete(TrackEntry trackEntry)
    {
        PoolManager.ReleaseObject(gameObject);
    }

    private void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        MineAction();
    }
}
