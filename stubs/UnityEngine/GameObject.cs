// Engine stand-in (Unity 4 UnityEngine): GameObject — components, active state, layer and tag, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        /// <summary>Not in the scene: a prefab template or a tree still being built. Gets no messages.</summary>
        internal bool isAsset;
        internal bool keepOnLoad;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.m_GameObject = this;
            components.Add(transform);
            Host.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any number is stored here; Unity accepts only layers 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        string m_Tag = "Untagged";
        /// <summary>
        /// Any string is stored here, whereas Unity throws a UnityException when the tag is not
        /// defined in its tag manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }

        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }

        /// <summary>Turning a branch on wakes (Awake once, OnEnable) its components; turning it off sends OnDisable and stops their coroutines.</summary>
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            bool now = activeInHierarchy;
            if (was != now && !isAsset) Host.ActiveChanged(this, now);
        }

        // Unity 4 shortcut
        public Collider collider { get { return GetComponent<Collider>(); } }

        // ---- components

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }

        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in components) { var t = c as T; if (t != null) list.Add(t); }
            return list.ToArray();
        }

        /// <summary>Depth first, this object first; only active objects, as in Unity 4.</summary>
        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in transform.children)
            {
                c = child.m_GameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T)) as T; }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list);
            return list.ConvertAll(c => (T)c).ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !m_Active) return;
            foreach (Component c in components) if (type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in transform.children) child.m_GameObject.CollectInChildren(type, includeInactive, list);
        }

        /// <summary>Adds the component (and those its [RequireComponent] names); on an active scene object it wakes at once.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
            Component c = Attach(componentType);
            if (!isAsset && activeInHierarchy) Host.Wake(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Makes and attaches the component without any message.</summary>
        internal Component Attach(Type componentType)
        {
            var c = (Component)Object.New(componentType);
            c.m_GameObject = this;
            components.Add(c);
            return c;
        }

        // ---- finding objects in the scene

        /// <summary>An active object by name, or by path ("a/b/c", "/root/child").</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Host.objects)
            {
                if (!Host.InScene(go) || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if (t == null || t.m_GameObject.name != parts[i]) break;
                }
                if (i < 0 && (!rooted || t.m_Parent == null)) return go;
            }
            return null;
        }

        /// <summary>
        /// An unknown tag here simply matches nothing (null here, an empty array from
        /// FindGameObjectsWithTag), whereas Unity throws a UnityException for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.objects)
                if (Host.InScene(go) && go.activeInHierarchy && go.m_Tag == tag) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Host.objects)
                if (Host.InScene(go) && go.activeInHierarchy && go.m_Tag == tag) list.Add(go);
            return list.ToArray();
        }

        // ---- messages: every MonoBehaviour's method of that name, whatever its access; inactive objects get none

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Messages.Send(methodName, value, options, new List<GameObject> { this });
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var list = new List<GameObject>();
            for (Transform t = transform; t != null; t = t.m_Parent) list.Add(t.m_GameObject);
            Messages.Send(methodName, value, options, list);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var list = new List<GameObject>();
            Host.CollectTree(this, list);
            Messages.Send(methodName, value, options, list);
        }
    }

    /// <summary>Message dispatch by name, by reflection, as Unity does it.</summary>
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        /// <summary>Methods of that name with at most one parameter, the most derived first.</summary>
        internal static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            return byName[name] = list.ToArray();
        }

        static bool Accepts(ParameterInfo p, object value)
        {
            Type t = p.ParameterType;
            return value == null ? (!t.IsValueType || Nullable.GetUnderlyingType(t) != null) : t.IsInstanceOfType(value);
        }

        /// <summary>
        /// Calls the method on one behaviour: with the value if it takes one parameter of a fitting type, else with
        /// none. Exceptions are printed and swallowed. A returned IEnumerator runs as a coroutine. False: no such method.
        /// </summary>
        internal static bool Call(MonoBehaviour mb, string name, object value)
        {
            MethodInfo[] methods = Find(mb.GetType(), name);
            if (methods.Length == 0) return false;
            // With a value, a one-parameter method that takes it comes first; without one, a method of no parameters.
            MethodInfo chosen = null;
            object[] args = null;
            for (int pass = 0; pass < 2 && chosen == null; pass++)
            {
                bool wantOne = (pass == 0) == (value != null);
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (wantOne && ps.Length == 1 && Accepts(ps[0], value)) { chosen = m; args = new[] { value }; break; }
                    if (!wantOne && ps.Length == 0) { chosen = m; break; }
                }
            }
            if (chosen == null)
            {
                Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the argument does not fit its parameter");
                return true;
            }
            Invoke(mb, chosen, args);
            return true;
        }

        internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var routine = m.Invoke(mb, args) as System.Collections.IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Host.LogException(e.InnerException ?? e, mb.GetType().Name + "." + m.Name); }
        }

        internal static void Send(string name, object value, SendMessageOptions options, List<GameObject> targets)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (Object.IsNull(go) || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && Call(mb, name, value)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
