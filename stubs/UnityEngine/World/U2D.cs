// Stand-in for UnityEngine.U2D's SpriteAtlas and PixelPerfectCamera (engine and packages not available).
using System;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        // A copy of the packed sprite of that name; packed art is a blank placeholder unless the host registered one under the name.
        public Sprite GetSprite(string name)
        {
            Sprite packed = Resources.Load<Sprite>(name);
            return packed != null ? Instantiate(packed) : null;
        }
    }

    // Pixel-perfect rendering: the screen shows the reference resolution at the largest whole zoom that fits.
    public class PixelPerfectCamera : MonoBehaviour
    {
        public int assetsPPU = 100;
        public int refResolutionX = 320;
        public int refResolutionY = 180;
        public bool pixelSnapping;

        public int pixelRatio { get { return Math.Max(1, Math.Min(Screen.height / refResolutionY, Screen.width / refResolutionX)); } }
        internal float OrthoSize { get { return Screen.height * 0.5f / (pixelRatio * assetsPPU); } }

        public Vector3 RoundToPixel(Vector3 position)
        {
            float unit = 1f / (pixelRatio * assetsPPU);
            return new Vector3(Mathf.Round(position.x / unit) * unit, Mathf.Round(position.y / unit) * unit, Mathf.Round(position.z / unit) * unit);
        }
    }
}
