// Stand-in for Unity's AssetBundle: a bundle file here is a JSON object {"assets": {name: view}} (views as in
// Assets/Resources); LoadAsset builds the named view as a prefab. A file in any other form loads as an empty bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        [NonSerialized] JsonDocument m_Content;
        [NonSerialized] readonly Dictionary<string, GameObject> m_Built = new Dictionary<string, GameObject>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            try { bundle.m_Content = JsonDocument.Parse(File.ReadAllBytes(path)); }
            catch (JsonException) { }
            return bundle;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (!m_Built.TryGetValue(name, out GameObject prefab))
            {
                if (m_Content == null || m_Content.RootElement.ValueKind != JsonValueKind.Object
                    || !m_Content.RootElement.TryGetProperty("assets", out JsonElement assets) || !assets.TryGetProperty(name, out JsonElement view))
                    return null;
                prefab = m_Built[name] = Views.Build(view, name, this.name + "/" + name);
            }
            if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
            return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
        }

        public void Unload(bool unloadAllLoadedObjects) { m_Content?.Dispose(); m_Content = null; Destroy(this); }
    }
}
