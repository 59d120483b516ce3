/*
 * Starts fishing when the player interacts. Without the fishing_enabled upgrade it shows a
 * translated error 60 units above the spot and plays the error sound. With the upgrade, the first
 * time (tutorial state None) it opens the shared fishing mode menu and sends the FishingIO
 * Preparing event only after that menu closes. Closing the menu advances the tutorial state to
 * SelectionShowed, and later interactions send the event directly.
 */
using UnityEngine;

using NorviVan.UI;

namespace NorviVan
{
    public class FishingSpot : MonoBehaviour, IInteractableConsumer
    {
        public string[] allowedFish;

        private SimpleMenu modeSelectionMenu;

        // Start is called before the first frame update
        void Start()
        {

        }

        private void ShowModeSelection()
        {
            modeSelectionMenu = UIFlyingEffects.instance.fishingModeMenu;
            // The listener is added on every opening and removed in OnModeSelectionClosed, so each
            // opening triggers exactly one Preparing event.
            modeSelectionMenu.OnClose.AddListener(OnModeSelectionClosed);
            modeSelectionMenu.Open();
        }

        private void OnModeSelectionClosed()
        {
            var session = Profile.GetSession();
            // Only advances from None, so a later state such as FishCaught is never rolled back.
            if (session.fishTutorialState == GameSession.FishInteractionProgress.None)
                session.fishTutorialState = GameSession.FishInteractionProgress.SelectionShowed;

            modeSelectionMenu.OnClose.RemoveListener(OnModeSelectionClosed);

            SingletonTemplate<ObserverEngine>.instance.SendEvent(this, new FishingIO.Event(FishingIO.Event.Type.Preparing, this));
        }

        public void OnInteract(InteractionEvent eventData)
        {
            var session = Profile.GetSession();


            if (session.upgrades.HasUpgrade("fishing_enabled"))
            {
                if (session.fishTutorialState == GameSession.FishInteractionProgress.None)
                    ShowModeSelection();
                else
                    SingletonTemplate<ObserverEngine>.instance.SendEvent(this, new FishingIO.Event(FishingIO.Event.Type.Preparing, this));
            }
            else
            {
                UIFlyingEffects.instance.ShowErrorMessage(transform.position + new Vector3(0, 60f, 0f), TranslationHandler.Translate("find_fishing_rod"));
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.errorSound, 0.95f, 1.0f, 0.75f);
            }
        }
    }
}
