/*
 * Property attribute that carries a sprite preview height, 100 by default.
 */
using UnityEngine;

namespace UnityEngine
{
    public class PreviewSpriteAttribute : PropertyAttribute
    {
        public int Height { get; set; } = 100;

    }
}
