// Stand-in for UnityEngine's Transform and RectTransform (engine not available): hierarchy and real position maths.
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

        internal Transform() { }

        public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        /// <summary>
        /// This stub gives localEulerAngles only a setter, while Unity's can also be read; a
        /// Transform here also has no localRotation property.
        /// </summary>
        public Vector3 localEulerAngles { set { m_LocalRotation = Quaternion.Euler(value); } }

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
        /// <summary>
        /// As with localEulerAngles, eulerAngles can only be set here, whereas Unity also lets it
        /// be read.
        /// </summary>
        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? r : m_Parent.TransformPoint(r);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            return Unscale(Quaternion.Inverse(m_LocalRotation) * (p - localPosition));
        }
        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = m_LocalRotation * Vector3.Scale(m_LocalScale, v);
            return m_Parent == null ? r : m_Parent.TransformVector(r);
        }
        Vector3 Unscale(Vector3 v)
        {
            Vector3 s = m_LocalScale;
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        public IEnumerator GetEnumerator() { for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i]; }
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == parent) return true;
            return false;
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_Children) if (c.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            if (p != null && p.IsChildOf(this)) { Console.Error.WriteLine("Cannot make a GameObject a child of itself or its children."); return; }
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0f ? 0f : scale.x / ps.x, ps.y == 0f ? 0f : scale.y / ps.y, ps.z == 0f ? 0f : scale.z / ps.z);
                position = pos;
            }
            if (was != go.activeInHierarchy) { if (was) go.Deactivated(); else go.Activated(); }
        }

        internal void SetParentRaw(Transform p)
        {
            if (m_Parent != null)
            {
                GameObject oldRoot = root.gameObject;
                m_Parent.m_Children.Remove(this);
                gameObject.m_DontDestroy = oldRoot.m_DontDestroy;
                gameObject.m_IsAsset = oldRoot.m_IsAsset;
            }
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
        }

        public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true); }
        public void SetAsLastSibling()
        {
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Add(this);
        }

        internal virtual void CopyLocal(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }
    }

    // Unity's layout model: the rect's pivot sits at anchoredPosition from the anchors' reference point in the parent's rect.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        // A root canvas covers the screen, as the engine drives it: the screen's size over its scale factor.
        public Vector2 sizeDelta
        {
            get { return m_Parent == null && GetComponent<Canvas>() != null ? new Vector2(Screen.width / m_LocalScale.x, Screen.height / m_LocalScale.y) : m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        Rect ParentRect { get { RectTransform p = m_Parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); } }
        Vector2 ReferencePoint
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return new Vector2(pr.x + a.x * pr.width, pr.y + a.y * pr.height);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 r = ReferencePoint; return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_LocalPosition.z); }
            set { Vector2 r = ReferencePoint; m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_LocalPosition = new Vector3(0f, 0f, value.z); }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = sizeDelta;
                float w = (m_AnchorMax.x - m_AnchorMin.x) * pr.width + size.x, h = (m_AnchorMax.y - m_AnchorMin.y) * pr.height + size.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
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

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            if (axis == Axis.Horizontal) m_SizeDelta = new Vector2(size - pr.width * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y);
            else m_SizeDelta = new Vector2(m_SizeDelta.x, size - pr.height * (m_AnchorMax.y - m_AnchorMin.y));
        }

        internal override void CopyLocal(Transform src)
        {
            base.CopyLocal(src);
            RectTransform r = src as RectTransform;
            if (r == null) return;
            m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot;
            m_AnchoredPosition = r.m_AnchoredPosition; m_SizeDelta = r.m_SizeDelta;
        }
    }
}
