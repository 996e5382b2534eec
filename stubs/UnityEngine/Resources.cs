// Engine stand-in (Unity 4 UnityEngine): Resources read from $GAME_DATA/data/Resources, and the asset maker shared with AssetBundle and WWW.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        /// <summary>The asset at path (no extension), of whatever type its file has; a GameObject when there is no file.</summary>
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>
        /// The asset at path as the given type, read from Resources/&lt;path&gt;.&lt;ext&gt;. A missing
        /// TextAsset is null; other missing art is a blank placeholder named after the asset.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            Object cached;
            if (s_Loaded.TryGetValue(key, out cached) && cached != null) return cached;

            string file = FindFile(path);
            string name = Path.GetFileName(path);
            Object asset = AssetFactory.Make(name, file == null ? null : Path.GetExtension(file),
                                             file == null ? null : File.ReadAllBytes(file), systemTypeInstance);
            if (asset != null) s_Loaded[key] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == stem) return f;
            return null;
        }

        /// <summary>Assets here are plain objects the garbage collector frees; a loaded path keeps answering the same object, as in Unity.</summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Turns a named asset (file bytes, or none when the art is missing) into the object asked for.</summary>
    internal static class AssetFactory
    {
        static readonly string[] TextExts = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] ImageExts = { ".png", ".jpg", ".jpeg" };
        static readonly string[] SoundExts = { ".wav", ".mp3", ".ogg" };

        static bool Is(string ext, string[] list) { return ext != null && Array.IndexOf(list, ext.ToLowerInvariant()) >= 0; }

        /// <summary>The type a file stands for when the caller names none: by its extension, else a prefab.</summary>
        internal static Type TypeOf(string ext)
        {
            if (Is(ext, TextExts)) return typeof(TextAsset);
            if (Is(ext, ImageExts)) return typeof(Texture2D);
            if (Is(ext, SoundExts)) return typeof(AudioClip);
            if (ext != null && ext.ToLowerInvariant() == ".anim") return typeof(AnimationClip);
            if (ext != null && ext.ToLowerInvariant() == ".mat") return typeof(Material);
            return typeof(GameObject);
        }

        internal static Object Make(string name, string ext, byte[] data, Type type)
        {
            if (type == null || type == typeof(Object)) type = data != null ? TypeOf(ext) : typeof(GameObject);

            if (type == typeof(TextAsset))
                return data == null ? null : new TextAsset(name, data);
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                var tex = new Texture2D(2, 2) { name = name };
                if (data != null) tex.LoadImage(data);
                return tex;
            }
            if (type == typeof(AudioClip))
                return AudioClip.FromFile(name, data);
            if (type == typeof(GameObject))
                return Prefab(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A component asset (an atlas, a font...) lives on its prefab's root object.
                GameObject go = Prefab(name);
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        static GameObject Prefab(string name)
        {
            return SceneLoader.LoadPrefab(name) ?? SceneLoader.Placeholder(name);
        }
    }
}
