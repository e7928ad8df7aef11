/*
 * An IAttack that spawns a pooled projectile at a fire position. It hands the projectile the
 * attacker, a target entity or point, and the attack effect. The three Attack overloads differ
 * only in what the projectile aims at, and each does nothing until SetFirePos has supplied a
 * transform. SetVoidEffect makes projectiles fly without the effect by passing null in its place.
 */
using UnityEngine;

public class ProjectileAttack : IAttack
{
    string projectileName;
    /// <summary>
    /// The constructor does not set this, so SetFirePos must be called before any attack spawns
    /// anything.
    /// </summary>
    Transform firePos;
    bool isVoidEffect;

    public ProjectileAttack(string projectileName, IEffect effect)
    {
        this.projectileName = projectileName;
        AttackEffect = effect;
    }

    public IEffect AttackEffect { get; set; }
    public void Attack(Entity attacker, Entity target)
    {
        if (firePos != null)
        {
            // object를 생성해 Projectile 컴포넌트를 초기화 해 줍니다.
            GameObject projectileObj = PoolManager.SpawnObject(projectileName, firePos.position, Quaternion.identity);
            // The Projectile component comes from ComponentPool and is used straight away, so the
            // pooled prefab is expected to carry one.
            ComponentPool.Instance.TryGetComponent<Projectile>(projectileObj).Fire(attacker, target, isVoidEffect ? null : AttackEffect);
        }
    }

    public void Attack(Entity attacker, Vector2 targetPos)
    {
        if (firePos != null)
        {
            // object를 생성해 Projectile 컴포넌트를 초기화 해 줍니다.
            GameObject projectileObj = PoolManager.SpawnObject(projectileName, firePos.position, Quaternion.identity);
            ComponentPool.Instance.TryGetComponent<Projectile>(projectileObj).Fire(attacker, targetPos, isVoidEffect ? null : AttackEffect);
        }
    }

    public void Attack(Entity attacker, Vector2 targetPos, DetectCollider2D projectileDetect)
    {
        if (firePos != null)
        {
            // object를 생성해 Projectile 컴포넌트를 초기화 해 줍니다.
            GameObject projectileObj = PoolManager.SpawnObject(projectileName, firePos.position, Quaternion.identity);
            // This overload also passes a DetectCollider2D through to the projectile's Fire.
            ComponentPool.Instance.TryGetComponent<Projectile>(projectileObj).Fire(attacker, targetPos, projectileDetect, isVoidEffect ? null : AttackEffect);
        }
    }


    public void SetFirePos(Transform firePos)
    {
        this.firePos = firePos;
    }

    public void SetProjectileName(string projectileName)
    {
        // A new name affects only later spawns; projectiles already fired keep theirs.
        this.projectileName = projectileName;
    }

    public void SetVoidEffect(bool flag) => isVoidEffect = flag;
}
