// Stands in for Unity's UnityEngine.Transform: the parent/child hierarchy and local/world placement.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is null && m_Parent is null || ReferenceEquals(p, m_Parent))
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = m_GameObject.activeInHierarchy;
            _Attach(p, -1);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                m_LocalScale = new Vector3(_Div(scale.x, ps.x), _Div(scale.y, ps.y), _Div(scale.z, ps.z));
            }
            bool now = m_GameObject.activeInHierarchy;
            if (!was && now)
            {
                Lifecycle.Activate(m_GameObject);
            }
            else if (was && !now)
            {
                Lifecycle.Deactivate(m_GameObject);
            }
        }

        internal void _Attach(Transform p, int index)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if (p != null)
            {
                if (index < 0 || index > p.m_Children.Count)
                {
                    p.m_Children.Add(this);
                }
                else
                {
                    p.m_Children.Insert(index, this);
                }
            }
        }

        /// <summary>
        /// Under a blank object, blank children named Child0, Child1 and so on are made until the
        /// index exists, so index 2 with no children makes Child0 to Child2; Unity throws for an
        /// index out of range, as this does for other objects.
        /// </summary>
        public Transform GetChild(int index)
        {
            while (index >= m_Children.Count && index >= 0 && m_GameObject.m_IsBlank)
            {
                Lifecycle.MakeBlank("Child" + m_Children.Count, null, m_GameObject.m_BlankDepth + 1, false, this);
            }
            return m_Children[index];
        }

        /// <summary>
        /// Under a blank object, a name with no matching child makes a new blank child of that
        /// name, so the lookup does not fail there; Unity returns null for a path that is not
        /// found, as this does under other objects.
        /// </summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null && t.m_GameObject.m_IsBlank)
                {
                    next = Lifecycle.MakeBlank(part, null, t.m_GameObject.m_BlankDepth + 1, false, t).transform;
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(Math.Max(0, Math.Min(index, m_Parent.m_Children.Count)), this);
            }
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        // ---- placement ----

        public virtual Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - localPosition;
            q = Quaternion.Inverse(m_LocalRotation) * q;
            return new Vector3(_Div(q.x, m_LocalScale.x), _Div(q.y, m_LocalScale.y), _Div(q.z, m_LocalScale.z));
        }

        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 local = m_LocalRotation * Vector3.Scale(m_LocalScale, v);
            return m_Parent == null ? local : m_Parent.TransformVector(local);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 q = Quaternion.Inverse(m_LocalRotation) * (m_Parent == null ? v : m_Parent.InverseTransformVector(v));
            return new Vector3(_Div(q.x, m_LocalScale.x), _Div(q.y, m_LocalScale.y), _Div(q.z, m_LocalScale.z));
        }


        private static float _Div(float a, float b) { return b == 0f ? 0f : a / b; }

        // Gives the object a RectTransform in place of its Transform, keeping place, parent and children.
        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform)
            {
                return (RectTransform)old;
            }
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            int index = old.GetSiblingIndex();
            Transform p = old.m_Parent;
            old._Attach(null, -1);
            rt._Attach(p, index);
            foreach (Transform c in old.m_Children)
            {
                c.m_Parent = rt;
                rt.m_Children.Add(c);
            }
            old.m_Children.Clear();
            go.m_Components[0] = rt;
            rt.m_Z = old.m_LocalPosition.z;
            rt.m_Awoken = old.m_Awoken;
            old.m_Destroyed = true;
            return rt;
        }
    }
}
