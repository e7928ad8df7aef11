// Stand-in for UnityEngine.Resources and TextAsset: data assets (.json), text (.txt), views (.prefab.json) and blank art under Assets/Resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".csv", ".xml", ".json" };

        internal static string FindAssetsRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return Path.Combine(d.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        internal static void Forget() { lock (s_Cache) s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out Object cached) && Object.IsAlive(cached)) return cached;
                Object asset = LoadUncached(path, systemTypeInstance);
                if (asset != null) s_Cache[key] = asset;
                return asset;
            }
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs at once and the request is already done when returned; in Unity it
            // finishes on a later frame.
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            r.Complete();
            return r;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Engine.AssetsRoot, "Resources", path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Stem(Path.GetFileName(f))).Distinct()
                .Select(n => Load<T>(path.TrimEnd('/') + "/" + n)).Where(a => a != null).ToArray();
        }
        /// <summary>
        /// Nothing is unloaded here and the operation is done at once; Unity frees unreferenced
        /// assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// Empty here; Unity unloads the asset, and it is read from disk again on next access.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static string Stem(string fileName)
        {
            if (fileName.EndsWith(".prefab.json")) return fileName.Substring(0, fileName.Length - 12);
            int dot = fileName.LastIndexOf('.');
            return dot < 0 ? fileName : fileName.Substring(0, dot);
        }

        static Object LoadUncached(string path, Type type)
        {
            string full = Path.Combine(Engine.AssetsRoot, "Resources", path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, stem + ".*").Where(f => Stem(Path.GetFileName(f)) == stem).ToArray();
            if (files.Length == 0) return null;
            string view = files.FirstOrDefault(f => f.EndsWith(".prefab.json"));
            string json = files.FirstOrDefault(f => f.EndsWith(".json") && !f.EndsWith(".prefab.json"));

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || (type == typeof(Object) && view != null))
            {
                if (view == null) return null;
                GameObject go = Views.Build(view);
                go.name = stem;
                return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
            }
            if (type == typeof(TextAsset))
            {
                string text = files.FirstOrDefault(f => s_TextExtensions.Any(f.EndsWith));
                return text == null ? null : new TextAsset(File.ReadAllBytes(text)) { name = stem };
            }
            if (json != null && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)))
                return LoadDataAsset(json, type, stem);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            string art = files.FirstOrDefault(f => !f.EndsWith(".json"));
            if (art == null) return null;
            if (type == typeof(Object))
            {
                string ext = Path.GetExtension(art).ToLowerInvariant();
                if (ext == ".txt" || ext == ".bytes") type = typeof(TextAsset);
                else if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") type = typeof(AudioClip);
                else if (ext == ".ttf" || ext == ".otf") type = typeof(Font);
                else if (ext == ".mat") type = typeof(Material);
                else type = typeof(Texture2D);
                if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(art)) { name = stem };
            }
            if (type.IsAbstract) return null;
            // Art comes back as a blank object of the type with only its name set; Unity loads the
            // file's content.
            var blank = (Object)Serializer.Construct(type);
            blank.name = stem;
            return blank;
        }

        static Object LoadDataAsset(string file, Type requested, string stem)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                Type type = requested;
                if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                {
                    if (!doc.RootElement.TryGetProperty("$type", out JsonElement t)) return null;
                    type = Types.Find(t.GetString());
                    if (type == null) { Debug.LogError("Unknown asset type " + t.GetString() + " in " + file); return null; }
                }
                var asset = (ScriptableObject)Serializer.Construct(type);
                Serializer.Populate(asset, doc.RootElement, new Serializer.ReadOptions { Assets = true });
                Serializer.FillSerializedDefaults(asset, type, 0);
                asset.name = stem;
                Messages.Send(asset, "Awake");
                Messages.Send(asset, "OnEnable");
                return asset;
            }
        }
    }

    /// <summary>Finds a script or component type by the name a view or data asset gives.</summary>
    internal static class Types
    {
        static readonly ConcurrentDictionary<string, Type> s_Cache = new ConcurrentDictionary<string, Type>();

        internal static Type Find(string name)
        {
            if (s_Cache.TryGetValue(name, out Type found)) return found;
            Type t = Search(name);
            if (t == null) { LoadReferences(); t = Search(name); }
            if (t != null) s_Cache[name] = t;
            return t;
        }

        static Type Search(string n)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1).ToList();
            foreach (var a in assemblies)
            {
                Type t = a.GetType(n, false);
                if (t != null) return t;
            }
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                Type t = types.FirstOrDefault(x => x.Name == n && typeof(Object).IsAssignableFrom(x));
                if (t != null) return t;
            }
            return null;
        }

        // The scripts' and stand-ins' assemblies load lazily; a view may name a type before any code touched it.
        static void LoadReferences()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<System.Reflection.Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
                foreach (var r in queue.Dequeue().GetReferencedAssemblies())
                    if (seen.Add(r.Name))
                        try { queue.Enqueue(System.Reflection.Assembly.Load(r)); } catch (Exception) { }
            // A host that names no script type (the player) has the scripts' assembly beside it, unreferenced.
            foreach (string dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                if (seen.Add(System.IO.Path.GetFileNameWithoutExtension(dll)))
                    try { System.Reflection.Assembly.LoadFrom(dll); } catch (Exception) { }
        }
    }
}
