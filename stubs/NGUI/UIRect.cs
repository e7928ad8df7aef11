// Stand-in for NGUI's UIRect: the anchored rectangle shared by widgets and panels (anchors, alpha).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a point between the target's two edges (relative 0..1) plus an offset in local units.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.RoundToInt(absolute);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    /// <summary>Anchors every side to go (or clears them all when go is null).</summary>
    public void SetAnchor(GameObject go)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, 0f);
        rightAnchor.Set(t, 1f, 0f);
        bottomAnchor.Set(t, 0f, 0f);
        topAnchor.Set(t, 1f, 0f);
        if (t != null) UpdateAnchors();
    }

    public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, left, leftOffset);
        bottomAnchor.Set(t, bottom, bottomOffset);
        rightAnchor.Set(t, right, rightOffset);
        topAnchor.Set(t, top, topOffset);
        if (t != null) UpdateAnchors();
    }

    /// <summary>Targets are read afresh on every update, so there is no cache to reset.</summary>
    public void ResetAnchors() { }

    /// <summary>Moves and sizes this rectangle from its anchors now (it is also done every frame while anchored).</summary>
    public void UpdateAnchors()
    {
        if (!isAnchored) return;
        Transform space = AnchorSpace();
        float? l = Side(leftAnchor, space, true), r = Side(rightAnchor, space, true);
        float? b = Side(bottomAnchor, space, false), t = Side(topAnchor, space, false);
        ApplyAnchors(l, r, b, t);
    }

    /// <summary>The transform whose local space the anchor sides are measured in.</summary>
    protected abstract Transform AnchorSpace();

    /// <summary>Takes the anchored sides (null = that side is free) in AnchorSpace() coordinates.</summary>
    protected abstract void ApplyAnchors(float? left, float? right, float? bottom, float? top);

    static float? Side(AnchorPoint a, Transform space, bool horizontal)
    {
        if (a.target == null) return null;
        Vector3[] c = TargetCorners(a.target);
        float min = float.MaxValue, max = float.MinValue;
        foreach (Vector3 w in c)
        {
            Vector3 p = space != null ? space.InverseTransformPoint(w) : w;
            float v = horizontal ? p.x : p.y;
            min = Mathf.Min(min, v);
            max = Mathf.Max(max, v);
        }
        return Mathf.LerpUnclamped(min, max, a.relative) + a.absolute;
    }

    /// <summary>A target's rectangle: its own widget or panel, the screen around a camera, else its position as a point.</summary>
    static Vector3[] TargetCorners(Transform target)
    {
        UIRect rect = target.GetComponent<UIRect>();
        if (rect != null) return rect.worldCorners;
        if (target.GetComponent<Camera>() != null) return CornersAround(target, Screen.width, Screen.height, new Vector2(0.5f, 0.5f));
        Vector3 p = target.position;
        return new[] { p, p, p, p };
    }

    internal static Vector3[] CornersAround(Transform t, float width, float height, Vector2 pivot)
    {
        float x0 = -pivot.x * width, y0 = -pivot.y * height;
        return CornersOf(t, x0, y0, x0 + width, y0 + height);
    }

    internal static Vector3[] CornersOf(Transform t, float x0, float y0, float x1, float y1)
    {
        return new[]
        {
            t.TransformPoint(new Vector3(x0, y0, 0f)),
            t.TransformPoint(new Vector3(x0, y1, 0f)),
            t.TransformPoint(new Vector3(x1, y1, 0f)),
            t.TransformPoint(new Vector3(x1, y0, 0f)),
        };
    }

    protected virtual void Start() { UpdateAnchors(); }

    void Update() { UpdateAnchors(); }
}
