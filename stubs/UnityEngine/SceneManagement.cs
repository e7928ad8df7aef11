// Stand-in for UnityEngine.SceneManagement: scenes from the player's scene table, loaded at the end of the frame.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        internal static Scene DontDestroy { get { return new Scene("DontDestroyOnLoad"); } }
        public string name { get { return m_Name ?? ""; } }
        public int buildIndex { get { return Engine.SceneIndex(m_Name); } }
        public bool isLoaded { get { return m_Name != null; } }
        public bool IsValid() { return m_Name != null; }
        public GameObject[] GetRootGameObjects()
        {
            bool ddol = m_Name == "DontDestroyOnLoad";
            return Engine.s_Roots.Where(g => g.m_DontDestroy == ddol).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return name.GetHashCode(); }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { int i = 0; while (Engine.SceneName(i) != null) i++; return i; } }

        internal static void RaiseSceneLoaded(Scene scene) { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }
        internal static void ResetEvents() { sceneLoaded = null; sceneUnloaded = null; }

        public static Scene GetActiveScene() { return new Scene(Engine.s_ActiveScene); }
        public static Scene GetSceneByName(string name) { return Engine.HasScene(name) ? new Scene(name) : default(Scene); }
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName, null); }
        /// <summary>
        /// The mode is ignored, so Additive replaces the scene as Single does, unlike Unity, which
        /// adds it.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName, null); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.SceneName(sceneBuildIndex)); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(Engine.SceneName(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.RequestLoad(sceneName, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.SceneName(sceneBuildIndex)); }
    }
}
