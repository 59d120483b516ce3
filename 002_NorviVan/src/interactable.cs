/*
 * Interactable marks an object that can be used. It counts the interactors targeting it and swaps
 * to a highlight material while any do. It forwards interact, hold-start and hold-stop calls as
 * EventSystem events to components on its own GameObject. InteractionEvent carries the interacting
 * object, and one instance is reused for every call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractionEvent : BaseEventData {
    public GameObject interactor;
    public InteractionEvent() : base(null) {
    }
}

public class Interactable : MonoBehaviour
{
    public string message;
    /// <summary>
    /// Bit mask checked against an Interactor's mask; any shared bit allows interaction.
    /// </summary>
    public uint mask = uint.MaxValue;
    public int priority = 1000;
    public bool showHint = true;
    public Collider2D triggerCollider;
    public Material higlightMaterial;
    private Material defaultMaterial;
    private Renderer renderer;

    private InteractionEvent eventData = new InteractionEvent();
    private int activeInteractors;
    public bool HasInteractor => activeInteractors > 0;

    public void AddInteractor(int d) {
        activeInteractors += d;
    }
    private void Awake() {
        renderer = GetComponent<Renderer>();
        if (renderer != null && higlightMaterial != null) {
            // The default material is captured only when a highlight material is set, which is the
            // only case where UpdateMaterial swaps materials.
            defaultMaterial = renderer.sharedMaterial;
        }
    }
    void Start()
    {
        if (!triggerCollider) {
            triggerCollider = GetComponent<Collider2D>();    
        }
    }

    void OnEnable()
    {
        activeInteractors = 0;
    }
    /// <summary>
    /// Resetting the count and updating at once puts the default material back, since Update does
    /// not run while disabled.
    /// </summary>
    void OnDisable() {
        activeInteractors = 0;
        UpdateMaterial();
    }

    void UpdateMaterial() {
        if (higlightMaterial != null) {
            if (HasInteractor) {
                renderer.material = higlightMaterial;
            } else {
                renderer.material = defaultMaterial;
            }
        }
    }

    private void Update() {
        UpdateMaterial();
    }

    public void LongInteract(Interactor interactor) {
        eventData.interactor = interactor.gameObject;
        ExecuteEvents.Execute<IHoldInteractionConsumer>(gameObject, eventData, (o, e) => o.OnStartInteract(e as InteractionEvent));
    }

    public void StopInteract() {
        eventData.interactor = null;
        ExecuteEvents.Execute<IHoldInteractionConsumer>(gameObject, eventData, (o, e) => o.OnStopInteract(e as InteractionEvent));
    }

    public void Interact(GameObject interactor) {
        // A disabled Interactable ignores the call.
        if (!enabled) {
            return;
        }
        eventData.interactor = interactor;
        ExecuteEvents.Execute<IInteractableConsumer>(gameObject, eventData, (o, e) => o.OnInteract(e as InteractionEvent));
    }
}
