// Engine stand-in (Unity 4 UnityEngine): reads the scene and prefab descriptions (brief/SCENES.md) that stand in for Unity's
// scene and prefab files: <SceneDir>/<Scene>.txt and <SceneDir>/Prefabs/<asset name>.txt.
//   obj <Path> [inactive] [tag=<Tag>] [layer=<n>]
//   add <Path> <ComponentType>
//   set <Path> <ComponentType>[#<n>].<member>[.<member>|[<i>]]... = <value>     (ComponentType "GameObject": the object
//       itself; #n: the n-th component of that type, from 0)
// In a prefab the first obj line names the root; later paths are relative to it, and the root itself is named by its
// name (or "."); a path that starts with "<root name>/" is taken as relative too. A scene's @Prefabs/<name> that names
// none of its objects is the prefab asset Prefabs/<name>.txt, as a Unity scene refers to a prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class SceneLoader
    {
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly List<GameObject> s_Placeholders = new List<GameObject>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static bool s_LoadedReferences;

        /// <summary>The template described by Prefabs/&lt;assetName&gt;.txt (kept out of the scene, same object each time), or null without a file.</summary>
        internal static GameObject LoadPrefab(string assetName)
        {
            GameObject root;
            if (s_Prefabs.TryGetValue(assetName, out root) && !Object.IsNull(root)) return root;
            string file = Path.Combine(Path.Combine(Host.SceneDir, "Prefabs"), assetName + ".txt");
            if (!File.Exists(file)) return null;
            root = null;
            Host.Build(delegate { root = new Reader(file, true).Read(); });
            if (root != null) s_Prefabs[assetName] = root;
            return root;
        }

        /// <summary>A missing asset's blank stand-in: an empty template object named after it.</summary>
        internal static GameObject Placeholder(string name)
        {
            // Unity's Resources.Load answers null for an asset that is missing. This stub answers
            // an empty GameObject named after the asset instead. It records the object in
            // s_Placeholders so that Reset can kill it later.
            GameObject go = null;
            Host.Build(delegate { go = new GameObject(name); });
            s_Placeholders.Add(go);
            return go;
        }

        /// <summary>Builds the scene's objects into the world and wakes them in file order.</summary>
        internal static void LoadScene(string name)
        {
            string file = Path.Combine(Host.SceneDir, name + ".txt");
            if (!File.Exists(file))
            {
                Debug.Log("Scene " + name + " has no description (" + file + "): it loads empty");
                return;
            }
            Host.Awaken(Host.Build(delegate { new Reader(file, false).Read(); }));
        }

        internal static void Reset()
        {
            // Templates handed out before read as destroyed, so caches of them load afresh.
            foreach (GameObject go in s_Prefabs.Values.Concat(s_Placeholders)) Host.Kill(go);
            s_Prefabs.Clear();
            s_Placeholders.Clear();
        }

        /// <summary>A type by simple or full name, from the engine and every assembly that uses it.</summary>
        internal static Type FindType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            t = SearchType(name);
            if (t == null && !s_LoadedReferences)
            {
                s_LoadedReferences = true;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(UsesEngine).ToArray())
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch (Exception) { }
                t = SearchType(name);
            }
            if (t != null) s_Types[name] = t;
            return t;
        }

        static bool UsesEngine(Assembly a)
        {
            return a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine");
        }

        static Type SearchType(string name)
        {
            Type best = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(UsesEngine))
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && (t.Name == name || t.FullName == name)
                        && (best == null || (typeof(Object).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(best))))
                        best = t;
            }
            return best;
        }

        sealed class Reader
        {
            readonly string m_File;
            readonly bool m_Prefab;
            readonly Dictionary<string, GameObject> m_ByPath = new Dictionary<string, GameObject>();
            readonly HashSet<string> m_Described = new HashSet<string>();
            readonly List<GameObject> m_Made = new List<GameObject>();
            /// <summary>Fields a set line named (even to null): these get no placeholder.</summary>
            readonly HashSet<KeyValuePair<object, string>> m_Set = new HashSet<KeyValuePair<object, string>>(new PairEq());
            GameObject m_Root;
            string m_RootName;
            int m_Line;

            internal Reader(string file, bool prefab) { m_File = file; m_Prefab = prefab; }

            internal GameObject Read()
            {
                string[] lines = File.ReadAllLines(m_File);
                var sets = new List<KeyValuePair<int, string>>();
                for (int i = 0; i < lines.Length; i++)
                {
                    m_Line = i + 1;
                    string line = lines[i].Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    try
                    {
                        if (line.StartsWith("obj ")) Obj(line.Substring(4).Trim());
                        else if (line.StartsWith("add ")) Add(line.Substring(4).Trim());
                        else if (line.StartsWith("set ")) sets.Add(new KeyValuePair<int, string>(m_Line, line.Substring(4).Trim()));
                        else throw new FormatException("unknown command");
                    }
                    catch (Exception e) { Error(e); }
                }
                // set lines run after every object exists, so @references may point forward.
                foreach (var s in sets)
                {
                    m_Line = s.Key;
                    try { Set(s.Value); }
                    catch (Exception e) { Error(e); }
                }
                foreach (GameObject go in m_Made.ToArray())
                    foreach (Component c in go.components.ToArray()) Fill(c, 1);
                return m_Root;
            }

            void Error(Exception e)
            {
                Debug.LogError(m_File + ":" + m_Line + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }

            // ---- objects

            void Obj(string rest)
            {
                Match m = Regex.Match(rest, @"^(.+?)((?:\s+(?:inactive|tag=\S+|layer=-?\d+))*)\s*$");
                GameObject go = Create(m.Groups[1].Value.Trim());
                foreach (string opt in m.Groups[2].Value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (opt == "inactive") go.m_Active = false;
                    else if (opt.StartsWith("tag=")) go.tag = opt.Substring(4);
                    else go.layer = int.Parse(opt.Substring(6), CultureInfo.InvariantCulture);
                }
            }

            string Key(string path)
            {
                path = path.Trim('/');
                if (!m_Prefab) return path;
                if (path == "." || path == m_RootName) return "";
                return path.StartsWith(m_RootName + "/") ? path.Substring(m_RootName.Length + 1) : path;
            }

            GameObject Create(string path)
            {
                if (m_Prefab && m_Root == null)
                {
                    m_RootName = path.Trim('/');
                    return m_Root = New(m_RootName, null);
                }
                string key = Key(path);
                if (key == "") return m_Root;
                GameObject go;
                // An object made earlier only as a parent is this one; an object described twice is two objects.
                if (m_ByPath.TryGetValue(key, out go) && m_Described.Add(key)) return go;
                m_Described.Add(key);
                return m_ByPath[key] = MakeAt(key);
            }

            GameObject Ensure(string key)
            {
                if (m_Prefab && key == "") return m_Root;
                GameObject go;
                return m_ByPath.TryGetValue(key, out go) ? go : (m_ByPath[key] = MakeAt(key));
            }

            GameObject MakeAt(string key)
            {
                int slash = key.LastIndexOf('/');
                GameObject parent = slash < 0 ? m_Root : Ensure(key.Substring(0, slash));
                return New(key.Substring(slash + 1), parent);
            }

            GameObject New(string name, GameObject parent)
            {
                var go = new GameObject(name);
                m_Made.Add(go);
                if (parent != null)
                {
                    go.transform.m_Parent = parent.transform;
                    parent.transform.children.Add(go.transform);
                }
                return go;
            }

            GameObject Resolve(string path)
            {
                string key = Key(path);
                if (m_Prefab && key == "") return m_Root;
                GameObject go;
                if (m_ByPath.TryGetValue(key, out go)) return go;
                if (!m_Prefab && key.StartsWith("Prefabs/") && (go = LoadPrefab(key.Substring(8))) != null) return go;
                // A scene may name an object that lives on from an earlier scene (DontDestroyOnLoad).
                if (!m_Prefab && (go = GameObject.Find(path)) != null) return go;
                throw new FormatException("no object " + path);
            }

            static Type ComponentType(string name)
            {
                Type t = FindType(name);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) throw new FormatException("no component type " + name);
                return t;
            }

            void Add(string rest)
            {
                int sp = rest.LastIndexOf(' ');
                if (sp < 0) throw new FormatException("add <Path> <ComponentType>");
                Type t = ComponentType(rest.Substring(sp + 1));
                GameObject go = Resolve(rest.Substring(0, sp).Trim());
                if (t != typeof(Transform)) go.AddComponent(t);
            }

            // ---- set

            void Set(string rest)
            {
                int eq = rest.IndexOf('=');
                if (eq < 0) throw new FormatException("set <Path> <Type>.<member> = <value>");
                string left = rest.Substring(0, eq).Trim(), raw = rest.Substring(eq + 1).Trim();
                int sp = left.LastIndexOf(' ');
                if (sp < 0) throw new FormatException("set <Path> <Type>.<member> = <value>");
                string access = left.Substring(sp + 1);
                GameObject go = Resolve(left.Substring(0, sp).Trim());
                int dot = access.IndexOf('.');
                if (dot < 0) throw new FormatException("no member in " + access);
                string typeName = access.Substring(0, dot);
                // Type#n: the n-th component of that type on the object (0 the first).
                int hash = typeName.IndexOf('#'), nth = hash < 0 ? 0 : int.Parse(typeName.Substring(hash + 1), CultureInfo.InvariantCulture);
                if (hash >= 0) typeName = typeName.Substring(0, hash);
                object target = typeName == "GameObject" ? (object)go
                    : go.components.Where(ComponentType(typeName).IsInstanceOfType).ElementAtOrDefault(nth);
                if (target == null) throw new FormatException(typeName + " is not on " + go.name);

                var steps = new List<string>();
                foreach (Match m in Regex.Matches(access.Substring(dot), @"\.([A-Za-z_][\w]*)|\[(\d+)\]"))
                    steps.Add(m.Groups[1].Success ? m.Groups[1].Value : "[" + m.Groups[2].Value);
                if (steps.Count == 0 || steps[0].StartsWith("[")) throw new FormatException("bad member path " + access);
                m_Set.Add(new KeyValuePair<object, string>(target, steps[0]));
                Put(target, target.GetType(), steps, 0, raw);
            }

            /// <summary>Answers cur with the value at steps[i..] set (a new array when one had to grow; null objects made).</summary>
            object Put(object cur, Type type, List<string> steps, int i, string raw)
            {
                if (i == steps.Count) return Value(raw, type);
                if (cur == null)
                    cur = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Object.New(type);
                string step = steps[i];
                if (step.StartsWith("["))
                {
                    int index = int.Parse(step.Substring(1), CultureInfo.InvariantCulture);
                    var array = cur as Array;
                    if (array != null)
                    {
                        Type et = array.GetType().GetElementType();
                        if (index >= array.Length)
                        {
                            Array grown = Array.CreateInstance(et, index + 1);
                            Array.Copy(array, grown, array.Length);
                            for (int k = array.Length; k < grown.Length; k++) grown.SetValue(Element(et), k);
                            array = grown;
                        }
                        array.SetValue(Put(array.GetValue(index), et, steps, i + 1, raw), index);
                        return array;
                    }
                    var list = cur as IList;
                    if (list == null) throw new FormatException(cur.GetType().Name + " is not a list or array");
                    Type lt = cur.GetType().IsGenericType ? cur.GetType().GetGenericArguments()[0] : typeof(object);
                    while (list.Count <= index) list.Add(Element(lt));
                    list[index] = Put(list[index], lt, steps, i + 1, raw);
                    return list;
                }
                for (Type t = cur.GetType(); t != null; t = t.BaseType)
                {
                    const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    FieldInfo f = t.GetField(step, any);
                    if (f != null) { f.SetValue(cur, Put(f.GetValue(cur), f.FieldType, steps, i + 1, raw)); return cur; }
                    PropertyInfo p = t.GetProperty(step, any);
                    if (p != null)
                    {
                        object v = Put(i + 1 < steps.Count ? p.GetValue(cur, null) : null, p.PropertyType, steps, i + 1, raw);
                        if (p.CanWrite) p.SetValue(cur, v, null);
                        else if (i + 1 == steps.Count) throw new FormatException(step + " cannot be set");
                        return cur;
                    }
                }
                throw new FormatException(cur.GetType().Name + " has no member " + step);
            }

            object Value(string raw, Type type)
            {
                if (raw == "null") return null;
                if (raw.StartsWith("@")) return Reference(raw.Substring(1), type);
                if (raw.StartsWith("\"")) return Unquote(raw);
                Type under = Nullable.GetUnderlyingType(type) ?? type;
                if (under.IsEnum)
                {
                    long n;
                    return long.TryParse(raw, out n) ? Enum.ToObject(under, n) : Enum.Parse(under, raw.Replace('|', ','));
                }
                if (under == typeof(string)) return raw;
                if (under == typeof(object))
                {
                    int i; double d; bool b;
                    if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                    if (double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (float)d;
                    if (bool.TryParse(raw, out b)) return b;
                    return raw;
                }
                if (under == typeof(bool)) return bool.Parse(raw);
                try { return Convert.ChangeType(raw, under, CultureInfo.InvariantCulture); }
                catch (FormatException) { return Convert.ChangeType(double.Parse(raw, CultureInfo.InvariantCulture), under, CultureInfo.InvariantCulture); }
            }

            static string Unquote(string raw)
            {
                var sb = new StringBuilder();
                for (int i = 1; i < raw.Length; i++)
                {
                    char ch = raw[i];
                    if (ch == '"') break;
                    if (ch == '\\' && i + 1 < raw.Length)
                    {
                        ch = raw[++i];
                        if (ch == 'n') ch = '\n';
                        else if (ch == 't') ch = '\t';
                    }
                    sb.Append(ch);
                }
                return sb.ToString();
            }

            /// <summary>@Path (the object, or its component of the field's type) or @Path:Type[#n] (that component).</summary>
            object Reference(string text, Type type)
            {
                string path = text, typeName = null;
                int colon = text.LastIndexOf(':');
                if (colon > 0 && text.IndexOf('/', colon) < 0) { path = text.Substring(0, colon); typeName = text.Substring(colon + 1).Trim(); }
                GameObject go = Resolve(path.Trim());
                Object obj = go;
                if (typeName != null)
                {
                    // Type#n: the n-th component of that type, as in a set line.
                    int hash = typeName.IndexOf('#'), nth = hash < 0 ? 0 : int.Parse(typeName.Substring(hash + 1), CultureInfo.InvariantCulture);
                    obj = go.components.Where(ComponentType(hash < 0 ? typeName : typeName.Substring(0, hash)).IsInstanceOfType).ElementAtOrDefault(nth);
                    if (obj == null) throw new FormatException(typeName + " is not on " + path);
                }
                if (type.IsInstanceOfType(obj)) return obj;
                if (typeof(Component).IsAssignableFrom(type))
                {
                    Component c = go.GetComponent(type);
                    if (c == null) throw new FormatException(type.Name + " is not on " + path);
                    return c;
                }
                if (type == typeof(GameObject)) return go;
                throw new FormatException("@" + text + " does not fit " + type.Name);
            }

            // ---- what the file left empty

            /// <summary>
            /// Unity's loading rules for a component's serialized fields the file left null: strings "", arrays and
            /// lists empty, [Serializable] objects made; GameObject/Component/asset references get a blank placeholder
            /// (a new inactive object named after the field, kept in the owner's Transform.placeholders: not a child the
            /// code counts, finds or messages) while depth is at most 2.
            /// </summary>
            void Fill(Component c, int depth)
            {
                if (c.GetType().Assembly == typeof(Object).Assembly) return;
                foreach (FieldInfo f in Object.InstanceFields(c.GetType()))
                {
                    if (!Object.IsSerialized(f) || f.GetValue(c) != null || m_Set.Contains(new KeyValuePair<object, string>(c, f.Name))) continue;
                    Type t = f.FieldType;
                    object v = Blank(t);
                    // Unity leaves an unassigned GameObject, Component or asset field null after
                    // loading. This stub puts a placeholder there, but only at depth 2 or less, so
                    // placeholders made for placeholders stop after two levels.
                    if (v == null && typeof(Object).IsAssignableFrom(t) && depth <= 2) v = Placeholder(t, f.Name, c.gameObject, depth);
                    if (v != null) f.SetValue(c, v);
                }
            }

            /// <summary>A new list or array slot, as Unity would load it: a value, "", a made [Serializable] object, or null.</summary>
            static object Element(Type t)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : Blank(t);
            }

            static object Blank(Type t)
            {
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
                if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                    && (t.Namespace == null || !t.Namespace.StartsWith("System")))
                    return Object.New(t);
                return null;
            }

            object Placeholder(Type t, string name, GameObject owner, int depth)
            {
                if (t.IsAbstract || t.IsInterface || t == typeof(Object)) return null;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    GameObject go = New(name, null);
                    go.transform.m_Parent = owner.transform;
                    owner.transform.placeholders.Add(go.transform);
                    go.m_Active = false;
                    if (t == typeof(GameObject)) return go;
                    if (t == typeof(Transform)) return go.transform;
                    Component pc = go.AddComponent(t);
                    Fill(pc, depth + 1);
                    return pc;
                }
                try
                {
                    var asset = (Object)Activator.CreateInstance(t, true);
                    asset.name = name;
                    return asset;
                }
                catch (MissingMethodException) { return null; }
            }
        }

        sealed class PairEq : IEqualityComparer<KeyValuePair<object, string>>
        {
            public bool Equals(KeyValuePair<object, string> a, KeyValuePair<object, string> b) { return ReferenceEquals(a.Key, b.Key) && a.Value == b.Value; }
            public int GetHashCode(KeyValuePair<object, string> p) { return RefEq.Instance.GetHashCode(p.Key) ^ p.Value.GetHashCode(); }
        }
    }
}
