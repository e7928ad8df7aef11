/*
 * Static combat helpers for units and spawners: physics queries that return the first, the
 * nearest, the farthest or every entity on given layers, a check for whether a spawn is blocked,
 * and steering that sets a unit's nav agent destination toward its closest eligible target. Every
 * query writes into one static 10-slot collider buffer and one static contact filter, so each
 * result must be read before the next call. Entries fill from index 0 and TargetClear nulls them
 * up to the first null, which lets loops stop at the first empty slot. Entities are looked up
 * through ComponentPool from the parent GameObject of a hit collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatUtils
{
    public static readonly string attackAnimName = "battle_attack";
    public static readonly string idleAnimName = "battle_idle";
    public static readonly string walkAnimName = "battle_walk";
    public static readonly string deadAnimName = "battle_die";

    #region WaitForSeconds
    /// <summary>
    /// Cached wait objects; 1 / 60f is about 0.0167 s, one frame at 60 fps.
    /// </summary>
    public static WaitForSeconds detectInterval = new WaitForSeconds(0.3f);
    public static WaitForSeconds hitEffectnterval = new WaitForSeconds(1 / 60f);
    public static WaitForSeconds updateInterval = new WaitForSeconds(1f);
    public static WaitForSeconds halfUpdateInterval = new WaitForSeconds(0.5f);
    public static WaitForSeconds msUpdateInterval = new WaitForSeconds(0.1f);
    #endregion

    /// <summary>
    /// Each query reconfigures this filter before use, so its layer mask always belongs to the
    /// latest call.
    /// </summary>
    private static ContactFilter2D detectFilter = new ContactFilter2D();
    /// <summary>
    /// Holds at most 10 hits per query, and overlaps beyond that are not reported. Its contents are
    /// overwritten by every later query.
    /// </summary>
    private static Collider2D[] targets = new Collider2D[10];
    /// <summary>
    /// The list overload of OverlapCollider returns this same instance, so the next call to it
    /// clears and refills the list a caller is holding.
    /// </summary>
    private static List<Entity> targetList = new List<Entity>();
    /// <summary>
    /// Scratch array of eight candidate points that NearBounderyPoint refills on each call.
    /// </summary>
    private static BounderyPoint[] bounderyPoints = new BounderyPoint[8];

    /// <summary>
    /// 이동하면서 타겟에게 붙는 함수
    /// </summary>
    /// <param name="mover"> 움직이는 Unit</param>
    /// <param name="targets"> 타겟 </param>
    /// <param name="combatDirection"> backMove 성능 </param>
    private static void SetNearTarget(Unit mover, Collider2D[] targets, CombatDirection combatDirection)
    {
        // Expects hits followed by nulls, since SetMovePos clears the buffer first, and stops at
        // the first null. Left skips targets right of the mover, Right skips those to its left,
        // and None keeps all of them; distances are compared squared in the XY plane.
        int targetCount = targets.Length;

        // 타겟을 저장할 변수.
        float nearTarget = Mathf.Infinity;
        Collider2D setTarget = null;
        // 가장 가까운 타겟을 저장할 변수.
        Vector2 result = mover.myTr.position;
        for (int i = 0; i < targetCount; ++i)
        {
            if (targets[i] == null)
            {
                break;
            }
            if (combatDirection == CombatDirection.Left)
            {
                if (targets[i].transform.position.x > mover.myTr.position.x)
                {
                    continue;
                }
            }
            else if (combatDirection == CombatDirection.Right)
            {
                if (targets[i].transform.position.x < mover.myTr.position.x)
                {
                    continue;
                }
            }
            // 벡터의 크기를 구하기 위해 sqrMagnitude을 사용 벡터 연산을 줄여야함.
            float sqrDistance = ((Vector2)(mover.myTr.position - targets[i].transform.position)).sqrMagnitude;
            // 가장 가까운 타겟을 저장함.
            if (nearTarget > sqrDistance)
            {
                nearTarget = sqrDistance;
                setTarget = targets[i];
            }
        }
        if (setTarget != null)
        {
            // The stop point is the target centre offset by the max attack range toward the mover,
            // with x clamped between the mover and the target centre. Example: mover x 0, target x
            // 10, range 3 gives attackRange -3 and x 7. Range 15 gives -5, clamped to 0, so the
            // mover keeps its x and only takes the target centre's y.
            Vector2 targetCenterPos = setTarget.bounds.center;
            bool isRight = targetCenterPos.x >= mover.myTr.position.x;
            float attackRange = isRight ? -mover.statList.stats[StatType.MaxAttackRange].FinalValue : mover.statList.stats[StatType.MaxAttackRange].FinalValue;

            // 공격가능한 사거리에서 멈출 수 있도록.
            Vector2 stopPosition = new Vector2(attackRange, 0);
            // 사거리 보다 약간 멀리 가도록.
            Vector2 overStopPosition = targetCenterPos + stopPosition;

            // 타겟위치보다 멀리 가지 못하게 clamp.
            result = isRight ?
                new Vector2(Mathf.Clamp(overStopPosition.x, mover.myTr.position.x, targetCenterPos.x), overStopPosition.y) :
                new Vector2(Mathf.Clamp(overStopPosition.x, targetCenterPos.x, mover.myTr.position.x), overStopPosition.y);
            // When the stop point lies off the agent's map, the mover heads instead for the
            // nearest walkable point on the target's bounds.
            if (!mover.agent.map.PointIsValid(result))
            {
                Vector2 nearBoundery = NearBounderyPoint(mover, setTarget);
                mover.agent.SetDestination(nearBoundery);
            }
            else
            {
                // 가장 사거리가 짧은 위치로 destination을 설정
                mover.agent.SetDestination(result);
            }

            // Turns the mover toward the target; equal x leaves its facing unchanged.
            if (mover.myTr.position.x < setTarget.transform.position.x)
            {
                mover.FlipX(false);
            }
            else if (mover.myTr.position.x > setTarget.transform.position.x)
            {
                mover.FlipX(true);
            }
        }
        else
        {
            // No target passed the direction filter, so the mover marches along its current row:
            // allies to x 49 unflipped, enemies to x -49 flipped.
            if (mover.team == Team.Ally)
            {
                mover.agent.SetDestination(new Vector2(49, mover.myTr.position.y));
                mover.FlipX(false);
            }
            else
            {
                mover.agent.SetDestination(new Vector2(-49, mover.myTr.position.y));
                mover.FlipX(true);
            }
        }
    }

    public static bool OverlapCollider(Collider2D detectCollider, LayerMask targetLayer, out Entity target)
    {
        // Reports only the first hit in buffer order, not the nearest one; trigger colliders are
        // included.
        detectFilter.useLayerMask = true;
        detectFilter.useTriggers = true;
        detectFilter.SetLayerMask(targetLayer);

        if (detectCollider.OverlapCollider(detectFilter, targets) > 0)
        {
            target = ComponentPool.Instance.TryGetComponent<Entity>(targets[0].transform.parent.gameObject);
            return true;
        }
        else
        {
            target = null;
            return false;
        }
    }

    public static bool OverlapColliderNear(Collider2D detectCollider, LayerMask targetLayer, out Entity target)
    {
        target = null;
        detectFilter.useLayerMask = true;
        detectFilter.useTriggers = true;
        detectFilter.SetLayerMask(targetLayer);

        int targetCount = detectCollider.OverlapCollider(detectFilter, targets);

        if (targetCount > 0)
        {
            // Keeps the index of the hit whose transform is closest to the detector's bounds
            // centre, and ties keep the earlier hit. Example: distances 4, 2 and 3 pick index 1.
            int nearTargetIndex = 0;
            for (int i = 1; i < targetCount; ++i)
            {
                Vector2 nearTargetPos = targets[nearTargetIndex].transform.position;
                Vector2 colliderPos = detectCollider.bounds.center;
                float sqrDist = (nearTargetPos - colliderPos).sqrMagnitude;

                Vector2 targetPos = targets[i].transform.position;
                float sqrDist2 = (targetPos - colliderPos).sqrMagnitude;

                if (sqrDist > sqrDist2)
                {
                    nearTargetIndex = i;
                }
            }

            target = ComponentPool.Instance.TryGetComponent<Entity>(targets[nearTargetIndex].transform.parent.gameObject);
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool OverlapCollider(Collider2D detectCollider, LayerMask targetLayer, out List<Entity> returnTargetList)
    {
        detectFilter.useLayerMask = true;
        detectFilter.useTriggers = true;
        detectFilter.SetLayerMask(targetLayer);

        // Clearing first lets the null-terminated loop below see only this call's hits. Both
        // branches return the same static list, which is empty on a miss.
        TargetClear();

        targetList.Clear();
        if (detectCollider.OverlapCollider(detectFilter, targets) > 0)
        {
            for (int i = 0; i < targets.Length; ++i)
            {
                if (targets[i] == null)
                {
                    break;
                }
                else
                {
                    targetList.Add(ComponentPool.Instance.TryGetComponent<Entity>(targets[i].transform.parent.gameObject));
                }
            }
            returnTargetList = targetList;
            return true;
        }
        else
        {
            returnTargetList = targetList;
            return false;
        }
    }

    public static bool CanSpawnCheck(Entity spawnEntity)
    {
        // Flying units may always spawn. Otherwise detectSize is overlapped against the Ally,
        // Enemy and Obstacle layers, and hits tagged AirUnit are ignored. A Unit is blocked by any
        // other hit not tagged Character, and a non-Unit entity is blocked by any remaining hit.
        if (spawnEntity is Unit && (spawnEntity as Unit).isFly)
        {
            return true;
        }

        TargetClear();

        detectFilter.useLayerMask = true;
        detectFilter.useTriggers = true;
        detectFilter.SetLayerMask(1 << LayerMask.NameToLayer("Ally") | 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Obstacle"));
        int getCount = spawnEntity.detectSize.OverlapCollider(detectFilter, targets);
        if (getCount > 0)
        {
            for (int i = 0; i < getCount; ++i)
            {
                if (targets[i].CompareTag("AirUnit"))
                {
                    continue;
                }
                if (spawnEntity is Unit)
                {
                    if (!targets[i].CompareTag("Character"))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// point 위치에 생성된 collider을 OverlapCircle 시키는 함수.
    /// </summary>
    public static bool OverlapCircle(Vector2 point, float radius, out Entity target, int layerMask, TargetType targetType)
    {
        // Returns the first hit in buffer order whose collider is tagged Character. Hits with
        // other tags are skipped, and a circle holding only such hits returns false.
        TargetClear();
        target = null;
        int getCount = Physics2D.OverlapCircleNonAlloc(point, radius, targets, layerMask);
        if (getCount > 0)
        {
            for (int i = 0; i < getCount; ++i)
            {
                if (targets[i].CompareTag("Character"))
                {
                    target = ComponentPool.Instance.TryGetComponent<Entity>(targets[i].transform.parent.gameObject);
                    return true;
                }
            }
            return false;
        }

        return false;
    }

    public static bool OverlapCircleFar(Vector2 point, float radius, out Entity target, int layerMask)
    {
        target = null;
        int getCount = Physics2D.OverlapCircleNonAlloc(point, radius, targets, layerMask);
        if (getCount > 0)
        {
            // The kept index moves to any later hit that is farther from point, so the farthest
            // hit wins. Example: distances 4, 2 and 3 keep index 0.
            int nearTargetIndex = 0;
            for (int i = 1; i < getCount; ++i)
            {
                Vector2 nearTargetPos = targets[nearTargetIndex].transform.position;
                float sqrDist = (nearTargetPos - point).sqrMagnitude;

                Vector2 targetPos = targets[i].transform.position;
                float sqrDist2 = (targetPos - point).sqrMagnitude;

                if (sqrDist < sqrDist2)
                {
                    nearTargetIndex = i;
                }
            }

            target = ComponentPool.Instance.TryGetComponent<Entity>(targets[nearTargetIndex].transform.parent.gameObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 타겟의 주변 이동할 곳을 향해 에이전트를 생성하는 함수.
    /// </summary>
    public static void SetMovePos(Unit mover)
    {
        // Does nothing unless findTaget is set. It searches a 20-unit circle on the mover's target
        // layers: backMove units consider targets on both sides, while the others pass their own
        // direction as the filter.
        TargetClear();
        float detectRange = 20f;
        if (mover.findTaget)
        {
            if (Physics2D.OverlapCircleNonAlloc(mover.myTr.position, detectRange, targets, mover.targetLayer.value) > 0)
            {
                if (mover.backMove)
                {
                    SetNearTarget(mover, targets, CombatDirection.None);
                }
                else
                {
                    SetNearTarget(mover, targets, mover.direction);
                }
            }
            else
            {
                // 범위 내에 적이 없는 경우.
                if (mover.team == Team.Ally)
                {
                    // With nothing in range, the unit walks along its row to the map end on the
                    // opposing side.
                    mover.agent.SetDestination(new Vector2(MapManager.Instance.RightEnd, mover.myTr.position.y));
                    mover.FlipX(false);
                }
                else
                {
                    mover.agent.SetDestination(new Vector2(MapManager.Instance.LeftEnd, mover.myTr.position.y));
                    mover.FlipX(true);
                }
            }
        }
    }

    /// <summary>
    /// Candidate destination. canMove is read from the ground map when the point is built, so it
    /// reflects the map at that moment.
    /// </summary>
    struct BounderyPoint
    {
        public Vector2 point;
        public bool canMove;

        public BounderyPoint(Vector2 point)
        {
            this.point = point;
            canMove = MapManager.Instance.groundMap.PointIsValid(point);
        }
    }

    private static Vector2 NearBounderyPoint(Unit mover, Collider2D boundery)
    {
        // 모든 포인트를 검사해야 함.
        float maxPointY = boundery.bounds.max.y;
        float minPointY = boundery.bounds.min.y;
        float maxPointX = boundery.bounds.max.x;
        float minPointX = boundery.bounds.min.x;
        float centerPointX = boundery.bounds.center.x;
        float centerPointY = boundery.bounds.center.y;

        // Candidates come from the corners, the top centre and the right centre of the target's
        // bounds, and each is checked against the ground map as it is built.
        bounderyPoints[0] = new BounderyPoint(new Vector2(maxPointX, maxPointY));
        bounderyPoints[1] = new BounderyPoint(new Vector2(maxPointX, minPointY));
        bounderyPoints[2] = new BounderyPoint(new Vector2(minPointX, maxPointY));
        bounderyPoints[3] = new BounderyPoint(new Vector2(minPointX, minPointY));
        bounderyPoints[4] = new BounderyPoint(new Vector2(centerPointX, maxPointY));
        bounderyPoints[5] = new BounderyPoint(new Vector2(maxPointX, centerPointY));
        bounderyPoints[6] = new BounderyPoint(new Vector2(maxPointX, maxPointY));
        bounderyPoints[7] = new BounderyPoint(new Vector2(maxPointX, maxPointY));

        // 타겟을 저장할 변수.
        float nearDist = Mathf.Infinity;
        // If no candidate is walkable, index 0 stays chosen and the max-x, max-y corner is
        // returned anyway.
        int nearTargetIdx = 0;
        // 가장 가까운 타겟을 저장할 변수.
        for (int i = 0; i < bounderyPoints.Length; ++i)
        {
            if (bounderyPoints[i].canMove)
            {
                float sqrDistance = ((Vector2)mover.myTr.position - bounderyPoints[i].point).sqrMagnitude;
                if (nearDist > sqrDistance)
                {
                    nearDist = sqrDistance;
                    nearTargetIdx = i;
                }
            }
        }

        return bounderyPoints[nearTargetIdx].point;
    }

    private static void TargetClear()
    {
        // Nulls entries from index 0 up to the first null. This relies on queries filling the
        // buffer from the front, and a full buffer is cleared entirely.
        for (int i = 0; i < targets.Length; ++i)
        {
            if (targets[i] != null)
            {
                targets[i] = null;
            }
            else
            {
                break;
            }
        }
    }
}
