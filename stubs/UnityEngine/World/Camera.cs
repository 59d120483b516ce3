// Stand-in for UnityEngine's Camera (engine not available): an orthographic view placed by its transform, sized by the Screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_Size = 5f;

        // First enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // Half the view's height in world units; a pixel-perfect camera on the object sets it.
        public float orthographicSize
        {
            get
            {
                U2D.PixelPerfectCamera p = GetComponent<U2D.PixelPerfectCamera>();
                return p != null && p.isActiveAndEnabled ? p.OrthoSize : m_Size;
            }
            set { m_Size = value; }
        }
        public Color backgroundColor { get; set; }

        /// <summary>
        /// Half the view's width and height from the Screen's aspect. The projection here is always
        /// orthographic, unlike Unity, whose Camera also has a perspective mode.
        /// </summary>
        Vector2 HalfView { get { float h = orthographicSize; return new Vector2(h * Screen.width / Screen.height, h); } }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector2 h = HalfView;
            return transform.position + transform.rotation * new Vector3((2f * p.x - 1f) * h.x, (2f * p.y - 1f) * h.y, p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector2 h = HalfView;
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / (2f * h.x) + 0.5f, l.y / (2f * h.y) + 0.5f, l.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

        // World rectangles seen by the enabled cameras.
        internal static List<Rect> Views()
        {
            List<Rect> views = new List<Rect>();
            foreach (Camera c in FindObjectsOfType<Camera>())
            {
                if (!c.isActiveAndEnabled) continue;
                Vector3 a = c.ViewportToWorldPoint(Vector3.zero), b = c.ViewportToWorldPoint(Vector3.one);
                views.Add(new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y)));
            }
            return views;
        }
    }
}
