/*
 * Shows which key or controller button is bound to one Rewired action for one player, drawing it
 * through the required ButtonPressTooltipDisplay. Awake looks up the player and action by number
 * and name. Start subscribes to controller-change events and does a first Refresh, and each later
 * event for the same player redraws the binding. Keyboard bindings are shown as text on a key
 * sprite, while other controllers are turned into a sprite from the atlas through
 * ControllerMappings. Visibility is checked again every frame against the button-hints setting,
 * the current selection and an optional Selectable.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace NorviVan.UI
{
    [RequireComponent(typeof(ButtonPressTooltipDisplay))]
    public class ButtonPressTooltip : MonoBehaviour
    {
        public int pNum;
        public string actionName;
        /// <summary>
        /// Passed to GetImage on the key description to choose which image name is looked up in
        /// spriteAtlas.
        /// </summary>
        public AxisRange range;
        public SpriteAtlas spriteAtlas;
        [Header("Interactions")]
        public bool hideUnselected;
        public GameObject selectionTarget;
        public Selectable hideWhenDisabled;
        
        private InputAction action;
        private Player player;

        private ButtonPressTooltipDisplay display;

        private void Awake()
        {
            display = GetComponent<ButtonPressTooltipDisplay>();
            // At Awake the player is still unset, so it is fetched from pNum and action is
            // cleared, which forces the action lookup below.
            if (player == null)
            {
                player = ReInput.players.GetPlayer(pNum);
                action = null;
            }

            if (action == null || action.name != actionName)
            {
                action = ReInput.mapping.GetAction(actionName);
                if (action == null)
                {
                    // A missing action is only logged; RefreshContent then shows nothing for it.
                    Debug.LogError($"Action \"{actionName}\" not found for player {pNum}", this);
                }
            }
        }

        private void Start()
        {
            SingletonTemplate<ObserverEngine>.instance.AddListener<ControllerEngine.ControllerChangedEvent>(OnControllerTypeChangeEvent);
            Refresh();
        }

        private void RefreshContent()
        {
            if (action == null)
            {
                display.ShowNone();
                return;
            }

            ActionElementMap map = ControllerMappings.GetActionMap(player, action);
            if (map == null)
            {
                display.ShowNone();
                return;
            }

            // Keyboard maps show the element's name as text; any other controller type goes
            // through the lookup by hardware GUID and element id.
            var controllerType = map.controllerMap.controllerType;
            if (controllerType == ControllerType.Keyboard)
            {
                display.SetKeyWithText(map.elementIdentifierName);
            }
            else
            {
                ControllerMappings.ControllerImageMapping imgMap;
                ControllerMappings.KeyDescription desc;
                // If no image mapping exists for this hardware GUID and element id, the hint is
                // hidden.
                if (ControllerMappings.GetControllerImages(map.controllerMap.hardwareGuid,
                    map.elementIdentifierId, out imgMap, out desc))
                {
                    var sprite = spriteAtlas.GetSprite(desc.GetImage(range));
                    display.SetControllerButton(sprite);
                }
                else
                {
                    display.ShowNone();
                }
            }
        }

        private void Refresh()
        {
            // Visibility is set before content, so the ShowHideElements call inside RefreshContent
            // already sees the current visibility.
            display.SetVisible(ShouldDisplay());
            RefreshContent();
        }

        private void OnControllerTypeChangeEvent(object sender, ControllerEngine.ControllerChangedEvent ev)
        {
            if (ev.playerNum == pNum)
            {
                Refresh();
            }
        }

        private bool ShouldDisplay()
        {
            if (!Profile.GetData().settings.ShowButtonHints)
            {
                return false;
            }

            // This compares the selection with selectionTarget;
            // selectionTarget has to be set to turn the check on.
            if (hideUnselected && selectionTarget != null && EventSystem.current.currentSelectedGameObject != selectionTarget)
            {
                return false;
            }

            if (hideWhenDisabled != null && !hideWhenDisabled.IsInteractable())
            {
                return false;
            }

            return true;
        }

        private void Update()
        {
            // Checked every frame because the setting, the selection and the interactable state
            // are read here, not subscribed to.
            display.SetVisible(ShouldDisplay());
        }
    }
}
