// Stand-in for NGUI's UIPanel: depth, alpha and the clip region (baseClipRegion moved by clipOffset) of the widgets under it.
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    public int sortingOrder;
    public string sortingLayerName = "Default";
    public int startingRenderQueue = 3000;
    /// <summary>Centre (x, y) and size (z, w) of the clip region in the panel's space; a zero size means no clipping.</summary>
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;
    [SerializeField] float mAlpha = 1f;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    public bool hasClipping { get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f; } }

    /// <summary>The size of the clip region, or the screen's when the panel does not clip.</summary>
    public Vector2 GetViewSize()
    {
        return hasClipping ? new Vector2(baseClipRegion.z, baseClipRegion.w) : new Vector2(Screen.width, Screen.height);
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector2 size = GetViewSize();
            float cx = clipOffset.x + (hasClipping ? baseClipRegion.x : 0f);
            float cy = clipOffset.y + (hasClipping ? baseClipRegion.y : 0f);
            return CornersOf(transform, cx - size.x / 2f, cy - size.y / 2f, cx + size.x / 2f, cy + size.y / 2f);
        }
    }

    /// <summary>Whether any part of the widget lies inside the clip region (always, when the panel does not clip).</summary>
    public bool IsVisible(UIWidget w)
    {
        if (w == null || !hasClipping) return true;
        Vector3[] mine = worldCorners;
        float l = transform.InverseTransformPoint(mine[0]).x, r = transform.InverseTransformPoint(mine[2]).x;
        float b = transform.InverseTransformPoint(mine[0]).y, t = transform.InverseTransformPoint(mine[2]).y;
        float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
        foreach (Vector3 c in w.worldCorners)
        {
            Vector3 p = transform.InverseTransformPoint(c);
            minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
        }
        return maxX >= l && minX <= r && maxY >= b && minY <= t;
    }

    protected override Transform AnchorSpace() { return transform; }

    /// <summary>Anchors move and size the clip region, not the transform.</summary>
    protected override void ApplyAnchors(float? left, float? right, float? bottom, float? top)
    {
        Vector2 size = GetViewSize();
        float cx = clipOffset.x + (hasClipping ? baseClipRegion.x : 0f), cy = clipOffset.y + (hasClipping ? baseClipRegion.y : 0f);
        float l = left ?? (right.HasValue ? right.Value - size.x : cx - size.x / 2f);
        float r = right ?? l + size.x;
        float b = bottom ?? (top.HasValue ? top.Value - size.y : cy - size.y / 2f);
        float t = top ?? b + size.y;
        baseClipRegion = new Vector4((l + r) / 2f - clipOffset.x, (b + t) / 2f - clipOffset.y, r - l, t - b);
    }
}
