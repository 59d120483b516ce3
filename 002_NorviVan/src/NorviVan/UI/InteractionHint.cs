/*
 * Shows the prompt for the interactable the interactor is near, and links the on-screen button to
 * that interactor. Pressing and releasing the button starts and stops a long interaction. Rewired
 * action 5 on player 0 only drives the button's press animation. The background style is chosen on
 * each enable from whether mouse hints are shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace NorviVan.UI {
    public class InteractionHint : MonoBehaviour {
        public TMP_Text text;

        public InteractionButton button;

        public GameObject thinBackground;
        private Rewired.Player player;
        private Interactor interactor;

        void Awake() {
            // Listeners are set up once in Awake. OnPress and OnRelease skip their call while no
            // interactor has been set.
            button = GetComponent<InteractionButton>();
            button.OnPress.AddListener(OnPress);
            button.OnRelease.AddListener(OnRelease);
        }

        void OnEnable() {
            player = Rewired.ReInput.players.GetPlayer(0);

            // With mouse hints, the button's own image is shown opaque and the thin background is
            // hidden. Otherwise the image is made fully transparent and the thin background is
            // shown.
            if (SingletonTemplate<ControllerEngine>.instance.ShowMouseHints()) {
                GetComponent<Image>().color = Color.white;
                thinBackground.SetActive(false);
            } else {
                thinBackground.SetActive(true);
                GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }

        public void SetData(Interactable item, Interactor interactor) {
            // An empty message falls back to the generic interaction key. Any other message is
            // used as a translation key.
            if (item.message == "") {
                text.text = TranslationHandler.Translate("interaction.interact");
            } else {
                text.text = TranslationHandler.Translate(item.message);
            }
            this.interactor = interactor;
        }

        void OnPress() {
            interactor?.StartLongInteract();
        }

        void OnRelease() {
            interactor?.TryStopInteract();
        }

        void Update() {
            // Down takes precedence over up within the same frame.
            if (player.GetButtonDown(5)) {
                button.AnimatePress(true);
            } else if (player.GetButtonUp(5)) {
                button.AnimatePress(false);
            }
        }
    }
}
