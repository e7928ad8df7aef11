// Stand-in for NGUI's UIInput: a text value shown on its label (its first text stays as the empty-value hint), with onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>The input whose onChange is running.</summary>
    public static UIInput current;

    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText;

    /// <summary>The text typed; setting a new one shows it on the label and runs onChange.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (label != null && mDefaultText == null) mDefaultText = label.text;
            if (mValue == value) return;
            mValue = value;
            if (label != null) label.text = value.Length > 0 ? value : mDefaultText;
            UIInput previous = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = previous; }
        }
    }

    void Awake()
    {
        if (label != null && mDefaultText == null) mDefaultText = label.text;
    }
}
