// Stand-in for NGUI's UIToggle: an on/off value that a click flips, with radio groups and onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;

    /// <summary>Toggles sharing a non-zero group are exclusive: turning one on turns the others off.</summary>
    public int group;
    public bool startsActive;
    /// <summary>Whether a click may turn off the last toggle of a group.</summary>
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mIsActive;
    [System.NonSerialized] bool mStarted;

    static readonly List<UIToggle> s_Enabled = new List<UIToggle>();

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set { Set(value, true); }
    }

    /// <summary>Sets the state; with notify, onChange runs when it changes. Before Start it sets startsActive.</summary>
    public void Set(bool state, bool notify)
    {
        if (!mStarted)
        {
            startsActive = state;
            return;
        }
        if (mIsActive == state) return;

        if (state && group != 0)
            foreach (UIToggle other in s_Enabled.ToArray())
                if (other != this && other != null && other.group == group && other.mStarted && other.mIsActive)
                    other.Set(false, notify);

        mIsActive = state;
        if (notify) Notify();
    }

    void Notify()
    {
        UIToggle previous = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = previous; }
    }

    void OnEnable() { s_Enabled.RemoveAll(t => t == null); s_Enabled.Add(this); }
    void OnDisable() { s_Enabled.Remove(this); }

    /// <summary>Takes startsActive as the first value and tells onChange.</summary>
    void Start()
    {
        mStarted = true;
        bool state = startsActive;
        mIsActive = !state;
        Set(state, true);
    }

    void OnClick()
    {
        if (!enabled) return;
        if (mIsActive && group != 0 && !optionCanBeNone) return;
        value = !value;
    }
}
