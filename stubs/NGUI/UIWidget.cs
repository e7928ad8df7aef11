// Stand-in for NGUI's UIWidget and UIDrawCall: a sized, coloured, depth-sorted rectangle and the draw call it is drawn in.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Pivot pivot = Pivot.Center;
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [NonSerialized] UIDrawCall mDrawCall;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public virtual int width { get { return mWidth; } set { mWidth = value; } }
    public virtual int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }

    public void SetDimensions(int w, int h) { width = w; height = h; }

    public virtual void MakePixelPerfect() { }

    /// <summary>The fraction of the size that lies left of / below the transform's position.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)pivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    public override Vector3[] worldCorners
    {
        get { return CornersAround(transform, width, height, pivotOffset); }
    }

    /// <summary>The draw call of the panel that draws this widget; null while the widget is not drawn (disabled, inactive or in no panel).</summary>
    public UIDrawCall drawCall
    {
        get
        {
            UIPanel panel = isActiveAndEnabled ? GetComponentInParent<UIPanel>() : null;
            if (panel == null) return null;
            if (mDrawCall == null) mDrawCall = new UIDrawCall();
            mDrawCall.renderQueue = panel.startingRenderQueue + depth;
            mDrawCall.sortingOrder = panel.sortingOrder;
            mDrawCall.sortingLayerName = panel.sortingLayerName;
            return mDrawCall;
        }
    }

    protected override Transform AnchorSpace() { return transform.parent; }

    protected override void ApplyAnchors(float? left, float? right, float? bottom, float? top)
    {
        Vector2 po = pivotOffset;
        Vector3 pos = transform.localPosition;
        if (left.HasValue && right.HasValue) width = Mathf.RoundToInt(right.Value - left.Value);
        if (bottom.HasValue && top.HasValue) height = Mathf.RoundToInt(top.Value - bottom.Value);
        if (left.HasValue) pos.x = left.Value + po.x * width;
        else if (right.HasValue) pos.x = right.Value - (1f - po.x) * width;
        if (bottom.HasValue) pos.y = bottom.Value + po.y * height;
        else if (top.HasValue) pos.y = top.Value - (1f - po.y) * height;
        if (pos != transform.localPosition) transform.localPosition = pos;
    }
}

/// <summary>What the scripts read of a draw call: where it sorts.</summary>
public class UIDrawCall
{
    public int renderQueue = 3000;
    public int sortingOrder;
    public string sortingLayerName = "Default";
}
