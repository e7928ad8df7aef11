/*
 * Finds targets around a point with a 2D circle overlap and picks some of them by the rules fixed
 * in the constructor. Detect fills a ten-slot collider buffer. It turns colliders tagged Character
 * into entities and keeps all other colliders as plain objects. It then orders the entities by
 * distance and by a condition value, and returns a chosen subset. GetMoveTarget reuses the same
 * buffer and entity list to pick a point to walk toward. Both methods clear and refill this shared
 * state on every call, so the list that Detect returns changes on the next call.
 */
using System.Collections.Generic;
using UnityEngine;

public class DetectTarget
{
    private DetectRangeType detectRangeType;  // 감지 범위 타입
    private DetectArea detectType;             // 감지 난위 타입
    private DetectCondition detectCondition;   // 감지 조건
    private TargetCountType targetMode;        // 타겟팅 타입
    private TargetType targetType;             // 감지 유닛 타입
    private DistanceType distanceType;         // 거리 타입 근거리 || 원거리
    /// <summary>
    /// Only read in MultiTarget mode, and the constructor always replaces this default of 2.
    /// </summary>
    private int multiTargetCount = 2;                      // 타겟  숫자 
    private DetectConditionValue detectConditionValue;   // HighHealth,  LowHealth 일때 적용될 Value 타입
    /// <summary>
    /// Threshold for High and Low, compared inclusively. With Distance it is a squared distance, so
    /// 9 means within 3 units.
    /// </summary>
    private float conditionValue;               // 판단될 Value
    public DetectRangeType RangeType => detectRangeType;

    List<Entity> detectTargets;                 // 감지해서 추가될 Entity
    List<GameObject> targetObjects;             // 타겟 Object
    /// <summary>
    /// Holds at most ten results per query, because OverlapCircleNonAlloc drops any beyond the
    /// buffer size, and every reader stops at the first null slot.
    /// </summary>
    Collider2D[] targetCollider;                // 감지될 컬라이더 배열
    /// <summary>
    /// Read by GetConditionValue for Distance, so Detect or GetMoveTarget must set it before any
    /// distance sort.
    /// </summary>
    Transform origin;                           // 원점

    public DetectTarget(DetectRangeType detectRangeType, DetectArea detectType, DetectCondition detectCondition, TargetCountType targetMode, TargetType targetType,int targetCount, DetectConditionValue detectConditionValue, DistanceType distanceType, float conditionValue)
    {
        this.detectRangeType = detectRangeType;
        this.detectType = detectType;
        this.detectCondition = detectCondition;
        this.targetMode = targetMode;
        this.detectConditionValue = detectConditionValue;
        this.distanceType = distanceType;
        this.targetType = targetType;
        this.multiTargetCount = targetCount;
        this.conditionValue = conditionValue;
        detectTargets = new List<Entity>();
        targetObjects = new List<GameObject>();
        targetCollider = new Collider2D[10];
    }

