// Stand-in for Unity's prefab and scene files: builds a GameObject tree from a view (.prefab.json) and gives null serialized fields blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Views
    {
        /// <summary>Builds a view file into a tree outside any scene (a prefab asset or a scene root about to be loaded).</summary>
        internal static GameObject Build(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                return Build(doc.RootElement, Path.GetFileName(file).Replace(".prefab.json", ""), file);
        }

        /// <summary>Builds one view (a JSON object) into a tree outside any scene; origin names it in warnings.</summary>
        internal static GameObject Build(JsonElement view, string defaultName, string origin)
        {
            var paths = new Dictionary<string, GameObject>();
            var pending = new List<(Object target, JsonElement fields)>();
            GameObject root = CreateNode(view, null, "", paths, pending);
            if (!view.TryGetProperty("name", out _)) root.name = defaultName;
            var options = new Serializer.ReadOptions
            {
                Resolve = (string text, Type target, out object value) => Resolve(text, target, paths, origin, out value),
            };
            options.Special = (e, t) => EventList(e, t, paths);
            var setNull = new HashSet<(Object, string)>();
            foreach (var (target, fields) in pending) Apply(target, fields, options, setNull);
            foreach (GameObject g in paths.Values.ToList())
                foreach (Component c in g.m_Components.ToArray()) FillPlaceholders(c, new HashSet<Type>(), setNull);
            return root;
        }

        static GameObject CreateNode(JsonElement node, Transform parent, string path, Dictionary<string, GameObject> paths, List<(Object, JsonElement)> pending)
        {
            string name = node.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
            var go = new GameObject(name, false);
            paths[path] = go;
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            if (node.TryGetProperty("active", out JsonElement a)) go.m_ActiveSelf = a.GetBoolean();
            if (node.TryGetProperty("layer", out JsonElement l)) go.m_Layer = l.ValueKind == JsonValueKind.Number ? l.GetInt32() : LayerMask.NameToLayer(l.GetString());
            if (node.TryGetProperty("tag", out JsonElement t)) go.tag = t.GetString();
            if (node.TryGetProperty("components", out JsonElement comps))
                foreach (JsonProperty p in comps.EnumerateObject())
                {
                    string typeName = p.Name.Split('#')[0];
                    Type type = Types.Find(typeName);
                    if (type == null) { Debug.LogError("View component type not found: " + typeName); continue; }
                    Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    pending.Add((c, p.Value));
                }
            if (node.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray())
                {
                    string childName = child.TryGetProperty("name", out JsonElement cn) ? cn.GetString() : "GameObject";
                    string childPath = path.Length == 0 ? childName : path + "/" + childName;
                    CreateNode(child, go.transform, childPath, paths, pending);
                }
            return go;
        }

        static void Apply(Object target, JsonElement fields, Serializer.ReadOptions options, HashSet<(Object, string)> setNull)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                if (target is Transform tr && SetTransform(tr, p)) continue;
                FieldInfo f = Serializer.FindField(type, p.Name, !Serializer.IsProjectType(type));
                if (f == null && Serializer.IsProjectType(type)) f = Serializer.FindField(type, p.Name, false);
                if (f != null)
                {
                    if (p.Value.ValueKind == JsonValueKind.Null) setNull.Add((target, f.Name));
                    if (Serializer.TryRead(p.Value, f.FieldType, f.GetValue(target), options, out object value)) f.SetValue(target, value);
                    else Debug.LogWarning("View value for " + type.Name + "." + p.Name + " does not fit " + f.FieldType.Name);
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite && Serializer.TryRead(p.Value, prop.PropertyType, null, options, out object pv)) prop.SetValue(target, pv);
                else Debug.LogWarning("View field not found: " + type.Name + "." + p.Name);
            }
        }

        static bool SetTransform(Transform t, JsonProperty p)
        {
            var opts = new Serializer.ReadOptions();
            switch (p.Name)
            {
                case "localPosition": t.localPosition = Read<Vector3>(p.Value, opts); return true;
                case "localScale": t.localScale = Read<Vector3>(p.Value, opts); return true;
                case "localEulerAngles": t.localEulerAngles = Read<Vector3>(p.Value, opts); return true;
            }
            return false;
        }

        static T Read<T>(JsonElement e, Serializer.ReadOptions o)
        {
            return Serializer.TryRead(e, typeof(T), null, o, out object v) ? (T)v : default(T);
        }

        static bool Resolve(string text, Type target, Dictionary<string, GameObject> paths, string file, out object value)
        {
            value = null;
            if (!typeof(Object).IsAssignableFrom(target) || text.Length == 0) return false;
            if (text[0] == '#')
            {
                if (!paths.TryGetValue(text.Substring(1).Trim('/'), out GameObject go))
                {
                    Debug.LogWarning("View reference " + text + " not found in " + file);
                    return true;
                }
                value = Of(go, target);
                return true;
            }
            if (text[0] == '@')
            {
                string path = text.Substring(1);
                bool isObject = target == typeof(GameObject) || typeof(Component).IsAssignableFrom(target);
                Object asset = Resources.Load(path, isObject ? typeof(GameObject) : target);
                value = asset is GameObject prefab ? Of(prefab, target) : asset;
                if (value == null) Debug.LogWarning("View asset " + text + " not found for " + file);
                return true;
            }
            return false;
        }

        static object Of(GameObject go, Type target)
        {
            if (target == typeof(GameObject) || target == typeof(Object)) return go;
            return go.GetComponent(target);
        }

        // [{"target":"#path","method":"Name"}] for an event list (NGUI's EventDelegate and the like).
        static object EventList(JsonElement e, Type t, Dictionary<string, GameObject> paths)
        {
            if (e.ValueKind != JsonValueKind.Array || !(t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))) return null;
            Type et = Serializer.ElementType(t);
            ConstructorInfo ctor = et.GetConstructor(new[] { typeof(MonoBehaviour), typeof(string) });
            if (ctor == null) return null;
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
            foreach (JsonElement item in e.EnumerateArray())
            {
                string method = item.GetProperty("method").GetString();
                string path = item.GetProperty("target").GetString().TrimStart('#').Trim('/');
                MonoBehaviour target = paths.TryGetValue(path, out GameObject go)
                    ? go.m_Components.OfType<MonoBehaviour>().FirstOrDefault(c => Messages.Find(c.GetType(), method, -1) != null)
                    : null;
                if (target == null) Debug.LogWarning("Event target " + path + "." + method + " not found");
                list.Add(ctor.Invoke(new object[] { target, method }));
            }
            if (!t.IsArray) return list;
            Array a = Array.CreateInstance(et, list.Count);
            list.CopyTo(a, 0);
            return a;
        }

        /// <summary>A null serialized field that holds a component or GameObject gets a blank child named after the field
        /// (not one the view sets to null: a reference the prefab leaves empty).</summary>
        internal static void FillPlaceholders(Component c) { FillPlaceholders(c, new HashSet<Type>(), null); }

        static void FillPlaceholders(Component c, HashSet<Type> chain, HashSet<(Object, string)> setNull)
        {
            Type type = c.GetType();
            if (!Serializer.IsProjectType(type) || !chain.Add(type)) return;
            foreach (FieldInfo f in Serializer.Fields(type, false))
            {
                Type ft = f.FieldType;
                if (!(ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))) continue;
                if (f.IsDefined(typeof(HideInInspector), false)) continue;   // no inspector fills these: they stay null
                if (Object.IsAlive(f.GetValue(c) as Object) || (setNull != null && setNull.Contains((c, f.Name)))) continue;
                var child = new GameObject(f.Name, false);
                child.transform.m_Parent = c.transform;
                c.transform.m_Children.Add(child.transform);
                if (ft == typeof(GameObject)) { f.SetValue(c, child); continue; }
                if (ft == typeof(Transform)) { f.SetValue(c, child.transform); continue; }
                Component made = child.AddComponent(ft);
                f.SetValue(c, made);
                foreach (Component added in child.m_Components.ToArray()) FillPlaceholders(added, new HashSet<Type>(chain), null);
            }
            Serializer.FillSerializedDefaults(c, type, 0);
        }
    }
}
