/*
 * Scene singleton that finds entities inside an ellipse or a cone. It moves a prepared polygon
 * collider to a given origin, reshapes it, and queries overlaps filtered by layer. Both queries
 * share one 10-slot collider buffer and one entity list, so each call clears the previous results.
 * The list handed back through targets is the same object on every call and must be read before
 * the next query. Each hit collider is mapped through ComponentPool to the Entity on its parent
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatDetect : MonoBehaviour
{
    private static CombatDetect instance = null;

    [SerializeField]
    private Transform ellipseOrigin;
    [SerializeField]
    private Transform arcOrigin;

    [SerializeField]
    private PolygonCollider2D ellipseCollider;
    [SerializeField]
    private PolygonCollider2D arcCollider;

    [SerializeField]
    private EllipseCollider2D ellipse;
    [SerializeField]
    private ArcCollider2D arc;

    private ContactFilter2D filter;
    private Collider2D[] detectTargets;

    private List<Entity> filterTarget;

    /// <summary>
    /// If accessed before Awake has run, it searches the scene instead; it logs and returns null
    /// when no CombatDetect exists.
    /// </summary>
    public static CombatDetect Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<CombatDetect>();
                if (!instance)
                {
                    Debug.Log("CombatDetect 찾을 수 없음");
                }
            }

            return instance;
        }
    }

    private Transform origin;

    private void Awake()
    {
        instance = this;
        Init();
    }

    private void Init()
    {
        filter = new ContactFilter2D();
        filter.useLayerMask = true;
        filter.useTriggers = true;
        // At most ten colliders are reported per query, and any further overlaps are dropped.
        detectTargets = new Collider2D[10];
        filterTarget = new List<Entity>();
    }

    // x는 가로 y는 세로
    public bool OverlapEllipse(Transform origin, float radiusX, float radiusY, LayerMask targetLayer, out List<Entity> targets)
    {
        ClearTarget();
        this.origin = origin;

            ellipseOrigin.position = this.origin.position;

            ellipse.radiusX = radiusX;
            ellipse.radiusY = radiusY;
            
            filter.SetLayerMask(targetLayer);
            ellipseCollider.OverlapCollider(filter, detectTargets);
            // The buffer is filled from the front, so the first null slot marks the end of this
            // query's hits.
            for (int i = 0; i < detectTargets.Length; i++)
            {
                if (detectTargets[i] == null)
                    break;

                filterTarget.Add(ComponentPool.Instance.TryGetComponent<Entity>(detectTargets[i].transform.parent.gameObject));
            }
            targets = filterTarget;

            // Returns true only when something was found and the first entry resolved to an
            // Entity.
            if (targets.Count > 0 && targets[0] != null)
                return true;

        return false;
    }

    public bool OverlapCone(Transform origin, float radius, int angle, bool flip, LayerMask targetLayer,out List<Entity> targets)
    {
        ClearTarget();
        this.origin = origin;
        
            arcOrigin.position = this.origin.position;
            arc.radius = radius;
            arc.totalAngle = angle;
        // Centres the arc on the facing direction. With angle 90 it starts at 315 degrees
        // unflipped or 135 flipped, and angle / 2 is integer division.
        arc.offsetRotation = (flip) ? 180 - (angle / 2) : 360 - (angle / 2);

        filter.SetLayerMask(targetLayer);
        arcCollider.OverlapCollider(filter, detectTargets);
        for (int i = 0; i < detectTargets.Length; i++)
            {
                if (detectTargets[i] == null)
                    break;

            filterTarget.Add(ComponentPool.Instance.TryGetComponent<Entity>(detectTargets[i].transform.parent.gameObject));
        }
        targets = filterTarget;

            if (targets.Count > 0 && targets[0] != null)
                return true;

        return false;
    }

    private void ClearTarget()
    {
        filterTarget.Clear();
        // Stops at the first empty slot, because hits are stored contiguously from index zero;
        // this leaves the buffer all null for the next OverlapCollider.
        for (int i = 0; i < detectTargets.Length; i++)
        {
            if (detectTargets[i] != null)
            {
                detectTargets[i] = null;
            }
            else
            {
                return;
            }
        }
    }
}
