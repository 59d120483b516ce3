// Stand-in for UnityEngine's Rect and Bounds (engine not available).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        float m_X, m_Y, m_Width, m_Height;
        public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        /// <summary>
        /// Read-only here; Unity's Rect also lets x, y, width and height be set.
        /// </summary>
        public float x => m_X;
        public float y => m_Y;
        public float width => m_Width;
        public float height => m_Height;
        public Vector2 position { get => new Vector2(m_X, m_Y); set { m_X = value.x; m_Y = value.y; } }
        public Vector2 size => new Vector2(m_Width, m_Height);
        public Vector2 center => new Vector2(m_X + m_Width / 2f, m_Y + m_Height / 2f);
        // Setting a min or max edge keeps the opposite edge where it is.
        public float xMin { get => m_X; set { float xm = xMax; m_X = value; m_Width = xm - m_X; } }
        public float yMin { get => m_Y; set { float ym = yMax; m_Y = value; m_Height = ym - m_Y; } }
        public float xMax { get => m_X + m_Width; set => m_Width = value - m_X; }
        public float yMax { get => m_Y + m_Height; set => m_Height = value - m_Y; }
        public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }

        public bool Equals(Rect o) => m_X == o.m_X && m_Y == o.m_Y && m_Width == o.m_Width && m_Height == o.m_Height;
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => m_X.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_Y.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        /// <summary>
        /// size, min and max are read-only here; Unity's Bounds also sets them, through extents and
        /// SetMinMax.
        /// </summary>
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }
}
