/*
 * Keeps one helper boat in existence for this stop: whenever instance is null, Update spawns the
 * prefab at an offset from the stop and records the stop as the helper's home, and disabling the
 * stop returns the helper.
 */
using UnityEngine;

namespace NorviVan
{
    public class HelperStop : MonoBehaviour
    {
        public GameObject helperPrefab;
        public Vector3 position;

        public GameObject instance;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (instance == null)
            {
                Vector3 pos = transform.position;
                pos.x += position.x;
                // Only x is relative to the stop; y is an absolute height.
                pos.y = position.y;
                instance = IxnenexPoolManager.Create(helperPrefab, pos, Quaternion.identity);
                instance.GetComponent<HelperBoat>().home = gameObject;
            }
        }

        private void OnDisable()
        {
            if (instance != null)
            {
                IxnenexPoolManager.Return(instance);
                instance = null;
            }
        }
    }
}
