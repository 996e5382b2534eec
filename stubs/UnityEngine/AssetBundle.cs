// Engine stand-in (Unity 4 UnityEngine): AssetBundle read from a zip archive whose entries are the assets, by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// A bundle file is a zip archive; each entry is one asset named by its file name without
    /// extension (text → TextAsset, png/jpg → Texture2D, wav/mp3/ogg → AudioClip, .anim → AnimationClip,
    /// others → GameObject from the prefab description of that name). A file that is not a zip is an
    /// empty bundle. A name the bundle lacks gives a blank placeholder of the asked type.
    /// </summary>
    public class AssetBundle : Object
    {
        class Entry { public string name, ext; public byte[] data; }

        readonly List<Entry> m_Entries = new List<Entry>();
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        bool m_Unloaded;

        internal static AssetBundle FromBytes(string name, byte[] data)
        {
            var bundle = new AssetBundle { name = name };
            if (data != null && data.Length >= 4 && data[0] == 'P' && data[1] == 'K')
            {
                try
                {
                    using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                        foreach (ZipArchiveEntry e in zip.Entries)
                        {
                            if (e.FullName.EndsWith("/")) continue;
                            var ms = new MemoryStream();
                            using (Stream s = e.Open()) s.CopyTo(ms);
                            bundle.m_Entries.Add(new Entry
                            {
                                name = Path.GetFileNameWithoutExtension(e.Name),
                                ext = Path.GetExtension(e.Name),
                                data = ms.ToArray()
                            });
                        }
                }
                catch (InvalidDataException)
                {
                    bundle.m_Entries.Clear();
                }
            }
            return bundle;
        }

        Entry FindEntry(string name)
        {
            foreach (var e in m_Entries) if (string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        Object LoadAsset(string name, Type type, Entry entry)
        {
            if (m_Unloaded) return null;
            if (type == null) type = entry != null ? AssetFactory.TypeOf(entry.ext) : typeof(GameObject);
            string key = type.FullName + "|" + name.ToLowerInvariant();
            Object o;
            if (m_Loaded.TryGetValue(key, out o) && o != null) return o;
            o = AssetFactory.Make(name, entry == null ? null : entry.ext, entry == null ? null : entry.data, type);
            if (o != null) m_Loaded[key] = o;
            return o;
        }

        /// <summary>The first entry; for an empty bundle, the prefab named like the bundle.</summary>
        public Object mainAsset
        {
            get { return m_Entries.Count > 0 ? LoadAsset(m_Entries[0].name, null, m_Entries[0]) : LoadAsset(name, null, null); }
        }

        public Object Load(string name) { return LoadAsset(name, null, FindEntry(name)); }
        public Object Load(string name, Type type) { return LoadAsset(name, type, FindEntry(name)); }

        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(Load(name, type)); }

        public Object[] LoadAll()
        {
            var all = new List<Object>();
            foreach (var e in m_Entries)
            {
                Object o = LoadAsset(e.name, null, e);
                if (o != null) all.Add(o);
            }
            return all.ToArray();
        }

        /// <summary>Frees the bundle; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in m_Loaded.Values) o.destroyed = true; // the bundle's own assets may go, unlike other assets
            m_Loaded.Clear();
            m_Entries.Clear();
            m_Unloaded = true;
        }
    }

    /// <summary>Loads finish at once, so the request is done when it is made.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; isDone = true; progress = 1f; }
        public Object asset { get; private set; }
    }
}
