// Stand-in for Unity's AssetBundle: no bundle content can exist here, so a bundle file loads as an empty bundle.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>LoadFromFile gives null for a missing file, else an empty bundle: every LoadAsset gives null.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
    }
}
