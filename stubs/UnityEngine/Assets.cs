// Engine stand-in (Unity 4 UnityEngine): asset types TextAsset, Texture, Texture2D, RenderTexture, Material, Mesh, CombineInstance.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes ?? new byte[0]; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return TextOf(m_Bytes); } }
        public override string ToString() { return text; }

        /// <summary>UTF-8 (or the encoding its byte-order mark names), without the mark.</summary>
        internal static string TextOf(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return "";
            using (var r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return r.ReadToEnd();
        }
    }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        byte[] m_Encoded;

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        internal Texture2D() : this(2, 2) { }

        Color[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
                return m_Pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            // Unity clamps coordinates to the edge.
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return Pixels[y * m_Width + x];
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length < m_Width * m_Height) throw new ArgumentException("SetPixels: array is smaller than the texture");
            Array.Copy(colors, Pixels, m_Width * m_Height);
            m_Encoded = null;
        }

        /// <summary>
        /// Does nothing here, whereas Unity uploads the changed pixels to the graphics card;
        /// GetPixels already sees what SetPixels wrote.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// Takes the size from a PNG or JPEG header and keeps the file bytes; pixels are not decoded
        /// (they stay blank). Returns false, leaving the texture as it was, for data that is neither.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            m_Width = w; m_Height = h;
            m_Pixels = null;
            m_Encoded = data;
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            // PNG: signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker.
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    if (m == 0xFF) { i++; continue; }
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        /// <summary>
        /// Create always reports success and Release frees nothing, since no texture memory exists
        /// here; Unity allocates and frees it on the graphics card.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        /// <summary>A blank material (no shader source) has the properties that were set on it.</summary>
        public bool HasProperty(string propertyName)
        {
            return textures.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || colors.ContainsKey(propertyName);
        }
        /// <summary>
        /// Always true here, with nothing drawn; in Unity a false result means the pass could not
        /// be set up and nothing should be rendered.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int m_SubMeshCount = 1;
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value ?? new Vector3[0]; } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public int subMeshCount { get { return m_SubMeshCount; } set { m_SubMeshCount = value; } }

        /// <summary>Joins the vertices; keeps one sub-mesh per instance unless they are merged.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // useMatrices is ignored and no triangles are kept: only vertex positions are joined
            // as they stand, whereas Unity joins triangles too and, with useMatrices, moves each
            // mesh by its instance's matrix.
            var verts = new List<Vector3>();
            foreach (var c in combine)
                if (c.mesh != null) verts.AddRange(c.mesh.m_Vertices);
            m_Vertices = verts.ToArray();
            m_SubMeshCount = mergeSubMeshes ? 1 : Math.Max(1, combine.Length);
        }
    }

    public struct CombineInstance
    {
        /// <summary>
        /// Unlike Unity's CombineInstance, this has no transform matrix, so combined meshes can't
        /// be placed.
        /// </summary>
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }
}
