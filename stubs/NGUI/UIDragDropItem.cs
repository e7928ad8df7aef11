// Stand-in for NGUI's UIDragDropItem: pressed then dragged (OnDragStart, OnDrag, OnDragEnd messages), it follows the drag and is released on UICamera.hoveredObject.
using System.Collections.Generic;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction { None, Horizontal, Vertical, PressAndHold }

    /// <summary>The items being dragged now.</summary>
    public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

    /// <summary>With PressAndHold, a drag starts only after the press has lasted pressAndHoldDelay seconds.</summary>
    public Restriction restriction = Restriction.None;
    public float pressAndHoldDelay = 1f;
    /// <summary>Drag a copy (made beside this object, then destroyed on release) instead of this object.</summary>
    public bool cloneOnDrag;
    public bool interactable = true;

    [System.NonSerialized] bool mPressed;
    [System.NonSerialized] float mPressTime;
    [System.NonSerialized] bool mDragging;
    [System.NonSerialized] bool mIsClone;
    [System.NonSerialized] UIDragDropItem mClone;

    protected virtual void Awake() { }

    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable) return;
        mPressed = isPressed;
        if (isPressed) mPressTime = Time.realtimeSinceStartup;
    }

    protected virtual void OnDragStart()
    {
        if (!interactable || !enabled || mDragging) return;
        if (restriction == Restriction.PressAndHold && (!mPressed || Time.realtimeSinceStartup - mPressTime < pressAndHoldDelay)) return;
        draggedItems.RemoveAll(i => i == null);
        if (!cloneOnDrag)
        {
            BeginDrag();
            return;
        }
        Transform t = transform;
        GameObject copy = NGUITools.AddChild(t.parent != null ? t.parent.gameObject : null, gameObject);
        copy.transform.localPosition = t.localPosition;
        copy.transform.localRotation = t.localRotation;
        copy.transform.localScale = t.localScale;
        mClone = copy.GetComponent<UIDragDropItem>();
        mClone.mIsClone = true;
        mClone.OnClone(gameObject);
        mClone.BeginDrag();
    }

    void BeginDrag()
    {
        mDragging = true;
        draggedItems.Add(this);
    }

    /// <summary>Moves the dragged item (or this item's copy) by the drag step.</summary>
    protected virtual void OnDrag(Vector2 delta)
    {
        if (mClone != null) { mClone.OnDrag(delta); return; }
        if (!mDragging) return;
        transform.localPosition += new Vector3(delta.x, delta.y, 0f);
    }

    /// <summary>Ends the drag and releases the item on the object under the touch (UICamera.hoveredObject).</summary>
    protected virtual void OnDragEnd()
    {
        if (mClone != null)
        {
            UIDragDropItem clone = mClone;
            mClone = null;
            clone.OnDragEnd();
            return;
        }
        if (!mDragging) return;
        mDragging = false;
        draggedItems.Remove(this);
        OnDragDropRelease(UICamera.hoveredObject);
    }

    /// <summary>A copy is destroyed; the item itself goes back into place in its parent's grid or table.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (mIsClone)
        {
            Destroy(gameObject);
            return;
        }
        Transform parent = transform.parent;
        if (parent == null) return;
        UIGrid grid = parent.GetComponent<UIGrid>();
        if (grid != null) grid.Reposition();
        UITable table = parent.GetComponent<UITable>();
        if (table != null) table.Reposition();
    }

    /// <summary>Called on the copy, with the original, when cloneOnDrag makes it.</summary>
    protected virtual void OnClone(GameObject original) { }

    void OnDisable()
    {
        mDragging = false;
        draggedItems.Remove(this);
    }
}