    // 감지 로직
    public bool Detect(Transform originTr, CombatDirection dir, float range, LayerMask detectLayer, out List<GameObject> returnTargets)     
    {
        this.origin = originTr;
        detectTargets.Clear();
        targetObjects.Clear();
        // The buffer is emptied before the query because readers stop at the first null. The query
        // does not null unused slots, so a shorter result would otherwise be followed by stale
        // colliders from the previous call.
        ClearTargets();
        Physics2D.OverlapCircleNonAlloc(originTr.position, range, targetCollider, detectLayer);
        // Colliders that are not tagged Character go straight into targetObjects here. They come
        // ahead of every chosen entity and are never filtered by the condition logic below.
        ColliderConvertToCombat(targetCollider);
        // All returns every entity in overlap order, after any non-Character objects, with no
        // sorting or condition.
        if (targetMode == TargetCountType.All)
        {
            CombatConvertToGameObject(detectTargets);
            returnTargets = targetObjects;
            return true;
        }

        int targetCount = detectTargets.Count;
        int count = 0;
        // Near puts the nearest entity first and Far the farthest, both by squared distance. Any
        // other distance type keeps overlap order, which is the order that None and the High and
        // Low scans then walk.
        if (distanceType == DistanceType.Near)
            SortTarget(SortType.Asc, DetectConditionValue.Distance);
        else if (distanceType == DistanceType.Far)
            SortTarget(SortType.Desc, DetectConditionValue.Distance);

        switch (detectCondition)
        {
            // None takes entities from the front of the current order: the first one for
            // SingleTarget, or the first multiTargetCount for MultiTarget.
            case DetectCondition.None:
                for (int i = 0; i < targetCount; i++)
                {
                    if (targetMode == TargetCountType.SingleTarget)
                    {
                        // Index 0 is read only inside the loop body, so an empty entity list adds
                        // nothing instead of throwing.
                        targetObjects.Add(detectTargets[0].gameObject);
                        break;
                    }
                    else if (targetMode == TargetCountType.MultiTarget)
                    {
                        targetObjects.Add(detectTargets[i].gameObject);
                        count++;
                        if (count >= multiTargetCount) break;
                    }
                    else if (targetMode == TargetCountType.All)
                    {
                        targetObjects.Add(detectTargets[i].gameObject);
                    }
                }
                break;

            // Every pick is drawn from the whole list independently, so with MultiTarget and a
            // count of 2 the same entity can be returned twice.
            case DetectCondition.Random:
                for (int i = 0; i < targetCount; i++)
                {
                    if (targetMode == TargetCountType.SingleTarget)
                    {
                        targetObjects.Add(detectTargets[Random.Range(0, detectTargets.Count)].gameObject);
                        break;
                    }
                    else if (targetMode == TargetCountType.MultiTarget)
                    {
                        targetObjects.Add(detectTargets[Random.Range(0, detectTargets.Count)].gameObject);
                        count++;
                        if (count >= multiTargetCount) break;
                    }
                    else if (targetMode == TargetCountType.All)
                    {
                        targetObjects.Add(detectTargets[i].gameObject);
                    }
                }
                break;

            // High keeps entities whose value is at or above conditionValue, and Low keeps those
            // at or below it, scanning in the current order. For example, HealthPoint with a
            // threshold of 50 under Low keeps entities with 50 HP or less, and SingleTarget stops
            // at the first such entity.
            case DetectCondition.High:
            case DetectCondition.Low:
                for (int i = 0; i < targetCount; i++)
                {
                    float CurValue = GetConditionValue(detectTargets[i], detectConditionValue);
                    if (IsConditionValue(CurValue))
                    {
                        if (targetMode == TargetCountType.SingleTarget)
                        {
                            targetObjects.Add(detectTargets[i].gameObject);
                            returnTargets = targetObjects;
                            break;
                        }
                        else if (targetMode == TargetCountType.MultiTarget)
                        {
                            targetObjects.Add(detectTargets[i].gameObject);
                            count++;
                            if (count >= multiTargetCount) break;
                            continue;
                        }
                        else if (targetMode == TargetCountType.All)
                        {
                            targetObjects.Add(detectTargets[i].gameObject);
                            continue;
                        }
                    }
                }
                break;

            // Sorts by the chosen value in descending order, replacing the distance order, so
            // index 0 holds the largest value.
            case DetectCondition.Highest:
                SortTarget(SortType.Desc, detectConditionValue);
                for (int i = 0; i < targetCount; i++)
                {
                    if (targetMode == TargetCountType.SingleTarget)
                    {
                        targetObjects.Add(detectTargets[0].gameObject);
                        break;
                    }
                    else if (targetMode == TargetCountType.MultiTarget)
                    {
                        targetObjects.Add(detectTargets[i].gameObject);
                        count++;
                        if (count >= multiTargetCount) break;
                    }
                    else if (targetMode == TargetCountType.All)
                    {
                        targetObjects.Add(detectTargets[i].gameObject);
                    }
                }
                break;

            // Sorts by the chosen value in ascending order, so index 0 holds the smallest value,
            // for example the lowest health.
            case DetectCondition.Lowest:
                SortTarget(SortType.Asc, detectConditionValue);
                for (int i = 0; i < targetCount; i++)
                {
                    if (targetMode == TargetCountType.SingleTarget)
                    {
                        targetObjects.Add(detectTargets[0].gameObject);
                        break;
                    }
                    else if (targetMode == TargetCountType.MultiTarget)
                    {
                        targetObjects.Add(detectTargets[i].gameObject);
                        count++;
                        if (count >= multiTargetCount) break;
                    }
                    else if (targetMode == TargetCountType.All)
                    {
                        targetObjects.Add(detectTargets[i].gameObject);
                    }
                }
                break;
        }
        // Returns true even when nothing was found, so callers must check the list's count.
        returnTargets = targetObjects;
        return true;
    }

