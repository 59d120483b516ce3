/*
 * Draws a gizmo cross of three axis-aligned lines centred on a point. Each line extends by the
 * matching size in both directions, so size 0.5 gives lines one unit long.
 */
using UnityEngine;

namespace NorviVan
{
    // useful gizmos when needed
    public static class GizmoEx
    {
        public static void DrawCross(Vector3 pos, Vector3 sizes)
        {
            Gizmos.DrawLine(pos - new Vector3(sizes.x, 0, 0), pos + new Vector3(sizes.x, 0, 0));
            Gizmos.DrawLine(pos - new Vector3(0, sizes.y, 0), pos + new Vector3(0, sizes.y, 0));
            Gizmos.DrawLine(pos - new Vector3(0, 0, sizes.z), pos + new Vector3(0, 0, sizes.z));
        }

        public static void DrawCross(Vector3 pos, float size)
        {
            DrawCross(pos, new Vector3(size, size, size));
        }
    }
}
