// Stand-in for the Unity engine: Transform, the position/rotation/scale hierarchy of the scene graph.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This multiplies parent and child scales component by component and ignores rotation. For
        /// a rotated child of a non-uniformly scaled parent the result can differ from Unity's
        /// lossyScale, which is derived from the world matrix.
        /// </summary>
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_localRotation) * (v - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        // ---- hierarchy ----
        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

        // Unity's `parent =` keeps the world position, rotation and scale; activation follows the new parent.
        internal void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself."); return; }
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (was != now && !gameObject.m_isAsset)
            {
                if (now) gameObject.ActivateTree(); else gameObject.DeactivateTree();
            }
        }
        internal void Detach() { if (m_parent != null) m_parent.m_children.Remove(this); m_parent = null; }

        // Child path ("A/B"), inactive children included.
        public Transform FindChild(string name) { return FindPath(name, false); }
        public Transform Find(string name) { return FindPath(name, false); }

        internal Transform FindPath(string path, bool activeOnly)
        {
            string[] parts = path.Split('/');
            return FindPath(parts, 0, activeOnly);
        }
        Transform FindPath(string[] parts, int i, bool activeOnly)
        {
            if (i == parts.Length) return !activeOnly || gameObject.activeInHierarchy ? this : null;
            foreach (Transform c in m_children)
            {
                if (c.m_destroyed || c.name != parts[i]) continue;
                Transform r = c.FindPath(parts, i + 1, activeOnly);
                if (r != null) return r;
            }
            return null;
        }
    }
}
