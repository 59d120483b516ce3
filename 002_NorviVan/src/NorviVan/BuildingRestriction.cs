/*
 * Marks a GameObject as an area where building is allowed or forbidden on the listed layers, and
 * exposes its horizontal extent as a world-space RangeFloat. The extent comes from one of three
 * sources chosen by rangeSource: an offset around the transform's x, the SpriteRenderer bounds, or
 * the Collider2D bounds. When the chosen component is missing, the range falls back to a one-unit
 * span starting at the transform's x.
 */
using System;
using UnityEngine;

namespace NorviVan {
    public class BuildingRestriction: MonoBehaviour
    {
        public enum Source
        {
            Range,
            Sprite,
            Colider
        };

        public bool allowBuilding = false;
        public BuildingLayer[] layer = new BuildingLayer[1];
        public RangeFloat relativeRange;
        public Source rangeSource = Source.Sprite;

        /// <summary>
        /// Only x is considered; for example, source Range at x = 10 with relativeRange (-2, 3)
        /// gives 8..13.
        /// </summary>
        public RangeFloat Range {
            get {
                float xPos;
                Source src = rangeSource;

                switch (src)
                {
                    case Source.Range:
                        xPos = transform.position.x;
                        return new RangeFloat(xPos + relativeRange.left, xPos + relativeRange.right);

                    case Source.Sprite:
                        var sprite = GetComponent<SpriteRenderer>();
                        if (sprite != null)
                        {
                            var b = sprite.bounds;
                            return new RangeFloat(b.min.x, b.max.x);
                        }
                        // A missing SpriteRenderer leaves the switch and falls to the fallback
                        // below.
                        break;

                    case Source.Colider:
                        var col = GetComponent<Collider2D>();
                        if (col != null)
                        {
                            var b = col.bounds;
                            return new RangeFloat(b.min.x, b.max.x);
                        }
                        break;
                }

                // Fallback span, for example x = 4 gives 4..5.
                xPos = transform.position.x;
                return new RangeFloat(xPos, xPos + 1);
            } }

        void OnDrawGizmosSelected()
        {

        }
    }
}
