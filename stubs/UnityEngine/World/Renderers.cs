// Stand-in for UnityEngine's Renderer, SpriteRenderer and LineRenderer (engine not available; nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_OwnMaterial, m_WasVisible;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Material sharedMaterial { get; set; }
        // Reading material gives this renderer its own copy of the shared material, once.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); m_OwnMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_OwnMaterial = false; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        protected virtual bool HasContent { get { return true; } }

        // Seen by a camera: enabled, active, with something to draw, and its bounds inside an enabled camera's view.
        public bool isVisible { get { return Seen(Camera.Views()); } }

        bool Seen(System.Collections.Generic.List<Rect> views)
        {
            if (!enabled || !gameObject.activeInHierarchy || !HasContent) return false;
            Bounds b = bounds;
            Rect r = new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
            foreach (Rect v in views)
                if (r.xMax >= v.xMin && r.xMin <= v.xMax && r.yMax >= v.yMin && r.yMin <= v.yMax) return true;
            return false;
        }

        // End of frame: OnBecameVisible / OnBecameInvisible on the renderer's object when its visibility changed.
        internal static void CheckVisibility()
        {
            System.Collections.Generic.List<Rect> views = Camera.Views();
            foreach (Renderer r in FindObjectsOfType<Renderer>())
            {
                bool seen = r.Seen(views);
                if (seen == r.m_WasVisible) continue;
                r.m_WasVisible = seen;
                EngineHost.SendWorldMessage(r.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        bool m_HasSize;
        Vector2 m_Size;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        // Draw size (Sliced/Tiled drawing); the sprite's own size until set.
        public Vector2 size
        {
            get { return m_HasSize ? m_Size : sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero; }
            set { m_Size = value; m_HasSize = true; }
        }
        protected override bool HasContent { get { return sprite != null; } }

        // The sprite's local rectangle (mirrored by flipX, resized by size) through the transform.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds local = sprite.bounds;
                Vector2 c = local.center, h = size * 0.5f;
                if (flipX) c.x = -c.x;
                Bounds b = new Bounds(transform.TransformPoint(new Vector3(c.x - h.x, c.y - h.y)), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(new Vector3(c.x + h.x, c.y - h.y)));
                b.Encapsulate(transform.TransformPoint(new Vector3(c.x + h.x, c.y + h.y)));
                b.Encapsulate(transform.TransformPoint(new Vector3(c.x - h.x, c.y + h.y)));
                return b;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }
}
