// Engine stand-in (Unity 4 UnityEngine): Host is NOT Unity API. It is the host's handle on the engine (the Player and the
// tests): the frame loop, the frame clock, the scene folder and a reset; it also keeps the world the engine types share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Every GameObject in the scene, in the order made (templates and trees being built are not here).</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>Non-null while a tree is built outside the scene (a prefab template, a copy, a scene being read).</summary>
        internal static List<GameObject> building;
        internal static int frameCount;
        internal static string levelName = "";

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<PendingLoad> s_Loads = new List<PendingLoad>();

        sealed class Invocation { public MonoBehaviour owner; public string method; public float at, rate; public bool over; }
        sealed class PendingLoad { public string name; public AsyncOperation op; public int framesLeft; }

        static string s_SceneDir;
        /// <summary>Where scene descriptions are read (prefabs in its Prefabs folder): env GAME_SCENES, else the
        /// first src/Scenes found from the current directory upward.</summary>
        public static string SceneDir
        {
            get
            {
                if (s_SceneDir != null) return s_SceneDir;
                string env = Environment.GetEnvironmentVariable("GAME_SCENES");
                if (!string.IsNullOrEmpty(env)) return env;
                for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
                {
                    string p = Path.Combine(Path.Combine(dir.FullName, "src"), "Scenes");
                    if (Directory.Exists(p)) return p;
                }
                return Path.Combine("src", "Scenes");
            }
            set { s_SceneDir = value; }
        }

        /// <summary>
        /// One frame, in Unity's order: pending Starts, FixedUpdate, Update, Invokes, coroutines, LateUpdate,
        /// OnGUI (once, as the repaint event), end-of-frame coroutines, due Destroys, then a pending scene load.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (InScene(go))
                    foreach (Component c in go.components) { var mb = c as MonoBehaviour; if (mb != null) behaviours.Add(mb); }

            foreach (MonoBehaviour mb in behaviours)
                if (Live(mb) && !mb.started) { mb.started = true; Message(mb, "Start"); }
            foreach (MonoBehaviour mb in behaviours) if (Live(mb) && mb.started) Message(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in behaviours) if (Live(mb) && mb.started) Message(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in behaviours) if (Live(mb) && mb.started) Message(mb, "LateUpdate");
            foreach (MonoBehaviour mb in behaviours) if (Live(mb) && mb.started) Message(mb, "OnGUI");
            RunCoroutines(true);
            RunDestroys();
            RunLoads();
            objects.RemoveAll(go => go.destroyed);
        }

        /// <summary>Frames of deltaTime until the clock has moved on by seconds.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / deltaTime - 1e-4));
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        /// <summary>Empties the world (objects, templates, coroutines, invokes, pending loads) and the clock, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) Kill(go);
            objects.Clear();
            building = null;
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Loads.Clear();
            SceneLoader.Reset();
            frameCount = 0;
            Input.pressedFrame = -1;
            Time.time = 0f;
            Time.deltaTime = 0f;
            levelName = "";
            s_SceneDir = null;
        }

        /// <summary>A key pressed on the device (the phone's Back key is Escape): Input.GetKeyDown answers it in the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.pressed = key; Input.pressedFrame = frameCount + 1; }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour, as the device does on leaving/returning.</summary>
        public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
        /// <summary>Sends OnApplicationQuit to every live behaviour; the host calls it as it stops.</summary>
        public static void ApplicationQuit() { Broadcast("OnApplicationQuit", null); }

        static void Broadcast(string name, object value)
        {
            foreach (GameObject go in objects.ToArray())
                if (InScene(go))
                    foreach (Component c in go.components.ToArray())
                    {
                        var mb = c as MonoBehaviour;
                        if (mb != null && Live(mb)) Messages.Call(mb, name, value);
                    }
        }

        // ---- the world

        internal static void Register(GameObject go)
        {
            if (building != null) { go.isAsset = true; building.Add(go); }
            else objects.Add(go);
        }

        internal static bool InScene(GameObject go) { return !go.destroyed && !go.isAsset; }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.m_Enabled && !mb.m_GameObject.isAsset && mb.m_GameObject.activeInHierarchy;
        }

        /// <summary>Runs make with new GameObjects kept out of the scene; answers them in the order made.</summary>
        internal static List<GameObject> Build(Action make)
        {
            List<GameObject> saved = building, made = new List<GameObject>();
            building = made;
            try { make(); }
            finally { building = saved; }
            return made;
        }

        /// <summary>Puts built objects into the scene and wakes (Awake, OnEnable) the components of the active ones, in order.</summary>
        internal static void Awaken(List<GameObject> made)
        {
            foreach (GameObject go in made)
                if (!go.destroyed) { go.isAsset = false; objects.Add(go); }
            foreach (GameObject go in made)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed && !c.awoken) Wake(c);
        }

        /// <summary>A component on an active scene object: Awake the first time, then OnEnable if enabled.</summary>
        internal static void Wake(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) { c.awoken = true; return; }
            if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
            if (mb.m_Enabled && !mb.destroyed && mb.m_GameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        /// <summary>A branch turned on or off in the hierarchy (SetActive, or a new parent).</summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            var branch = new List<GameObject>();
            CollectTree(go, branch, true);
            foreach (GameObject g in branch)
                foreach (Component c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (active) { if (g.activeInHierarchy) Wake(c); continue; }
                    var mb = c as MonoBehaviour;
                    if (mb == null || !mb.awoken || g.activeInHierarchy) continue;
                    if (mb.m_Enabled) Message(mb, "OnDisable");
                    StopCoroutines(mb, null);
                }
        }

        /// <summary>The object and all below it (onlyActive: not below an object that is off itself).</summary>
        internal static void CollectTree(GameObject go, List<GameObject> list, bool onlyActive = false)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
                if (!onlyActive || child.m_GameObject.m_Active) CollectTree(child.m_GameObject, list, onlyActive);
            foreach (Transform p in go.transform.placeholders)
                if (!onlyActive || p.m_GameObject.m_Active) CollectTree(p.m_GameObject, list, onlyActive);
        }

        /// <summary>A Unity message with no argument (Awake, Start, Update...); exceptions are printed.</summary>
        internal static void Message(MonoBehaviour mb, string name)
        {
            foreach (MethodInfo m in Messages.Find(mb.GetType(), name))
                if (m.GetParameters().Length == 0) { Messages.Invoke(mb, m, null); return; }
        }

        internal static void LogException(Exception e, string where)
        {
            Debug.LogError(where + ": " + e);
        }

        // ---- coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine, method);
            co.Step();
            if (!co.done) s_Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, string method)
        {
            foreach (Coroutine co in s_Coroutines)
                if (ReferenceEquals(co.owner, mb) && (method == null || co.method == method)) co.done = true;
        }

        internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
                if (ReferenceEquals(co.owner, mb) && ReferenceEquals(co.routine, routine)) co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.done) continue;
                if (Object.IsNull(co.owner)) { co.done = true; continue; }
                if (co.Ready(endOfFrame)) co.Step();
            }
            s_Coroutines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            s_Invokes.Add(new Invocation { owner = mb, method = method, at = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (Invocation inv in s_Invokes)
                if (ReferenceEquals(inv.owner, mb) && (method == null || inv.method == method)) inv.over = true;
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (Object.IsNull(inv.owner)) inv.over = true;
                for (int n = 0; !inv.over && Time.time >= inv.at && n < 100; n++)
                {
                    if (inv.rate < 0) inv.over = true;
                    else inv.at = inv.rate > 0 ? inv.at + inv.rate : Time.time + 1e-4f;
                    if (!Messages.Call(inv.owner, inv.method, null))
                        Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                }
            }
            s_Invokes.RemoveAll(inv => inv.over);
        }

        // ---- destroying

        internal static void QueueDestroy(Object obj, float t) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        static void RunDestroys()
        {
            foreach (var d in s_Destroys.ToArray())
                if (d.Value <= Time.time) { s_Destroys.Remove(d); DestroyNow(d.Key); }
        }

        /// <summary>
        /// A GameObject goes with everything below it: OnDisable, then OnDestroy for every woken behaviour, then all
        /// read as null. A component goes alone (not a Transform). Templates (assets) are refused, as in Unity.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            var c = obj as Component;
            GameObject go = c != null ? c.m_GameObject : obj as GameObject;
            if (go == null) { obj.destroyed = true; return; }
            if (go.isAsset && building == null)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss (" + go.name + ")");
                return;
            }
            if (c != null)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                var mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !go.isAsset)
                {
                    if (mb.m_Enabled && go.activeInHierarchy) Message(mb, "OnDisable");
                    Message(mb, "OnDestroy");
                }
                go.components.Remove(c);
                c.destroyed = true;
                return;
            }

            var tree = new List<GameObject>();
            CollectTree(go, tree);
            if (!go.isAsset)
            {
                foreach (GameObject g in tree)
                    if (g.activeInHierarchy)
                        foreach (Component k in g.components.ToArray())
                        {
                            var mb = k as MonoBehaviour;
                            if (mb != null && mb.awoken && mb.m_Enabled && !mb.destroyed) Message(mb, "OnDisable");
                        }
                foreach (GameObject g in tree)
                    foreach (Component k in g.components.ToArray())
                    {
                        var mb = k as MonoBehaviour;
                        if (mb != null && mb.awoken && !mb.destroyed) Message(mb, "OnDestroy");
                    }
            }
            Kill(go);
            Transform parent = go.transform.m_Parent;
            if (parent != null) { if (!parent.children.Remove(go.transform)) parent.placeholders.Remove(go.transform); go.transform.m_Parent = null; }
        }

        /// <summary>Marks a tree destroyed without any message.</summary>
        internal static void Kill(GameObject go)
        {
            var tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component k in g.components) k.destroyed = true;
            }
        }

        // ---- scenes

        internal static void QueueLoad(string name, AsyncOperation op, int delayFrames)
        {
            s_Loads.Add(new PendingLoad { name = name, op = op, framesLeft = delayFrames });
        }

        static void RunLoads()
        {
            foreach (PendingLoad load in s_Loads.ToArray())
            {
                if (load.framesLeft-- > 0) continue;
                s_Loads.Remove(load);
                LoadNow(load.name);
                if (load.op != null) { load.op.progress = 1f; load.op.isDone = true; }
            }
        }

        /// <summary>Destroys every root not kept by DontDestroyOnLoad (a kept object inside one is moved out first), then builds the scene.</summary>
        static void LoadNow(string name)
        {
            foreach (GameObject root in objects.ToArray())
            {
                if (!InScene(root) || root.transform.m_Parent != null || root.keepOnLoad) continue;
                var tree = new List<GameObject>();
                CollectTree(root, tree);
                foreach (GameObject g in tree)
                    if (g != root && g.keepOnLoad) g.transform.parent = null;
                DestroyNow(root);
            }
            levelName = name;
            SceneLoader.LoadScene(name);
        }
    }
}
