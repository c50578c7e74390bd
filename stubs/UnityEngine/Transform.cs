// Stand-in for UnityEngine's Transform (Unity is not rebuilt): the hierarchy (parent, ordered children, Find by path) and local/world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_pParent;
        internal List<Transform> m_listChild = new List<Transform>();
        internal Vector3 m_vLocalPosition = Vector3.zero;
        internal Quaternion m_qLocalRotation = Quaternion.identity;
        internal Vector3 m_vLocalScale = Vector3.one;

        internal Transform() { }

        #region Hierarchy
        public Transform parent
        {
            get { return m_pParent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_pParent) return;
            for (Transform t = p; t != null; t = t.m_pParent)
                if (t == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            Vector3 vPos = position, vScale = lossyScale;
            Quaternion qRot = rotation;
            if (m_pParent != null) m_pParent.m_listChild.Remove(this);
            else Engine.RemoveRoot(m_pGameObject);
            m_pParent = p;
            if (p != null) p.m_listChild.Add(this);
            else Engine.AddRoot(m_pGameObject);
            if (worldPositionStays)
            {
                position = vPos;
                rotation = qRot;
                Vector3 vParent = p != null ? p.lossyScale : Vector3.one;
                m_vLocalScale = new Vector3(Div(vScale.x, vParent.x), Div(vScale.y, vParent.y), Div(vScale.z, vParent.z));
            }
            GameObject.RefreshTree(m_pGameObject);
        }

        public Transform root { get { Transform t = this; while (t.m_pParent != null) t = t.m_pParent; return t; } }
        public int childCount { get { return m_listChild.Count; } }
        public Transform GetChild(int index) { return m_listChild[index]; }

        // "a/b/c": each part a direct child by name, inactive ones included
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (Transform child in t.m_listChild)
                {
                    if (child.name == part) { found = child; break; }
                }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
        #endregion

        #region Local and world
        public Vector3 localPosition { get { return m_vLocalPosition; } set { m_vLocalPosition = value; } }
        public Quaternion localRotation { get { return m_qLocalRotation; } set { m_qLocalRotation = value; } }
        public Vector3 localScale { get { return m_vLocalScale; } set { m_vLocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_qLocalRotation.eulerAngles; } set { m_qLocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_pParent == null ? m_vLocalPosition : m_pParent.TransformPoint(m_vLocalPosition); }
            set { m_vLocalPosition = m_pParent == null ? value : m_pParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_pParent == null ? m_qLocalRotation : m_pParent.rotation * m_qLocalRotation; }
            set { m_qLocalRotation = m_pParent == null ? value : Quaternion.Inverse(m_pParent.rotation) * value; }
        }

        /// <summary>
        /// This is the plain product of the local scales and ignores rotation; Unity derives
        /// lossyScale from the world matrix, so under a rotated, unevenly scaled parent the two
        /// differ, and so does the scale SetParent keeps.
        /// </summary>
        public Vector3 lossyScale { get { return m_pParent == null ? m_vLocalScale : Vector3.Scale(m_pParent.lossyScale, m_vLocalScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_vLocalPosition + m_qLocalRotation * Vector3.Scale(m_vLocalScale, p);
            return m_pParent == null ? v : m_pParent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_pParent == null ? p : m_pParent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_qLocalRotation) * (v - m_vLocalPosition);
            return new Vector3(Div(v.x, m_vLocalScale.x), Div(v.y, m_vLocalScale.y), Div(v.z, m_vLocalScale.z));
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { m_qLocalRotation = m_qLocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(Vector3 axis, float angle) { m_qLocalRotation = m_qLocalRotation * Quaternion.AngleAxis(angle, axis); }
        #endregion
    }
}
