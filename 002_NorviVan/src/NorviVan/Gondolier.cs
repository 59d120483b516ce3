/*
 * Spawns a splash effect at the splash transform for oar strokes on one side only, chosen by
 * oarAnimationFlipped, which HelperBoat rewrites each frame from its movement direction.
 */
namespace NorviVan
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class Gondolier : MonoBehaviour
    {
        public Transform splash;
        public GameObject splashPrefab;

        public bool oarAnimationFlipped;

        public void SplashLeft()
        {
            if (oarAnimationFlipped)
                PlaceSplash();
        }

        public void SplashRight()
        {
            if (!oarAnimationFlipped)
                PlaceSplash();
        }

        private void PlaceSplash()
        {
            // The spawned object's BasicAnimation is restarted so the splash plays from its start.
            IxnenexPoolManager.Create(splashPrefab, splash.position, Quaternion.identity)
                .GetComponent<BasicAnimation>()
                .Restart();
        }

    }
}
