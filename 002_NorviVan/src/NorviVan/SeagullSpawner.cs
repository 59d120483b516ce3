/*
 * Spawns seagullAmount pooled seagulls just beyond the left or right screen edge, 0.1 s after
 * Start. Each one holds its spawn height, faces a random way, takes off and is kept within a
 * viewport band that matches placementRange.
 */
using System;

using UnityEngine;

namespace NorviVan
{
    public class SeagullSpawner : MonoBehaviour
    {
        public int seagullAmount = 3;
        public float placementRange = 1f;

        public GameObject seagullPrefab;

        void Spawn()
        {
            var cam = Camera.main;
            for (int i = 0; i < seagullAmount; i++)
            {
                var xRange = UnityEngine.Random.Range(-placementRange, placementRange);
                // With placementRange 1, x in (0, 1] becomes (1.1, 2.1] and x in [-1, 0] becomes
                // [-1.1, -0.1], so every spawn is off screen.
                if (xRange > 0)
                {
                    xRange += 1.1f;
                }
                else
                {
                    xRange -= 0.1f;
                }
                var yRange = UnityEngine.Random.Range(0.5f, 1);
                var pos = cam.ViewportToWorldPoint(new Vector3(xRange, yRange, 0));
                pos.z = 0;
                var seagull = IxnenexPoolManager.Create(seagullPrefab, pos, Quaternion.identity).GetComponent<Seagull>();
                seagull.targetH = pos.y;
                seagull.directionRight = UnityEngine.Random.value > 0.5;
                seagull.GetComponent<SeagullAI>().flightRange.Set(-placementRange, placementRange + 1);
                seagull.TakeOff();
            }
        }

        private void Start()
        {
            Util.RunAfter(this, 0.1f, () => {
                    Spawn();
            });
        }
    }
}
