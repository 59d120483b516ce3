/*
 * Lets the player pick one building to demolish, either by pointer click or by moving a selection
 * with directional input, and marks the pick with a red copy of its preview sprite. Opening the
 * menu takes a snapshot of all Building objects and selects one that is on screen. Submit or
 * Confirm destroys the selection through the building system and closes the menu, or only closes
 * it when nothing is picked. Closing hides the marker.
 */
using NorviVan.UI;
using DG.Tweening.Core.Easing;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
namespace NorviVan.UI
{
    public class TeardownOverlay : MonoBehaviour, ISubmitHandler, IPointerClickHandler, IMenuEventHandler, IMoveHandler
    {
        public enum CursorMode
        {
            Touch,
            ClickAndRelease,
        }

        public CursorMode cursorMode = CursorMode.ClickAndRelease;
        public BuildingSystem buildingSystem;
        public GameObject previewPrefab;
        private GameObject previewObject;
        private SimpleMenu menu;
        public Player inputHandler;
        private Building currentBuilding;
        private Building[] buildings;
        private const int PREVIEW_LAYER_OFFSET = 1;
        private int pressMask;

        void Start()
        {
            menu = GetComponent<SimpleMenu>();
            // Pointer picking only hits colliders on the Default layer.
            pressMask = 1 << LayerMask.NameToLayer("Default");
        }

        private bool InScreen(Building building)
        {
            Vector3 viewPos = Camera.main.WorldToViewportPoint(building.transform.position);
            // Viewport coordinates run from 0 to 1 across the camera view, so only building
            // positions inside the screen rectangle pass, edges included.
            return viewPos.x >= 0 && viewPos.x <= 1 && viewPos.y >= 0 && viewPos.y <= 1;
        }

        private Building CurrentBuilding
        {
            set
            {
                // The marker is created on first use, and again if the earlier instance has been
                // destroyed.
                if (previewObject == null || !previewObject)
                {
                    previewObject = Instantiate(previewPrefab);
                }

                if (value == null)
                {
                    previewObject.SetActive(false);
                    currentBuilding = null;
                }
                else
                {
                    previewObject.SetActive(true);
                    var target = previewObject.GetComponent<SpriteRenderer>();
                    target.sprite = value.description.PreviewSprite;
                    target.color = Color.red;
                    previewObject.transform.position = value.transform.position;

                    var building = value.GetComponent<SpriteRenderer>();
                    target.sortingLayerID = building.sortingLayerID;
                    // Using the same sorting layer, 10 orders higher, draws the red marker over
                    // the building it marks.
                    target.sortingOrder = building.sortingOrder + 10;
                    currentBuilding = value;
                }
            }
        }

        private bool SelectAny()
        {
            Building b = null;
            // Keeps the last on-screen building in array order, not the nearest one. The result is
            // null if none is visible.
            foreach (Building building in buildings)
            {
                if (InScreen(building))
                {
                    b = building;
                }
            }

            CurrentBuilding = b;

            return b != null;
        }

        private void Activate()
        {
            // The building list is captured once per opening, and move input only chooses among
            // that snapshot.
            buildings = FindObjectsOfType<Building>();
            SelectAny();          
        }

        private void Cleanup()
        {
            previewObject?.SetActive(false);
        }

        public void Confirm()
        {
            if (currentBuilding == null)
            {
                Cancel();
                return;
            }
            buildingSystem.DestroyBuilding(currentBuilding);
            currentBuilding = null;
            GetComponent<IMenu>().Close();
        }

        public void OnMenuEvent(MenuEvent ev)
        {
            if (ev.type == MenuEvent.Type.Open)
            {
                Activate();
            }
            if (ev.type == MenuEvent.Type.Closed)
            {
                Cleanup();
            }
        }

        public void Cancel()
        {
            GetComponent<IMenu>().Close();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Confirm();
        }

        private void Update()
        {

        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var camPos = Camera.main.ScreenToWorldPoint(eventData.position);
            var colls = Physics2D.OverlapPoint(camPos, pressMask);
            // Walks from the hit collider up through its parents until one carries a Building, so
            // a click on a child collider selects the owning building. A miss leaves the selection
            // unchanged.
            for (GameObject go = colls?.gameObject; go != null; go = go.transform.parent?.gameObject)
            {
                var building = go.GetComponent<Building>();
                if (building != null)
                {
                    CurrentBuilding = building;
                    break;
                }
            }
        }

        public void OnMove(AxisEventData eventData)
        {
            // With no current selection, a move just picks an on-screen building.
            if (currentBuilding == null)
            {
                SelectAny();
                return;
            }

            var magnitude = eventData.moveVector.normalized;

            Building bestChoice = null;
            float bestValue = 0;
            foreach (Building building in buildings)
            {
                if (building == currentBuilding) continue;
                if (!InScreen(building)) continue;
                Vector2 diff = building.transform.position - currentBuilding.transform.position;
                // The score is the dot product divided by the squared distance, which equals the
                // direction match divided by distance. A building straight ahead at distance 2
                // scores 0.5 and one at distance 4 scores 0.25. Anything sideways or behind scores
                // 0 or less and is never chosen.
                var newValue = Vector2.Dot(magnitude, diff) / diff.sqrMagnitude;
                if (newValue > bestValue)
                {
                    bestValue = newValue;
                    bestChoice = building;
                }
            }

            if (bestChoice != null)
            {
                CurrentBuilding = bestChoice;
            }
        }
    }
}
