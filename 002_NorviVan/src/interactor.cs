/*
 * Interactor picks one Interactable to target from the triggers it touches. It chooses the
 * highest-priority one whose mask shares a bit with its own, and does not switch while a hold is
 * in progress. Changing target stops any hold and moves the target's interactor count, which
 * drives highlighting; Update shows or hides the hint. TryInteract fires a one-shot interaction,
 * while StartLongInteract fires one and then starts a hold that TryStopInteract ends.
 */
using System;
using NorviVan;
using NorviVan.UI;
using UnityEngine;

public class Interactor : CleanupBehavior
{
    public uint mask = uint.MaxValue;
    [HideInInspector]
    private Interactable interactable;

    public InteractionHint hint;
    [NonSerialized]
    public bool holdingInteract;

    public Interactable CurrentInteractable {
        get { 
            return interactable; }
        private set { 
            // Setting the same target again does nothing, so counts are not changed twice.
            if (interactable == value) {
                return;
            }
            if (holdingInteract && interactable) {
                interactable.StopInteract();
                holdingInteract = false;
            }
            // Counts are moved only when a hint is assigned, so an Interactor without one never
            // causes highlighting.
            if (hint != null && interactable != null) {
                interactable.AddInteractor(-1);
            }
            interactable = value;
            if (hint != null && interactable != null) {
                interactable.AddInteractor(1);
            }
        }
    }
    
    private Interactable lastHintTarget;
    private Rigidbody2D body;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnTriggerExit2D(Collider2D other) {
        var i = other.GetComponent<Interactable>();
        if (i && i == interactable) {
            CurrentInteractable = null;
        }
    }

    bool CanInteractWith(Interactable other) {
        return (other.mask & mask) != 0;
    }

    private void OnTriggerStay2D(Collider2D other) {
        if (enabled) {
            var i = other.GetComponent<Interactable>();
            if (i == null || !i.isActiveAndEnabled) {
                return;
            }

            if (holdingInteract) {
                return;
            }

            if (!CanInteractWith(i)) {
                return;
            }

            // Only a strictly higher priority takes over, so equal priorities keep the current
            // target.
            if (interactable == null || i.priority > interactable.priority) {
                CurrentInteractable = i;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Drops a target that has been disabled or deactivated while still in range.
        if (interactable != null && !interactable.isActiveAndEnabled) {
            CurrentInteractable = null;
        }
        if (hint != null) {
            if (CurrentInteractable != null) {
                // The hint is rebuilt only when the target changes.
                if (lastHintTarget != CurrentInteractable) {
                    UIFlyingEffects.instance.ShowInteractable(CurrentInteractable, this, hint);
                }
            } else  {
                hint.gameObject.SetActive(false);
            }
            lastHintTarget = CurrentInteractable;
        }
        // Keeps the body awake so trigger stay checks keep running while standing still.
        if (body.IsSleeping()) {
            body.WakeUp();
        }

    }

    protected override void Cleanup() {
        if (hint != null && needCleanup) {
            hint.gameObject.SetActive(false);
        }
        // Clearing the target also stops any hold and lowers the target's interactor count.
        CurrentInteractable = null;
        base.Cleanup();
    }

    public void TryStopInteract() {
        if (holdingInteract && interactable) {
            interactable.StopInteract();
        }
        holdingInteract = false;
    }
    public bool StartLongInteract() {
        TryStopInteract();
        if (enabled && interactable && interactable.enabled) {
            interactable.Interact(gameObject);
            // The interaction may have destroyed the target or cleared it; in that case no hold is
            // started.
            if (!interactable) {
                return true;
            }
            interactable.LongInteract(this);
            holdingInteract = true;
            return true;
        } else {
            return false;
        }
    }
    public bool TryInteract() {
        TryStopInteract();
        if (enabled && interactable) {
            interactable.Interact(gameObject);
            return true;
        } else { 
            return false;
        }
    }
}
