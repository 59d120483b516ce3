// Stand-in for UnityEngine's 2D physics (engine not available): Rigidbody2D, Collider2D, BoxCollider2D, Physics2D, RaycastHit2D.
// Bodies integrate gravity, forces, drag and velocity each fixed step and are pushed out of solid colliders without a body;
// queries and trigger messages use the real outlines of the colliders of active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        const float SleepSpeed = 0.01f, TimeToSleep = 0.5f;
        Vector2 m_Velocity, m_Force;
        float m_StillTime;
        bool m_Sleeping;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; if (value.sqrMagnitude > 0f) WakeUp(); } }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float gravityScale { get; set; } = 1f;

        public void AddForce(Vector2 force) { m_Force += force; WakeUp(); }
        public bool IsSleeping() { return m_Sleeping; }
        public void WakeUp() { m_Sleeping = false; m_StillTime = 0f; }

        internal void Step(float dt, List<Collider2D> colliders, Dictionary<Collider2D, Vector2[]> shapes, Dictionary<Collider2D, Rigidbody2D> owners)
        {
            if (m_Sleeping) return;
            bool pushed = m_Force.sqrMagnitude > 0f;
            m_Velocity += (Physics2D.gravity * gravityScale + m_Force / mass) * dt;
            m_Velocity *= 1f / (1f + dt * drag);
            m_Force = Vector2.zero;
            // Bodies only move here and never turn: this stub has no rotation or angular velocity,
            // unlike Unity's Rigidbody2D.
            transform.position += (Vector3)(m_Velocity * dt);
            foreach (Collider2D own in colliders)
            {
                if (own.isTrigger || !ReferenceEquals(owners[own], this)) continue;
                foreach (Collider2D solid in colliders)
                {
                    Vector2 push;
                    // Only colliders without a body push a body out, and no OnCollisionEnter2D or
                    // other collision message is sent; in Unity, dynamic bodies also collide with
                    // each other and these messages are sent.
                    if (solid.isTrigger || owners[solid] != null || !Geometry2D.Overlap(own.Shape(), shapes[solid], out push)) continue;
                    transform.position += (Vector3)push;
                    Vector2 n = push.normalized;
                    float into = Vector2.Dot(m_Velocity, n);
                    if (into < 0f) m_Velocity -= n * into;
                }
            }
            m_StillTime = !pushed && m_Velocity.sqrMagnitude < SleepSpeed * SleepSpeed ? m_StillTime + dt : 0f;
            if (m_StillTime >= TimeToSleep) { m_Sleeping = true; m_Velocity = Vector2.zero; }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        // The body on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                Vector2[] shape = Shape();
                Bounds b = new Bounds(shape[0], Vector3.zero);
                foreach (Vector2 p in shape) b.Encapsulate(p);
                return b;
            }
        }

        // Outline in world space, a convex polygon.
        internal abstract Vector2[] Shape();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }

        // The box grown by edgeRadius on each side (corners kept square), through the transform.
        internal override Vector2[] Shape()
        {
            float x = size.x * 0.5f + edgeRadius, y = size.y * 0.5f + edgeRadius;
            return new Vector2[] { Corner(-x, -y), Corner(x, -y), Corner(x, y), Corner(-x, y) };
        }
        Vector2 Corner(float x, float y) { return transform.TransformPoint(new Vector3(offset.x + x, offset.y + y, 0f)); }
    }

    /// <summary>
    /// The hit keeps only its collider and distance; Unity's RaycastHit2D also gives the point,
    /// normal and fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, float distance) { this.collider = collider; this.distance = distance; }
        public Collider2D collider { get; }
        public float distance { get; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        static List<KeyValuePair<Collider2D, Collider2D>> s_Touching = new List<KeyValuePair<Collider2D, Collider2D>>();

        /// <summary>
        /// Gravity is fixed in this stub; Unity's Physics2D.gravity can also be set.
        /// </summary>
        public static Vector2 gravity { get; } = new Vector2(0f, -9.81f);

        // Hits along the ray within distance, nearest first; a ray starting inside a collider hits it at distance 0.
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask))
            {
                float d = Geometry2D.Ray(c.Shape(), origin, dir, distance);
                if (d >= 0f) hits.Add(new RaycastHit2D(c, d));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider2D c in Colliders(layerMask))
                if (Geometry2D.Contains(c.Shape(), point)) return c;
            return null;
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 a = Vector2.Min(pointA, pointB), b = Vector2.Max(pointA, pointB);
            Vector2[] area = { a, new Vector2(b.x, a.y), b, new Vector2(a.x, b.y) };
            Vector2 push;
            foreach (Collider2D c in Colliders(layerMask))
                if (Geometry2D.Overlap(c.Shape(), area, out push)) return c;
            return null;
        }

        static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        // One physics step (after FixedUpdate): move the bodies, then send the trigger messages.
        internal static void Step()
        {
            List<Collider2D> colliders = Colliders(~0);
            Dictionary<Collider2D, Vector2[]> shapes = new Dictionary<Collider2D, Vector2[]>();
            Dictionary<Collider2D, Rigidbody2D> owners = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D c in colliders) { shapes[c] = c.Shape(); owners[c] = c.attachedRigidbody; }
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(Time.fixedDeltaTime, colliders, shapes, owners);

            // A pair touches when one is a trigger, a body is involved (not the same one) and the outlines overlap.
            List<KeyValuePair<Collider2D, Collider2D>> touching = new List<KeyValuePair<Collider2D, Collider2D>>();
            foreach (Collider2D c in colliders) shapes[c] = c.Shape();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = owners[a], rb = owners[b];
                    Vector2 push;
                    if (!a.isTrigger && !b.isTrigger || ReferenceEquals(ra, rb) || !Geometry2D.Overlap(shapes[a], shapes[b], out push)) continue;
                    KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    touching.Add(pair);
                    if (IndexOf(s_Touching, a, b) < 0) SendPair(pair, "OnTriggerEnter2D");
                    else if (ra != null && !ra.IsSleeping() || rb != null && !rb.IsSleeping()) SendPair(pair, "OnTriggerStay2D");
                }
            List<KeyValuePair<Collider2D, Collider2D>> before = s_Touching;
            s_Touching = touching;
            foreach (KeyValuePair<Collider2D, Collider2D> pair in before)
                if (IndexOf(touching, pair.Key, pair.Value) < 0) SendPair(pair, "OnTriggerExit2D");
        }

        static int IndexOf(List<KeyValuePair<Collider2D, Collider2D>> pairs, Collider2D a, Collider2D b)
        {
            return pairs.FindIndex(p => ReferenceEquals(p.Key, a) && ReferenceEquals(p.Value, b) || ReferenceEquals(p.Key, b) && ReferenceEquals(p.Value, a));
        }

        static void SendPair(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            if (pair.Key != null) EngineHost.SendWorldMessage(pair.Key.gameObject, message, pair.Value);
            if (pair.Value != null) EngineHost.SendWorldMessage(pair.Value.gameObject, message, pair.Key);
        }

        internal static void Clear() { s_Touching.Clear(); }
    }

    // Convex-polygon geometry for the 2D queries.
    static class Geometry2D
    {
        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static void Extent(Vector2[] p, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue; max = float.MinValue;
            foreach (Vector2 q in p) { float d = Vector2.Dot(q, axis); min = Math.Min(min, d); max = Math.Max(max, d); }
        }

        internal static bool Contains(Vector2[] p, Vector2 q)
        {
            float min, max;
            Extent(p, Vector2.right, out min, out max);
            if (q.x < min || q.x > max) return false;
            Extent(p, Vector2.up, out min, out max);
            if (q.y < min || q.y > max) return false;
            bool left = false, right = false;
            for (int i = 0; i < p.Length; i++)
            {
                float c = Cross(p[(i + 1) % p.Length] - p[i], q - p[i]);
                if (c > 0f) left = true; else if (c < 0f) right = true;
            }
            return !(left && right);
        }

        // Distance along the unit direction to the outline within max, 0 when starting inside, -1 on a miss.
        internal static float Ray(Vector2[] p, Vector2 origin, Vector2 dir, float max)
        {
            if (Contains(p, origin)) return 0f;
            float best = -1f;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 e = p[(i + 1) % p.Length] - p[i], ao = p[i] - origin;
                float den = Cross(dir, e);
                if (den == 0f) continue;
                float t = Cross(ao, e) / den, u = Cross(ao, dir) / den;
                if (t >= 0f && t <= max && u >= 0f && u <= 1f && (best < 0f || t < best)) best = t;
            }
            return best;
        }

        // Separating-axis test; push is the shortest move taking a out of b.
        internal static bool Overlap(Vector2[] a, Vector2[] b, out Vector2 push)
        {
            push = Vector2.zero;
            float least = float.MaxValue;
            Vector2[] axes = { Vector2.right, Vector2.up };
            for (int s = 0; s < 3; s++)
            {
                Vector2[] p = s == 0 ? axes : s == 1 ? a : b;
                for (int i = 0; i < p.Length; i++)
                {
                    Vector2 e = p[(i + 1) % p.Length] - p[i];
                    Vector2 n = s == 0 ? p[i] : new Vector2(-e.y, e.x).normalized;
                    if (n.sqrMagnitude == 0f) continue;
                    float amin, amax, bmin, bmax;
                    Extent(a, n, out amin, out amax);
                    Extent(b, n, out bmin, out bmax);
                    float up = bmax - amin, down = amax - bmin;
                    if (up <= 0f || down <= 0f) return false;
                    if (up < least) { least = up; push = n * up; }
                    if (down < least) { least = down; push = n * -down; }
                }
            }
            return true;
        }
    }
}
