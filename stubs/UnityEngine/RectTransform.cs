// Stands in for Unity's UnityEngine.RectTransform: anchors, pivot and size inside the parent's rect.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal float m_Z;

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        // The rect the anchors refer to: the parent's rect, or the screen for a root.
        private Rect _ParentRect
        {
            get
            {
                RectTransform p = m_Parent as RectTransform;
                return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        private Vector2 _AnchorReference
        {
            get
            {
                Rect pr = _ParentRect;
                Vector2 a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return pr.position + Vector2.Scale(pr.size, a);
            }
        }

        // A root with a Canvas is a screen-space canvas: it covers the screen, and its space is in screen pixels.
        private bool _IsCanvasRoot { get { return m_Parent == null && m_GameObject != null && m_GameObject._Find(typeof(Canvas)) != null; } }

        public override Vector3 localPosition
        {
            get
            {
                if (_IsCanvasRoot)
                {
                    return new Vector3(m_Pivot.x * Screen.width, m_Pivot.y * Screen.height, m_Z);
                }
                Vector2 p = _AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_Z);
            }
            set
            {
                if (_IsCanvasRoot)
                {
                    m_Z = value.z;
                    return;
                }
                m_AnchoredPosition = new Vector2(value.x, value.y) - _AnchorReference;
                m_Z = value.z;
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = _IsCanvasRoot ? new Vector2(Screen.width, Screen.height) : Vector2.Scale(_ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
            }
        }

        /// <summary>
        /// An array shorter than four throws here; Unity logs an error and returns without filling
        /// it.
        /// </summary>
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++)
            {
                corners[i] = TransformPoint(corners[i]);
            }
        }
    }
}
