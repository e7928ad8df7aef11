/*
 * Unit that fires two SallyLaser projectiles per attack, one from each attackFirePos, and uses a
 * missile-barrage skill after ten attacks. SpecialActionState centres skillDetectCollider on the
 * target, derives a landing rectangle from its radius and plays battle_skill. Each SpecialAction
 * then launches one missile from the next skillFirePos to a random point in that rectangle, and
 * only even-numbered missiles carry the area damage effect. missileCount returns to zero when the
 * skill animation completes.
 */
using UnityEngine;

/// <summary>
/// Sally
/// </summary>
public class Sally : Unit
{
    private int attackCount;
    private int missileCount;
    private AoeEffect skillAoeEffect;
    public Transform[] skillFirePos;
    public Transform[] attackFirePos;
    public string missileName = "SallyMissile";
    private string skillAnim = "battle_skill";
    public DetectCollider2D skillDetectCollider;

    private float minPosX;
    private float minPosY;
    private float maxPosX;
    private float maxPosY;

    private static string skillSound = "sally_skill";
    private static string attackSound = "sally_normal";

    protected override void OtherInit()
    {
        base.OtherInit();
        attack = new ProjectileAttack("SallyLaser", new DamageEffect());
        skillAoeEffect = new AoeEffect(new DamageEffect(), skillDetectCollider, targetLayer, TargetType.All, true);
    }

    protected override bool ReadySkill()
    {
        // Ten Attack calls, so twenty lasers, are needed; SpecialAction resets the count.
        if (attackCount >= 10)
        {
            return true;
        }
        return false;
    }

    protected override void SpecialAction()
    {
        attackCount = 0;
        // Even missiles (0, 2, ...) carry skillAoeEffect, while odd ones fire with no effect.
        if ((missileCount & 1) == 0)
        {
            // missileCount indexes skillFirePos, so the skill animation must not trigger more
            // actions than there are fire positions.
            GameObject missileGo1 = PoolManager.SpawnObject(missileName, skillFirePos[missileCount].position, Quaternion.identity);
            Projectile projectile1 = ComponentPool.Instance.TryGetComponent<Projectile>(missileGo1);
            Vector2 pos = new Vector2(Random.Range(minPosX, maxPosX), Random.Range(minPosY, maxPosY));
            projectile1.Fire(this, pos, skillAoeEffect);
        }
        else
        {
            GameObject missileGo2 = PoolManager.SpawnObject(missileName, skillFirePos[missileCount].position, Quaternion.identity);
            Projectile projectile2 = ComponentPool.Instance.TryGetComponent<Projectile>(missileGo2);
            Vector2 pos = new Vector2(Random.Range(minPosX, maxPosX), Random.Range(minPosY, maxPosY));
            projectile2.Fire(this, pos, null);
        }
        missileCount++;
    }

    protected override void SpecialActionState()
    {
        if(!string.IsNullOrEmpty(skillSound))
        {
            SoundManager.Instance.EffectSoundPlay(skillSound);
        }
        skillDetectCollider.originTr.position = targetEntity.myTr.localPosition;
        // The rectangle spans the full X radius on each side but only a fifth of it vertically;
        // RadiusX 5 around origin (0, 0) gives x from -5 to 5 and y from -1 to 1.
        float y = skillDetectCollider.RadiusX * 0.2f;
        minPosX = skillDetectCollider.Origin.x - skillDetectCollider.RadiusX;
        maxPosX = skillDetectCollider.Origin.x + skillDetectCollider.RadiusX;
        minPosY = skillDetectCollider.Origin.y - y;
        maxPosY = skillDetectCollider.Origin.y + y;
        skeletonAnim.AnimationState.SetAnimation(0, skillAnim, false);
        BattleDataMessage.AddMissionData("m_b_unitskill_" + entityID, 1);
    }

    protected override void State_Complete(Spine.TrackEntry trackEntry)
    {
        base.State_Complete(trackEntry);
        if (trackEntry.Animation.Name.Equals("battle_skill"))
        {
            missileCount = 0;
        }
    }

    protected override void Attack()
    {
        attackCount++;
        if (!string.IsNullOrEmpty(attackSound))
        {
            SoundManager.Instance.EffectSoundPlay(attackSound);
        }
        ((ProjectileAttack)attack).SetFirePos(attackFirePos[0]);
        ((ProjectileAttack)attack).SetVoidEffect(false);
        attack.Attack(this, targetEntity);
        ((ProjectileAttack)attack).SetFirePos(attackFirePos[1]);
        ((ProjectileAttack)attack).SetVoidEffect(true);
        attack.Attack(this, targetEntity);
    }
}
