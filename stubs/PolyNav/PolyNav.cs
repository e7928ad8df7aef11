// Stand-in for the PolyNav 2D navigation package: a map of a collider's outline less its obstacles, and agents that walk straight to their goal.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PolyNav
{
    /// <summary>
    /// The walkable area: inside masterCollider (default: the Collider2D on the map's object) and outside the
    /// enabled obstacles added to the map. Read from the live colliders; without an outline every point outside
    /// the obstacles is valid.
    /// </summary>
    public class PolyNav2D : MonoBehaviour
    {
        public Collider2D masterCollider;

        [NonSerialized] readonly List<PolyNavObstacle> obstacles = new List<PolyNavObstacle>();

        public void AddObstacle(PolyNavObstacle obstacle)
        {
            if (obstacle != null && !obstacles.Contains(obstacle)) obstacles.Add(obstacle);
        }

        public void RemoveObstacle(PolyNavObstacle obstacle) { obstacles.Remove(obstacle); }

        /// <summary>Nothing to rebuild: PointIsValid reads the colliders as they stand.</summary>
        public void GenerateMap() { }

        public bool PointIsValid(Vector2 point)
        {
            Collider2D outline = Outline;
            if (outline != null && !outline.OverlapPoint(point)) return false;
            foreach (PolyNavObstacle o in obstacles)
                if (o != null && o.isActiveAndEnabled && o.myCollider != null && o.myCollider.OverlapPoint(point)) return false;
            return true;
        }

        Collider2D Outline { get { return masterCollider != null ? masterCollider : GetComponent<Collider2D>(); } }

        /// <summary>The valid point nearest to point: itself, or the closest point just inside the outline (a goal past the
        /// edge of the map walks to the edge), then just outside an obstacle's bounds that holds it.</summary>
        public Vector2 GetCloserEdgePoint(Vector2 point)
        {
            Collider2D outline = Outline;
            Vector2[] path = WorldPath(outline);
            if (path != null && !outline.OverlapPoint(point))
            {
                Vector2 best = point;
                float bestDistance = float.MaxValue;
                for (int i = 0; i < path.Length; i++)
                {
                    Vector2 a = path[i], ab = path[(i + 1) % path.Length] - a;
                    float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / ab.sqrMagnitude) : 0f;
                    Vector2 c = a + ab * t;
                    if ((c - point).sqrMagnitude < bestDistance) { bestDistance = (c - point).sqrMagnitude; best = c; }
                }
                Vector2 inward = (Vector2)outline.bounds.center - best;
                point = best + (inward.sqrMagnitude > 0f ? inward.normalized * 0.05f : Vector2.zero);
            }
            foreach (PolyNavObstacle o in obstacles)
            {
                if (o == null || !o.isActiveAndEnabled || o.myCollider == null || !o.myCollider.OverlapPoint(point)) continue;
                Bounds b = o.myCollider.bounds;
                float left = point.x - b.min.x, right = b.max.x - point.x, down = point.y - b.min.y, up = b.max.y - point.y;
                float least = Mathf.Min(Mathf.Min(left, right), Mathf.Min(down, up));
                if (least == left) point.x = b.min.x - 0.05f;
                else if (least == right) point.x = b.max.x + 0.05f;
                else if (least == down) point.y = b.min.y - 0.05f;
                else point.y = b.max.y + 0.05f;
            }
            return point;
        }

        static Vector2[] WorldPath(Collider2D outline)
        {
            Vector2[] local = null;
            if (outline is PolygonCollider2D polygon) local = polygon.points;
            else if (outline is BoxCollider2D box)
            {
                Vector2 h = box.size * 0.5f;
                local = new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
            }
            if (local == null || local.Length == 0) return null;
            var world = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) world[i] = outline.transform.TransformPoint(local[i] + outline.offset);
            return world;
        }
    }

    /// <summary>Walks its object straight to the goal at maxSpeed each frame (no path around obstacles).</summary>
    public class PolyNavAgent : MonoBehaviour
    {
        public PolyNav2D map;
        public float maxSpeed = 3.5f;
        /// <summary>Held for the scripts; a straight walk between valid points of the map stays on it.</summary>
        public bool restrict = true;

        public event Action OnDestinationReached;
        public event Action OnDestinationInvalid;

        [NonSerialized] bool moving;
        [NonSerialized] Vector2 goal;
        [NonSerialized] Action<bool> reached;

        /// <summary>A goal off the map walks to the map's closest point; one that still is not valid is refused (callback
        /// false, OnDestinationInvalid); reaching it calls back true and raises OnDestinationReached.</summary>
        public bool SetDestination(Vector2 goal, Action<bool> callback = null)
        {
            if (map != null && !map.PointIsValid(goal)) goal = map.GetCloserEdgePoint(goal);
            if (map != null && !map.PointIsValid(goal))
            {
                Stop();
                callback?.Invoke(false);
                OnDestinationInvalid?.Invoke();
                return false;
            }
            this.goal = goal;
            reached = callback;
            moving = true;
            if ((Vector2)transform.position == goal) Arrive();
            return true;
        }

        public void Stop()
        {
            moving = false;
            reached = null;
        }

        void Update()
        {
            if (!moving) return;
            Vector3 position = transform.position;
            Vector2 next = Vector2.MoveTowards(position, goal, maxSpeed * Time.deltaTime);
            transform.position = new Vector3(next.x, next.y, position.z);
            if (next == goal) Arrive();
        }

        void Arrive()
        {
            Action<bool> callback = reached;
            Stop();
            callback?.Invoke(true);
            OnDestinationReached?.Invoke();
        }
    }

    /// <summary>Makes its collider an obstacle of the maps it is added to.</summary>
    public class PolyNavObstacle : MonoBehaviour
    {
        [NonSerialized] Collider2D cached;

        public Collider2D myCollider
        {
            get
            {
                if (cached == null) cached = GetComponent<Collider2D>();
                return cached;
            }
        }
    }
}
