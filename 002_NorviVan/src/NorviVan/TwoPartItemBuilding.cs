/*
 * Shows the harvestable part of a HarvestableBuilding only while it has stock. While the
 * Interactable reports an interactor, that part switches to highlightMaterial, and otherwise it
 * returns to the material captured in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan
{
    [RequireComponent(typeof(HarvestableBuilding))]
    public class TwoPartItemBuilding : MonoBehaviour
    {
        public SpriteRenderer harvestablePart;

        private HarvestableBuilding harvestable;

        public Interactable interactable;

        public Material highlightMaterial;
        Material defaultMaterial;

        private void Start()
        {
            interactable = GetComponent<Interactable>();
            if(highlightMaterial != null)
            {
                // The original material is remembered only when highlighting is configured,
                // matching the early return in UpdateMaterial.
                defaultMaterial = harvestablePart.sharedMaterial;
            }
        }
        private void OnEnable()
        {
            harvestable = GetComponent<HarvestableBuilding>();
            // Visibility is set at once on enable rather than waiting for the next Update.
            harvestablePart.enabled = harvestable.count > 0;
        }

        private int lastCount = -1;

        private void UpdateMaterial()
        {
            // A hidden part keeps whatever material it last had.
            if(!harvestablePart.enabled || highlightMaterial == null)
            {
                return; // Nothing to do
            }

            if(interactable.HasInteractor)
            {
                harvestablePart.material = highlightMaterial;
            }
            else 
            {
                harvestablePart.material = defaultMaterial;
            }
        }

        void Update()
        {
            if(lastCount != harvestable.count)
            {
                // A count of 0 hides the sprite, and any positive count shows it.
                harvestablePart.enabled = harvestable.count > 0;
            }

            UpdateMaterial();
        }
    }
}
