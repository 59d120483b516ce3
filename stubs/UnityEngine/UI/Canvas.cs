// Stand-in for UnityEngine's Canvas and CanvasGroup and UnityEngine.UI's CanvasScaler, ScrollRect and LayoutGroup (engine not available).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float referencePixelsPerUnit { get; set; } = 100f;
        public int sortingOrder { get; set; }
        // A screen canvas is scaled by its scale factor.
        public float scaleFactor { set { transform.localScale = new Vector3(value, value, value); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
    }

    public class RectOffset
    {
        public int left { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        // Scroll position from where the content sits in the viewport: (0, 0) bottom left to (1, 1) top right;
        // setting it moves the content.
        public Vector2 normalizedPosition
        {
            get { return new Vector2(Get(0), Get(1)); }
            set { Set(0, value.x); Set(1, value.y); }
        }

        float Get(int axis)
        {
            float contentMin, viewMin, hidden;
            if (!Bounds(axis, out contentMin, out viewMin, out hidden)) return 0f;
            if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        void Set(int axis, float value)
        {
            float contentMin, viewMin, hidden;
            if (!Bounds(axis, out contentMin, out viewMin, out hidden)) return;
            Vector3 move = Vector3.zero;
            move[axis] = viewMin - value * hidden - contentMin;
            content.position += move;
        }

        // World-space lower edges of content and viewport along an axis, and how much of the content the viewport hides.
        bool Bounds(int axis, out float contentMin, out float viewMin, out float hidden)
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            contentMin = viewMin = hidden = 0f;
            if (content == null || view == null) return false;
            Vector3 cMin = content.TransformPoint(content.rect.min), cMax = content.TransformPoint(content.rect.max);
            Vector3 vMin = view.TransformPoint(view.rect.min), vMax = view.TransformPoint(view.rect.max);
            contentMin = cMin[axis];
            viewMin = vMin[axis];
            hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            return true;
        }
    }

    public class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }
}
