// Stand-in for NGUI's UIButtonColor and UIButton: state colours on a target widget, and onClick run on the OnClick message.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    /// <summary>The object whose widget shows the state (this object when unset).</summary>
    public GameObject tweenTarget;
    public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
    public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
    public Color disabledColor = Color.grey;
    [SerializeField] protected State mState = State.Normal;
    [SerializeField] Color mDefaultColor;
    [SerializeField] bool mDefaultSet;

    protected UIWidget targetWidget
    {
        get { GameObject go = tweenTarget != null ? tweenTarget : gameObject; return go != null ? go.GetComponent<UIWidget>() : null; }
    }

    /// <summary>The normal colour; until set it is the target widget's colour.</summary>
    public Color defaultColor
    {
        get
        {
            if (!mDefaultSet) { UIWidget w = targetWidget; if (w == null) return Color.white; mDefaultColor = w.color; mDefaultSet = true; }
            return mDefaultColor;
        }
        set { mDefaultColor = value; mDefaultSet = true; }
    }

    public State state { get { return mState; } set { SetState(value, false); } }

    /// <summary>Puts the button in a state and shows that state's colour on the target widget.</summary>
    public virtual void SetState(State s, bool instant)
    {
        Color c = defaultColor;
        mState = s;
        UIWidget w = targetWidget;
        if (w == null) return;
        switch (s)
        {
            case State.Hover: c = hover; break;
            case State.Pressed: c = pressed; break;
            case State.Disabled: c = disabledColor; break;
        }
        w.color = c;
    }

    protected virtual void Awake() { Color unused = defaultColor; }
}

public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] bool mIsEnabled = true;
    [SerializeField] string mNormalSprite;

    /// <summary>Whether the button takes clicks: false while the component is disabled or after isEnabled = false.</summary>
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    /// <summary>The sprite shown in the normal state; setting it shows it on the target sprite.</summary>
    public string normalSprite
    {
        get
        {
            if (mNormalSprite == null) { UISprite s = targetWidget as UISprite; if (s != null) return s.spriteName; }
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            UISprite s = targetWidget as UISprite;
            if (s != null) s.spriteName = value;
        }
    }

    void OnPress(bool isPressed)
    {
        if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
    }

    void OnClick()
    {
        if (!isEnabled) return;
        UIButton previous = current;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = previous; }
    }
}
