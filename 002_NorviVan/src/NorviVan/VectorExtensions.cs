/*
 * Copy-and-modify helpers for Unity vectors: since Vector2 and Vector3 are structs, each call
 * changes one component of a copy and returns it, so callers must assign the result, as in
 * offsetMax = offsetMax.ChangeX(...).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Rewired;
using System.Runtime.CompilerServices;
using UnityEngine.Tilemaps;

namespace NorviVan
{
    public static class VectorExtensions
    {
        public static Vector3 ChangeX(this Vector3 pos, float v) { pos.x = v; return pos; }
        public static Vector3 ChangeY(this Vector3 pos, float v) { pos.y = v; return pos; }
        public static Vector3 ChangeZ(this Vector3 pos, float v) { pos.z = v; return pos; }
        public static Vector2 ChangeX(this Vector2 pos, float v) { pos.x = v; return pos; }
        public static Vector2 ChangeY(this Vector2 pos, float v) { pos.y = v; return pos; }
    }
}
