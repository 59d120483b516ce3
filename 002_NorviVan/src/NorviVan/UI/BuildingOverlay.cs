/*
 * Places a chosen building on the building system's grid. Activate shows a preview sprite at the
 * camera's x, binds the building's layer and grid usage, and makes the camera follow the preview.
 * Each frame, input nudges the raw x position. The preview snaps to the grid, and RefreshConflict
 * tints it and toggles the confirm button by whether the building's columns are free. Confirm
 * re-checks the conflict, spawns the building and deducts its cost. Holding action 15 keeps
 * placing; otherwise the overlay closes, and the Closed menu event hides the preview.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NorviVan.UI {
public class BuildingOverlay : MonoBehaviour, ISubmitHandler, IPointerClickHandler, IMenuEventHandler, IPointerUpHandler, IPointerDownHandler, IPointerExitHandler
    {
        public BuildingSystem buildingSystem;

        BuildingDescription config;
        BuildingSystem.LayerConfig layer;
        /// <summary>
        /// Added to the prefab's sorting order so the preview draws above buildings on the same
        /// sorting layer.
        /// </summary>
        const int PREVIEW_LAYER_OFFSET = 10;
        public GameObject previewPrefab;
        public CameraConfigScr cameraConfig;
        public Button confirmButton;

        /// <summary>
        /// Created once and reused across activations. Cleanup only deactivates it.
        /// </summary>
        GameObject previewObject;
        GridUsage<Building> gridUsage;
        SimpleMenu menu;

        public Rewired.Player inputHandler;

        void Start() {
            menu = GetComponent<SimpleMenu>();
        }

        public void Activate(BuildingDescription config) {
            if (inputHandler == null)
		        inputHandler = Rewired.ReInput.players.GetPlayer(0);

            this.config = config;
            layer = buildingSystem.GetLayer(config);
            GetComponent<IMenu>().Open();
            // The preview takes the prefab's sorting layer only when the prefab has a
            // SpriteRenderer; otherwise it keeps its own.
            if (!previewObject) {
                previewObject = Instantiate(previewPrefab);
            }
            
            previewObject.SetActive(true);
            var renderer = previewObject.GetComponent<SpriteRenderer>();
            renderer.sprite = config.PreviewSprite;
            var originSpriteRenderer = config.prefab.GetComponent<SpriteRenderer>();
            if (originSpriteRenderer != null) {
                renderer.sortingLayerID = originSpriteRenderer.sortingLayerID;
                renderer.sortingOrder = originSpriteRenderer.sortingOrder + PREVIEW_LAYER_OFFSET;
            }
            gridUsage = buildingSystem.GetGridUsage(layer);
            // Only x is tracked. y and z stay 0, and all input changes x alone.
            position = new Vector3(0.0f, 0.0f, 0.0f);
            position.x = Camera.main.transform.position.x;
            // Cleared so the edge-scroll rule in Update waits until the mouse actually moves after
            // activation.
            hadMouseMove = false;
            UpdatePreviewPosition();

            CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();
            cameraControl.config = cameraConfig.value;
            cameraControl.target = previewObject;
        }
        
        void UpdatePreviewPosition() {
            var camera = Camera.main;
            // The snapped position goes only to the preview. The raw x in position is kept, so
            // small steps keep accumulating.
            var roundePos = buildingSystem.GridPosition(config, position);
            previewObject.transform.position = roundePos;

            RefreshConflict();
        }

        void Cleanup() {
            previewObject.SetActive(false);
        }

        public void Confirm() {
            Debug.Log("trying to build confirm " + config.id);
            // Recomputed here so the check matches the current position, not the last frame's.
            bool noConflict = RefreshConflict();

            var session = Profile.GetSession();
            long cost = buildingSystem.BuildingCost(config);
            bool hasMoney = session.money >= cost;

            // On a conflict, Confirm returns with no event. The red tint is the only feedback.
            if (!noConflict) return;

            if (hasMoney) {
                buildingSystem.SpawnBuilding(config, position);
                MoneyChangeEvent ev;
                ev.oldValue = session.money;
                session.money -= cost;
                // The event carries the balance before and after the deduction.
                ev.newValue = session.money;

                ObserverEngine.SendEventG<MoneyChangeEvent>(this, ev);

                if (inputHandler.GetButton(15)) {
                    // While action 15 is held the overlay stays open. Grid usage is fetched again
                    // so later checks use the layer's current usage after the spawn.
                    gridUsage = buildingSystem.GetGridUsage(buildingSystem.GetLayer(config));
                } else {
                    var menu = GetComponent<IMenu>();
                    menu.Close();
                    Cleanup();
                }
            } else {
                ObserverEngine.SendEventG<NoMoneyEvent>(this, new NoMoneyEvent(){ moneyRequired = cost });
            }
        }

        public void OnMenuEvent(MenuEvent ev)
        {
            if (ev.type == MenuEvent.Type.Closed) {
                Cleanup();
            }
        }

        /// <summary>
        /// Only closes the menu. The preview is hidden by the Closed event in OnMenuEvent.
        /// </summary>
        public void Cancel() {
            var menu = GetComponent<IMenu>();
            menu.Close();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Confirm();
        }

        public enum CursorMode
        {
            Touch,
            ClickAndRelease
        }

        public CursorMode cursorMode = CursorMode.ClickAndRelease;

        bool RefreshConflict() {
            var roundePos = buildingSystem.GridPosition(config, position);
            var bounds = buildingSystem.BuildingColumnBounds(roundePos, config, layer);
            // Free means the columns from bounds.left to bounds.right at the snapped position are
            // all empty in this layer's usage.
            bool noConflict = gridUsage.IsEmpty(bounds.left, bounds.right);
            
            var renderer = previewObject.GetComponent<SpriteRenderer>();
            if (noConflict) {
                // Free is shown as half-transparent white; blocked is solid red. The confirm
                // button follows the same result.
                renderer.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            } else {
                renderer.color = Color.red;
            }

            confirmButton.interactable = noConflict;

            return noConflict;
        }

        void UpdateFromScreenPos(Vector2 pos) {
            var camera = Camera.main;
            // Only the world x of the screen point is used, so clicks never change the preview's
            // height.
            position.x = camera.ScreenToWorldPoint(pos).x;
            UpdatePreviewPosition();
        }

        Vector3 position;

        bool pressing = false;
        bool hadMouseMove;

        void Update() {
            // Keyboard and controller input is ignored while the menu's input is disabled, for
            // example during close animations.
            if (menu && menu.InputEnabled && inputHandler != null) {
                var hor = inputHandler.GetButtonRepeating(0);
                var hor2 = inputHandler.GetNegativeButtonRepeating(0);
                // Each repeat of action 0 moves one grid cell, positive before negative. If both
                // fire, only the positive one applies.
                if (hor) {
                    position.x += layer.gridSize;
                } else if (hor2) {
                    position.x -= layer.gridSize;
                }

                if (inputHandler.controllers.hasMouse) {
                    var mouse = inputHandler.controllers.Mouse;
                    // Width of each edge band in viewport units, outside the camera's soft window.
                    // Example: a soft window 0.6 wide gives 0.5 × 0.4 = 0.2, so viewport x below
                    // 0.2 or above 0.8 is an edge.
                    float oobThershold = 0.5f * (1.0f - cameraConfig.value.softWindow.size.x);
                    var pos = Camera.main.ScreenToViewportPoint(mouse.screenPosition);
                    // The mouse takes over when it moves more than √2 pixels in a frame. Once it
                    // has moved, a still mouse in an edge band keeps re-applying its position, so
                    // the followed preview and camera keep scrolling.
                    if (mouse.screenPositionDelta.sqrMagnitude > 2.0f || (hadMouseMove && (pos.x < oobThershold || pos.x > 1.0f - oobThershold))) {
                        hadMouseMove = true;
                        UpdateFromScreenPos(mouse.screenPosition);
                    }
                }
            }
            // Runs every frame even with input disabled, so the snapped preview and conflict tint
            // keep up with grid changes.
            UpdatePreviewPosition();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A right click cancels, both here and on pointer up.
            if (eventData.button == PointerEventData.InputButton.Right) {
                Cancel();
                return;
            }

            var screenPos = eventData.pointerPressRaycast.screenPosition;
            UpdateFromScreenPos(screenPos);

            // In Touch mode a single click only moves the preview; a left double click confirms.
            if (cursorMode == CursorMode.Touch && eventData.clickCount == 2 && eventData.button == PointerEventData.InputButton.Left) {
                Confirm();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right) {
                Cancel();
                return;
            }

            if (cursorMode == CursorMode.ClickAndRelease) {
                // Confirms only when this overlay received the pointer down and the pointer hasn't
                // left it since.
                if (pressing) {
                    Confirm();
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            pressing = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            pressing = true;
        }
    }
}
