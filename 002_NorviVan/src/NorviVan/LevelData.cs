/*
 * Exposes the level's fish, item and upgrade databases through current, which the last Awake sets.
 */
using UnityEngine;

namespace NorviVan
{
    public class LevelData : MonoBehaviour
    {
        public static LevelData current;

        public FishDB fishes;
        public ItemDB items;
        public UpgradeDescriptions upgades;

        private void Awake()
        {
            current = this;
        }
    }
}
