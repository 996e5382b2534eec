// Engine stand-in (Unity 4 UnityEngine): renderers, particle system, colliders and GL immediate mode.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
        public Material[] materials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        /// <summary>Missing art: a renderer without a material gets a blank one.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null)
                    sharedMaterial = new Material { name = (gameObject != null ? gameObject.name : "") + " (Instance)" };
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        Transform[] m_Bones = new Transform[0];
        public Transform[] bones { get { return m_Bones; } set { m_Bones = value ?? new Transform[0]; } }
        public bool updateWhenOffscreen { get; set; }
    }

    /// <summary>
    /// Plays from when it is made; a looping system plays until stopped, otherwise it ends one
    /// duration after it started (or after loop was turned off).
    /// </summary>
    public class ParticleSystem : Component
    {
        bool m_Loop = true, m_Stopped;
        float m_CycleStart = Time.time;

        public float duration = 5f;
        public bool loop
        {
            get { return m_Loop; }
            set
            {
                // The cycle running now still finishes.
                if (m_Loop && !value) m_CycleStart = Time.time - ((Time.time - m_CycleStart) % duration);
                m_Loop = value;
            }
        }
        public bool isPlaying { get { return !m_Stopped && (m_Loop || Time.time < m_CycleStart + duration); } }
        public void Play() { m_Stopped = false; m_CycleStart = Time.time; }
        public void Stop() { m_Stopped = true; }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        /// <summary>World-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        Vector3 m_Size = Vector3.one;
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored: the box is taken axis-aligned at its world centre and scale.
                Vector3 s = Vector3.Scale(m_Size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    /// <summary>Nothing is drawn: immediate-mode calls are accepted and dropped.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
