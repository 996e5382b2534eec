// Engine stand-in (Unity 4 UnityEngine): Transform — the parent/child tree and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parent/child tree as plain lists and stores only local position, rotation and
    /// scale. Every world value is worked out on each read by walking up the parent chain, and the
    /// world setters convert back through the parent's inverse. Reparenting moves the object
    /// between its parents' lists and tells Host when its active-in-hierarchy state flips, unless
    /// the object is an asset.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>The scene loader's blank stand-ins for unset fields: they go with this object (destroyed, copied), but no
        /// child count, Find, enumeration or broadcast sees them.</summary>
        internal readonly List<Transform> placeholders = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        /// <summary>Setting the parent keeps the world position, rotation and scale, as in Unity.</summary>
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                if (ReferenceEquals(value, m_Parent)) return;
                for (Transform a = value; a != null; a = a.m_Parent)
                    if (ReferenceEquals(a, this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant"); return; }
                GameObject go = m_GameObject;
                bool wasActive = go.activeInHierarchy;
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (m_Parent != null && !m_Parent.children.Remove(this)) m_Parent.placeholders.Remove(this);
                m_Parent = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
                m_LocalScale = value == null ? s : Div(s, value.lossyScale);
                bool nowActive = go.activeInHierarchy;
                if (wasActive != nowActive && !go.isAsset) Host.ActiveChanged(go, nowActive);
            }
        }

        public int childCount { get { return children.Count; } }
        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>The child at a relative path ("a/b"), active or not.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children) if (c.m_GameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>Scale in the world, ignoring the skew a rotated parent can give (Unity's approximation too).</summary>
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? v : m_Parent.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition), m_LocalScale);
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        /// <summary>Turns by Euler angles about the local axes.</summary>
        public void Rotate(Vector3 eulerAngles) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles); }
        /// <summary>Turns about a world axis through a world point, by degrees.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            Vector3 p = position;
            position = point + q * (p - point);
            rotation = q * rotation;
        }
        /// <summary>Unity 4: turns about a local axis, by radians.</summary>
        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
