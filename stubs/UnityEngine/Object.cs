// Engine stand-in (Unity 4 UnityEngine): Object — names, null-equality of destroyed objects, Instantiate, Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (IsNull(a) && IsNull(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>
        /// A copy of a GameObject's whole tree (or of the tree holding a component, answering the copied component):
        /// components are made anew and given the original's serialized fields; references into the copied tree point
        /// at the copies. The copy is a root in the scene; its components wake as the tree is complete.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            Component comp = original as Component;
            if (comp != null) source = comp.gameObject;
            if (source == null)
            {
                // Any object that is neither a GameObject nor a Component is copied with
                // MemberwiseClone, so the clone shares the original's arrays, lists and other
                // reference-type fields. Unity instead gives the clone its own copy of the
                // serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(RefEq.Instance);
            GameObject root = null;
            List<GameObject> made = Host.Build(delegate
            {
                root = CloneTree(source, null, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                {
                    var from = pair.Key as Component;
                    if (from != null && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
                }
            });
            root.name = source.name + "(Clone)";
            root.transform.m_LocalPosition = source.transform.position;
            root.transform.m_LocalRotation = source.transform.rotation;
            Host.Awaken(made);
            return comp != null ? (Object)map[comp] : root;
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.m_Active = src.m_Active;
            go.layer = src.layer;
            go.tag = src.tag;
            Transform st = src.transform, t = go.transform;
            map[src] = go;
            map[st] = t;
            if (parent != null) { t.m_Parent = parent.transform; parent.transform.children.Add(t); }
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component nc = go.Attach(c.GetType());
                var b = c as Behaviour;
                if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
            }
            foreach (Transform child in st.children.ToArray()) CloneTree(child.gameObject, go, map);
            foreach (Transform p in st.placeholders.ToArray())
            {
                Transform c = CloneTree(p.gameObject, go, map).transform;
                t.children.Remove(c);
                t.placeholders.Add(c);
            }
            return go;
        }

        static readonly object Skip = new object();

        /// <summary>
        /// Copies the fields Unity would serialize (public or [SerializeField]); engine-made types copy all their state.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in InstanceFields(from.GetType()))
            {
                bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                if (!engine && !IsSerialized(f)) continue;
                object v = CopyValue(f.GetValue(from), map, engine, depth);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth)
        {
            if (v == null) return null;
            object mapped;
            var o = v as Object;
            if (o != null) return map.TryGetValue(o, out mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 7 || v is Delegate) return Skip;
            if (engine && map.TryGetValue(v, out mapped)) return mapped;

            var array = v as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e = CopyValue(array.GetValue(i), map, engine, depth + 1);
                    if (e == Skip) { if (engine) e = array.GetValue(i); else return Skip; }
                    copy.SetValue(e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                if (engine) map[v] = list;
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, map, engine, depth + 1);
                    if (e == Skip) { if (engine) e = item; else return Skip; }
                    list.Add(e);
                }
                return list;
            }
            bool plainClass = t.Namespace == null || !t.Namespace.StartsWith("System");
            if (plainClass && (engine ? t.Assembly == typeof(Object).Assembly : t.IsDefined(typeof(SerializableAttribute), false)))
            {
                object copy = engine ? v.MemberwiseCloneOf() : New(t);
                if (engine) map[v] = copy;
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); }
        }

        /// <summary>Unity's rule for a serialized field.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>Instance fields of t and its bases, stopping at the engine's own component bases.</summary>
        internal static IEnumerable<FieldInfo> InstanceFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                   && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        /// <summary>Destroyed at the end of the frame (or t seconds later).</summary>
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Host.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

        /// <summary>The object's tree survives Application.LoadLevel.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var c = target as Component;
            GameObject go = c != null ? c.gameObject : target as GameObject;
            if (go != null) go.keepOnLoad = true;
        }

        /// <summary>Every live object of the type in active scene objects, in an array of that type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Host.objects)
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    static class CloneExtension
    {
        static readonly MethodInfo s_Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object MemberwiseCloneOf(this object o) { return s_Clone.Invoke(o, null); }
    }

    /// <summary>Compares by reference, whatever the type overloads.</summary>
    sealed class RefEq : IEqualityComparer<object>
    {
        internal static readonly RefEq Instance = new RefEq();
        public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
    }
}
