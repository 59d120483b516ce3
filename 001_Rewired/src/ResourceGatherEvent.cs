/*
 * A map event the player harvests by holding the interaction button. Each GATHER_TIME seconds of
 * holding turns one unit of charge into one item in the ship's main container, or, for scrap, into
 * a repair of the most damaged module. InteractStart checks the preconditions and sets
 * interacting; Update then calls Interact each frame while the event is enabled; InteractStop or
 * any failed check clears the flag. When charge reaches zero, the event finishes and passes itself
 * to removalRequest.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ResourceGatherEvent : MapRandomEvent {

    public int minCharge;
    public int maxCharge;
    public int charge;
    public string res_key;

    private const string MODULE_REPAIR_RESOUCE = "res_scrap";
    public ShipData.SHIP_ADDON necessaryAddon;
    public float GATHER_TIME = 0.5f;
    public float module_wearoff_per_piece = 0.03f;
    private int lastModuleIdx;

    private float lastInteract;
    private bool interacting;

    private EventInteractionButton activeBtn;

    public void OnEnable() {
        // The +1 is needed because integer Random.Range excludes its upper bound: minCharge 2 and
        // maxCharge 4 give 2, 3 or 4. The roll happens on every enable, so a pooled instance gets
        // fresh charge.
        charge = Random.Range(minCharge, maxCharge + 1);
        base.OnEnable();
        
    }

    public void Init(MapWindow _window, EventInteraction _deleteRequest) {
        base.Init(_window, RandomEventType.ResourceCrate, _deleteRequest);
    }

    public override string GetInteractionName() {
        return "event_resource_crate";
    }

    public override void Interact() {
        if (!finished) {
            // Progress carries over between holds, because lastInteract is reset only after a unit
            // is gathered.
            lastInteract += Time.deltaTime;
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
            if (lastInteract >= GATHER_TIME) {
                // Storage is rechecked for each unit because the container can fill during a long
                // hold. On failure the hold stops without spending charge, and lastInteract stays
                // past the threshold, so the next hold resolves on its first frame.
                if (res_key != MODULE_REPAIR_RESOUCE && !Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem(res_key, 1, ResourceLoader.GetMaxStackSize(res_key))) {
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_ship_storage_full"));
                    interacting = false;
                    return;
                }
                // Charge is spent here, before the scrap branch decides whether a repair happens.
                charge--;
                lastInteract = 0;
                ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
                if (res_key == MODULE_REPAIR_RESOUCE) {
                    int piecesToRepair = 1;
                    if (ship.ModuleNeedsRepairs()) {
                        if (ship.hasAddon(ShipData.SHIP_ADDON.SCRAP_MAGNET, false)) {
                            // The scrap magnet raises each unit's repair from 1 piece to 2.
                            piecesToRepair *= 2;    
                        }
                        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound, 1, 1, 1, true, false, false, false);
                        EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource(res_key).icon, 1);

                        // A false result stops the hold and shows the fully repaired toast.
                        if (ship.RestoreMostDamagedAddon(piecesToRepair)) {
                            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                        } else {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"), true);
                            interacting = false;
                        }
                    } else {
                        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"), true);
                        interacting = false;
                    }

                   
                } else {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound, 1, 1, 1, true, false, false, false);
                    EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource(res_key).icon, 1);
                    Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add(res_key, 1, ResourceLoader.GetMaxStackSize(res_key));
                }
                if (necessaryAddon != ShipData.SHIP_ADDON.NONE) {
                    // Wear is taken once per gathered unit. If the module breaks, the hold stops,
                    // but the unit has already been granted.
                    ShipData.ModuleUseResponse wearResult = ship.takeModuleDurability((ShipData.SHIP_ADDON)necessaryAddon, module_wearoff_per_piece);
                    if (wearResult.brokenModule != ShipData.SHIP_ADDON.NONE) {
                        ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name)));
                        interacting = false;
                    }
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                }
                // On completion, hides the shared button and calls the removal callback supplied
                // through Init.
                if (charge <= 0) {
                   
                    finished = true;
                    activeBtn.gameObject.SetActive(false);
                    removalRequest(this);
                    interacting = false;
                }
            }
        }
    }

    protected override void Update() {
        // Interact runs before base.Update, and only while a hold is active and the event is
        // enabled.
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
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();

        // Scrap needs a damaged module; other resources need the addon, if one is set, and room
        // for one more unit. Each failure shows a toast and hides the button instead of starting
        // the hold.
        if (res_key == MODULE_REPAIR_RESOUCE) {
            if (ship.ModuleNeedsRepairs()) {
                interacting = true;
                base.InteractStart();
            } else {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"));
                HideInteractionButton();
            }
        } else if (necessaryAddon == ShipData.SHIP_ADDON.NONE || ship.hasAddon(necessaryAddon, false)) {
            if (ship.mainShipContainer.CanAddItem(res_key, 1, ResourceLoader.GetMaxStackSize(res_key))) {
                interacting = true;
                base.InteractStart();
            } else {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_ship_storage_full"));
                HideInteractionButton();
            }
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate(string.Format(TranslationHandler.Translate("module_missing"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name))));
            HideInteractionButton();
        }
    }

    public override void OnEventEnabled() {
        if (!finished) {
            window.eventInteractButton.gameObject.SetActive(true);
            (window.eventInteractButton.transform as RectTransform).anchoredPosition = icon.rectTransform.anchoredPosition - new Vector2(-(icon.rectTransform.sizeDelta.x - (icon.rectTransform.sizeDelta.x / 2)), 40 + (icon.rectTransform.sizeDelta.y));
            activeBtn = window.eventInteractButton.gameObject.GetComponent<EventInteractionButton>();
            // Init with a progress bar resets the fill to 0, so the saved progress is written back
            // right after.
            activeBtn.Init(this, true);
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
        }
    }

    public override void OnEventDisabled() {
        interacting = false;
        HideInteractionButton();
    }

}
