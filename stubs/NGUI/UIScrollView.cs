// Stand-in for NGUI's UIScrollView, UIDragScrollView and SpringPanel: dragging, momentum and springing move a panel's transform and shift its clipOffset the opposite way.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    /// <summary>The last drag step; after release it decays to zero while the view keeps moving.</summary>
    public Vector3 currentMomentum = Vector3.zero;
    [System.NonSerialized] public OnDragNotification onDragStarted;
    [System.NonSerialized] public OnDragNotification onDragFinished;

    [SerializeField] Vector3 mStartPosition;
    [SerializeField] Vector2 mStartClipOffset;
    [SerializeField] bool mStartSet;
    [System.NonSerialized] bool mPressed;
    [System.NonSerialized] bool mDragStarted;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    void Awake() { RecordStart(); }

    void RecordStart()
    {
        if (mStartSet) return;
        mStartSet = true;
        mStartPosition = transform.localPosition;
        UIPanel p = panel;
        if (p != null) mStartClipOffset = p.clipOffset;
    }

    /// <summary>Puts the content back where the view began, and stops it.</summary>
    public void ResetPosition()
    {
        RecordStart();
        currentMomentum = Vector3.zero;
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null) spring.enabled = false;
        transform.localPosition = mStartPosition;
        UIPanel p = panel;
        if (p != null) p.clipOffset = mStartClipOffset;
    }

    /// <summary>Moves the content by offset (its local units), keeping the clip region over the same place.</summary>
    public void MoveRelative(Vector3 offset)
    {
        SpringPanel.Shift(gameObject, offset);
    }

    public void Press(bool pressed)
    {
        mPressed = pressed;
        if (pressed)
        {
            currentMomentum = Vector3.zero;
            mDragStarted = false;
            SpringPanel spring = GetComponent<SpringPanel>();
            if (spring != null) spring.enabled = false;
        }
        else if (mDragStarted && onDragFinished != null && currentMomentum == Vector3.zero) onDragFinished();
    }

    /// <summary>A drag step along the allowed axes.</summary>
    public void Drag(Vector2 delta)
    {
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        Vector3 offset = new Vector3(movement == Movement.Vertical ? 0f : delta.x, movement == Movement.Horizontal ? 0f : delta.y, 0f);
        MoveRelative(offset);
        currentMomentum = offset;
    }

    void LateUpdate()
    {
        if (mPressed || currentMomentum == Vector3.zero) return;
        MoveRelative(currentMomentum);
        currentMomentum *= Mathf.Pow(0.8f, Time.unscaledDeltaTime * 30f);
        if (currentMomentum.magnitude < 0.1f)
        {
            currentMomentum = Vector3.zero;
            if (mDragStarted && onDragFinished != null) onDragFinished();
        }
    }
}

/// <summary>Passes the presses and drags its object gets to a scroll view (the one set, else the nearest above).</summary>
public class UIDragScrollView : MonoBehaviour
{
    [SerializeField] UIScrollView mScrollView;

    public UIScrollView scrollView
    {
        get { return mScrollView != null ? mScrollView : (transform.parent != null ? transform.parent.GetComponentInParent<UIScrollView>() : null); }
        set { mScrollView = value; }
    }

    void OnPress(bool pressed)
    {
        UIScrollView sv = scrollView;
        if (enabled && sv != null) sv.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        UIScrollView sv = scrollView;
        if (enabled && sv != null) sv.Drag(delta);
    }
}

/// <summary>Springs an object's local position to a target; on a panel the clipOffset follows (opposite), so the content scrolls.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    /// <summary>The spring ends (snapping to target) once it is this close.</summary>
    public float threshold = 0.01f;
    [System.NonSerialized] public OnFinished onFinished;

    /// <summary>Starts (or retargets) the spring on go; onFinished is kept, so clear it when it should not run.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength, float threshold)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.threshold = threshold;
        sp.enabled = true;
        return sp;
    }

    internal static void Shift(GameObject go, Vector3 offset)
    {
        go.transform.localPosition += offset;
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= new Vector2(offset.x, offset.y);
    }

    void Update()
    {
        Vector3 now = transform.localPosition;
        Vector3 next = Vector3.Lerp(now, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
        bool done = (target - next).magnitude <= Mathf.Max(threshold, 0.0001f);
        if (done) next = target;
        Shift(gameObject, next - now);
        if (!done) return;
        enabled = false;
        if (onFinished != null) onFinished();
    }
}
