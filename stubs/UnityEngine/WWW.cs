// Engine stand-in (Unity 4 UnityEngine): WWW fetching http(s) through HttpWebRequest and files from disk, on a background thread.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// http:// and https:// go through HttpWebRequest (Mono takes the http_proxy setting from the
    /// environment); file:// URLs and plain paths are read from disk; jar:file://&lt;apk&gt;!/assets/&lt;x&gt;
    /// reads entry assets/&lt;x&gt; of that zip or, when the path is a folder (dataPath here), its StreamingAssets/&lt;x&gt;.
    /// A coroutine that yields it waits until isDone.
    /// </summary>
    public class WWW : IDisposable
    {
        readonly string m_Url;
        volatile bool m_Done;
        volatile float m_Progress;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        AssetBundle m_Bundle;
        AudioClip m_Clip;

        public WWW(string url)
        {
            m_Url = url;
            var worker = new Thread(Fetch) { IsBackground = true, Name = "WWW " + url };
            worker.Start();
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        /// <summary>null on success, else the HTTP status ("404 Not Found") or the failure's message.</summary>
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return TextAsset.TextOf(bytes); } }

        string AssetName
        {
            get
            {
                string path = m_Url;
                int q = path.IndexOfAny(new[] { '?', '#' });
                if (q >= 0) path = path.Substring(0, q);
                path = path.Replace('\\', '/').TrimEnd('/');
                return Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOf('/') + 1));
            }
        }

        /// <summary>A new texture each time, sized from the image header.</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2) { name = AssetName };
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public AudioClip audioClip
        {
            get { return m_Clip ?? (m_Done && m_Error == null ? m_Clip = AudioClip.FromFile(AssetName, m_Bytes) : null); }
        }

        public AssetBundle assetBundle
        {
            get { return m_Bundle ?? (m_Done && m_Error == null ? m_Bundle = AssetBundle.FromBytes(AssetName, m_Bytes) : null); }
        }

        public void Dispose() { m_Bytes = new byte[0]; }

        void Fetch()
        {
            try
            {
                string lower = m_Url.ToLowerInvariant();
                if (lower.StartsWith("http://") || lower.StartsWith("https://")) FetchHttp();
                else m_Bytes = ReadLocal(m_Url);
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                m_Bytes = new byte[0];
            }
            m_Done = true;
        }

        void FetchHttp()
        {
            var request = (HttpWebRequest)WebRequest.Create(m_Url);
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null) throw;
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            {
                byte[] body = ReadAll(response.GetResponseStream(), response.ContentLength);
                int status = (int)response.StatusCode;
                if (status >= 400)
                {
                    m_Error = status + " " + response.StatusDescription;
                    body = new byte[0];
                }
                m_Bytes = body;
            }
        }

        byte[] ReadAll(Stream s, long length)
        {
            var ms = new MemoryStream();
            var buf = new byte[16384];
            int n;
            while ((n = s.Read(buf, 0, buf.Length)) > 0)
            {
                ms.Write(buf, 0, n);
                if (length > 0) m_Progress = Math.Min(0.99f, (float)ms.Length / length);
            }
            return ms.ToArray();
        }

        static byte[] ReadLocal(string url)
        {
            string path = url;
            if (path.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(4);
                int bang = path.IndexOf('!');
                string archive = FilePath(path.Substring(0, bang));
                string entry = path.Substring(bang + 1).TrimStart('/');
                if (Directory.Exists(archive))
                {
                    // No apk here: its assets/ folder is the StreamingAssets folder under dataPath.
                    string rest = entry.StartsWith("assets/") ? entry.Substring("assets/".Length) : entry;
                    return File.ReadAllBytes(Path.Combine(Path.Combine(archive, "StreamingAssets"), rest));
                }
                using (var zip = new ZipArchive(File.OpenRead(archive), ZipArchiveMode.Read))
                {
                    ZipArchiveEntry e = zip.GetEntry(entry);
                    if (e == null) throw new FileNotFoundException("Couldn't open file " + entry + " in " + archive);
                    var ms = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            path = FilePath(path);
            if (!File.Exists(path)) throw new FileNotFoundException("Couldn't open file " + path);
            return File.ReadAllBytes(path);
        }

        // "file:///x", "file:////x" (file:/// + an absolute path) and a plain path all name /x.
        static string FilePath(string url)
        {
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return url;
            string p = url.Substring(5);
            if (p.StartsWith("/")) p = "/" + p.TrimStart('/');
            return p;
        }
    }
}
