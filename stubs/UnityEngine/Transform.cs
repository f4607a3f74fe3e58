// Stand-in for Unity's Transform and RectTransform: hierarchy, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentInternal;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalRotation = t.m_LocalRotation;
            m_LocalScale = t.m_LocalScale;
            parentInternal = t.parentInternal;
            children = t.children;
            foreach (Transform c in children) c.parentInternal = this;
            if (parentInternal != null) parentInternal.children[parentInternal.children.IndexOf(t)] = this;
        }

        static Quaternion Fix(Quaternion q) => q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0 ? Quaternion.identity : q;

        /// <summary>
        /// Unlike Unity, this stub has no public localRotation or localScale. Local rotation
        /// changes only through rotation, eulerAngles, Rotate and CopyFrom. Local scale changes
        /// only through SetParent and CopyFrom.
        /// </summary>
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Vector3 position
        {
            get => parentInternal == null ? m_LocalPosition : parentInternal.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentInternal == null ? m_LocalRotation : parentInternal.rotation * m_LocalRotation;
            set => m_LocalRotation = parentInternal == null ? Fix(value) : Quaternion.Inverse(parentInternal.rotation) * Fix(value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentInternal == null ? m_LocalScale : Vector3.Scale(parentInternal.lossyScale, m_LocalScale);


        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return parentInternal == null ? local : parentInternal.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentInternal == null ? p : parentInternal.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => parentInternal; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        internal bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentInternal) if (t == p) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.RefreshTree(gameObject);
        }

        internal void SetParentRaw(Transform p)
        {
            parentInternal?.children.Remove(this);
            parentInternal = p;
            p?.children.Add(this);
        }

        // Both move and turn in the object's own space.
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        public void Rotate(Vector3 euler) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(euler);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude < 1e-10f) return;
            rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This stub keeps only sizeDelta, as a plain field. Unity's RectTransform also has
        /// anchors, a pivot and anchoredPosition.
        /// </summary>
        public Vector2 sizeDelta = new Vector2(100, 100);
    }
}
