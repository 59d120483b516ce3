/*
 * Bobs an object up and down along a sine wave and tilts it around z on the matching cosine, so
 * the tilt is largest when the vertical motion is halfway. OnEnable fixes the rest point and an
 * optional phase offset, and Update uses them every frame.
 */
using System;
using UnityEngine;

namespace NorviVan
{
    public class BigFloatingObject : MonoBehaviour
    {
        public float oscilationRange = 2;
        [Range(0.5f, 3f)]
        public float weight = 1.0f;
        public float oscilationPeriod = 3;
        [Range(0, 1f)]
        public float oscilationAmount = 1;

        public float oscilationRotationRange;
        public bool randomOffset;
        private float timeOffset;

        public bool saveLocalPos;
        private Vector3 initialLocalPos;

        void OnEnable()
        {
            if (randomOffset) {
                timeOffset = UnityEngine.Random.Range(0, oscilationPeriod);
            }
            if (saveLocalPos)
            {
                initialLocalPos = transform.localPosition;
            } else {
                initialLocalPos = Vector3.zero;
            }
        }

        void Update()
        {
            var w = weight;
            // The period grows with the square root of weight: period 3 and weight 2.25 give a
            // speed of 2π/4.5, or one cycle every 4.5 s.
            var speed = 2 * Mathf.PI / (oscilationPeriod * Mathf.Sqrt(w));

            float now = timeOffset + Time.time * speed;
            float posFrac = Mathf.Sin(now) * oscilationAmount;

            // With amount 1 and range 2, y swings from rest y−4 up to rest y, so the object hangs
            // below its rest point; z is reset to 0.
            transform.localPosition = new Vector3(initialLocalPos.x, initialLocalPos.y + (posFrac - 1) * oscilationRange);

            float rotationFrac = Mathf.Cos(now) * oscilationAmount;
            float eulerz = rotationFrac * oscilationRotationRange;
            transform.localEulerAngles = new Vector3(0, 0, eulerz);
        }
    }
}
