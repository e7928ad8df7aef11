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
            Collider2D outline = masterCollider != null ? masterCollider : GetComponent<Collider2D>();
            if (outline != null && !outline.OverlapPoint(point)) return false;
            foreach (PolyNavObstacle o in obstacles)
                if (o != null && o.isActiveAndEnabled && o.myCollider != null && o.myCollider.OverlapPoint(point)) return false;
            return true;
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

        /// <summary>A goal off the map is refused (callback false, OnDestinationInvalid); reaching it calls back true and raises OnDestinationReached.</summary>
        public bool SetDestination(Vector2 goal, Action<bool> callback = null)
        {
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
