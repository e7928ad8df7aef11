// Test support: starts the app afresh for each test (engine, static state, a temporary data folder) and
// loads scenes through the player's scene table, then drives frames, clicks and input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static readonly string[] s_Assemblies = { "Assembly-CSharp", "NGUI", "Spine", "Plugins" };

    /// <summary>A fresh start of the app: every static of the scripts and stand-ins back to its first value.</summary>
    public static void Reset()
    {
        ResetStatics();
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Engine.Reset(data);
        SceneTable.Register();
    }

    /// <summary>Starts a scene the way the player does.</summary>
    public static void Start(string scene)
    {
        Reset();
        Engine.LoadScene(scene);
    }

    static void ResetStatics()
    {
        var types = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => s_Assemblies.Contains(a.GetName().Name))
            .SelectMany(a => a.GetTypes()).ToList();
        var closed = types.SelectMany(t => Bases(t)).Where(t => t.IsGenericType && !t.ContainsGenericParameters);
        var all = types.Where(t => !t.ContainsGenericParameters).Concat(closed).Distinct().ToList();
        foreach (Type t in all)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        foreach (Type t in all) t.TypeInitializer?.Invoke(null, null);
    }

    static System.Collections.Generic.IEnumerable<Type> Bases(Type t)
    {
        for (Type b = t.BaseType; b != null; b = b.BaseType) yield return b;
    }

    public static void Frames(int n) { Engine.RunFrames(n); }
    public static void Seconds(float s) { Engine.RunSeconds(s); }
    public static bool Until(Func<bool> condition, float maxSeconds = 30f) { return Engine.RunUntil(condition, maxSeconds); }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>The active object at this path (like GameObject.Find), or fails the test.</summary>
    public static GameObject Object(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object " + path);
        return go;
    }

    /// <summary>Taps an NGUI button (or any object) the way UICamera does: the OnClick message.</summary>
    public static void Click(GameObject go) { go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }
    public static void Click(Component c) { Click(c.gameObject); }

    public static string LogText { get { lock (Engine.Log) return string.Join("\n", Engine.Log); } }
    public static string[] Errors { get { lock (Engine.Log) return Engine.Log.Where(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]")).ToArray(); } }
}
