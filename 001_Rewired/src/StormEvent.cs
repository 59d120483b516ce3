/*
 * A storm that slows the ship while it is active and can be harvested for batteries if the ship
 * has the right module. OnEventEnabled multiplies window.speedFactor by SLOW_FACTOR, and it shows
 * the interaction button only if the ship has necessaryAddon. Holding the button makes Update call
 * Interact, which adds one res_battery per GATHER_TIME seconds and wears the module. The slowdown
 * is undone when the event is disabled or when its charge runs out, whichever comes first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class StormEvent : MapRandomEvent {

    public int minCharge;
    public int maxCharge;
    public int charge;
    private bool speedApplied;

    /// <summary>
    /// speedApplied pairs each multiply with exactly one divide. A speedFactor of 1 drops to 0.25
    /// and returns to 1, however often the event is enabled and disabled.
    /// </summary>
    private float SLOW_FACTOR = 0.25f;
    private const float GATHER_TIME = 0.5f;

    public ShipData.SHIP_ADDON necessaryAddon;
    public float module_wearoff_per_piece;

    /// <summary>
    /// Static, so all storms share one sound timer.
    /// </summary>
    public static float lastStormSound;
    private float lastInteract;
    private bool interacting;

    private EventInteractionButton activeBtn;

    public void OnEnable() {
        // The +1 is needed because integer Random.Range excludes its upper bound. The roll is
        // repeated on each enable for pooled reuse.
        charge = Random.Range(minCharge, maxCharge + 1);
        base.OnEnable();
    }

    public void Init(MapWindow _window, EventInteraction _deleteRequest) {
        base.Init(_window, RandomEventType.Storm, _deleteRequest);
    }

    public override string GetInteractionName() {
        return "event_storm";
    }

    public override void Interact() {
        if (!finished) {
            lastInteract += Time.deltaTime;
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
            if (lastInteract >= GATHER_TIME) {
                charge--;
                lastInteract = 0;

                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound, 1, 1, 1, true, false, false, false);
                EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource("res_battery").icon, 1);

                // Unlike crate gathering, no storage check is made before the battery is added.
                Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add("res_battery", 1, ResourceLoader.GetMaxStackSize("res_battery"));
                if (necessaryAddon != ShipData.SHIP_ADDON.NONE) {
                    ShipData.ModuleUseResponse wearResult = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability((ShipData.SHIP_ADDON)necessaryAddon, module_wearoff_per_piece);
                    if (wearResult.brokenModule != ShipData.SHIP_ADDON.NONE) {
                        ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name)));
                        interacting = false;
                    }
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                }
                if (charge <= 0) {
                    finished = true;
                    activeBtn.gameObject.SetActive(false);
                    // The slowdown is lifted here on completion, because OnEventDisabled restores
                    // speed only for unfinished storms.
                    if (speedApplied) {
                        window.speedFactor /= SLOW_FACTOR;
                        speedApplied = false;
                    }
                    removalRequest(this);
                    interacting = false;
                }
            }
        }
    }

    protected override void Update() {
        if (interacting && eventEnabled) {
            Interact();
        }
        base.Update();
    }

    public override void InteractStop() {
        interacting = false;
        base.InteractStop();
    }
    public override void InteractStart() {
        // The hold starts only if the ship has necessaryAddon. Otherwise base.InteractStart still
        // runs, but Update never calls Interact.
        interacting = Profile.getInstance().activeSession.getPlayerShip().hasAddon(necessaryAddon, false);
        base.InteractStart();
    }

    public override void OnEventEnabled() {
        if (!finished) {
            if (!speedApplied) {
                window.speedFactor *= SLOW_FACTOR;
                speedApplied = true;
            }
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storm_slowed_down"));

            // realtimeSinceStartup ignores time scale, so the storm sound plays at most once per
            // 10 real seconds across all storms. The toast still shows every time.
            if (Time.realtimeSinceStartup - lastStormSound > 10) {
                lastStormSound = Time.realtimeSinceStartup;
                MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.mapEventStorm);
            }

            // Without the addon, no button is shown, and the storm only slows the ship.
            if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(necessaryAddon, false)) {
                window.eventInteractButton.gameObject.SetActive(true);
                (window.eventInteractButton.transform as RectTransform).anchoredPosition = icon.rectTransform.anchoredPosition - new Vector2(-(icon.rectTransform.sizeDelta.x - (icon.rectTransform.sizeDelta.x / 2)), 40 + (icon.rectTransform.sizeDelta.y));
                activeBtn = window.eventInteractButton.gameObject.GetComponent<EventInteractionButton>();
                activeBtn.Init(this, true);
                activeBtn.SetProgress(lastInteract / GATHER_TIME);
            }


        }
    }

    public override void OnEventDisabled() {
        interacting = false;
        if (!finished && speedApplied) {
            Debug.Log("Event disabled, increasing speed");
            window.speedFactor /= SLOW_FACTOR;
            speedApplied = false;
        }
        HideInteractionButton();
    }

}
