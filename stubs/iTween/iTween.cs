// Stand-in for iTween: ValueTo and ScaleTo tweens, each an iTween component on its object that progresses with time and calls its callbacks by name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad }

    enum Kind { Value, Scale }

    Kind kind;
    object from, to;             // ValueTo: int, float, Vector2, Vector3 or Color
    Vector3 scaleTo;
    bool[] scaleAxes = new bool[3];
    Vector3 scaleFrom;
    float time = 1f, delay, elapsed;
    bool started;
    EaseType easeType = EaseType.linear;
    string onUpdate, onComplete;
    GameObject onUpdateTarget, onCompleteTarget;

    /// <summary>Pairs of key and value.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Tweens a value from "from" to "to" and sends it to "onupdate" on "onupdatetarget" (default: the target).</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        if (!args.Contains("from") || !args.Contains("to") || !args.Contains("onupdate"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        iTween tween = Launch(target, args, Kind.Value);
        tween.from = args["from"];
        tween.to = args["to"];
    }

    /// <summary>Scales the target to "scale" (Vector3) or to the "x"/"y"/"z" given, keeping the other axes.</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Scale);
        // A Transform given as "scale" is ignored in this stub, while iTween scales to that
        // Transform's localScale.
        if (args["scale"] is Vector3 scale)
        {
            tween.scaleTo = scale;
            tween.scaleAxes = new[] { true, true, true };
        }
        string[] axes = { "x", "y", "z" };
        for (int i = 0; i < 3; i++)
            if (args.Contains(axes[i]))
            {
                tween.scaleTo[i] = Convert.ToSingle(args[axes[i]]);
                tween.scaleAxes[i] = true;
            }
    }

    static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
        if (args.Contains("delay")) tween.delay = Convert.ToSingle(args["delay"]);
        if (args["easetype"] is EaseType ease) tween.easeType = ease;
        else if (args["easetype"] is string easeName) Enum.TryParse(easeName, out tween.easeType);
        tween.onUpdate = args["onupdate"] as string;
        tween.onComplete = args["oncomplete"] as string;
        tween.onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
        tween.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
        return tween;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            scaleFrom = transform.localScale;
            for (int i = 0; i < 3; i++) if (!scaleAxes[i]) scaleTo[i] = scaleFrom[i];
        }
        elapsed += dt;
        float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
        float e = easeType == EaseType.easeOutQuad ? -t * (t - 2f) : t;
        bool done = t >= 1f;

        if (kind == Kind.Scale)
        {
            transform.localScale = done ? scaleTo : Vector3.LerpUnclamped(scaleFrom, scaleTo, e);
            if (!string.IsNullOrEmpty(onUpdate)) Send(onUpdateTarget, onUpdate, null);
        }
        else
            Send(onUpdateTarget, onUpdate, done ? to : Value(e));

        if (!done) return;
        // Any "oncompleteparams" is ignored here and the callback gets null, while iTween passes
        // that value to it.
        if (!string.IsNullOrEmpty(onComplete)) Send(onCompleteTarget, onComplete, null);
        Destroy(this);
    }

    object Value(float e)
    {
        switch (to)
        {
            case Vector2 v: return Vector2.LerpUnclamped((Vector2)from, v, e);
            case Vector3 v: return Vector3.LerpUnclamped((Vector3)from, v, e);
            case Color c: return Color.Lerp((Color)from, c, e);
            case int i when from is int f: return (int)Math.Round(f + (i - f) * (double)e);
            default:
                float a = Convert.ToSingle(from), b = Convert.ToSingle(to);
                return a + (b - a) * e;
        }
    }

    static void Send(GameObject target, string method, object value)
    {
        if (target == null || string.IsNullOrEmpty(method)) return;
        target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }
}
