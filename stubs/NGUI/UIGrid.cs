// Stand-in for NGUI's UIGrid and UITable: Reposition lays out the (active) children in cells or in rows and columns of their widgets' sizes.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    /// <summary>Cells per row (Horizontal) or per column (Vertical); 0 = no limit.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    /// <summary>Set to lay the grid out again on its next update.</summary>
    public bool repositionNow;

    internal static List<Transform> Children(Transform t, bool hideInactive, bool alphabetic)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
        }
        if (alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }

    /// <summary>Places child i at column x, row y (x*cellWidth, -y*cellHeight), shifted so the pivot corner of the whole grid sits at the origin.</summary>
    public void Reposition()
    {
        repositionNow = false;
        List<Transform> children = Children(transform, hideInactive, sorting == Sorting.Alphabetic);
        int cols = 0, rows = 0;
        Vector2[] cells = new Vector2[children.Count];
        for (int i = 0; i < children.Count; i++)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int across = maxPerLine > 0 ? i / maxPerLine : 0;
            int x = arrangement == Arrangement.Horizontal ? along : across;
            int y = arrangement == Arrangement.Horizontal ? across : along;
            cells[i] = new Vector2(x, y);
            cols = Mathf.Max(cols, x + 1);
            rows = Mathf.Max(rows, y + 1);
        }
        int p = (int)pivot;
        float fx = (p % 3) * 0.5f, fy = (p / 3) * 0.5f;
        float shiftX = -fx * (cols - 1) * cellWidth, shiftY = fy * (rows - 1) * cellHeight;
        for (int i = 0; i < children.Count; i++)
        {
            Vector3 pos = children[i].localPosition;
            children[i].localPosition = new Vector3(cells[i].x * cellWidth + shiftX, -cells[i].y * cellHeight + shiftY, pos.z);
        }
    }

    protected virtual void Start() { Reposition(); }

    protected virtual void Update() { if (repositionNow) Reposition(); }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic }

    /// <summary>Children per row; 0 = all in one row.</summary>
    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    /// <summary>Set to lay the table out again on its next update.</summary>
    public bool repositionNow;

    /// <summary>Lays the children out left to right and in rows downward (or upward), each cell as big as the widest / tallest widgets of its column / row, plus padding on every side.</summary>
    public void Reposition()
    {
        repositionNow = false;
        List<Transform> children = UIGrid.Children(transform, hideInactive, sorting == Sorting.Alphabetic);
        int n = children.Count;
        Rect[] bounds = new Rect[n];
        int cols = columns > 0 ? Mathf.Min(columns, Mathf.Max(n, 1)) : Mathf.Max(n, 1);
        int rows = (n + cols - 1) / cols;
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < n; i++)
        {
            bounds[i] = Bounds(children[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].width);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].height);
        }
        for (int i = 0; i < n; i++)
        {
            int c = i % cols, r = i / cols;
            float x = padding.x;
            for (int k = 0; k < c; k++) x += colWidth[k] + padding.x * 2f;
            float y = padding.y;
            for (int k = 0; k < r; k++) y += rowHeight[k] + padding.y * 2f;
            Vector3 pos = children[i].localPosition;
            pos.x = x - bounds[i].xMin;
            pos.y = direction == Direction.Down ? -y - bounds[i].yMax : y - bounds[i].yMin;
            children[i].localPosition = pos;
        }
    }

    /// <summary>The rectangle of the enabled widgets under child, in child's own space.</summary>
    static Rect Bounds(Transform child)
    {
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (Vector3 c in w.worldCorners)
            {
                Vector3 p = child.InverseTransformPoint(c);
                minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
                minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
            }
        }
        return minX > maxX ? new Rect(0f, 0f, 0f, 0f) : new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    void Start() { Reposition(); }

    void Update() { if (repositionNow) Reposition(); }
}
