// Stand-in for Unity's Transform and RectTransform (UnityEngine): plain hierarchy, TRS maths and rect layout for running the game off-engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_pos;
        internal Quaternion m_rot = Quaternion.identity;
        internal Vector3 m_scale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get => m_pos; set => m_pos = value; }

        public Quaternion localRotation { get => m_rot; set => m_rot = value; }

        public Vector3 localScale { get => m_scale; set => m_scale = value; }

        public Vector3 position
        {
            get => m_parent is null ? m_pos : m_parent.TransformPoint(m_pos);
            set => m_pos = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent is null ? m_rot : m_parent.rotation * m_rot;
            set => m_rot = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        /// <summary>
        /// This multiplies local scales axis by axis and ignores rotation, so it matches Unity only
        /// while no transform is rotated under a non-uniformly scaled ancestor. Unity derives
        /// lossyScale from the full world matrix.
        /// </summary>
        public Vector3 lossyScale => m_parent is null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value, Vector3.up);
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point)
        {
            for (var t = this; t is not null; t = t.m_parent)
            {
                point = t.m_rot * Vector3.Scale(t.m_scale, point) + t.m_pos;
            }
            return point;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_parent is not null)
            {
                point = m_parent.InverseTransformPoint(point);
            }
            point = Quaternion.Inverse(m_rot) * (point - m_pos);
            return new Vector3(Div(point.x, m_scale.x), Div(point.y, m_scale.y), Div(point.z, m_scale.z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent { get => m_parent; set => SetParent(value, true); }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_parent is not null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent))
            {
                return;
            }
            for (var t = p; t is not null; t = t.m_parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of its own descendant.");
                    return;
                }
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            Link(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_scale = p is null ? ws : new Vector3(Div(ws.x, p.lossyScale.x), Div(ws.y, p.lossyScale.y), Div(ws.z, p.lossyScale.z));
            }
            Engine.Refresh(m_go);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children)
                {
                    if (c.m_go.name == part && !c.destroyed)
                    {
                        found = c;
                        break;
                    }
                }
                if (found is null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }

        // Re-links without keeping world values or sending messages (cloning, replacing).
        internal void Link(Transform p)
        {
            if (m_parent is not null)
            {
                m_parent.children.Remove(this);
            }
            m_parent = p;
            if (p is not null)
            {
                p.children.Add(this);
            }
        }

        internal virtual void CopyFrom(Transform s)
        {
            m_pos = s.m_pos;
            m_rot = s.m_rot;
            m_scale = s.m_scale;
        }

        // AddComponent<RectTransform>: the new transform takes this one's place, parent and children.
        internal void ReplaceBy(Transform t)
        {
            t.CopyFrom(this);
            t.m_parent = m_parent;
            if (m_parent is not null)
            {
                m_parent.children[m_parent.children.IndexOf(this)] = t;
            }
            foreach (var c in children)
            {
                c.m_parent = t;
                t.children.Add(c);
            }
            children.Clear();
            m_parent = null;
            t.m_go = m_go;
            m_go.components[m_go.components.IndexOf(this)] = t;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_sizeDelta = new Vector2(100f, 100f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Rect rect
        {
            get
            {
                var p = ParentRect;
                float w = m_sizeDelta.x + p.width * (m_anchorMax.x - m_anchorMin.x);
                float h = m_sizeDelta.y + p.height * (m_anchorMax.y - m_anchorMin.y);
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        Rect ParentRect => m_parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // Where anchoredPosition is measured from, in the parent's local space.
        Vector2 AnchorPoint
        {
            get
            {
                var p = ParentRect;
                return new Vector2(p.x + p.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
                    p.y + p.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                var a = AnchorPoint;
                return new Vector2(m_pos.x - a.x, m_pos.y - a.y);
            }
            set
            {
                var a = AnchorPoint;
                m_pos = new Vector3(value.x + a.x, value.y + a.y, m_pos.z);
            }
        }

        public Vector2 anchorMin
        {
            get => m_anchorMin;
            set
            {
                var p = anchoredPosition;
                m_anchorMin = value;
                anchoredPosition = p;
            }
        }

        public Vector2 anchorMax
        {
            get => m_anchorMax;
            set
            {
                var p = anchoredPosition;
                m_anchorMax = value;
                anchoredPosition = p;
            }
        }

        public Vector2 pivot
        {
            get => m_pivot;
            set
            {
                var p = anchoredPosition;
                m_pivot = value;
                anchoredPosition = p;
            }
        }

        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
            set
            {
                var o = value - offsetMin;
                m_sizeDelta -= o;
                anchoredPosition += Vector2.Scale(o, Vector2.one - m_pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
            set
            {
                var o = value - offsetMax;
                m_sizeDelta += o;
                anchoredPosition += Vector2.Scale(o, m_pivot);
            }
        }

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r)
            {
                m_anchorMin = r.m_anchorMin;
                m_anchorMax = r.m_anchorMax;
                m_sizeDelta = r.m_sizeDelta;
                m_pivot = r.m_pivot;
            }
        }
    }
}
