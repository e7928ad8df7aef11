// Stand-in for the Unity player loop: frame step on virtual time, scene loading, activation, destruction, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The part of Unity that the player and the tests drive: scenes, frames, time, pause and quit.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(int frame, Action action)> s_NextFrame = new List<(int, Action)>();
        internal static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        internal static int s_SilentDepth;
        internal static readonly List<GameObject> s_SilentBuilt = new List<GameObject>();

        static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
        internal static string s_ActiveScene = "";
        static string s_PendingScene;
        static AsyncOperation s_PendingOp;
        static bool s_InEndOfFrame;
        static float s_FixedAccumulator;
        static int s_FixedStep;

        // ---- clock (virtual time) ----
        public static float FrameDelta = 1f / 30f;
        /// <summary>Real milliseconds each frame waits after it ran, so that network replies can arrive between frames.</summary>
        public static int FrameSleepMilliseconds;
        internal static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f, s_SceneLoadTime;
        internal static int s_FrameCount;

        /// <summary>The project's Assets folder (holding Resources/); found above the program's folder unless set.</summary>
        public static string AssetsRoot
        {
            get { return s_AssetsRoot ?? (s_AssetsRoot = Resources.FindAssetsRoot()); }
            set { s_AssetsRoot = value; }
        }
        static string s_AssetsRoot;

        public static bool QuitRequested { get; private set; }
        public static bool Paused { get; private set; }
        public static readonly List<string> Log = new List<string>();
        public static bool EchoLog;

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour m_Owner; internal string m_Method; internal float m_Time; internal float m_Repeat;
        }

        // ================= scenes =================
        /// <summary>Adds a scene to the build list; build creates its root objects (SceneRoot, SceneView).</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_Scenes.RemoveAll(s => s.name == name);
            s_Scenes.Add((name, build));
        }
        internal static int SceneIndex(string name) { return s_Scenes.FindIndex(s => s.name == name); }
        internal static string SceneName(int index) { return index >= 0 && index < s_Scenes.Count ? s_Scenes[index].name : null; }
        internal static bool HasScene(string name) { return SceneIndex(name) >= 0; }

        /// <summary>Loads a scene at once, the way Unity plays an open scene.</summary>
        public static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            if (index < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            foreach (GameObject root in s_Roots.ToList())
                if (!root.m_DontDestroy) DestroyNow(root);
            s_ActiveScene = name;
            s_SceneLoadTime = s_Time;
            s_SilentDepth++;
            int first = s_SilentBuilt.Count;
            try { s_Scenes[index].build(); }
            finally { s_SilentDepth--; }
            List<GameObject> built = s_SilentBuilt.Skip(first).ToList();
            s_SilentBuilt.RemoveRange(first, s_SilentBuilt.Count - first);
            List<GameObject> roots = built.Where(g => g.transform.parent == null && !g.m_InScene).ToList();
            foreach (GameObject root in roots) Adopt(root);
            foreach (GameObject root in roots) if (root.activeInHierarchy) ActivateTree(root);
            SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene());
        }

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (!HasScene(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            s_PendingScene = name;
            s_PendingOp = op;
        }

        /// <summary>A scene root carrying the given components, with placeholders for its null serialized fields.</summary>
        public static GameObject SceneRoot(string name, params Type[] components)
        {
            var go = new GameObject(name, false);
            s_SilentBuilt.Add(go);
            foreach (Type t in components) go.AddComponent(t);
            foreach (Component c in go.m_Components.ToArray()) Views.FillPlaceholders(c);
            return go;
        }

        /// <summary>A scene root made from a view file under Assets/ (path without ".prefab.json").</summary>
        public static GameObject SceneView(string assetsPath)
        {
            GameObject go = Views.Build(System.IO.Path.Combine(AssetsRoot, assetsPath + ".prefab.json"));
            s_SilentBuilt.Add(go);
            return go;
        }

        // ================= frames =================
        public static void Step()
        {
            // Every step advances game time by exactly FrameDelta times the time scale, however
            // long the frame really took. Unity's deltaTime instead follows the wall clock.
            s_UnscaledDeltaTime = FrameDelta;
            s_DeltaTime = FrameDelta * s_TimeScale;
            s_UnscaledTime += s_UnscaledDeltaTime;
            s_Time += s_DeltaTime;
            s_FrameCount++;

            s_FixedAccumulator += s_DeltaTime;
            // This loop runs every fixed step the frame owes, with no limit. Unity caps one
            // frame's game time at Time.maximumDeltaTime, which bounds these catch-up steps, so a
            // large FrameDelta here runs more FixedUpdate calls than Unity would.
            while (s_FixedAccumulator >= s_FixedDeltaTime - 1e-6f && s_FixedDeltaTime > 0)
            {
                s_FixedAccumulator -= s_FixedDeltaTime;
                s_FixedStep++;
                float dt = s_DeltaTime;
                s_DeltaTime = s_FixedDeltaTime;
                CallAll("FixedUpdate");
                s_DeltaTime = dt;
                RunCoroutines(typeof(WaitForFixedUpdate));
            }
            RunStarts();
            CallAll("Update");
            RunInvokes();
            RunNextFrameActions();
            RunCoroutines(null);
            ProcessDestroys();
            RunStarts();
            CallAll("LateUpdate");
            ProcessDestroys();
            s_InEndOfFrame = true;
            RunCoroutines(typeof(WaitForEndOfFrame));
            s_InEndOfFrame = false;
            ProcessDestroys();
            if (FrameSleepMilliseconds > 0) System.Threading.Thread.Sleep(FrameSleepMilliseconds);
            if (s_PendingScene != null)
            {
                string name = s_PendingScene; AsyncOperation op = s_PendingOp;
                s_PendingScene = null; s_PendingOp = null;
                LoadScene(name);
                op?.Complete();
            }
        }

        public static void RunFrames(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }
        public static void RunSeconds(float seconds)
        {
            float end = s_UnscaledTime + seconds;
            while (s_UnscaledTime < end - 1e-6f && !QuitRequested) Step();
        }
        /// <summary>Runs frames until the condition holds; false when maxSeconds of game time pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = s_UnscaledTime + maxSeconds;
            while (!condition())
            {
                if (s_UnscaledTime >= end || QuitRequested) return condition();
                Step();
            }
            return true;
        }

        static void CallAll(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Started || !b.m_Enabled || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) continue;
                var m = Messages.Find(b.GetType(), message, 0);
                if (m != null) Messages.Invoke(b, m, null);
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                Behaviour[] pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                var later = new List<Behaviour>();
                foreach (Behaviour b in pending)
                {
                    if (b.m_Destroyed || b.m_Started) continue;
                    if (!b.m_Enabled || !b.m_GameObject.activeInHierarchy) { later.Add(b); continue; }
                    b.m_Started = true;
                    Messages.Send(b, "Start");
                }
                if (s_PendingStart.Count == 0) { s_PendingStart.AddRange(later); break; }
                s_PendingStart.AddRange(later);
            }
        }

        // ================= activation =================
        internal static void Adopt(GameObject root)
        {
            foreach (GameObject g in root.SelfAndDescendants(true)) g.m_InScene = true;
            if (root.transform.parent == null && !s_Roots.Contains(root)) s_Roots.Add(root);
        }

        internal static void AdoptIntoScene(GameObject go)
        {
            Adopt(go);
        }

        internal static void ActivateComponent(Component c)
        {
            if (!Object.IsAlive(c)) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is Behaviour nb) s_Behaviours.Add(nb);
                Messages.Send(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnableCalled && Object.IsAlive(c) && c.m_GameObject.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                Messages.Send(c, "OnEnable");
                if (!b.m_Started && !s_PendingStart.Contains(b)) s_PendingStart.Add(b);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                ActivateComponent(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (go.activeInHierarchy) ActivateTree(child.m_GameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            if (!go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_EnableCalled)
                {
                    b.m_EnableCalled = false;
                    Messages.Send(c, "OnDisable");
                }
                if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) DeactivateTree(child.m_GameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (!go.m_InScene || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) ActivateTree(go);
            else
            {
                bool self = go.m_ActiveSelf;
                go.m_ActiveSelf = true;
                DeactivateTree(go);
                go.m_ActiveSelf = self;
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || !b.m_GameObject.m_InScene || !b.m_Awoken || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) ActivateComponent(b);
            else if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Messages.Send(b, "OnDisable");
            }
        }

        // ================= destruction =================
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add((obj, s_Time + t));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                var due = s_DestroyQueue.Where(d => d.time <= s_Time + 1e-6f).ToList();
                if (due.Count == 0) return;
                s_DestroyQueue.RemoveAll(d => d.time <= s_Time + 1e-6f);
                foreach (var d in due) if (Object.IsAlive(d.obj)) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                List<GameObject> tree = go.SelfAndDescendants(true).ToList();
                if (go.m_InScene)
                {
                    if (go.activeInHierarchy) DeactivateTree(go);
                    foreach (GameObject g in tree)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                    g.m_Destroyed = true;
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Roots.Remove(go);
                s_Coroutines.RemoveAll(c => c.m_Owner.m_Destroyed);
                s_Invokes.RemoveAll(i => i.m_Owner.m_Destroyed);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (comp is Behaviour b && b.m_EnableCalled) { b.m_EnableCalled = false; Messages.Send(b, "OnDisable"); }
                if (comp is MonoBehaviour mb) StopCoroutines(mb, x => true);
                if (comp.m_Awoken) Messages.Send(comp, "OnDestroy");
                comp.m_Destroyed = true;
                comp.m_GameObject?.m_Components.Remove(comp);
                s_Invokes.RemoveAll(i => i.m_Owner == comp);
            }
            else
            {
                if (obj is ScriptableObject) Messages.Send(obj, "OnDestroy");
                obj.m_Destroyed = true;
            }
        }

        // ================= instantiate =================
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Serializer.Construct(original.GetType());
                Serializer.CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform, st = source.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldStays && pos == null) { t.position = st.position; t.rotation = st.rotation; }
            }
            if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
            bool inScene = parent == null || parent.m_GameObject.m_InScene;
            if (inScene)
            {
                Adopt(clone);
                if (clone.activeInHierarchy) ActivateTree(clone);
            }
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            map[source] = go;
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.m_Layer = source.m_Layer;
            go.tag = source.tag;
            Transform t = go.transform, st = source.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Serializer.Construct(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children) CloneTree(child.m_GameObject, t, map);
            if (parent == null)
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform))
                    {
                        Serializer.CopyFields(sc, pair.Value, map);
                        if (sc is Behaviour sb) ((Behaviour)pair.Value).m_Enabled = sb.m_Enabled;
                    }
            return go;
        }

        // ================= finding =================
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject g in root.SelfAndDescendants(false))
                {
                    if (type.IsInstanceOfType(g)) { yield return g; continue; }
                    foreach (Component c in g.m_Components.ToArray())
                        if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
                }
        }

        // ================= coroutines =================
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && !c.m_Done && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        static void Resume(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                IEnumerator it = c.m_Stack.Peek();
                bool moved;
                try { moved = it.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = it.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_WaitFrame = s_FrameCount + 1;
                if (y is WaitForEndOfFrame) c.m_WaitFrame = s_InEndOfFrame ? s_FrameCount + 1 : s_FrameCount;
                if (y is WaitForFixedUpdate) c.m_WaitFrame = s_FixedStep + 1;
                if (y is WaitForSeconds w) c.m_WaitUntil = s_Time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, Type phase)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return phase == typeof(WaitForEndOfFrame) && s_FrameCount >= c.m_WaitFrame;
            if (w is WaitForFixedUpdate) return phase == typeof(WaitForFixedUpdate) && s_FixedStep >= c.m_WaitFrame;
            if (phase != null) return false;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (s_FrameCount < c.m_WaitFrame) return false;
            if (w is WaitForSeconds) return s_Time >= c.m_WaitUntil - 1e-5f;
            return true;
        }

        static void RunCoroutines(Type phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, phase)) Resume(c);
            }
        }

        // ================= invoke =================
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { m_Owner = owner, m_Method = method, m_Time = s_Time + time, m_Repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.m_Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.m_Time > s_Time + 1e-5f || !s_Invokes.Contains(e)) continue;
                if (e.m_Repeat > 0) e.m_Time += e.m_Repeat; else s_Invokes.Remove(e);
                var m = Messages.Find(e.m_Owner.GetType(), e.m_Method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.m_Owner.GetType().Name + "." + e.m_Method + " couldn't be called.");
                else Messages.Invoke(e.m_Owner, m, null);
            }
        }

        /// <summary>Runs an action inside the frame loop on the next frame (what a stand-in SDK answers later).</summary>
        public static void NextFrame(Action action) { lock (s_NextFrame) s_NextFrame.Add((s_FrameCount, action)); }

        static void RunNextFrameActions()
        {
            (int frame, Action action)[] due;
            lock (s_NextFrame)
            {
                due = s_NextFrame.Where(a => a.frame < s_FrameCount).ToArray();
                s_NextFrame.RemoveAll(a => a.frame < s_FrameCount);
            }
            foreach (var item in due)
            {
                try { item.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ================= application events =================
        static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy) Messages.Send(b, message, args);
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused)
        {
            Paused = paused;
            SendToAll("OnApplicationFocus", !paused);
            SendToAll("OnApplicationPause", paused);
        }

        internal static void Quit()
        {
            // This only raises the flag and sends OnApplicationQuit, after which RunFrames,
            // RunSeconds and RunUntil stop stepping. Unity ends the player instead.
            if (QuitRequested) return;
            QuitRequested = true;
            SendToAll("OnApplicationQuit");
        }

        /// <summary>Forgets every object, scene state, time and cached asset: a fresh start of the app.</summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject root in s_Roots.ToList())
                foreach (GameObject g in root.SelfAndDescendants(true))
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                }
            s_Roots.Clear(); s_Behaviours.Clear(); s_PendingStart.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
            s_DestroyQueue.Clear(); s_SilentBuilt.Clear(); s_SilentDepth = 0;
            lock (s_NextFrame) s_NextFrame.Clear();
            s_ActiveScene = ""; s_PendingScene = null; s_PendingOp = null;
            s_Time = s_UnscaledTime = s_DeltaTime = s_UnscaledDeltaTime = s_SceneLoadTime = s_FixedAccumulator = 0f;
            s_TimeScale = 1f; s_FixedDeltaTime = 0.02f; s_FrameCount = 0; s_FixedStep = 0;
            QuitRequested = false; Paused = false;
            lock (Log) Log.Clear();
            Application.s_PersistentDataPath = persistentDataPath;
            Application.s_OpenedUrls.Clear();
            PlayerPrefs.Forget();
            Social.Forget();
            Resources.Forget();
            Input.ResetState();
            // The fixed seed makes every fresh start draw the same random sequence, whereas Unity
            // seeds its generator differently on each launch.
            Random.InitState(12345);
            SceneManager.ResetEvents();
        }
    }
}
