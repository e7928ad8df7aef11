// Stand-in for NGUI's UIPopupList: a choice among items (with a parallel itemData), with onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    /// <summary>The list whose onChange is running.</summary>
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<object> itemData = new List<object>();
    public bool keepValue;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mSelectedItem;

    public string value { get { return mSelectedItem; } set { Set(value, true); } }

    /// <summary>The itemData entry at the position of the chosen item (null when none).</summary>
    public object data
    {
        get
        {
            int i = items != null ? items.IndexOf(mSelectedItem) : -1;
            return i >= 0 && itemData != null && i < itemData.Count ? itemData[i] : null;
        }
    }

    public void Set(string value, bool notify = true)
    {
        if (mSelectedItem == value) return;
        mSelectedItem = value;
        if (!notify) return;
        UIPopupList previous = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = previous; }
    }
}
