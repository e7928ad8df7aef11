// Test support: starts the app afresh for each test (engine, static state, a temporary data folder) and
// loads scenes through the player's scene table, then drives frames, clicks and input.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static readonly string[] s_Assemblies = { "Assembly-CSharp", "NGUI", "Spine", "Plugins" };

    /// <summary>A fresh start of the app: every static of the scripts and stand-ins back to its first value.</summary>
    public static void Reset()
    {
        Engine.AssetsRoot = Path.Combine(RepositoryRoot(), "Assets");
        ResetStatics();
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Engine.Reset(data);
        Engine.FrameSleepMilliseconds = 2;
        SceneTable.Register();
    }

    static string RepositoryRoot([CallerFilePath] string thisFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", ".."));
    }

    /// <summary>Starts a scene the way the player does.</summary>
    public static void Start(string scene)
    {
        Reset();
        Engine.LoadScene(scene);
    }

    // The first values of every static field, taken before any test ran; each reset restores a copy of them.
    static List<(FieldInfo field, object value)> s_FirstValues;

    static void ResetStatics()
    {
        if (s_FirstValues == null)
        {
            foreach (string name in s_Assemblies) Assembly.Load(name);   // a test may not have touched them yet
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => s_Assemblies.Contains(a.GetName().Name))
                .SelectMany(a => a.GetTypes()).ToList();
            var closed = types.SelectMany(t => Bases(t)).Where(t => t.IsGenericType && !t.ContainsGenericParameters);
            var all = types.Where(t => !t.ContainsGenericParameters).Concat(closed).Distinct().ToList();
            foreach (Type t in all) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            s_FirstValues = all
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && (!f.IsInitOnly || f.GetValue(null)?.GetType().Namespace == "System.Collections.Generic"))
                .Select(f => (f, Copy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance))))
                .ToList();
        }
        foreach (var (field, value) in s_FirstValues)
        {
            object first = Copy(value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            if (!field.IsInitOnly) { field.SetValue(null, first); continue; }
            // A readonly collection keeps its object: its contents go back to the first ones.
            object live = field.GetValue(null);
            for (Type b = live.GetType(); b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(live, f.GetValue(first));
        }
    }

    // A deep copy of collections and of the scripts' own objects; anything else is shared.
    static object Copy(object value, Dictionary<object, object> map)
    {
        if (value == null || value is string || value is Delegate || value is Type) return value;
        Type t = value.GetType();
        if (t.IsPrimitive || t.IsEnum) return value;
        if (map.TryGetValue(value, out object done)) return done;
        bool ours = s_Assemblies.Contains(t.Assembly.GetName().Name) || t.Namespace == "System.Collections.Generic" || t.IsArray;
        if (!ours) return value;
        if (value is Array a)
        {
            Array copy = (Array)a.Clone();
            map[value] = copy;
            if (!t.GetElementType().IsPrimitive)
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map), i);
            return copy;
        }
        object result = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
        map[value] = result;
        for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
            foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(result, Copy(f.GetValue(value), map));
        return result;
    }

    static IEnumerable<Type> Bases(Type t)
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
