// Stand-in for the Android local-notification plugin (global LocalNotification): keeps what is scheduled and cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    /// <summary>A button on a notification (none are used by the scripts).</summary>
    public class Action { }

    /// <summary>One scheduled notification, as a test reads it.</summary>
    public class Scheduled
    {
        public int id;
        public TimeSpan delay;
        public string title;
        public string message;
        public Color32 bgColor;
        public string channel;
    }

    static List<Scheduled> s_Pending = new List<Scheduled>();   // not readonly: a fresh app (the tests' reset) starts with none
    static List<int> s_Cancelled = new List<int>();

    /// <summary>Test hook: the notifications waiting to show, in the order sent; a new one with the same id replaces the old.</summary>
    public static IReadOnlyList<Scheduled> Pending { get { return s_Pending; } }
    /// <summary>Test hook: every id passed to CancelNotification, oldest first.</summary>
    public static IReadOnlyList<int> CancelledIds { get { return s_Cancelled; } }
    /// <summary>Test hook: forgets everything kept.</summary>
    public static void Reset() { s_Pending.Clear(); s_Cancelled.Clear(); }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true,
        bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params Action[] actions)
    {
        s_Pending.RemoveAll(n => n.id == id);
        s_Pending.Add(new Scheduled { id = id, delay = delay, title = title, message = message, bgColor = bgColor, channel = channel });
    }

    public static void CancelNotification(int id)
    {
        s_Pending.RemoveAll(n => n.id == id);
        s_Cancelled.Add(id);
    }
}
