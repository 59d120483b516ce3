/*
 * Two small serializable pairs of bounds. The int range can grow to cover another range and report
 * its inclusive length; the float range only stores and prints its two ends.
 */
using System;
using UnityEngine;

namespace NorviVan
{
    [Serializable]
    public struct IntRange
    {
        public int left;
        public int right;

        public IntRange(int left, int right)
        {
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// Grows this range to the smallest range that covers both, gap included: (2,5) expanded by
        /// (7,9) becomes (2,9).
        /// </summary>
        public void Expand(IntRange second)
        {
            left = Math.Min(left, second.left);
            right = Math.Max(right, second.right);
        }

        /// <summary>
        /// Counts both ends: (3,5) gives 3. If left is greater than right, the result is 0 or less.
        /// </summary>
        public int LengthInclusive => right - left + 1;

        public override string ToString()
        {
            return string.Format("({0}, {1})", left, right);
        }
    }

    [Serializable]
    public struct RangeFloat
    {
        public float left;
        public float right;

        public RangeFloat(float left, float right)
        {
            this.left = left;
            this.right = right;
        }

        public override string ToString()
        {
            return string.Format("({0};{1})", left, right);
        }

        public void Set(float left, float right)
        {
            this.left = left;
            this.right = right;
        }
    }

}
