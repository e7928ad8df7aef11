/*
 * Flies a pooled projectile from where it is fired toward a target or a point, applies an effect
 * on arrival, and returns itself to the pool. A Fire overload records the start point, aim point,
 * attacker and effect. FixedUpdate then advances a straight-line virtual position by elapsed time,
 * lifts it into an arc for display, and turns the object along its path. When the virtual position
 * comes within hitDistance of the aim, OnHit applies the effect, spawns an impact object and
 * releases the projectile. OnDisable resets the timer and target, so a reused instance starts a
 * fresh flight.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float speed = 3f;
    public float speedUpOverTime = .5f;
    public float hitDistance = .2f;
    public ParticleSystem tailPs;
    public string effectName;
    public bool freezeRotation;
    public float ballisticOffset = .5f;
    public bool groundTarget;
    /// <summary>
    /// Applied once in OnHit with the attacker and target. The point overloads never set a target,
    /// so the effect must accept a null target.
    /// </summary>
    IEffect effect;

    Vector2 originPoint;
    Transform tr;
    Entity attacker;
    Entity target;
    DetectCollider2D projectileDetect;

    Vector2 aimPoint; // 조준 지점
    Vector2 myVirtualPosition; // 직선으로 날라갔을 경우의 위치
    Vector2 myPreviousPosition; // 1프레임 전 위치
    /// <summary>
    /// Seconds of flight so far, used to place the virtual position.
    /// </summary>
    float counter;

    public SpriteRenderer sprite;
    public Transform targetSet;
    /// <summary>
    /// FixedUpdate does nothing while this is false, and the Fire overloads leave it unchanged.
    /// </summary>
    public bool onTarget;
    void Awake()
    {
        tr = GetComponent<Transform>();
        sprite = GetComponent<SpriteRenderer>();
    }

    public void Fire(Entity attacker, Entity targetEntity, IEffect effects)
    {
        if (targetEntity == null)
            Disable();

        if (sprite)
        {
            // Hidden until FixedUpdate has moved and turned the projectile once.
            sprite.enabled = false;
        }
        if (tailPs != null)
        {
            tailPs.gameObject.SetActive(true);
        }
        // All three points start at the launch position, and the arc and heading are measured from
        // them.
        originPoint = myVirtualPosition = myPreviousPosition = transform.position;

        target = targetEntity;
        this.attacker = attacker;
        effect = effects;
        if (target != null)
        {
            // A ground target is aimed at its pivot, and any other target at its hitbox centre.
            if (groundTarget)
            {
                aimPoint = target.myTr.position; 
            }
            else
            {
                aimPoint = target.hitBox.Center;
            }
        }
    }

    public void Fire(Entity attacker, Vector2 aimPoint, IEffect effects)
    {
        if (sprite)
        {
            sprite.enabled = false;
        }
        if (tailPs != null)
        {
            tailPs.gameObject.SetActive(true);
        }

        originPoint = myVirtualPosition = myPreviousPosition = transform.position;
        this.attacker = attacker;
        effect = effects;
        this.aimPoint = aimPoint;
    }
    public void Fire(Entity attacker, Vector2 aimPoint, DetectCollider2D projectileDetect, IEffect effects)
    {
        this.projectileDetect = projectileDetect;
        if (sprite)
        {
            sprite.enabled = false;
        }
        if (tailPs != null)
        {
            tailPs.gameObject.SetActive(true);
        }

        // The detection collider is placed at the aim point now and again on hit, so a follow-up
        // area effect lands where the projectile was aimed.
        projectileDetect.transform.position = aimPoint;

        originPoint = myVirtualPosition = myPreviousPosition = transform.position;
        this.attacker = attacker;
        effect = effects;
        this.aimPoint = aimPoint;
    }

    void FixedUpdate()
    {
        if (!onTarget)
            return;

        counter += Time.fixedDeltaTime;
        // Re-aims on every step while a target is held, so the flight follows a moving target.
        if (target != null)
        {
            if (groundTarget)
            {
                aimPoint = target.myTr.position;
            }
            else
            {
                aimPoint = target.hitBox.Center;
            }
        }
        Vector2 originToTarget = aimPoint - originPoint;
        float originDistance = originToTarget.magnitude;          // 타겟까지의 거리

        // Measured from the previous step's virtual position, before it is advanced below, so the
        // hit check lags by one step.
        Vector2 myVirtualToTarget = aimPoint - myVirtualPosition;
        float myVirtualDistance = myVirtualToTarget.magnitude;    // 가상 위치로부터 타겟까지의 거리

        // The Lerp fraction is distance covered over total distance: speed 3 for 0.5 s over 6
        // units gives 0.25. Lerp clamps at 1, so the virtual point stops at the aim.
        myVirtualPosition = Vector2.Lerp(originPoint, aimPoint, counter * speed / originToTarget.magnitude);

        // 포물선 탄도
        transform.position = AddBallisticOffset(originDistance, myVirtualDistance);
        // The heading comes from the actual arced movement, not the straight line.
        LookAtDirection2D((Vector2)transform.position - myPreviousPosition);    // 진행방향으로 회전
        myPreviousPosition = transform.position;

        if (sprite)
        {
            sprite.enabled = true;
        }

        if (myVirtualDistance <= hitDistance)
        {
            OnHit();
        }
    }
    void LookAtDirection2D(Vector2 direction)
    {
        if (!freezeRotation)
        {
            float rot = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;  // 라디안을 도(degree) 값으로 변환(Rad2Deg)
            transform.rotation = Quaternion.AngleAxis(rot, Vector3.forward);  // 각도를 축을 기준으로 회전한 값으로 반환
        }
    }
    /// <summary>
    /// Height follows half a sine wave over the flight, scaled by the total distance and
    /// ballisticOffset. For a 4-unit shot with offset 0.5, the halfway point (2 units left) gives
    /// sin(π/2)·4·0.5 = 2 units up, and the height is 0 at both ends. An offset of zero or less
    /// gives a straight flight.
    /// </summary>
    Vector2 AddBallisticOffset(float originDistance, float distanceToAim)
    {
        if (ballisticOffset > 0)
        {
            float height = Mathf.Sin(Mathf.PI * (originDistance - distanceToAim) / originDistance);
            height *= originDistance;
            return myVirtualPosition + ballisticOffset * height * Vector2.up;
        }
        return myVirtualPosition;
    }

    protected virtual void OnHit()
    {
        // 투사체 끝위치를 타겟좌표로 지정
        if (projectileDetect != null)
            projectileDetect.transform.position = aimPoint;
            

        if (tailPs != null)
        {
            var psMain = tailPs.main;
            psMain.loop = false;
            // The trail stops looping and is detached, so its remaining particles can finish after
            // the projectile is released to the pool.
            tailPs.transform.parent = null;
        }

        if (effect != null)
        {
            effect.Apply(attacker, target);
        }

        if (!string.IsNullOrEmpty(effectName))
        {
            // The impact object's z is set to its y, so its depth follows its height on screen.
            PoolManager.SpawnObject(effectName, tr.position, Quaternion.identity).transform.position = new Vector3(tr.position.x, tr.position.y, tr.position.y);
        }
        Disable();
    }

    /// <summary>
    /// Pooled instances are reused, so the timer and target are reset here for the next Fire.
    /// </summary>
    void OnDisable()
    {
        counter = 0;
        target = null;
    }
    void Disable()
    {
        PoolManager.ReleaseObject(gameObject);
    }
}
