// Stand-in for Unity's serializer: which fields are serialized, copying them on Instantiate, reading and writing them as JSON.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<(Type, bool), FieldInfo[]> s_Fields = new ConcurrentDictionary<(Type, bool), FieldInfo[]>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static object Construct(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return RuntimeHelpers.GetUninitializedObject(type);
            try { return ctor.Invoke(null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return RuntimeHelpers.GetUninitializedObject(type); }
        }

        /// <summary>The project's scripts follow Unity's serialization rules; stand-in types keep all their state.</summary>
        internal static bool IsProjectType(Type t) { return t.Assembly.GetName().Name == "Assembly-CSharp"; }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        /// <summary>Fields Unity would serialize (allFields: every field a stand-in type holds).</summary>
        internal static FieldInfo[] Fields(Type type, bool allFields)
        {
            return s_Fields.GetOrAdd((type, allFields), key =>
            {
                var list = new List<FieldInfo>();
                var chain = new List<Type>();
                for (Type t = key.Item1; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (key.Item2 && !IsProjectType(t)) { list.Add(f); continue; }
                        if (f.IsInitOnly || f.Name.Contains("k__BackingField")) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        list.Add(f);
                    }
                return list.ToArray();
            });
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == s_Engine && t.IsValueType) return true;
            // Dictionary<,> is marked Serializable in .NET, so dictionary fields pass here: ToJson
            // writes them as {} and FromJson fills a null one with an empty dictionary, unlike
            // Unity, which never serializes dictionaries.
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
        }

        static bool IsPlainSerializable(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !IsList(t)
                && !t.IsAbstract && !t.IsInterface && (t.IsDefined(typeof(SerializableAttribute), false) || !IsProjectType(t)) && !t.IsValueType;
        }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static Type DictionaryBase(Type t)
        {
            for (Type b = t; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return b;
            return null;
        }

        // ---------------- copying (Instantiate) ----------------
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType(), true))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || v is Delegate || depth > 10) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) copy[CloneValue(e.Key, map, depth + 1)] = CloneValue(e.Value, map, depth + 1);
                return copy;
            }
            if (v is IList l && t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in l) copy.Add(CloneValue(e, map, depth + 1));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly != typeof(object).Assembly)
            {
                object copy = Construct(t);
                foreach (FieldInfo f in Fields(t, true)) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // ---------------- Unity's defaults after deserializing ----------------
        /// <summary>Null strings become "", null lists/arrays empty ones, null serializable objects new ones.</summary>
        internal static void FillSerializedDefaults(object target, Type type, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(type, false))
            {
                object v = f.GetValue(target);
                Type ft = f.FieldType;
                if (v == null)
                {
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (IsList(ft) || DictionaryBase(ft) != null) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (IsPlainSerializable(ft)) { v = Construct(ft); f.SetValue(target, v); }
                }
                if (v != null && !(v is Object) && IsPlainSerializable(ft) && DictionaryBase(ft) == null) FillSerializedDefaults(v, ft, depth + 1);
                else if (v is IList list && !(v is Array && ((Array)v).Rank > 1))
                {
                    Type et = ElementType(ft);
                    if (IsPlainSerializable(et))
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == null) list[i] = Construct(et);
                            FillSerializedDefaults(list[i], et, depth + 1);
                        }
                }
            }
        }

        // ---------------- JSON reading ----------------
        /// <summary>How a string value that stands for a reference is resolved (views); null: plain JSON.</summary>
        internal delegate bool Resolver(string text, Type target, out object value);

        internal sealed class ReadOptions
        {
            internal bool Assets;            // data assets: dictionaries, enum names
            internal Resolver Resolve;       // views: "#path" and "@path" references
            internal Func<JsonElement, Type, object> Special; // views: event lists
        }

        internal static void Populate(object target, JsonElement obj, ReadOptions options)
        {
            if (obj.ValueKind != JsonValueKind.Object) return;
            Type type = target.GetType();
            bool all = options.Resolve != null || options.Assets;
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                FieldInfo f = FindField(type, p.Name, all && !IsProjectType(type));
                if (f == null) continue;
                if (TryRead(p.Value, f.FieldType, f.GetValue(target), options, out object value)) f.SetValue(target, value);
            }
        }

        internal static FieldInfo FindField(Type type, string name, bool allFields)
        {
            foreach (FieldInfo f in Fields(type, allFields)) if (f.Name == name) return f;
            if (allFields) return null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags);
                if (f != null && !f.IsStatic && !IsProjectType(t)) return f;
            }
            return null;
        }

        internal static bool TryRead(JsonElement e, Type t, object existing, ReadOptions options, out object value)
        {
            value = null;
            if (e.ValueKind == JsonValueKind.Null) { value = null; return !t.IsValueType; }
            if (options.Special != null)
            {
                object special = options.Special(e, t);
                if (special != null) { value = special; return true; }
            }
            if (e.ValueKind == JsonValueKind.String && options.Resolve != null && options.Resolve(e.GetString(), t, out value)) return true;
            if (t == typeof(string))
            {
                if (e.ValueKind != JsonValueKind.String) return false;
                value = e.GetString(); return true;
            }
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.Number) { value = Enum.ToObject(t, e.GetInt64()); return true; }
                if (e.ValueKind == JsonValueKind.String && (options.Assets || options.Resolve != null) && Enum.TryParse(t, e.GetString(), out object en)) { value = en; return true; }
                return false;
            }
            if (t == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) { value = e.GetBoolean(); return true; }
                return false;
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (e.ValueKind != JsonValueKind.Number) return false;
                value = Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
                if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(uint) || t == typeof(ulong))
                    value = Convert.ChangeType(Math.Truncate(e.GetDouble()), t, CultureInfo.InvariantCulture);
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsArray || IsList(t))
            {
                if (e.ValueKind != JsonValueKind.Array) return false;
                Type et = ElementType(t);
                var items = new List<object>();
                foreach (JsonElement item in e.EnumerateArray())
                    items.Add(TryRead(item, et, null, options, out object iv) ? iv : (et.IsValueType ? Activator.CreateInstance(et) : null));
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    value = a;
                }
                else
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (object item in items) l.Add(item);
                    value = l;
                }
                return true;
            }
            Type dict = DictionaryBase(t);
            if (dict != null)
            {
                if (!options.Assets && options.Resolve == null) return false;
                if (e.ValueKind != JsonValueKind.Object) return false;
                var d = (IDictionary)(existing ?? Construct(t));
                d.Clear();
                Type kt = dict.GetGenericArguments()[0], vt = dict.GetGenericArguments()[1];
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    object key = kt == typeof(string) ? p.Name : kt.IsEnum ? Enum.Parse(kt, p.Name) : Convert.ChangeType(p.Name, kt, CultureInfo.InvariantCulture);
                    d[key] = TryRead(p.Value, vt, null, options, out object dv) ? dv : null;
                }
                value = d; return true;
            }
            if (t.IsValueType && t.Assembly == s_Engine)
            {
                value = ReadEngineStruct(e, t);
                return value != null;
            }
            if (e.ValueKind != JsonValueKind.Object) return false;
            if (t.IsAbstract || t.IsInterface) return false;
            object obj = existing ?? Construct(t);
            Populate(obj, e, options);
            value = obj; return true;
        }

        // Vector2/3/4, Quaternion, Color, Rect ... from {"x":..} or [x, y, z, w]; colours also from "#rrggbb[aa]".
        static object ReadEngineStruct(JsonElement e, Type t)
        {
            object box = Activator.CreateInstance(t);
            FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
            if (e.ValueKind == JsonValueKind.Array)
            {
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    if (i >= fields.Length) break;
                    fields[i++].SetValue(box, Convert.ChangeType(item.GetDouble(), fields[i - 1].FieldType, CultureInfo.InvariantCulture));
                }
                return box;
            }
            if (e.ValueKind == JsonValueKind.String && (t == typeof(Color) || t == typeof(Color32)))
            {
                Color c;
                if (!ColorUtility.TryParseHtmlString(e.GetString(), out c)) return null;
                return t == typeof(Color) ? (object)c : (Color32)c;
            }
            if (e.ValueKind == JsonValueKind.Number && t == typeof(LayerMask)) return (LayerMask)e.GetInt32();
            if (e.ValueKind != JsonValueKind.Object) return null;
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null && p.Value.ValueKind == JsonValueKind.Number) f.SetValue(box, Convert.ChangeType(p.Value.GetDouble(), f.FieldType, CultureInfo.InvariantCulture));
            }
            return box;
        }

        // ---------------- JSON writing (JsonUtility.ToJson) ----------------
        internal static void Write(StringBuilder sb, object v, Type t, bool pretty, int indent)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                sb.Append("{\"instanceID\":").Append(Object.IsAlive((Object)v) ? ((Object)v).GetInstanceID() : 0).Append('}');
                return;
            }
            if (t.IsArray || IsList(t))
            {
                Type et = ElementType(t);
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (object item in (IList)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        Write(sb, item ?? (et == typeof(string) ? "" : IsPlainSerializable(et) ? Construct(et) : null), et, pretty, indent + 1);
                    }
                if (!first) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (t.IsValueType && t.Assembly == s_Engine)
            {
                WriteObject(sb, v, t.GetFields(BindingFlags.Instance | BindingFlags.Public), pretty, indent);
                return;
            }
            if (v == null) v = Construct(t);
            WriteObject(sb, v, Fields(t, false), pretty, indent);
        }

        static void WriteObject(StringBuilder sb, object v, FieldInfo[] fields, bool pretty, int indent)
        {
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                Write(sb, fields[i].GetValue(v), fields[i].FieldType, pretty, indent + 1);
            }
            if (fields.Length > 0) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (pretty) sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using (JsonDocument doc = Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                // The type is not checked, so a MonoBehaviour or ScriptableObject type is built
                // here, unlike Unity, which throws ArgumentException for those.
                object obj = Serializer.Construct(type);
                Serializer.Populate(obj, doc.RootElement, new Serializer.ReadOptions());
                Serializer.FillSerializedDefaults(obj, type, 0);
                return obj;
            }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = Parse(json))
                Serializer.Populate(objectToOverwrite, doc.RootElement, new Serializer.ReadOptions());
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            Serializer.Write(sb, obj, obj.GetType(), prettyPrint, 0);
            return sb.ToString();
        }

        static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }
}
