using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public enum RandomEventType {
    ResourceCrate,
    Storm,
    Wind
}

/// <summary>
/// Receives the event that asks to be removed from the map (EventFactory.RemoveRequest).
/// </summary>
public delegate void EventInteraction(MapRandomEvent e);

/// <summary>
/// Base of the world-map events. Each frame it checks whether the player ship is near and enables
/// or disables the event; the shared interaction button (or a click on the event) starts and stops
/// the interaction.
/// </summary>
public abstract class MapRandomEvent : MonoBehaviour {
    /// <summary>
    /// Half the closest spawn distance of EventFactory, so a new event never starts enabled.
    /// </summary>
    private const float ACTIVATION_DISTANCE = 66f;
    private const float DISAPPEAR_TIME = 0.5f;

    public MapWindow window;
    public RandomEventType eventType;
    public Image icon;
    public bool finished;
    public bool eventEnabled;
    public EventInteraction removalRequest;

    /// <summary>
    /// Events come from a pool, so every enable starts a fresh, visible and disabled event.
    /// </summary>
    public void OnEnable() {
        finished = false;
        eventEnabled = false;
        icon.DOKill();
        icon.rectTransform.localScale = Vector3.one;
        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1f);
    }

    public void Init(MapWindow _window, RandomEventType _type, EventInteraction _removal) {
        window = _window;
        eventType = _type;
        removalRequest = _removal;
    }

    protected virtual void Update() {
        bool shipNear = Vector2.Distance((transform as RectTransform).anchoredPosition, window.shipImage.rectTransform.anchoredPosition) < ACTIVATION_DISTANCE;
        if (shipNear != eventEnabled) {
            eventEnabled = shipNear;
            if (shipNear) {
                OnEventEnabled();
            } else {
                OnEventDisabled();
            }
        }
    }

    public abstract string GetInteractionName();

    /// <summary>
    /// One step of a held interaction; events that act on contact alone have none.
    /// </summary>
    public virtual void Interact() {
    }

    public virtual void InteractStart() {
        icon.rectTransform.DOScale(0.9f, 0.1f);
    }

    public virtual void InteractStop() {
        icon.rectTransform.DOScale(1f, 0.1f);
    }

    public abstract void OnEventEnabled();

    public abstract void OnEventDisabled();

    public void HideInteractionButton() {
        window.eventInteractButton.gameObject.SetActive(false);
    }

    public void OnMouseDown() {
        InteractStart();
    }

    public void OnMouseUp() {
        InteractStop();
    }

    /// <summary>
    /// Fades the event out, then asks to be removed.
    /// </summary>
    public void Disappear() {
        if (eventEnabled) {
            eventEnabled = false;
            OnEventDisabled();
        }
        finished = true;
        icon.DOFade(0f, DISAPPEAR_TIME).OnComplete(() => removalRequest(this));
    }
}
