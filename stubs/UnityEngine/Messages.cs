// Stand-in for Unity's message dispatch: finds Awake, Update, SendMessage targets ... by name, logs exceptions like Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // argCount -1: any method of that name taking no or one argument (SendMessage).
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            return s_Cache.GetOrAdd((type, name, argCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != key.Item2 || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n == key.Item3 || (key.Item3 == -1 && n <= 1)) return m;
                    }
                return null;
            });
        }

        internal static bool Has(Type type, string name) { return Find(type, name, 0) != null; }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator))
                    return mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
            catch (Exception e) { Debug.LogException(e, target as Object); }
            return null;
        }

        internal static bool Send(object target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(target, m, args.Length == 0 ? null : args);
            return true;
        }

        internal static bool SendToObject(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || !Object.IsAlive(c)) continue;
                MethodInfo m = Find(c.GetType(), name, -1);
                if (m == null) continue;
                received = true;
                Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return received;
        }
    }
}
