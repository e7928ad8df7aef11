// Stand-in for NGUI's EventDelegate: a callback (a delegate, or a method named on a target) kept in event lists such as onClick.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback mCallback;
    [NonSerialized] MethodInfo mMethod;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    public MonoBehaviour target { get { return mCallback != null ? mCallback.Target as MonoBehaviour : mTarget; } }
    public string methodName { get { return mCallback != null ? mCallback.Method.Name : mMethodName; } }

    /// <summary>A delegate is valid while it has a callback, or a living target and a method name.</summary>
    public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

    /// <summary>Calls the callback, or the named method (any visibility, no parameters) on the target only.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            // A callback on a destroyed component is not called, as with a named target.
            if (mCallback.Target is UnityEngine.Object o && o == null) return false;
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        if (mMethod == null || mMethod.DeclaringType == null || !mMethod.DeclaringType.IsInstanceOfType(mTarget))
        {
            mMethod = null;
            for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == mMethodName && m.GetParameters().Length == 0) { mMethod = m; break; }
            if (mMethod == null)
            {
                Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
                return false;
            }
        }
        try
        {
            object result = mMethod.Invoke(mTarget, null);
            if (result is System.Collections.IEnumerator routine) mTarget.StartCoroutine(routine);
        }
        catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
    }

    /// <summary>Runs every delegate of the list in order; the count is read again at each step, so one added meanwhile also runs.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
        {
            EventDelegate del = list[i];
            if (del == null) continue;
            try { del.Execute(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.mCallback != null && d.mCallback.Equals(callback)) return d;
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return;
        list.Clear();
        list.Add(new EventDelegate(callback));
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        int i = list.FindIndex(d => d != null && d.mCallback != null && d.mCallback.Equals(callback));
        if (i < 0) return false;
        list.RemoveAt(i);
        return true;
    }

    public override bool Equals(object obj)
    {
        EventDelegate other = obj as EventDelegate;
        if (other == null) return obj is Callback cb && mCallback != null && mCallback.Equals(cb);
        if (mCallback != null || other.mCallback != null) return mCallback != null && mCallback.Equals(other.mCallback);
        return mTarget == other.mTarget && mMethodName == other.mMethodName;
    }

    public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }

    public override string ToString() { return (target != null ? target.GetType().Name : "null") + "/" + methodName; }
}