    /// <summary>
    /// Nulls slots from the front until it reaches the first empty one. This clears the whole
    /// previous result because the query fills slots contiguously from index 0.
    /// </summary>
    private void ClearTargets()
    {
        for (int i = 0; i < targetCollider.Length; i++)
        {
            if (targetCollider[i]==null)
            {
                break;
            }
            targetCollider[i] = null;
        }
    }

    /// <summary>
    /// Distance is squared, which keeps the ordering right without a square root. A kind with no
    /// case returns 0.
    /// </summary>
    private float GetConditionValue(Entity target, DetectConditionValue detectConditionValue)
    {
        switch (detectConditionValue)
        {
            case DetectConditionValue.Distance:
                return (origin.position - target.myTr.position).sqrMagnitude;

            case DetectConditionValue.HealthPoint:
                return target.CurrentHealthPoint;
            case DetectConditionValue.HealthRatio:
                return target.HealthPointRatio;
        }
        return 0;
    }

    /// <summary>
    /// Both bounds are inclusive: with a threshold of 0.5, a value of exactly 0.5 passes both High
    /// and Low. Any other condition returns false.
    /// </summary>
    private bool IsConditionValue(float value)
    {
        if (detectCondition == DetectCondition.High)
        {
            if (value >= conditionValue)
                return true;
        }
        else if (detectCondition == DetectCondition.Low)
        {
            if (value <= conditionValue)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Stops at the first null slot. Unit skips colliders tagged Tower, and Building skips those
    /// tagged Character. The entity or object is taken from the collider's parent, so each detected
    /// collider is expected to sit on a child of its unit.
    /// </summary>
    private void ColliderConvertToCombat(Collider2D[] collider)   // 컬라이더를 Combat로 변환
    {
        for (int i = 0; i < collider.Length; i++)
        {
            if (collider[i] == null)
                break;

            if (targetType == TargetType.Unit && collider[i].CompareTag("Tower"))
                continue;

            if (targetType == TargetType.Building && collider[i].CompareTag("Character"))
                continue;

            if (collider[i].CompareTag("Character"))
                detectTargets.Add(ComponentPool.Instance.TryGetComponent<Entity>(collider[i].transform.parent.gameObject));
            else
                targetObjects.Add(collider[i].transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Appends after any non-Character objects that ColliderConvertToCombat has already added.
    /// </summary>
    private void CombatConvertToGameObject(List<Entity> combats)   //Entity List를 GameObject List로 변환
    {
        int count = combats.Count;
        for (int i = 0; i < count; ++i)
        {
            targetObjects.Add(combats[i].gameObject);
        }
    }

    /// <summary>
    /// Exchange sort: for each i, position i is compared with every later entry and swapped
    /// whenever the later one is better, which leaves the best remaining value at i. For example,
    /// ascending [5,2,8,1] becomes [1,5,8,2] after i=0, [1,2,8,5] after i=1, and [1,2,5,8] after
    /// i=2. Values are recomputed on every comparison, which stays cheap with at most ten entities.
    /// </summary>
    private void SortTarget(SortType sortType, DetectConditionValue detectConditionValue)      // 원소 정렬
    {
        int count = detectTargets.Count;
        if (sortType == SortType.Asc)
        {
            for (int i = 0; i < count; ++i)
            {
                int minIdx = i;
                // Starting at j = i compares the element with itself, which never swaps.
                for (int j = i; j < count; ++j)
                {
                    if (GetConditionValue(detectTargets[minIdx], detectConditionValue) > GetConditionValue(detectTargets[j], detectConditionValue))
                    {
                        Entity temp = detectTargets[j];
                        detectTargets[j] = detectTargets[minIdx];
                        detectTargets[minIdx] = temp;
                    }
                }
            }
        }
        else
        {
            // The same passes with the comparison reversed, leaving the largest remaining value at
            // i.
            for (int i = 0; i < count; ++i)
            {
                int minIdx = i;
                for (int j = i + 1; j < count; ++j)
                {
                    if (GetConditionValue(detectTargets[minIdx], detectConditionValue) < GetConditionValue(detectTargets[j], detectConditionValue))
                    {
                        Entity temp = detectTargets[j];
                        detectTargets[j] = detectTargets[minIdx];
                        detectTargets[minIdx] = temp;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a world point to move toward. With Line, it is the nearest collider on the caster's
    /// target layer that lies ahead in x, meaning to the right for Player and to the left for
    /// Enemy. With None, it is the first collider tagged Tower. In every other case it returns a
    /// point 100 units ahead at the caster's height, for example (-100, y) for an enemy.
    /// </summary>
    public Vector2 GetMoveTarget(Entity caster, SightType sightType)
    {
        detectTargets.Clear();
        ClearTargets();
        // Sets the origin for the distance sort below.
        origin = caster.myTr;
        if (sightType == SightType.Line)
        {
            Physics2D.OverlapCircleNonAlloc(caster.myTr.position, caster.statList[StatType.DetectRange].FinalValue, targetCollider, caster.targetLayer);
            if (targetCollider[0] != null)
            {
                for (int i = 0; i < targetCollider.Length; i++)
                {
                    if (targetCollider[i] == null)
                        break;

                    // A team other than Player or Enemy adds no entities and so gets the far
                    // default point.
                    if(caster.team == Team.Player)
                    {
                        // Compares the collider's own x, not its parent's, and Line applies no tag
                        // filter.
                        if (targetCollider[i].transform.position.x > caster.myTr.position.x)
                            detectTargets.Add(ComponentPool.Instance.TryGetComponent<Entity>(targetCollider[i].transform.parent.gameObject));
                    }
                    else if(caster.team == Team.Enemy)
                    {
                        if (targetCollider[i].transform.position.x < caster.myTr.position.x)
                            detectTargets.Add(ComponentPool.Instance.TryGetComponent<Entity>(targetCollider[i].transform.parent.gameObject));
                    }
                }
                SortTarget(SortType.Asc, DetectConditionValue.Distance);
                // When nothing lies ahead, control falls through to the far default point.
                if (detectTargets.Count > 0)
                    return detectTargets[0].myTr.position;

            }
        }
        else if (sightType == SightType.Cone)
        {
            Physics2D.OverlapCircleNonAlloc(caster.myTr.position, caster.statList[StatType.DetectRange].FinalValue, targetCollider, caster.targetLayer);
        }
        else if (sightType == SightType.None)
        {
            Physics2D.OverlapCircleNonAlloc(caster.myTr.position, caster.statList[StatType.DetectRange].FinalValue, targetCollider, caster.targetLayer);
            for (int i = 0; i < targetCollider.Length; i++)
            {
                if (targetCollider[i] == null)
                    break;
                // Returns the first Tower in buffer order, not necessarily the nearest one.
                if (targetCollider[i].CompareTag("Tower"))
                    return targetCollider[i].transform.position;
            }
        }
        return new Vector2((caster.team == Team.Player) ? 100 : -100, caster.myTr.position.y);
    }

    /// <summary>
    /// Appends every item of from onto to without clearing to first, so entries already in to are
    /// kept.
    /// </summary>
    public void CopyList<T>(ref List<T> from, ref List<T> to)
    {
        int cnt = from.Count;
        for (int i = 0; i < cnt; ++i)
        {
            to.Add(from[i]);
        }
    }
}
