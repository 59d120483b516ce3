/*
 * Two event-system handler interfaces: one receives single interactions, the other receives paired
 * start and stop calls for held interactions.
 */
using UnityEngine.EventSystems;
using NorviVan;

public interface IInteractableConsumer : IEventSystemHandler {
    void OnInteract(InteractionEvent eventData);
}

public interface IHoldInteractionConsumer : IEventSystemHandler {
    void OnStartInteract(InteractionEvent eventData);
    void OnStopInteract(InteractionEvent eventData);
}
