// Stand-in for Unity's 2D physics queries: circle, box and polygon colliders and Physics2D overlap/raycast over the live colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A 2D collider; the live ones (enabled, on active scene objects) are what the queries see.</summary>
    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> s_Live = new List<Collider2D>();

        [SerializeField] Vector2 m_Offset;
        [SerializeField] bool m_IsTrigger;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        void OnEnable() { if (!s_Live.Contains(this)) s_Live.Add(this); }
        void OnDisable() { s_Live.Remove(this); }

        /// <summary>The world-space shape: circles (center, radius) or polygon paths; null when it has none.</summary>
        internal virtual Shape2D WorldShape() { return null; }

        internal Vector2 World(Vector2 local) { return transform.TransformPoint(local + m_Offset); }

        public Bounds bounds
        {
            get
            {
                Shape2D s = WorldShape();
                float z = transform.position.z;
                if (s == null) return new Bounds(new Vector3(transform.position.x, transform.position.y, z), Vector3.zero);
                Vector2 min, max;
                s.Extent(out min, out max);
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Shape2D s = WorldShape();
            return s != null && s.Contains(point);
        }

        /// <summary>Fills results from index 0 with the live colliders this one overlaps (not itself); returns the count.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            Shape2D mine = WorldShape();
            if (mine == null || !isActiveAndEnabled || !gameObject.m_InScene) return 0;
            int count = 0;
            foreach (Collider2D c in Physics2D.Live())
            {
                if (count >= results.Length) break;
                if (c == this || !contactFilter.Passes(c)) continue;
                Shape2D other = c.WorldShape();
                if (other != null && mine.Overlaps(other)) results[count++] = c;
            }
            return count;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(World(Vector2.zero), m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Shape2D WorldShape()
        {
            float x = m_Size.x * 0.5f, y = m_Size.y * 0.5f;
            return Shape2D.Polygon(new[] { new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) } });
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> m_Paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        /// <summary>The first path (a copy, as Unity gives).</summary>
        public Vector2[] points
        {
            get { return m_Paths.Count > 0 ? (Vector2[])m_Paths[0].Clone() : new Vector2[0]; }
            set { if (m_Paths.Count == 0) m_Paths.Add(null); m_Paths[0] = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }
        public int pathCount { get { return m_Paths.Count; } set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (value >= 0 && m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value); } }
        public Vector2[] GetPath(int index) { return (Vector2[])m_Paths[index].Clone(); }
        public void SetPath(int index, Vector2[] path) { m_Paths[index] = (Vector2[])path.Clone(); }

        internal override Shape2D WorldShape()
        {
            var paths = new Vector2[m_Paths.Count][];
            for (int p = 0; p < paths.Length; p++)
            {
                paths[p] = new Vector2[m_Paths[p].Length];
                for (int i = 0; i < paths[p].Length; i++) paths[p][i] = World(m_Paths[p][i]);
            }
            return Shape2D.Polygon(paths);
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
        public ContactFilter2D NoFilter() { useTriggers = true; useLayerMask = false; layerMask = -1; return this; }

        internal bool Passes(Collider2D c)
        {
            if (c.isTrigger && !useTriggers) return false;
            return !useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>The live colliders, in the order they were enabled.</summary>
        internal static List<Collider2D> Live()
        {
            Collider2D.s_Live.RemoveAll(c => !Object.IsAlive(c) || !c.isActiveAndEnabled || !c.gameObject.m_InScene);
            return new List<Collider2D>(Collider2D.s_Live);
        }

        static bool Passes(Collider2D c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger);
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results) { return OverlapCircleNonAlloc(point, radius, results, DefaultRaycastLayers); }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            Shape2D circle = Shape2D.Circle(point, radius);
            int count = 0;
            foreach (Collider2D c in Live())
            {
                if (count >= results.Length) break;
                if (!Passes(c, layerMask)) continue;
                Shape2D s = c.WorldShape();
                if (s != null && circle.Overlaps(s)) results[count++] = c;
            }
            return count;
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            // With several colliders at the point this gives the first one enabled; Unity gives
            // the one with the lowest Z.
            foreach (Collider2D c in Live())
                if (Passes(c, layerMask) && c.OverlapPoint(point)) return c;
            return null;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        /// <summary>The nearest hit along the ray (a ray starting inside a collider hits it at distance 0).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.sqrMagnitude > 0 ? direction.normalized : Vector2.zero;
            float reach = float.IsInfinity(distance) ? 1e6f : distance;
            var best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in Live())
            {
                if (!Passes(c, layerMask)) continue;
                Shape2D s = c.WorldShape();
                if (s == null) continue;
                float t = s.Cast(origin, dir * reach);
                if (t < 0 || t * reach >= bestT) continue;
                bestT = t * reach;
                // Only collider, point and distance are set; Unity's hit also carries a normal and
                // a fraction, which this stub lacks.
                best = new RaycastHit2D { collider = c, distance = bestT, point = origin + dir * bestT };
            }
            return best;
        }
    }

    /// <summary>A collider's shape in world space: a circle, or polygon paths (even-odd).</summary>
    internal sealed class Shape2D
    {
        internal Vector2 m_Center;
        internal float m_Radius;
        internal Vector2[][] m_Paths;   // null for a circle

        internal static Shape2D Circle(Vector2 center, float radius) { return new Shape2D { m_Center = center, m_Radius = radius }; }
        internal static Shape2D Polygon(Vector2[][] paths) { return new Shape2D { m_Paths = paths }; }

        IEnumerable<(Vector2 a, Vector2 b)> Edges()
        {
            foreach (Vector2[] path in m_Paths)
                for (int i = 0; i < path.Length; i++) yield return (path[i], path[(i + 1) % path.Length]);
        }

        internal void Extent(out Vector2 min, out Vector2 max)
        {
            if (m_Paths == null) { min = m_Center - Vector2.one * m_Radius; max = m_Center + Vector2.one * m_Radius; return; }
            min = new Vector2(float.MaxValue, float.MaxValue); max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector2[] path in m_Paths) foreach (Vector2 v in path) { min = Vector2.Min(min, v); max = Vector2.Max(max, v); }
            if (min.x > max.x) min = max = Vector2.zero;
        }

        internal bool Contains(Vector2 p)
        {
            if (m_Paths == null) return (p - m_Center).sqrMagnitude <= m_Radius * m_Radius;
            bool inside = false;
            foreach (var (a, b) in Edges())
                if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) / (b.y - a.y) * (b.x - a.x)) inside = !inside;
            return inside;
        }

        internal bool Overlaps(Shape2D o)
        {
            if (m_Paths == null && o.m_Paths == null)
                return (m_Center - o.m_Center).sqrMagnitude <= (m_Radius + o.m_Radius) * (m_Radius + o.m_Radius);
            if (m_Paths == null) return o.Overlaps(this);
            if (o.m_Paths == null)
            {
                if (Contains(o.m_Center)) return true;
                foreach (var (a, b) in Edges())
                    if ((ClosestOnSegment(a, b, o.m_Center) - o.m_Center).sqrMagnitude <= o.m_Radius * o.m_Radius) return true;
                return false;
            }
            foreach (var (a, b) in Edges())
                foreach (var (c, d) in o.Edges())
                    if (SegmentsCross(a, b, c, d)) return true;
            // No edges cross: one lies wholly inside the other or they are apart.
            foreach (Vector2[] path in o.m_Paths) if (path.Length > 0 && Contains(path[0])) return true;
            foreach (Vector2[] path in m_Paths) if (path.Length > 0 && o.Contains(path[0])) return true;
            return false;
        }

        /// <summary>The fraction t in [0,1] of the segment origin..origin+delta where it first meets the shape; -1 if never.</summary>
        internal float Cast(Vector2 origin, Vector2 delta)
        {
            if (Contains(origin)) return 0f;
            if (delta.sqrMagnitude == 0) return -1f;
            float best = float.PositiveInfinity;
            if (m_Paths == null)
            {
                Vector2 f = origin - m_Center;
                float a = Vector2.Dot(delta, delta), b = 2 * Vector2.Dot(f, delta), c = Vector2.Dot(f, f) - m_Radius * m_Radius;
                float disc = b * b - 4 * a * c;
                if (disc >= 0) { float t = (-b - Mathf.Sqrt(disc)) / (2 * a); if (t >= 0 && t <= 1) best = t; }
            }
            else
                foreach (var (p, q) in Edges())
                {
                    float t = SegmentHit(origin, delta, p, q - p);
                    if (t >= 0 && t < best) best = t;
                }
            return float.IsInfinity(best) ? -1f : best;
        }

        static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len == 0) return a;
            return a + ab * Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(d - c, a - c), d2 = Cross(d - c, b - c), d3 = Cross(b - a, c - a), d4 = Cross(b - a, d - a);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return (d1 == 0 && OnSegment(c, d, a)) || (d2 == 0 && OnSegment(c, d, b)) || (d3 == 0 && OnSegment(a, b, c)) || (d4 == 0 && OnSegment(a, b, d));
        }
        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            return Mathf.Min(a.x, b.x) <= p.x && p.x <= Mathf.Max(a.x, b.x) && Mathf.Min(a.y, b.y) <= p.y && p.y <= Mathf.Max(a.y, b.y);
        }

        // Where origin + t*delta meets the segment p + u*e (t, u in [0,1]); -1 if it does not.
        static float SegmentHit(Vector2 origin, Vector2 delta, Vector2 p, Vector2 e)
        {
            float denom = Cross(delta, e);
            if (denom == 0) return -1f;
            float t = Cross(p - origin, e) / denom, u = Cross(p - origin, delta) / denom;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1 ? t : -1f;
        }
    }
}
