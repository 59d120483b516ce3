/*
 * On interaction, sends a BoatSwitchEvent through the ObserverEngine. The event carries this
 * object's position raised by 50 on y and whether the interactor lacks a BoatPlayer component.
 */
using UnityEngine;

namespace NorviVan {

    [RequireComponent(typeof(Interactable))]
    public class BoatSwitcher: MonoBehaviour, IInteractableConsumer
    {

        public struct BoatSwitchEvent
        {
            public bool boardingBoat;
            public Vector3 position;
        }

        void Start()
        {
        }

        public void OnInteract(InteractionEvent eventData)
        {
            // True when the interactor has no BoatPlayer, and also when interactor is null,
            // because the null-conditional then yields null.
            bool isPlayer = eventData.interactor?.GetComponent<BoatPlayer>() == null;

            var boatSwitchEvent = new BoatSwitchEvent() { position=transform.position, boardingBoat=isPlayer };
            // The event is a struct, so raising y changes only the event's copy, not the
            // transform.
            boatSwitchEvent.position.y += 50;

            SingletonTemplate<ObserverEngine>.instance.SendEvent(this, boatSwitchEvent);
        }
    }
}
